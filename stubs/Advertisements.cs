// Stand-in for Unity Ads (an ad service): no ad is fetched or shown. Show answers Failed before
// Initialize and Finished after it, as a test ad watched to the end; a test may set NextResult.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool initialized;
        public static ShowResult? NextResult;

        public static bool isSupported => Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;

        public static void Initialize(string gameId, bool testMode) { initialized = true; }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = initialized ? NextResult ?? ShowResult.Finished : ShowResult.Failed;
            NextResult = null;
            Debug.Log("[Unity Ads] " + placementId + ": " + result);
            options.resultCallback?.Invoke(result);
        }
    }
}
