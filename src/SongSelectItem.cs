/*
 * Drives one row of the song list. Init fills the row from a Song. UpdateDifficulty copies the
 * highscore, the completion percentage and the difficulty pips for the song's selected difficulty;
 * Init, OnEnable, SetEasy, SetHard and Update all call it. Each frame, Update stretches the
 * background, places the left bracket and hides the controls while the song is not downloaded.
 * Preview and Stop go through SongSelectScreen.instance, which answers by calling Stopped on the
 * rows. Unlock sends an unlock request and redraws the lock state from the refreshed user data.
 */
using UnityEngine;

public class SongSelectItem : BaseClass {
  public Song song;
  public BaseClass btnPreview,btnDownload,btnStop,btnPlay,lblPlay;
  public MyButton btnEasy,btnHard;
  public Sprite easyOn,easyOff,hardOn,hardOff;
  
  public SpriteLabel percentage,highscore;
  public BaseClass bracketLeft;
  public ProgressBar progress;
  public BaseClass lockSprite;
  public SpriteLabel price;

  public BaseClass[] difficulty;
  public Sprite difficultyEasy,difficultyHard;
  public BaseClass newSprite;
  public SmartTextMesh title;
  public BaseClass bg,rightCap;
  
  public void Init(Song song) {
    this.song = song;
    
    // The title shows the upper-cased name once the song is downloaded, otherwise a progress line.
    // Stop and download start hidden, and Update later shows download for songs not marked for
    // auto-download.
    if(song.downloaded) {
      title.UnwrappedText = song.displayName.ToUpper();
    } else {
      title.UnwrappedText = "Downloading... "+song.downloadPercentage+"%";
    }
    title.NeedsLayout = true;
    
    btnStop.gameObject.SetActive(false);
    
    progress.color = song.color;
    
    UpdateDifficulty();

    // A locked song hides play and percentage and shows its price; the lock sprite and price are
    // left as they are.
    if(song.IsAvailable) {
      lockSprite.gameObject.SetActive(false);
      price.gameObject.SetActive(false);
    } else {
      btnPlay.gameObject.SetActive(false);
      price.val = song.price;
      percentage.gameObject.SetActive(false);
    }
    btnDownload.gameObject.SetActive(false);
    newSprite.gameObject.SetActive(song.IsNew);
  }
  
  /// <summary>
  /// Returns true only when the shown highscore or whole-number percentage differs from the
  /// selected difficulty's value, so SetEasy and SetHard play a sound only on a real change. Each
  /// value is compared before it is overwritten. The label truncates to int while the bar keeps the
  /// fraction: 87.6 shows 87 and fills 0.876 of the bar.
  /// </summary>
  public bool UpdateDifficulty() {
    bool hasChanged = false;
    if(highscore.val != (song.selectedDifficulty == Song.Difficulty.EASY?song.highscoreEasy:song.highscoreHard)) {
      hasChanged = true;
    }
    highscore.val = song.selectedDifficulty == Song.Difficulty.EASY?song.highscoreEasy:song.highscoreHard;
    if(song.selectedDifficulty == Song.Difficulty.EASY) {
      if(percentage.val != (int)song.percentageEasy)
        hasChanged = true;
      percentage.val = (int)song.percentageEasy;
      progress.value = song.percentageEasy/100f;
    } else {
      if(percentage.val != (int)song.percentageHard)
        hasChanged = true;
      percentage.val = (int)song.percentageHard;
      progress.value = song.percentageHard/100f;
    }
    
    CheckButtons();
    
    // Pip i is opaque when i is below the difficulty rating and faded to 0.25 alpha otherwise.
    // With rating 3 and five pips, pips 0 to 2 are lit and 3 and 4 are dim.
    for(int i=0;i<difficulty.Length;i++) {
     difficulty[i].sc.color = new Color(1f,1f,1f,(i<(song.selectedDifficulty == Song.Difficulty.EASY?song.difficultyEasy:song.difficultyHard))?1f:0.25f);
     difficulty[i].sc.sprite = song.selectedDifficulty == Song.Difficulty.EASY?difficultyEasy:difficultyHard;
    }
    
    return hasChanged;
  }
  
