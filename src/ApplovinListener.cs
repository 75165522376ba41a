/*
 * Freezes game time while an AppLovin interstitial shows, restoring it and preloading another once
 * hidden.
 */
using UnityEngine;

public class ApplovinListener : BaseClass {
	
	void Awake()
	{
		DontDestroyOnLoad(gc);
	}
	
	private void onAppLovinEventReceived(string ev)
	{
		if (ev == "DISPLAYEDINTER")
		{
			Time.timeScale = 0;
		}
		if (ev == "HIDDENINTER")
		{
			Time.timeScale = 1;
			AppLovin.PreloadInterstitial();
		}
	}

}
