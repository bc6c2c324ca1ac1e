// Stand-in for the ad services (PriveLio.Context.AdManager, AdManagerV3, ResumeAdManager): a video is watched while ads run, and takes the app to the background and back; a banner while they run.
using System;
using UnityEngine;

namespace PriveLio.Context
{
    public static class AdManager
    {
        public static event Action<AdManagerV3.AdType> OnPrevShow;

        internal static bool IsRunning { get; private set; }

        static AdManager()
        {
            EngineHost.OnReset += () => IsRunning = false;
        }

        public static void Run()
        {
            IsRunning = true;
            EngineHost.Log("ads: running");
        }

        public static void Stop()
        {
            IsRunning = false;
            EngineHost.Log("ads: stopped");
        }

        public static void SkipInterstitial(int seconds)
        {
            EngineHost.Log(string.Format("ads: no interstitial for {0} s", seconds));
        }

        public static bool IsPossibleToShowVideo()
        {
            return IsRunning;
        }

        /// <summary>
        /// Plays the video to its end and reports it watched; with ads stopped there is none to watch.
        /// The full-screen video takes the app to the background and back, as on a device.
        /// </summary>
        public static void ShowVideo(string placement, Action<bool> callback, int option = 0)
        {
            if (!IsRunning)
            {
                EngineHost.Log("ads: no video for " + placement);
                callback(false);
                return;
            }
            if (OnPrevShow != null)
            {
                OnPrevShow(AdManagerV3.AdType.VIDEO);
            }
            EngineHost.Pause();
            EngineHost.Log("ads: video " + placement + " watched");
            EngineHost.Resume();
            callback(true);
        }
    }
}

public static class AdManagerV3
{
    public enum AdType
    {
        INTERSTITIAL,
        VIDEO
    }

    /// <summary>
    /// A standard banner is 50 density-independent pixels high, shown only while ads run.
    /// </summary>
    public static int GetBannerHeightInPixel()
    {
        return PriveLio.Context.AdManager.IsRunning ? Mathf.RoundToInt(50f * Screen.dpi / 160f) : 0;
    }
}

public static class ResumeAdManager
{
    public static void Initialize(GameObject owner, string adUnitId)
    {
        EngineHost.Log("ads: resume ads on with unit " + adUnitId);
    }

    public static void DeInitialize(GameObject owner)
    {
        EngineHost.Log("ads: resume ads off");
    }
}