  /// <summary>
  /// Songs that are not downloaded ignore selection. Otherwise the song is handed to the game
  /// before the details screen opens.
  /// </summary>
  public void Select() {
    if(!song.downloaded)
      return;
    MenuManager.instance.game.song = song;
    MenuManager.instance.ShowScreen("SongDetails");
  }
  
  public void Preview() {
    if(!song.downloaded)
      return;
    SongSelectScreen.instance.PreviewSong(song);
    btnPreview.gameObject.SetActive(false);
    btnStop.gameObject.SetActive(true);
  }
  
  /// <summary>
  /// While autoDownload is set, Update keeps the download button hidden.
  /// </summary>
  public void Download() {
    song.autoDownload = true;
    DataManager.instance.StartDownload();
  }
  
  public void Stop() {
    SongSelectScreen.instance.StopSong();
    Stopped();
  }
  
  /// <summary>
  /// Returns early for songs that are already available and checks the local coin count before any
  /// request is sent. In the editor the request goes out without the confirmation dialog and plays
  /// an extra coin sound. Elsewhere a Confirm dialog gates the request and the overlay is shown
  /// while waiting. In both paths a response updates User and redraws the row from
  /// song.IsAvailable, connection_error shows an alert, and any other error is treated as not
  /// enough coins.
  /// </summary>
  public void Unlock() {
    if(song.IsAvailable)
      return;
    if(User.coins < song.price) {
      NotEnoughCoins(); 
      return;
    }
    if(Application.isEditor) {
      Http.Request(Settings.server+"?action=unlock_song&session_id="+User.session+"&song="+WWW.EscapeURL(song.internalName),(res,errors) => {
        Overlay.instance.Hide();
        if (res != null) {
          User.Update(res);
          if(song.IsAvailable) {
            SfxManager.Play(SfxType.POWERUP_SELECT);
            SfxManager.Play(SfxType.COINS_MEDIUM, 0.5f);
            lockSprite.gameObject.SetActive(false);
            price.gameObject.SetActive(false);
            btnPlay.gameObject.SetActive(true);
            percentage.gameObject.SetActive(true);
          } else {
            btnPlay.gameObject.SetActive(false);
            price.val = song.price;
            percentage.gameObject.SetActive(false);
          }
        } else if(errors[0] == "connection_error") {
          DialogWrapper.Alert("Error","Could not connect to the server.");  
        } else {
          NotEnoughCoins();
        }
      },3,true);
    } else {
      DialogWrapper.Confirm("Unlock?","Do you want to unlock "+song.displayName+" for "+song.price+" coins?",result => {
        if(result) {
          Overlay.instance.Show();
          Http.Request(Settings.server+"?action=unlock_song&session_id="+User.session+"&song="+WWW.EscapeURL(song.internalName),(res,errors) => {
            Overlay.instance.Hide();
            if (res != null) {
              User.Update(res);
              if(song.IsAvailable) {
                SfxManager.Play(SfxType.POWERUP_SELECT);
                lockSprite.gameObject.SetActive(false);
                price.gameObject.SetActive(false);
                btnPlay.gameObject.SetActive(true);
                percentage.gameObject.SetActive(true);
              } else {
                btnPlay.gameObject.SetActive(false);
                price.val = song.price;
                percentage.gameObject.SetActive(false);
              }
            } else if(errors[0] == "connection_error") {
              DialogWrapper.Alert("Error","Could not connect to the server.");  
            } else {
              NotEnoughCoins();
            }
          },3,true);
        }
      });
    }
  }
  
  /// <summary>
  /// Plays the error sound and offers to open the shop screen.
  /// </summary>
  void NotEnoughCoins() {
    SfxManager.Play(SfxType.ERROR);
    
    DialogWrapper.Confirm("Not enough coins","Would you like to purchase some coins?",result => {
      if(result) {
        MenuManager.instance.ShowScreen("Shop");
      }
    });
  }
  
  /// <summary>
  /// SongSelectScreen calls this on rows when playback stops or another song is previewed.
  /// </summary>
  public void Stopped() {
    btnPreview.gameObject.SetActive(true);
    btnStop.gameObject.SetActive(false);
  }
  
  void OnEnable() {
    CheckButtons();
    UpdateDifficulty();
  }
  
