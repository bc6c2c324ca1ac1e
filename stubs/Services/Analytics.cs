// Stand-in for the analytics and tracking services (DWATTHelper, DWATTLight, AppsFlyer, Playtomic, Facebook.Unity.FB): each prints what it is given.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class DWATTHelper
{
    public static void startStageEvent(string stage)
    {
        EngineHost.Log("analytics: stage start " + stage);
    }

    public static void endStageEvent(bool cleared, int value = 0)
    {
        EngineHost.Log(string.Format("analytics: stage end cleared={0} value={1}", cleared, value));
    }

    public static void logEvent(string category, params object[] values)
    {
        EngineHost.Log("analytics: " + category + " " + string.Join(" ", values));
    }
}

public static class DWATTLight
{
    public static void logEvent(string category, string action, string label)
    {
        EngineHost.Log(string.Format("analytics: {0} {1} {2}", category, action, label));
    }
}

public static class AppsFlyer
{
    /// <summary>
    /// Only prints the event, while the AppsFlyer SDK sends it on to AppsFlyer.
    /// </summary>
    public static void trackRichEvent(string eventName, Dictionary<string, string> values)
    {
        EngineHost.Log("appsflyer: " + eventName + " " + string.Join(" ", values.Select(pair => pair.Key + "=" + pair.Value)));
    }
}

public static class Playtomic
{
    public static void Initialize(string gameId, string privateKey, string apiUrl)
    {
        EngineHost.Log(string.Format("playtomic: {0} {1} {2}", gameId, privateKey, apiUrl));
    }
}

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Sets IsInitialized and calls onInitComplete before returning, while the Facebook SDK
        /// calls it only once its asynchronous setup has finished.
        /// </summary>
        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            EngineHost.Log("facebook: initialized");
            onInitComplete();
        }

        public static void ActivateApp()
        {
            EngineHost.Log("facebook: app activated");
        }
    }
}
