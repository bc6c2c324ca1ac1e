// Stand-in for the sign-in services (PriveLio.Context.SocialPlatformBase, SocialInfoReporter, UnityEngine.Social, UnityEngine.SocialPlatforms.ILocalUser): sign-in succeeds and keeps what is reported.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace PriveLio.Context
{
    public static class SocialPlatformBase
    {
        internal static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        internal static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

        public static bool Authenticated { get; private set; }

        static SocialPlatformBase()
        {
            EngineHost.OnReset += () =>
            {
                Authenticated = false;
                scores.Clear();
                achievements.Clear();
            };
        }

        public static void Authenticate(Action<bool> callback)
        {
            if (!Authenticated)
            {
                Authenticated = true;
                EngineHost.Log("sign-in: signed in");
            }
            if (callback != null)
            {
                callback(true);
            }
        }

        public static void UnAuthenticate()
        {
            Authenticated = false;
            EngineHost.Log("sign-in: signed out");
        }

        /// <summary>
        /// The platform knows the boards and achievements by the game's own keys.
        /// </summary>
        public static string GetSocialKey(string key)
        {
            return key;
        }

        public static void ShowAchievementsUI()
        {
            EngineHost.Log(string.Format("sign-in: {0} achievements", achievements.Count));
            foreach (KeyValuePair<string, double> achievement in achievements)
            {
                EngineHost.Log(string.Format("  {0} {1}%", achievement.Key, achievement.Value));
            }
        }

        public static void ShowLeaderboardUI()
        {
            EngineHost.Log(string.Format("sign-in: {0} leaderboards", scores.Count));
            foreach (KeyValuePair<string, long> score in scores)
            {
                EngineHost.Log(string.Format("  {0} {1}", score.Key, score.Value));
            }
        }
    }
}

/// <summary>
/// Keeps achievement progress until it is synced to the signed-in platform.
/// </summary>
public static class SocialInfoReporter
{
    static readonly Dictionary<string, double> progress = new Dictionary<string, double>();

    static SocialInfoReporter()
    {
        EngineHost.OnReset += progress.Clear;
    }

    public static void ReportProgress(double percent, string key, Action<bool> callback)
    {
        progress[key] = percent;
        callback(true);
    }

    public static void SyncAchievements()
    {
        if (!PriveLio.Context.SocialPlatformBase.Authenticated)
        {
            return;
        }
        foreach (KeyValuePair<string, double> achievement in progress)
        {
            PriveLio.Context.SocialPlatformBase.achievements[achievement.Key] = achievement.Value;
        }
        EngineHost.Log(string.Format("sign-in: {0} achievements synced", progress.Count));
        progress.Clear();
    }

    public static void SyncLeaderBoard()
    {
        EngineHost.Log(string.Format("sign-in: {0} leaderboards synced", PriveLio.Context.SocialPlatformBase.scores.Count));
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ILocalUser localUser { get; } = new LocalUser();

        /// <summary>
        /// A board keeps the best score reported to it while signed in.
        /// </summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool signedIn = PriveLio.Context.SocialPlatformBase.Authenticated;
            if (signedIn)
            {
                long best;
                PriveLio.Context.SocialPlatformBase.scores.TryGetValue(board, out best);
                PriveLio.Context.SocialPlatformBase.scores[board] = Math.Max(best, score);
                EngineHost.Log(string.Format("sign-in: score {0} reported to {1}", score, board));
            }
            callback(signedIn);
        }

        class LocalUser : ILocalUser
        {
            public bool authenticated
            {
                get { return PriveLio.Context.SocialPlatformBase.Authenticated; }
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Unity's ILocalUser also carries sign-in, friends and profile members; this stub has only
    /// authenticated.
    /// </summary>
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}
