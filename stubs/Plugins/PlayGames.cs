// Stands in for the Play Games Services plug-in: sign-in succeeds for PlayGameServices.account
// (set by the start or a test) and fails when none is set; the rest logs.
using System;
using UnityEngine;

public enum GPGToastPlacement { BOTTOM_CENTER }

public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;

	internal static void Raise(string account)
	{
		if (account != null) authenticationSucceededEvent?.Invoke(account);
		else authenticationFailedEvent?.Invoke("sign-in cancelled");
	}
}

public static class PlayGameServices
{
	public static string account;
	static bool signedIn;

	public static void authenticate()
	{
		signedIn = account != null;
		GPGManager.Raise(account);
	}

	public static bool isSignedIn() { return signedIn; }
	public static void setWelcomeBackToastSettings(GPGToastPlacement placement, int offset) { Debug.Log("Play Games: welcome-back toast at " + placement); }
	public static void submitScore(string leaderboardId, long score, string tag) { Debug.Log("Play Games: score " + score + " to " + leaderboardId); }
	public static void showLeaderboard(string leaderboardId) { Debug.Log("Play Games: leaderboard " + leaderboardId); }
	public static void unlockAchievement(string achievementId, bool showsCompletionNotification) { Debug.Log("Play Games: achievement " + achievementId); }
}
