// Stands in for the ad SDKs (AdMob, AppLovin, InMobi, Unity Ads): a request loads an ad at once
// (its "loaded" event arrives on the next frame); showing logs the ad and raises the SDK's events.
using System;
using UnityEngine;

public static class AdMob
{
	static bool loaded;
	public static event Action interstitialReceivedAdEvent;
	public static event Action<string> interstitialFailedToReceiveAdEvent;

	public static void requestInterstital(string adUnitId, string testDeviceId)
	{
		loaded = true;
		PluginCallbacks.Later(() => interstitialReceivedAdEvent?.Invoke());
	}

	public static void displayInterstital()
	{
		Debug.Log(loaded ? "AdMob: showing interstitial" : "AdMob: no interstitial loaded");
		loaded = false;
	}
}

public static class AppLovin
{
	static bool preloaded;
	static string listener;

	public static void InitializeSdk() { Debug.Log("AppLovin: initialized"); }
	public static void PreloadInterstitial() { preloaded = true; }
	public static bool HasPreloadedInterstitial() { return preloaded; }
	public static void SetUnityAdListener(string gameObjectName) { listener = gameObjectName; }

	public static void ShowInterstitial()
	{
		if (!preloaded)
		{
			Debug.Log("AppLovin: no interstitial loaded");
			return;
		}
		preloaded = false;
		Debug.Log("AppLovin: showing interstitial");
		GameObject go = listener == null ? null : GameObject.Find(listener);
		if (go == null) return;
		go.SendMessage("onAppLovinEventReceived", "DISPLAYEDINTER");
		go.SendMessage("onAppLovinEventReceived", "HIDDENINTER");
	}
}

public class InmobiAd
{
	static readonly InmobiAd instance = new InmobiAd();
	bool loaded;

	public static InmobiAd Instance() { return instance; }

	public void Init(string appId, bool enableLogging) { Debug.Log("InMobi: initialized"); }

	public void LoadInterstitialAd(bool autoShow)
	{
		loaded = true;
		PluginCallbacks.Later(InmobiAdAgent.RaiseReceive);
	}

	public void ShowInterstitialAd()
	{
		if (!loaded)
		{
			Debug.Log("InMobi: no interstitial loaded");
			return;
		}
		loaded = false;
		Debug.Log("InMobi: showing interstitial");
		InmobiAdAgent.RaiseDismiss();
	}
}

public class InmobiAdAgent
{
	public delegate void OnDismissScreenInterstitial_Delegate();
	public static event Action OnReceiveAdInterstitial;
	public static event Action<string> OnFailedToReceiveAdInterstitial;
	public static event OnDismissScreenInterstitial_Delegate OnDismissScreenInterstitial;

	internal static void RaiseReceive() { OnReceiveAdInterstitial?.Invoke(); }
	internal static void RaiseDismiss() { OnDismissScreenInterstitial?.Invoke(); }
}

namespace UnityEngine.Advertisements
{
	public class ShowOptions { }

	public static class Advertisement
	{
		static bool initialized;

		public static void Initialize(string appId, bool testMode) { initialized = true; }
		/// <summary>
		/// This stub ignores zoneId and answers true once Initialize has run, while Unity Ads
		/// answers whether an ad for that placement has loaded.
		/// </summary>
		public static bool isReady(string zoneId = null) { return initialized; }
		/// <summary>
		/// This stub only logs, and no result reaches any callback, because ShowOptions here has no
		/// resultCallback, unlike Unity's.
		/// </summary>
		public static void Show(string zoneId = null, ShowOptions options = null) { Debug.Log("Unity Ads: showing " + zoneId); }
	}
}
