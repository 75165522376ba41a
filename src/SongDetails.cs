/*
 * Detail screen for the game's current song. It shows the title, best score, completion percentage
 * and difficulty pips for the selected difficulty, plus a scrolling leaderboard. Awake builds a
 * pool of 50 score rows from a template. OnEnable resets the view, shows stored values through
 * UpdateDifficulty, and asks the song to refresh its scores; the callback sets hasScores and fills
 * rows through ShowScores. SetEasy and SetHard switch difficulty and rerun UpdateDifficulty,
 * playing a sound when the shown data changed. Update pulses the selected button, places the
 * percentage bracket by digit count, and re-lays out the title for a few frames after a rotation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class SongDetails : MenuScreen {
	public SmartTextMesh title;
    public MyButton btnEasy;
    public MyButton btnHard;
    public BaseClass noScores;
    
    public Sprite easyOn;
    public Sprite easyOff;
    public Sprite hardOn;
    public Sprite hardOff;
    
    public SpriteLabel percentage;
    public SpriteLabel highscore;
    public BaseClass bracketLeft;
    
    public ProgressBar progress;
    
    public SongDetailsScoreItem template;
    
    public Scroller scroller;
    
    public BaseClass[] difficulty;
    public Sprite difficultyEasy;
    public Sprite difficultyHard;
    
    public BaseClass bg;
    public BaseClass rightCap;
    
    /// <summary>
    /// Stays false until the score refresh callback lands while the screen is active; ShowScores
    /// fills rows only when it is true.
    /// </summary>
    private bool hasScores = false;
    
    /// <summary>
    /// Pool of 50 rows built in Awake; row i sits at y = -1.58 * i, and the hide loop in OnEnable
    /// assumes that count.
    /// </summary>
    private List<SongDetailsScoreItem> items = new List<SongDetailsScoreItem>();
    /// <summary>
    /// Number of frames left in which the title is forced to lay out again after a rotation.
    /// </summary>
    private int relayout = 0;
    private bool prevPortrait = false;
    
    void Awake() {
        for(int i = 0; i < 50; ++i) {
            SongDetailsScoreItem go = (SongDetailsScoreItem)Instantiate(template);
            go.gc.SetActive(false);
            go.tc.parent = template.tc.parent;
            go.tc.localPosition = new Vector3(0f, -1.58f * i, 0f);
            
            items.Add(go);
        }
    }
    
    void OnEnable() {
        hasScores = false;
        
        highscore.displayed = percentage.displayed = 0;
        noScores.txt.text = "LOADING SCORES";
        
        noScores.gc.SetActive(true);
        
        prevPortrait = Screen.width < Screen.height;
        
        if(items.Count > 0) {
            for(int i = 0; i < 50; ++i) {
                items[i].gc.SetActive(false);
            }
        }
        
        if(MenuManager.instance != null) {
            if(MenuManager.instance.game != null && MenuManager.instance.game.song != null) {
                title.UnwrappedText = MenuManager.instance.game.song.displayName.ToUpper();
				title.NeedsLayout = true;
                
                // Zeroing these makes any nonzero stored highscore or percentage count as a change
                // in UpdateDifficulty.
                highscore.val = 0;
                percentage.val = 0;
                
                // The sound plays at most once per opening: right away if the stored data already
                // differ, otherwise in the callback when ShowScores reports a visible change.
                bool playSound = true;
                
                if(UpdateDifficulty()) {
                    playSound = false;
                    SfxManager.Play(SfxType.CHANGE_DIFFICULTY_UPDATE_SCORES, 0.1f);
                }
                
                MenuManager.instance.game.song.UpdateScores(true, delegate(Song s) {
                    // A refresh that finishes after the screen closed is ignored and leaves
                    // hasScores false.
                    if(gc.activeInHierarchy) {
                        hasScores = true;
                        
                        if(ShowScores() && playSound) {
                            SfxManager.Play(SfxType.CHANGE_DIFFICULTY_UPDATE_SCORES, 0.1f);
                        }
                    }
                });
                
                progress.color = MenuManager.instance.game.song.color;
                progress.valueDisplayed = 0f;
            }
        }
    }
    

    
    /// <summary>
    /// Returns true when the highscore or the whole-number percentage label changes, or when
    /// ShowScores changes the list. The label truncates while the bar keeps the fraction: 87.9
    /// shows 87 and sets progress to 0.879.
    /// </summary>
    private bool UpdateDifficulty() {
        bool changed = false;
        
        Song song = MenuManager.instance.game.song;
        
        if(highscore.val != (song.selectedDifficulty == Song.Difficulty.EASY ? MenuManager.instance.game.song.highscoreEasy : MenuManager.instance.game.song.highscoreHard)) {
            changed = true;
        }
        highscore.val = (song.selectedDifficulty == Song.Difficulty.EASY ? MenuManager.instance.game.song.highscoreEasy : MenuManager.instance.game.song.highscoreHard);
        
        if(MenuManager.instance.game.song.selectedDifficulty == Song.Difficulty.EASY) {
            if(percentage.val != (int)MenuManager.instance.game.song.percentageEasy) {
                changed = true;
            }
            
            percentage.val = (int)MenuManager.instance.game.song.percentageEasy;
            progress.value = MenuManager.instance.game.song.percentageEasy / 100f;

            
        }
        else {
            if(percentage.val != (int)MenuManager.instance.game.song.percentageHard) {
                changed = true;
            }
            
            percentage.val = (int)MenuManager.instance.game.song.percentageHard;
            progress.value = MenuManager.instance.game.song.percentageHard / 100f;
            
        }
        
        if(ShowScores()) {
            changed = true;
        }
        
        CheckButtons();
        
        
        


        for(int i = 0; i < difficulty.Length; ++i) {
            // The first N pips are opaque, N being the song's rating for the chosen difficulty;
            // with a rating of 3 and five pips, pips 3 and 4 drop to 0.25 alpha.
            difficulty[i].sc.color = new Color(1f, 1f, 1f, (i < (song.selectedDifficulty == Song.Difficulty.EASY ? song.difficultyEasy : song.difficultyHard)) ? 1f : 0.25f);
            difficulty[i].sc.sprite = (song.selectedDifficulty == Song.Difficulty.EASY ? difficultyEasy : difficultyHard);
        }
        
        return changed;
    }
    
    private void CheckButtons() {
        // Falls back to the easy layout when no song is available. The button for the current
        // difficulty stays enabled and the other is disabled; taps reach both, as a disabled
        // script still gets mouse events.
        if(MenuManager.instance == null || MenuManager.instance.game == null || MenuManager.instance.game.song == null || MenuManager.instance.game.song.selectedDifficulty == Song.Difficulty.EASY) {
            btnEasy.enabled = true;
            btnHard.enabled = false;
            
            btnEasy.sc.sprite = btnEasy.normalState = easyOn;
            btnHard.sc.sprite = btnHard.normalState = hardOff;
        }
        else {
            btnEasy.enabled = false;
            btnHard.enabled = true;
            
            btnEasy.sc.sprite = btnEasy.normalState = easyOff;
            btnHard.sc.sprite = btnHard.normalState = hardOn;
        }
    }
    
    public void SetEasy() {
        // Reselecting the current difficulty returns early, so no refresh or sound happens.
        if(MenuManager.instance.game.song.selectedDifficulty == Song.Difficulty.EASY) return;
        
        MenuManager.instance.game.song.selectedDifficulty = Song.Difficulty.EASY;
        if(UpdateDifficulty()) {
            SfxManager.Play(SfxType.CHANGE_DIFFICULTY_UPDATE_SCORES, 0.1f);
        }
    }
    
    public void SetHard() {
        if(MenuManager.instance.game.song.selectedDifficulty == Song.Difficulty.HARD) return;
        
        MenuManager.instance.game.song.selectedDifficulty = Song.Difficulty.HARD;
        if(UpdateDifficulty()) {
            SfxManager.Play(SfxType.CHANGE_DIFFICULTY_UPDATE_SCORES, 0.1f);
        }
    }

    public void Update() {
        // The width is 5 times the distance to rightCap (/20 * 100); a distance of 4 gives a scale
        // of 20.
        bg.tc.localScale = new Vector3((rightCap.tc.position.x - tc.position.x) / 20f * 100f, 1f, 1f);

		if(MenuManager.instance.game.song.selectedDifficulty == Song.Difficulty.EASY) {
			// Pulses the selected button's scale between 0.8 and 1.0 at 10 radians per second.
			btnEasy.tc.localScale = Vector3.one * (Mathf.Sin(Time.time * 10f) / 10f + 0.9f);
			btnHard.tc.localScale = Vector3.one;
		}
		else {
			btnEasy.tc.localScale = Vector3.one;
			btnHard.tc.localScale = Vector3.one * (Mathf.Sin(Time.time * 10f) / 10f + 0.9f);
		}


        // Moves the left bracket 0.8 further left per extra digit: 4.2 for one digit, 3.4 for two,
        // 2.6 for three or more.
        if(percentage.displayed < 10) {
            bracketLeft.tc.position = new Vector3(4.2f, bracketLeft.tc.position.y, 0f);
        }
        else if(percentage.displayed < 100) {
            bracketLeft.tc.position = new Vector3(3.4f, bracketLeft.tc.position.y, 0f);
        } else {
            bracketLeft.tc.position = new Vector3(2.6f, bracketLeft.tc.position.y, 0f);
        }

        if(relayout > 0) {
            --relayout;
            title.NeedsLayout = true;
        }

        // A rotation opens a 5-frame relayout window; a square screen matches neither test and
        // keeps the old orientation.
        if(prevPortrait && Screen.width > Screen.height) {
            relayout = 5;
            prevPortrait = false;
        }

        if(!prevPortrait && Screen.width < Screen.height) {
            relayout = 5;
            prevPortrait = true;
        }
    }
    
    /// <summary>
    /// Hides pooled rows beyond the score count, counting those that were visible. Only when
    /// hasScores is set does it fill rows, the scroll target and the empty message. Returns true
    /// when rows are shown or visible rows were hidden; before scores arrive it returns false.
    /// </summary>
    public bool ShowScores() {
        int nhidden = 0;
        
        template.gc.SetActive(false);
        
        SongDetailsScoreItem item;
        
        Song song = MenuManager.instance.game.song;
        List<ScoreItem> scores = (song.selectedDifficulty == Song.Difficulty.EASY ? song.scoresEasy : song.scoresHard);
        
        // The scroll resets to the origin; if the current user's entry is found, yTo points at it,
        // so index 4 gives origin + 6.32.
        scroller.tc.localPosition = new Vector3(tc.localPosition.x, scroller.origin.localPosition.y, 0f);
        scroller.yTo = scroller.origin.localPosition.y;
        
        for(int i = scores.Count; i < items.Count; ++i) {
            if(items[i].gc.activeInHierarchy) {
                ++nhidden;
            }
            
            items[i].gc.SetActive(false);
        }
        
        if(hasScores) {

            for(int i = 0; i < scores.Count; ++i) {
                item = items[i];
                
                item.gc.SetActive(true);
                item.tc.parent = template.tc.parent;
                item.tc.localPosition = new Vector3(0f, -1.58f * i, 0f);
                
                if(scores[i].userId == User.id) {
                    scroller.yTo = scroller.origin.localPosition.y + 1.58f * i;
                }
                
                item.Init(scores[i], i);
            }
            
            if(scores.Count == 0) {
                noScores.txt.text = "NO SCORES AVAILABLE";
                
                noScores.gc.SetActive(true);
            }
            else {
                noScores.gc.SetActive(false);
            }
            
            // The content height covers the rows plus a margin: 10 scores give 1.58 * 9 + 3 =
            // 17.22.
            scroller.height = 1.58f * (scores.Count - 1) + 3f;
            
            if(scores.Count != 0 || nhidden != 0) {
                return true;
            }
            else {
                return false;
            }
        }
        
        return false;
    }
}
