// Stand-in for Unity Ads (UnityEngine.Advertisements). There is no ad service here: ads are not
// supported and never ready, and Show shows nothing.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public bool pause { get; set; }
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported { get { return false; } }
        public static bool allowPrecache { get; set; }
        public static void Initialize(string appId, bool testMode) { }
        public static bool isReady() { return false; }
        public static bool isReady(string zoneId) { return false; }
        public static void Show(string zoneId, ShowOptions options) { }
    }
}
