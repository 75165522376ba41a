using UnityEngine;

/// <summary>
/// Connector for AdMob. After a failed load, the next CanShow check asks for a new ad once; it does
/// not retry in a loop.
/// </summary>
public class AdmobConnector : IConnector
{
    private bool loaded;
    private bool failed;

    public bool CanShow
    {
        get
        {
            if (!loaded && failed)
            {
                failed = false;
                AdMob.requestInterstital("ADMOB_INTERSTITIAL_UNIT_ID_1", "ADMOB_INTERSTITIAL_UNIT_ID_2");
            }
            return loaded;
        }
    }

    public void Initialize()
    {
        AdMob.requestInterstital("ADMOB_INTERSTITIAL_UNIT_ID_1", "ADMOB_INTERSTITIAL_UNIT_ID_2");
        // Handlers are added on every call, so Initialize must run only once per connector.
        AdMob.interstitialFailedToReceiveAdEvent += delegate(string obj)
        {
            loaded = false;
            failed = true;
        };
        AdMob.interstitialReceivedAdEvent += delegate()
        {
            loaded = true;
            failed = false;
        };

    }

    public void Show()
    {
        AdMob.displayInterstital();
        // Marked not loaded right after showing, so the same ad is not shown twice; the next one is
        // asked for at once.
        loaded = false;
        AdMob.requestInterstital("ADMOB_INTERSTITIAL_UNIT_ID_1", "ADMOB_INTERSTITIAL_UNIT_ID_2");
    }
}
