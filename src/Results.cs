/*
 * Runs when the results screen opens. Show scores the finished game, awards coins and checks a
 * long series of achievement conditions. It also stores highscores and per-song stats through
 * ObscuredPrefs, fills in the player-versus-opponent panel and then saves. Every achievement check
 * goes through Achieve, which stops reporting after the first report that succeeds. Partway
 * through, Show adds a combo bonus of 33 points per combo to Game.instance.score, so code before
 * that step reads the raw score and code after it reads the total. CoChangeVals then animates the
 * displayed score and combo and credits the coins, while Update keeps the layout and idle
 * animations going every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Results : MenuScreen {
	
	public SmartTextMesh title;
	
	public BaseClass lblEasy, lblHard;
	public SpriteLabel percentage, percentageDecimals, score, combo;
	
	public BaseClass bracketLeft;
	
	public ProgressBar progress;
	
	public BaseClass max, maxCombo, maxPercentage;
	
	public TextMesh username1, username2, score1, score2;
	public AvatarLoader avatar1, avatar2;
	public BaseClass winner, vs;
	
	/// <summary>
	/// Coins earned this run; Show sets the value and CoChangeVals credits it to User.coins.
	/// </summary>
	public int coins;
	public BaseClass lblCoins;
	
	/// <summary>
	/// Set after the first successful report. Nothing in this class clears it, so every later
	/// Achieve call on this instance returns at once.
	/// </summary>
	bool achieved;
	
	public BaseClass bg, rightCap;
	
	/// <summary>
	/// Reports a code only while no earlier report on this instance has succeeded. A false return
	/// from ReportAchievement leaves the next call free to try another code.
	/// </summary>
	void Achieve(string code) {
		
		if (achieved) return;
		
		if (GameServicesWrapper.ReportAchievement(code, 2)) {
			
			achieved = true;
			
		}
		
	}
	
	public override void Show () {
		
		base.Show();
		
		if (Settings.music == 0) Achieve("ACHIEVEMENT_ID_SILENT");
		
		// The rank checks against the song's stored score lists, and the online achievement, run
		// only when some network is reachable.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
		
			Achieve("ACHIEVEMENT_ID_NO_INTERNET");
		
		} else {
		
			// Projects the final score (raw score plus 33 per combo) before the bonus is added to
			// Game.instance.score further down. The -1 is replaced in both difficulty branches.
			int worst = (int) Game.instance.score + (int)Game.instance.combo * 33, worstScore = -1;
			List<ScoreItem> scores;
				
			if (Game.instance.song.selectedDifficulty == Song.Difficulty.EASY) {
				worstScore = Game.instance.song.worstEasy;
				scores = Game.instance.song.scoresEasy;
			} else {
				worstScore = Game.instance.song.worstHard;
				scores = Game.instance.song.scoresHard;
			}
			
			// A projected score at or below the stored worst value for the chosen difficulty
			// grants this one.
			if (worst <= worstScore) Achieve("ACHIEVEMENT_ID_CLOSER");
			
			// rank becomes the first index, among at most the first 51 entries, whose score the
			// projected score equals or beats. If there is none it stays int.MaxValue and no
			// ranking achievement fires. With rank 3, the TOP5, TOP10 and TOP50 checks all pass.
			int rank = int.MaxValue;
			
			
			for (int i = 0; i < Mathf.Min (51, scores.Count); i++) {
				
				if (worst >= scores[i].score){
					
					rank = i;
					
					break;
				}
				
			}
			
			if (rank == 0) Achieve("ACHIEVEMENT_ID_RECORD");
			if (rank < 5) Achieve("ACHIEVEMENT_ID_TOP5");
			if (rank < 10) Achieve("ACHIEVEMENT_ID_TOP10");
			if (rank < 50) Achieve("ACHIEVEMENT_ID_TOP50");
			
			Achieve("ACHIEVEMENT_ID_ONLINE");
	
		}
		
		if (Game.instance.usedPowerUp) Achieve("ACHIEVEMENT_ID_POWER_UP");
		
		if (ObscuredPrefs.GetFloat("playtime", 0f) > 600) Achieve("ACHIEVEMENT_ID_TENMINS");
		
		progress.color = MenuManager.instance.game.song.color;
		
		if (!Game.instance.song.hasPlayed)
		
			Achieve("ACHIEVEMENT_ID_FIRST_SONG");
		
		
		// Marks the song as played, both under a per-song key and on the in-memory song. This
		// comes after the first-song check above has read the old flag.
		ObscuredPrefs.SetInt("played_" + Game.instance.song.internalName, 1);
		Game.instance.song.hasPlayed = true;
		
		// An interstitial is shown only when the rating dialog does not appear.
		if (!DialogWrapper.ShowRate()) {
			
			InterstitialManager.instance.Show(null);
			
		}
		
		title.UnwrappedText = Game.instance.song.displayName.ToUpper();
		title.NeedsLayout = true;
		
		// The coin label starts hidden at zero scale; CoChangeVals grows it when coins were
		// earned.
		lblCoins.tc.localScale = Vector3.zero;
		
		combo.val = Game.instance.combo;
		// Both counters start at the raw score, before the combo bonus below. CoChangeVals later
		// raises val to the total.
		score.displayed = score.val = Game.instance.score;
		
		// From here on Game.instance.score includes the bonus. The total is what goes into
		// User.totalPoints, highscores and submitted scores.
		Game.instance.score += Game.instance.combo * 33;
		
		User.totalPoints += Game.instance.score;
		
		User.StoreValues();
		
		// Percent of the best reachable total, counting the full combo bonus. Example: a score of
		// 1030 against 900 total points and comboMax 10 gives 1030 / 1230 × 100 ≈ 83.7.
		float percent = ((float)Game.instance.score / (float)(Game.instance.totalPoints + Game.instance.comboMax * 33) ) * 100;
		
		// The max badges stay visible only on an exact 100; any float shortfall hides them.
		if (percent != 100) {
			
			max.gc.SetActive(false);
			maxPercentage.gc.SetActive(false);
			
		}
		
		// Coin tiers run from 1 to 10 by percent, with zero below 50, and are then scaled by
		// difficulty with rounding up. At 83.7 percent the tier is 6, which becomes 3 on hard
		// (6/2) and 2 on easy (6/3 rounded up).
		coins = 0;
		if (percent >= 98) {
			
			coins = 10;
			
		} else if (percent >= 95) {
		
			coins = 9;
			
		} else if (percent >= 93) {
		
			coins = 8;
			
		} else if (percent >= 90) {
		
			coins = 7;
		
		} else if (percent >= 80) {
		
			coins = 6;
		
		} else if (percent >= 70) {
		
			coins = 5;
		
		} else if (percent >= 65) {
		
			coins = 4;
		
		} else if (percent >= 60) {
		
			coins = 3;
		
		} else if (percent >= 55) {
		
			coins = 2;
		
		} else if (percent >= 50) {
		
			coins = 1;
			
		}
		
		if (Game.instance.song.selectedDifficulty == Song.Difficulty.EASY) {
			coins = (int) Mathf.Ceil(coins/3f);
		} else {
			coins = (int) Mathf.Ceil(coins/2f);
		}
	
		// These read User.coins before this run's coins are credited, which happens later in
		// CoChangeVals.
		if (User.coins > 0) Achieve("ACHIEVEMENT_ID_COINS_1");
		if (User.coins > 10) Achieve("ACHIEVEMENT_ID_COINS_10");
		if (User.coins > 100) Achieve("ACHIEVEMENT_ID_COINS_100");
		if (User.coins > 1000) Achieve("ACHIEVEMENT_ID_COINS_1000");
		if (User.coins > 10000) Achieve("ACHIEVEMENT_ID_COINS_10000");
		
		// max_combo_count counts consecutive runs that end with the full combo; any run short of
		// comboMax resets it to zero.
		if (Game.instance.combo < Game.instance.comboMax) {
			
			maxCombo.gc.SetActive(false);
			
			ObscuredPrefs.SetInt("max_combo_count", 0);
			
		} else {
		
			int comboCount = ObscuredPrefs.GetInt("max_combo_count", 0);
			comboCount++;
			ObscuredPrefs.SetInt("max_combo_count", comboCount);
			
			Achieve ("ACHIEVEMENT_ID_MAX_COMBO_1");
			if (comboCount >= 3) Achieve("ACHIEVEMENT_ID_MAX_COMBO_3");
			if (comboCount >= 10) Achieve("ACHIEVEMENT_ID_MAX_COMBO_10");
			if (comboCount >= 15) Achieve("ACHIEVEMENT_ID_MAX_COMBO_15");
			if (comboCount >= 30) Achieve("ACHIEVEMENT_ID_MAX_COMBO_30");
		
		}
		
		if (Combo.instance.comboBreak) Achieve ("ACHIEVEMENT_ID_COMBO_BREAK");
		if (Combo.instance.comboBreakEarly) Achieve ("ACHIEVEMENT_ID_UNLUCKY");
		if (Combo.instance.breakCount >= 3) Achieve("ACHIEVEMENT_ID_NOOB_II");
		if (Combo.instance.val % 2 == 0) Achieve ("ACHIEVEMENT_ID_EVEN_COMBO");
		if (Combo.instance.val % 2 == 1) Achieve ("ACHIEVEMENT_ID_ODD_COMBO");
		if (Combo.instance.val > 9) Achieve("ACHIEVEMENT_ID_DOUBLE_COMBO");
		if (Combo.instance.val > 99) Achieve("ACHIEVEMENT_ID_TRIPLE_COMBO");
		// Two-digit combos whose digits match, from 11 to 88; 99 fails the upper bound.
		if (Combo.instance.val > 9 && Combo.instance.val < 99 && Combo.instance.val/10 == Combo.instance.val%10) Achieve("ACHIEVEMENT_ID_AWESOME_COMBO");
		
		if (percent == 100) Achieve("ACHIEVEMENT_ID_PERFECT_SCORE");
		if (percent >= 95) Achieve("ACHIEVEMENT_ID_AWESOME");
		if (percent >= 90) Achieve("ACHIEVEMENT_ID_GOOD_JOB");
		if (percent >= 80) Achieve("ACHIEVEMENT_ID_EXCELLENT");
		if (percent >= 70) Achieve("ACHIEVEMENT_ID_ALMOST_THERE");
		if (percent <= 25) Achieve("ACHIEVEMENT_ID_LR");
		if (percent <= 10) Achieve("ACHIEVEMENT_ID_LAST_POSITION_SONG_EDITION");
		
		if (Game.instance.allGoodFirstHalf) Achieve("ACHIEVEMENT_ID_WARMING_UP");
		if (Game.instance.allGoodSecondHalf) Achieve("ACHIEVEMENT_ID_SUIT_UP");
		if (Game.instance.veryEarly >= 5 && Game.instance.veryLate >= 5) Achieve("ACHIEVEMENT_ID_EARLY_LATE");
		if (Game.instance.lives == 1) Achieve("ACHIEVEMENT_ID_DEATH_PACT");
		if (Game.instance.lives == 3) Achieve("ACHIEVEMENT_ID_NEVER_LOSE");
		if (Game.instance.quickLifeLoss) Achieve("ACHIEVEMENT_ID_QUICK_LOSS");
		if (Game.instance.lateLifeLoss) Achieve("ACHIEVEMENT_ID_TOO_LATE");
		if (Game.instance.lostLifeEnd) Achieve("ACHIEVEMENT_ID_EARLY_DEATH");
		
		// The calendar checks use the device's local time.
		DateTime dTime = System.DateTime.Now;
		if (dTime.DayOfWeek == DayOfWeek.Monday || dTime.DayOfWeek == DayOfWeek.Tuesday || dTime.DayOfWeek == DayOfWeek.Wednesday || dTime.DayOfWeek == DayOfWeek.Thursday || dTime.DayOfWeek == DayOfWeek.Friday) {
			Achieve("ACHIEVEMENT_ID_WEEK_DAY");
		} else {
			Achieve("ACHIEVEMENT_ID_WEEKEND");
		}
		
		if (dTime.Hour >= 17 && dTime.Hour <= 23) Achieve("ACHIEVEMENT_ID_NIGHT_SKY");
		
		if (dTime.Hour >= 2 && dTime.Hour <= 6) Achieve("ACHIEVEMENT_ID_ALL_NIGHTER");
		
		if (dTime.DayOfWeek == DayOfWeek.Wednesday) Achieve("ACHIEVEMENT_ID_HAPPY_HUMP");
		if (dTime.DayOfWeek == DayOfWeek.Monday) Achieve("ACHIEVEMENT_ID_BLUE_MONDAY");
		if (dTime.DayOfWeek == DayOfWeek.Friday) Achieve("ACHIEVEMENT_ID_FRIDAY_TV");
		
		if (dTime.Day == 31 && dTime.Month== 10) Achieve("ACHIEVEMENT_ID_HALLOWEEN");
		if (dTime.Day == 25 && dTime.Month == 12) Achieve("ACHIEVEMENT_ID_DEAR_SANTA");
		if (dTime.Day == 1 && dTime.Month == 1) Achieve("ACHIEVEMENT_ID_NEW_YEAR");
		if (dTime.Day == 14 && dTime.Month == 12) Achieve("ACHIEVEMENT_ID_HAPPY_BDAY");
		if (dTime.Month == 7) Achieve("ACHIEVEMENT_ID_SUMMER");
		if (dTime.Day == 1) Achieve("ACHIEVEMENT_ID_FIRST_DAY_OF_MONTH");
		// DaysInMonth makes this match the real last day of each month, including February in leap
		// years.
		if (dTime.Day == DateTime.DaysInMonth(dTime.Year, dTime.Month)) Achieve("ACHIEVEMENT_ID_LAST_DAY_OF_MONTH");
		
		// sequence_count is a lifetime count of finished runs, raised by one on each Show.
		int seqCount = ObscuredPrefs.GetInt("sequence_count", 0);
		seqCount++;
		ObscuredPrefs.SetInt("sequence_count", seqCount);
		if (seqCount >= 50) Achieve("ACHIEVEMENT_ID_SEQUENCE_1");
		if (seqCount >= 100) Achieve("ACHIEVEMENT_ID_SEQUENCE_2");
		if (seqCount >= 300) Achieve("ACHIEVEMENT_ID_SEQUENCE_3");
		if (seqCount >= 500) Achieve("ACHIEVEMENT_ID_SEQUENCE_4");
		if (seqCount >= 1000) Achieve("ACHIEVEMENT_ID_SEQUENCE_5");
		if (seqCount >= 5000) Achieve("ACHIEVEMENT_ID_SEQUENCE_6");
		if (seqCount >= 10000) Achieve("ACHIEVEMENT_ID_SEQUENCE_7");
		if (seqCount >= 100000) Achieve("ACHIEVEMENT_ID_SEQUENCE_8");
		
		// Counts plays of the same song in a row. If the song matches the stored one the streak
		// goes up; otherwise it restarts at 1 for this song. The streak achievements fire only
		// when the count equals 2, 5, 10 or 50.
		if (ObscuredPrefs.GetString("last_sequence", string.Empty) == Game.instance.song.internalName) {
			int lastSeqCount = ObscuredPrefs.GetInt("last_sequence_count", 1);
			lastSeqCount++;
			ObscuredPrefs.SetInt("last_sequence_count", lastSeqCount);
			if (lastSeqCount == 2) Achieve("ACHIEVEMENT_ID_LAST_SEQ_SUPER_DOUBLE");
			if (lastSeqCount == 5) Achieve("ACHIEVEMENT_ID_LAST_SEQ_BEATLEMANIA");
			if (lastSeqCount == 10) Achieve("ACHIEVEMENT_ID_LAST_SEQ_WE_WILL");
			if (lastSeqCount == 50) Achieve("ACHIEVEMENT_ID_LAST_SEQ_DIVA");
		} else {
			ObscuredPrefs.SetString("last_sequence", Game.instance.song.internalName);
			ObscuredPrefs.SetInt("last_sequence_count", 1);
		}
		
		if (Game.instance.score == 0) Achieve("ACHIEVEMENT_ID_SCORE_ZERO");
		
		if (User.totalPoints >= 100000) Achieve("ACHIEVEMENT_ID_TOTAL_POINTS_1");
		if (User.totalPoints >= 250000) Achieve("ACHIEVEMENT_ID_TOTAL_POINTS_2");
		if (User.totalPoints >= 500000) Achieve("ACHIEVEMENT_ID_TOTAL_POINTS_3");
		if (User.totalPoints >= 1000000) Achieve("ACHIEVEMENT_ID_TOTAL_POINTS_4");
		if (User.totalPoints >= 25000000) Achieve("ACHIEVEMENT_ID_TOTAL_POINTS_5");
		if (User.totalPoints >= 50000000) Achieve("ACHIEVEMENT_ID_TOTAL_POINTS_6");
		if (User.totalPoints >= 100000000) Achieve("ACHIEVEMENT_ID_TOTAL_POINTS_7");
		if (User.totalPoints >= 500000000) Achieve("ACHIEVEMENT_ID_TOTAL_POINTS_8");
		if (User.totalPoints >= 1000000000) Achieve("ACHIEVEMENT_ID_TOTAL_POINTS_9");
		
		// Read before any update, so the challenger checks below compare against the best score as
		// it stood before this run.
		int previousHighscore;
		
		// Both branches do the same work on the chosen difficulty's own fields and keys. They
		// submit the score, store a new highscore or percentage only when it is beaten, and mark
		// the song as completed at 100.
		if (Game.instance.song.selectedDifficulty == Song.Difficulty.EASY) {
			lblEasy.gc.SetActive(true);
			lblHard.gc.SetActive(false);
			
			previousHighscore = Game.instance.song.highscoreEasy;
			
			GameServicesWrapper.SubmitScore(Game.instance.song, Game.instance.score,coins);
			if (Game.instance.score > Game.instance.song.highscoreEasy) {
				
				Game.instance.song.highscoreEasy = Game.instance.score;
				
				ObscuredPrefs.SetInt("highscore_easy_" + MenuManager.instance.game.song.internalName, Game.instance.score);
				
				if (!Game.instance.usedPowerUp) Achieve("ACHIEVEMENT_ID_HIGHSCORE");
			}
			
			if (MenuManager.instance.game.song.percentageEasy < percent) {
				MenuManager.instance.game.song.percentageEasy = percent;
				ObscuredPrefs.SetFloat("percentage_easy_" + MenuManager.instance.game.song.internalName, percent);
			}
			
			MenuManager.instance.game.song.percentageCompletedEasy = 100;
			ObscuredPrefs.SetFloat("percentage_completed_easy_" + MenuManager.instance.game.song.internalName, 100);
			
		
		} else {
			lblEasy.gc.SetActive(false);
			lblHard.gc.SetActive(true);
			
			previousHighscore = Game.instance.song.highscoreHard;
			
			GameServicesWrapper.SubmitScore(Game.instance.song, Game.instance.score,coins);
			if (Game.instance.score > Game.instance.song.highscoreHard) {
				
				Game.instance.song.highscoreHard = Game.instance.score;
				
				ObscuredPrefs.SetInt("highscore_hard_" + MenuManager.instance.game.song.internalName, Game.instance.score);
				
				if (!Game.instance.usedPowerUp) Achieve("ACHIEVEMENT_ID_HIGHSCORE");
				
			}
			
			if (MenuManager.instance.game.song.percentageHard < percent) {
				MenuManager.instance.game.song.percentageHard = percent;
				ObscuredPrefs.SetFloat("percentage_hard_" + MenuManager.instance.game.song.internalName, percent);
			}
			
			MenuManager.instance.game.song.percentageCompletedHard = 100;
			ObscuredPrefs.SetFloat("percentage_completed_hard_" + MenuManager.instance.game.song.internalName, 100);
			
		}
		
		if (Game.instance.score >= previousHighscore + 1000) Achieve("ACHIEVEMENT_ID_CHALLENGER_1000");
		if (Game.instance.score >= previousHighscore + 3000) Achieve("ACHIEVEMENT_ID_CHALLENGER_3000");
		if (Game.instance.score >= previousHighscore + 10000) Achieve("ACHIEVEMENT_ID_CHALLENGER_10000");
		if (Game.instance.score >= previousHighscore + 25000) Achieve("ACHIEVEMENT_ID_CHALLENGER_25000");
		
		// Sets got when the score's second leading digit is zero: temp is divided by 10 until two
		// digits remain, then the last of those is tested. 1050 goes to 105, then 10, and
		// qualifies; 1250 stops at 12 and does not; scores below 10 never qualify.
		int temp = Game.instance.score; bool got = false;
		while (temp >= 10) {
			if (temp/10 < 10 && temp%10 == 0) {
				got = true;
				break;
			}
			temp/=10;
		}
		
		if (got) Achieve("ACHIEVEMENT_ID_NEED_A");
		
		percentage.val = (int) Mathf.Floor(percent);
		// The decimals are the fractional part scaled to 0 to 99 and cut like the whole part; e.g.
		// 87.456 shows as 87 and 45.
		percentageDecimals.val = (int) Mathf.Floor((percent - Mathf.Floor(percent)) * 100);
		
		progress.value = percent/100;
		
		// Starts the two-step count-up animation. It reads coins and Game.instance.score, and both
		// are already final at this point.
		StartCoroutine(CoChangeVals());
		
		username1.text = User.name;
		score1.text = Game.instance.score.ToString();
		avatar1.Load(User.avatar, true, false);
		
		// Without an opponent, the second avatar, the versus mark and the winner mark are hidden.
		// The player's avatar is moved to the versus mark's horizontal position.
		if (Game.opponent == null) {
			avatar2.gc.SetActive(false);
			vs.gc.SetActive(false);
			avatar1.tc.position = new Vector3(this.vs.tc.position.x, avatar1.tc.position.y, 0);
			winner.gc.SetActive(false);
		} else {
			ScoreItem opponent = (ScoreItem)Game.opponent;
			avatar2.Load(opponent.avatar, false, false);
			username2.text = opponent.username;
			score2.text = opponent.score.ToString();
			
			// A loss moves the winner marker to x = -3.2. A tie hides it and grants the tie
			// achievement. Otherwise it keeps its placed position.
			if (Game.instance.score < opponent.score) {
				winner.tc.localPosition = new Vector3(-3.2f, winner.tc.localPosition.y, winner.tc.localPosition.z);
			}
			if (Game.instance.score == opponent.score) {
				winner.gc.SetActive(false);
				Achieve("ACHIEVEMENT_ID_TIE");
			}
			
		}
		
		// Writes all the ObscuredPrefs changes made above.
		ObscuredPrefs.Save();
		
	}
	
	/// <summary>
	/// One second after Show it plays a sound, sets the score's target to the bonus-inclusive total
	/// and drops combo to zero. A second later it restores the combo. If coins were earned, it sets
	/// the label text, adds the coins to User.coins and eases the label's scale toward one at a
	/// rate of 5 per second for as long as the coroutine lives.
	/// </summary>
	IEnumerator CoChangeVals() {
		
		yield return new WaitForSeconds(1f);
		
		SfxManager.Play(SfxType.SCORE_BONUS);
		score.val = Game.instance.score;
		combo.val = 0;
		
		yield return new WaitForSeconds(1f);
		
		combo.val = Game.instance.combo;
		combo.displayed = Game.instance.combo;
		
		SfxManager.Play(SfxType.AWARD_COINS);
		if (coins > 0) {
			lblCoins.txt.text = "You earned " + coins + " coins";
			User.coins += coins;
		
			while (true) {
			
				yield return null;
			
				lblCoins.tc.localScale = Vector3.Lerp(lblCoins.tc.localScale, Vector3.one, Time.deltaTime * 5);
		
			}
		}
		
	}
	
	public void Update() {
		
		// Stretches bg by the horizontal distance from this transform to rightCap.
		bg.tc.localScale = new Vector3((rightCap.tc.position.x - tc.position.x) / 20 * 100, 1, 1);
		
		// Moves the left bracket 0.8 units closer for each extra digit of the displayed
		// percentage: 4.2 for one digit, 3.4 for two and 2.6 for three.
		if (percentage.displayed < 10) {
			
			bracketLeft.tc.localPosition = new Vector3(4.2f, bracketLeft.tc.localPosition.y, 0);
			
		} else if (percentage.displayed < 100) {
		
			bracketLeft.tc.localPosition = new Vector3(3.4f, bracketLeft.tc.localPosition.y, 0);
		
		} else {
		
			bracketLeft.tc.localPosition = new Vector3(2.6f, bracketLeft.tc.localPosition.y, 0);
		
		}
		
		// Pulses each score digit between 14/16 and full scale.
		for (int i = 0; i < score.sprites.Length; i++) {
			score.sprites[i].tc.localScale = Vector3.one * (Mathf.Sin(Time.time * 10)/16 + 15f/16);
		}
		
		// The three max badges sway around x = 6.4 by up to 0.1 units.
		max.tc.localPosition = new Vector3(6.4f + Mathf.Sin(Time.time * 5) / 10, max.tc.localPosition.y, max.tc.localPosition.z);
		maxCombo.tc.localPosition = new Vector3(6.4f + Mathf.Sin(Time.time * 5) / 10, maxCombo.tc.localPosition.y, maxCombo.tc.localPosition.z);
		maxPercentage.tc.localPosition = new Vector3(6.4f + Mathf.Sin(Time.time * 5) / 10, maxPercentage.tc.localPosition.y, maxPercentage.tc.localPosition.z);
		
	}
	
}
