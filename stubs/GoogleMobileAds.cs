// Stand-in for Google Mobile Ads (an ad service): an interstitial "loads" once MobileAds is
// initialized; Show prints that it showed, then the player closes it and OnAdClosed is raised.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        internal static bool initialized;

        public static void Initialize(string appId) { initialized = true; }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        readonly string ad_unit_id;
        bool loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { ad_unit_id = adUnitId; }

        public void LoadAd(AdRequest request) { loaded = MobileAds.initialized; }
        public bool IsLoaded() => loaded;
        public void Destroy() { loaded = false; }

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Debug.Log("[Google Mobile Ads] interstitial shown: " + ad_unit_id);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
