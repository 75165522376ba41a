/*
 * Tracks InMobi interstitial state through SDK events. A received ad sets loaded, a failure sets
 * failed, and dismissing an ad clears both and loads the next one.
 */
using UnityEngine;

public class InMobiConnector : IConnector
{
    private bool loaded;
    private bool failed;
    
    public bool CanShow
    {
        get
        {
            // A failure is retried only when polled. Clearing failed first means one new load per
            // failure until an event reports again.
            if (!loaded && failed)
            {
                failed = false;
                InmobiAd.Instance().LoadInterstitialAd(true);
            }
            return loaded;
        }
    }

    public void Initialize()
    {
        InmobiAd.Instance().Init("INMOBI_APP_ID", false);
        InmobiAd.Instance().LoadInterstitialAd(true);

        InmobiAdAgent.OnReceiveAdInterstitial += delegate()
        {
            Debug.Log("*** inmobi loaded");
            loaded = true;
        };
        InmobiAdAgent.OnFailedToReceiveAdInterstitial += delegate(string err)
        {
            Debug.Log("*** inmobi failed");
            failed = true;
            loaded = false;
        };
        InmobiAdAgent.OnDismissScreenInterstitial += delegate()
        {
            loaded = false;
            failed = false;
            InmobiAd.Instance().LoadInterstitialAd(true);
        };
    }

    public void Show()
    {
        InmobiAd.Instance().ShowInterstitialAd();
        // Cleared at once so the same ad is not reported as showable again.
        loaded = false;
    }
}
