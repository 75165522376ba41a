/*
 * Pre-game screen for the current song. Show picks an opponent from the leaderboard of the
 * selected difficulty, stores it in Game.opponent (or null), and switches between the single and
 * versus layouts. It also closes the power-up popup and shows the chosen power-up. When ads are
 * enabled, Show keeps Play hidden until an interstitial has appeared. Select checks the coin
 * balance locally before storing a power-up. Play starts the game directly when no power-up is
 * chosen; otherwise it starts only after the server accepts the power-up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SongLoadedScreen : MenuScreen {
    public static SongLoadedScreen instance;
    
    public BaseClass selectPowerup;
    public BaseClass selectPowerupOverlay;
    public BaseClass[] powerups;
    
    public BaseClass textName;
    public SmartTextMesh title;
    public MyButton btnPowerup;
    public MyButton btnPlay;
    
    public BaseClass single;
    public BaseClass multi;
    
    public AvatarLoader avatarSingle;
    public AvatarLoader avatarYou;
    public AvatarLoader avatarOther;
    
    public TextMesh nameSingle;
    public TextMesh nameYou;
    public TextMesh nameOther;
    
    public TextMesh scoreYou;
    public TextMesh scoreOther;
    
    static Http.HttpHandler dm;
    
    void Awake() {
        instance = this;
    }
    
    public override void Show() {
        base.Show();
        
        selectPowerup.gc.SetActive(false);
        selectPowerupOverlay.gc.SetActive(false);
        
        SetPowerUp();
        
        
        
        textName.txt.text = User.name;
        
        title.UnwrappedText = Game.instance.song.displayName;
		title.NeedsLayout = true;
        
        List<ScoreItem> scores = (Game.instance.song.selectedDifficulty == Song.Difficulty.EASY ? Game.instance.song.scoresEasy : Game.instance.song.scoresHard);
        
        int highscore = (Game.instance.song.selectedDifficulty == Song.Difficulty.EASY ? Game.instance.song.highscoreEasy : Game.instance.song.highscoreHard);
        
        bool hasOpponent = false;
        int opp = 0;

        // With ads on, Play stays hidden until CoAdvertisement has shown the interstitial.
        if(!User.adsDisabled) {
            btnPlay.gc.SetActive(false);
            StartCoroutine(CoAdvertisement());
        }
        else {
            btnPlay.gc.SetActive(true);
        }
        
        // With no highscore, the opponent is the first entry, or the second if the first is the
        // user. Otherwise it is the entry just before the first score at or below the player's
        // highscore, unless that index is 0 or the entry is the user. With scores 900, 700, 500
        // and a highscore of 600, index 2 is found and 700 becomes the opponent.
        if(scores.Count > 0) {
            if(highscore == 0) {
                hasOpponent = true;
                opp = 0;

                if(scores[opp].userId == User.id) {
                    ++opp;
                }
            }
            else {
                for(int i = 0; i < scores.Count; ++i) {
                    if(scores[i].score <= highscore) {
                        if(i != 0) {
                            if(scores[i - 1].userId != User.id) {
                                opp = i - 1;
                                hasOpponent = true;
                            }
                        }
                        
                        break;
                    }
                }
            }
        }
        
        // Catches the case where the user is the only entry and opp was stepped to 1.
        if(opp >= scores.Count) {
            hasOpponent = false;
        }
        
        if(hasOpponent) {
            Game.opponent = scores[opp];
            
            single.gc.SetActive(false);
            multi.gc.SetActive(true);
            
            avatarYou.Load(User.avatar, true, false);
            avatarOther.Load(scores[opp].avatar, false, false);
            
            nameYou.text = User.name;
            nameYou.GetComponent<TruncateText>().NeedsLayout = true;
            nameOther.text = scores[opp].username;
            nameOther.GetComponent<TruncateText>().NeedsLayout = true;
            
            scoreOther.text = scores[opp].score.ToString();
            scoreYou.text = highscore.ToString();

            // The power-up button moves aside in the versus layout and stays centred for a single
            // player.
            btnPowerup.tc.localPosition = new Vector3(3.95f, -2.8f);
        }
        else {
            Game.opponent = null;
            
            single.gc.SetActive(true);
            multi.gc.SetActive(false);
            
            avatarSingle.Load(User.avatar, true, false);
            
            nameSingle.text = User.name;
            nameSingle.GetComponent<TruncateText>().NeedsLayout = true;

            btnPowerup.tc.localPosition = new Vector3(0f, -2.8f);
        }
    }
    
    public void ShowPopup() {
        selectPowerup.gc.SetActive(true);
        selectPowerupOverlay.gc.SetActive(true);
    }
    
    public void HidePopup() {
        selectPowerup.gc.SetActive(false);
        selectPowerupOverlay.gc.SetActive(false);
    }
    
    public void Select(string param) {
        HidePopup();
        
        // param must exactly match a Game.PowerUp member name, or Enum.Parse throws.
        int price = Settings.GetPrice((Game.PowerUp)Enum.Parse(typeof(Game.PowerUp), param));
        
        // The coins are only checked locally here; the server check happens in Play.
        if(User.coins >= price) {
            SfxManager.Play(SfxType.POWERUP_SELECT);
            
            Game.instance.powerUp = (Game.PowerUp)Enum.Parse(typeof(Game.PowerUp), param);
            SetPowerUp();
        }
        else {
            SfxManager.Play(SfxType.ERROR);
            DialogWrapper.Alert("Not enough coins", "You do not have enough coins to use this powerup.");
        }
    }
    
    public void Play() {
        if(Game.instance.powerUp != Game.PowerUp.NONE) {
            Overlay.instance.Show();
            
            // Sends the power-up with the session id; on success, the returned data update User
            // before play starts. On failure, a connection error is told apart from every other
            // error, which is reported as missing coins.
            Http.Request(Settings.server + "?action=use_powerup&session_id=" + User.session + "&powerup=" + Game.instance.powerUp.ToString(), delegate(Dictionary<string, object> result, string[] errors) {
                Overlay.instance.Hide();
                
                if(result != null) {
                    User.Update(result);
                    Game.instance.Play();
                }
                else {
                    SfxManager.Play(SfxType.ERROR);
                    
                    if(errors[0] == "connection_error") {
                        DialogWrapper.Alert("Error", "Could not verify powerup with server. Please try again.");
                    }
                    else {
                        DialogWrapper.Alert("Not enough coins", "You do not have enough coins to use this powerup.");
                    }
                }
            }, 3, true, false);
        }
        else {
            Game.instance.Play();
        }
    }
    
    private void SetPowerUp() {
        for(int i = 0; i < powerups.Length; ++i) {
            // Each power-up object is named after a Game.PowerUp member; only the one matching the
            // current choice stays active.
            if((Game.PowerUp)Enum.Parse(typeof(Game.PowerUp), powerups[i].name) == Game.instance.powerUp) {
                powerups[i].gc.SetActive(true);
            }
            else {
                powerups[i].gc.SetActive(false);
            }
        }
    }
    
    void Update() {
        btnPowerup.tc.localScale = Vector3.one * (Mathf.Sin(Time.time * 10f) / 10f + 0.9f);
    }

    /// <summary>
    /// Waits 0.4 s, shows the interstitial, then reveals Play; deactivating the screen stops the
    /// coroutine, which leaves Play hidden until Show runs again.
    /// </summary>
    IEnumerator CoAdvertisement() {
        yield return new WaitForSeconds(0.4f);

        InterstitialManager.instance.Show();

        btnPlay.gc.SetActive(true);
    }
}
