/*
 * Wraps Unity Ads for the interstitial manager: readiness comes from Advertisement.isReady, and
 * Show plays the default video-and-picture zone.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsConnector : IConnector
{
    public bool CanShow
    {
        get
        {
            return Advertisement.isReady(null);
        }
    }

    public void Initialize()
    {
        Advertisement.Initialize("UNITY_ADS_GAME_ID", false);
    }

    public void Show()
    {
        Advertisement.Show("defaultVideoAndPictureZone", new ShowOptions());
    }
}