  /// <summary>
  /// The selected difficulty's button is enabled and gets its on sprite; the other is disabled and
  /// gets its off sprite. The sprite goes both to the renderer and to normalState, which holds it
  /// as the button's resting look.
  /// </summary>
  void CheckButtons() {
   if(song.selectedDifficulty == Song.Difficulty.EASY) {
    btnEasy.enabled = true;
    btnHard.enabled = false;
    btnEasy.sc.sprite = btnEasy.normalState = easyOn;
    btnHard.sc.sprite = btnHard.normalState = hardOff;
   } else {
    btnEasy.enabled = false;
    btnHard.enabled = true;
    btnEasy.sc.sprite = btnEasy.normalState = easyOff;
    btnHard.sc.sprite = btnHard.normalState = hardOn;
   }
  }

  public void SetEasy() {
    song.selectedDifficulty = Song.Difficulty.EASY;
    if(UpdateDifficulty()) {
      SfxManager.Play(SfxType.CHANGE_DIFFICULTY_UPDATE_SCORES);
    }
  }
  
  public void SetHard() {
    song.selectedDifficulty = Song.Difficulty.HARD;
    if(UpdateDifficulty()) {
      SfxManager.Play(SfxType.CHANGE_DIFFICULTY_UPDATE_SCORES);
    }
  }
  
  void Update() {
    // The distance to the right cap is multiplied by 100/20, so a distance of 10 gives an x scale
    // of 50.
    bg.tc.localScale = new Vector3((rightCap.tc.position.x-tc.position.x)/20f*100f,1f,1f);
    // The left bracket moves left as the displayed percentage gains digits: x is 4.2 for one
    // digit, 3.4 for two and 2.6 for 100.
    if(percentage.displayed < 10) {
      bracketLeft.tc.position = new Vector3(4.2f,bracketLeft.tc.position.y,0f);
    } else if(percentage.displayed < 100) {
      bracketLeft.tc.position = new Vector3(3.4f,bracketLeft.tc.position.y,0f);
    } else {
      bracketLeft.tc.position = new Vector3(2.6f,bracketLeft.tc.position.y,0f);
    }
    // While the song is not downloaded, the controls are hidden every frame by turning off their
    // renderers and colliders, not by deactivating the objects.
    if(!song.downloaded) {
      if(song.autoDownload)
        btnDownload.gameObject.SetActive(false);
      else
        btnDownload.gameObject.SetActive(true);
      if(song.downloading) {
        title.UnwrappedText = "Downloading... "+song.downloadPercentage+"%";
        title.NeedsLayout = true;
      } else {
        title.UnwrappedText = song.displayName;
        title.NeedsLayout = true;
      }
      btnStop.sc.enabled = false;
      btnPreview.sc.enabled = false;
      btnPlay.sc.enabled = false;
      btnEasy.sc.enabled = false;
      btnHard.sc.enabled = false;
      lblPlay.sc.enabled = false;
      btnPreview.collider2D.enabled = false;
      btnPlay.collider2D.enabled = false;
      btnEasy.collider2D.enabled = false;
      btnHard.collider2D.enabled = false;  
      lockSprite.gameObject.SetActive(false);
      price.gameObject.SetActive(false);
    } else if(!btnStop.sc.enabled) {
      SfxManager.Play(SfxType.DOWNLOADED);
      btnDownload.gameObject.SetActive(false);
      title.UnwrappedText = song.displayName.ToUpper();
      title.NeedsLayout = true;
      btnStop.sc.enabled = true;
      btnPreview.sc.enabled = true;
      btnPlay.sc.enabled = true;
      btnEasy.sc.enabled = true;
      btnHard.sc.enabled = true;
      lblPlay.sc.enabled = true;
      btnStop.collider2D.enabled = true;
      btnPreview.collider2D.enabled = true;
      btnPlay.collider2D.enabled = true;
      btnEasy.collider2D.enabled = true;
      btnHard.collider2D.enabled = true;
      UpdateDifficulty();
      if(song.IsAvailable) {
        lockSprite.gameObject.SetActive(false);
        price.gameObject.SetActive(false);
        btnPlay.gameObject.SetActive(true);
        percentage.gameObject.SetActive(true);
      } else {
        lockSprite.gameObject.SetActive(true);
        price.gameObject.SetActive(true);
        btnPlay.gameObject.SetActive(false);
        price.val = song.price;
        percentage.gameObject.SetActive(false);
      }
    }
  }
}
