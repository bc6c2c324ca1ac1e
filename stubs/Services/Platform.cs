// Stand-in for the device and platform services (PriveLio.NativeInterface, PriveLio.Platform, PriveLio.Context.BMPlatform, BMGDPR, BMTerms).
using System;
using System.Reflection;
using UnityEngine;

namespace PriveLio
{
    public static class Platform
    {
        /// <summary>
        /// The first run is the one that finds no mark of an earlier run in the player's settings.
        /// </summary>
        public static void Init()
        {
            Context.BMPlatform.isFirstRun = !PlayerPrefs.HasKey("Platform.installed");
            PlayerPrefs.SetInt("Platform.installed", 1);
        }

        public static bool IsGDPRAgreed
        {
            get { return PlayerPrefs.GetInt("Platform.gdprAgreed", 0) == 1; }
            internal set { PlayerPrefs.SetInt("Platform.gdprAgreed", value ? 1 : 0); }
        }
    }

    public static class NativeInterface
    {
        public static string GetBundleVersion()
        {
            return (Assembly.GetEntryAssembly() ?? typeof(NativeInterface).Assembly).GetName().Version.ToString(3);
        }

        public static void ShowShare(string title, string text, Texture2D image, Action<bool> callback)
        {
            bool opaque = Array.TrueForAll(image.GetPixels(), pixel => pixel.a >= 1f);
            EngineHost.Log(string.Format("share: {0} | {1} | image {2}x{3}{4}", title, text, image.width, image.height, opaque ? " opaque" : " see-through"));
            if (callback != null)
            {
                callback(true);
            }
        }
    }
}

namespace PriveLio.Context
{
    public static class BMPlatform
    {
        public static string appID = "BlockPuzzle";

        public static bool isFirstRun { get; internal set; }
    }
}

public static class BMGDPR
{
    /// <summary>
    /// Set BLOCKPUZZLE_EU=1 to play as a player in the EU.
    /// </summary>
    public static bool IsEU()
    {
        return Environment.GetEnvironmentVariable("BLOCKPUZZLE_EU") == "1";
    }

    /// <summary>
    /// The consent dialog is answered with an agreement, which is kept.
    /// </summary>
    public static void ShowGDPR(GameObject parent, Action<bool> callback)
    {
        EngineHost.Log("gdpr: consent shown and agreed");
        PriveLio.Platform.IsGDPRAgreed = true;
        callback(true);
    }
}

public static class BMTerms
{
    public static bool IsTermsAgree()
    {
        return PlayerPrefs.GetInt("BMTerms.agreed", 0) == 1;
    }

    /// <summary>
    /// The terms are shown and agreed to, which is kept.
    /// </summary>
    public static void ShowTerms()
    {
        EngineHost.Log("terms: shown and agreed");
        PlayerPrefs.SetInt("BMTerms.agreed", 1);
    }
}
