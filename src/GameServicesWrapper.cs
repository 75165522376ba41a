/*
 * Sends scores and achievements to the game server, and mirrors them to Play Games when the player
 * is signed in. Init sets up the welcome toast and the sign-in logging, then starts
 * authentication.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class GameServicesWrapper {

	public static void SubmitScore(Song song, int score, int coins)
	{
		// Any difficulty other than EASY is sent as "hard". Both server calls ignore the reply.
		Http.Request(Settings.server + "?action=submit_score&session_id="+User.session+"&song="+song.internalName.Replace(" ", "%20")+"&score="+score+"&difficulty="+(song.selectedDifficulty==Song.Difficulty.EASY?"easy":"hard")+"&coins="+coins,
		             delegate(Dictionary<string, object> result, string[] errors) {
			return;
		}, 3, true, true, true);
		if(PlayGameServices.isSignedIn())
		{
			// The leaderboard receives the user's total points rather than this song's score.
			PlayGameServices.submitScore(Settings.leaderboard, User.totalPoints, string.Empty);
		}
	}

	public static void ShowLeaderboards()
	{
		PlayGameServices.showLeaderboard(Settings.leaderboard);
	}


	/// <summary>
	/// Acts only the first time a code is seen. It records the code locally and persists it, shows
	/// the award after the given delay, and reports it to the server and, when signed in, to Play
	/// Games. It returns true only in that case.
	/// </summary>
	public static bool ReportAchievement(string code, float delay = 0)
	{
		if(!User.achievements.Contains(code))
		{
			User.achievements.Add(code);
			User.StoreValues();
			MenuManager.instance.StartCoroutine(MenuManager.instance.CoShowAward(code, delay));
			Http.Request(Settings.server + "?action=report_achievement&session_id="+User.session+"&code=" + code,
			             delegate(Dictionary<string, object> result, string[] errors) {
				return;
			}, 3, true, true, true);

		if(PlayGameServices.isSignedIn())
		{
			PlayGameServices.unlockAchievement(code, true);
		}
			
			
			return true;
		}
		return false;
	}


	public static void Init()
	{
		PlayGameServices.setWelcomeBackToastSettings(GPGToastPlacement.BOTTOM_CENTER, 0);
		GPGManager.authenticationSucceededEvent += delegate(string obj) {
			Debug.Log("GP success");
		};
		GPGManager.authenticationFailedEvent += delegate(string obj) {
			Debug.Log("GP failed " + obj);
			Debug.Log(obj);
		};

		PlayGameServices.authenticate();
	}

	static void OnAchievementsLoaded()
	{

	}
}
