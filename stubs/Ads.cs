// Plain stand-ins for the two ad services, with no network: Unity Ads' rewarded video, which always
// plays to the end, and AdMob's banner and interstitial, which is used up when shown until it is
// loaded again. What they show is a line "[ad] ..." on standard output.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool initialized;

        public static bool isShowing => false;

        public static void Initialize(string gameId, bool testMode)
        {
            initialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return initialized;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.WriteLine("[ad] rewarded video");
            showOptions.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

namespace admob
{
    public enum AdSize
    {
        Banner
    }

    public enum AdPosition
    {
        BOTTOM_CENTER
    }

    public class Admob
    {
        static Admob instance;
        bool interstitialLoaded;

        public static Admob Instance()
        {
            return instance ??= new Admob();
        }

        public void initAdmob(string bannerId, string interstitialId)
        {
        }

        public void setTesting(bool testing)
        {
        }

        public void loadInterstitial()
        {
            interstitialLoaded = true;
        }

        public bool isInterstitialReady()
        {
            return interstitialLoaded;
        }

        public void showInterstitial()
        {
            Console.WriteLine("[ad] interstitial");
            interstitialLoaded = false;
        }

        public void showBannerRelative(AdSize size, AdPosition position, int marginY, string instanceName)
        {
            Console.WriteLine("[ad] banner " + size + " at " + position);
        }
    }
}
