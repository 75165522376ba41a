// Stands in for the Twitter plug-in (TwitterSNS, TwitterSNSAgent, TwitterUserInfo): login succeeds
// for TwitterSNS.account (set by the start or a test) and fails when none is set; posting logs.
using System;
using UnityEngine;

public class TwitterUserInfo
{
	public string id;
	public string screenName;
}

public static class TwitterSNSAgent
{
	public static event Action OnUserLoggedIn;
	public static event Action<string> OnUserFailedToLogIn;
	public static event Action OnUserLoggedOut;
	public static event Action<TwitterUserInfo> OnUserInfoArrived;
	public static event Action<string> OnFailedToGetUserInfo;

	internal static void RaiseLogin(TwitterUserInfo account)
	{
		if (account == null)
		{
			OnUserFailedToLogIn?.Invoke("login cancelled");
			return;
		}
		OnUserLoggedIn?.Invoke();
		OnUserInfoArrived?.Invoke(account);
	}

	internal static void RaiseLogout() { OnUserLoggedOut?.Invoke(); }
}

public class TwitterSNS
{
	public static TwitterUserInfo account;
	static readonly TwitterSNS instance = new TwitterSNS();
	bool loggedIn;

	public static TwitterSNS Instance() { return instance; }

	public void Login()
	{
		loggedIn = account != null;
		TwitterSNSAgent.RaiseLogin(account);
	}

	public void Logout()
	{
		loggedIn = false;
		TwitterSNSAgent.RaiseLogout();
	}

	public bool IsUserLoggedIn() { return loggedIn; }
	public void PostMessage(string message, string link = null) { Debug.Log("Twitter: post \"" + message + "\"" + (link == null ? "" : " " + link)); }
	public void PostScreenShot(string description) { Debug.Log("Twitter: post screenshot \"" + description + "\""); }
	public void PostImage(byte[] image, string description) { Debug.Log("Twitter: post image (" + (image == null ? 0 : image.Length) + " bytes) \"" + description + "\""); }
	public void FollowUser(string screenName) { Debug.Log("Twitter: follow " + screenName); }
}
