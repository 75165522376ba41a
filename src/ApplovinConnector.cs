/*
 * Connects the AppLovin SDK to the interstitial interface. Readiness is AppLovin's preloaded-ad
 * check, which always returns false in the editor, and each poll that finds no ad requests another
 * preload.
 */
using UnityEngine;

public class ApplovinConnector : IConnector {

    public ApplovinListener listener;

    public bool CanShow
    {
        get
        {
            if (Application.isEditor)
            {
                return false;
            }
            if (AppLovin.HasPreloadedInterstitial())
            {
                return true;
            }
            AppLovin.PreloadInterstitial();
            return false;
        }
    }

    public void Initialize()
    {
        // The GameObject name matches the name later given to SetUnityAdListener.
        listener = new GameObject("ApplovinListener").AddComponent<ApplovinListener>();
        AppLovin.InitializeSdk();
        AppLovin.PreloadInterstitial();
        AppLovin.SetUnityAdListener("ApplovinListener");
        AppLovin.PreloadInterstitial();
    }

    public void Show()
    {
        AppLovin.ShowInterstitial();
    } 
}
