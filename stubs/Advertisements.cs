// Stand-in for the ad service library (UnityEngine.Advertisements): ready once initialised; every ad
// shown reports Finished to its callback.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; internal set; }
        public static void Initialize(string gameId) { isInitialized = true; }
        public static bool IsReady(string placementId) { return isInitialized; }
        public static void Show() { }
        public static void Show(string placementId, ShowOptions options) { options.resultCallback?.Invoke(ShowResult.Finished); }
    }
}
