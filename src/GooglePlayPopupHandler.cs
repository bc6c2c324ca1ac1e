/*
 * Manages a sign-in popup for the social platform whose buttons follow the sign-in state. Before
 * achievements or the leaderboard are opened, it pushes locally stored progress to the platform:
 * the high score, star total, line-clear flags and consecutive-day count, all read from
 * PlayerPrefs. When not signed in, those buttons authenticate first with the scene locked, and the
 * report, sync and show steps run only on success. Each achievement is submitted once, tracked by
 * a per-key PlayerPrefs flag that is set only after the platform confirms the report.
 */
using UnityEngine;
using PriveLio;
using Context = PriveLio.Context;
using UnityEngine.SocialPlatforms;
using Data;

public class GooglePlayPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    #region Inspector Members

    [SerializeField] Camera cam;
    [SerializeField] GameObject curtain;

    [SerializeField] GameObject signIn;
    [SerializeField] GameObject signOut;
    [SerializeField] GameObject achievement;
    [SerializeField] GameObject achievementOff;
    [SerializeField] GameObject Leaderboard;
    [SerializeField] GameObject LeaderboardOff;
    #endregion

    static System.Action<bool> s_authCB;

    public GooglePlayPopupHandler()
    {

    }

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        SetGooglePlayBtn();
    }

    public void OnLeavePopup()
    {

    }

    /// <summary>
    /// The signed-in layout needs both network reachability and Social.localUser.authenticated, so
    /// a signed-in player who is offline sees the signed-out layout. Each pair of objects is set to
    /// opposite states, so exactly one object of each pair is active.
    /// </summary>
    void SetGooglePlayBtn()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable && Social.localUser.authenticated)
        {
            signIn.SetActive(false);
            signOut.SetActive(true);
            achievement.SetActive(true);
            achievementOff.SetActive(false);
            Leaderboard.SetActive(true);
            LeaderboardOff.SetActive(false);
        }
        else
        {
            signIn.SetActive(true);
            signOut.SetActive(false);
            achievement.SetActive(false);
            achievementOff.SetActive(true);

            Leaderboard.SetActive(false);
            LeaderboardOff.SetActive(true);
        }
    }

    #region escape callback
    void OnEscape()
    {
        Scene.ClosePopup("GooglePlayPopup", false);
    }
    #endregion

    #region button callback
    void OnClickClose()
    {
        Scene.ClosePopup("GooglePlayPopup", true);
    }

    /// <summary>
    /// When offline, the click only plays a sound. Otherwise the scene stays locked until the
    /// authenticate callback, which unlocks it and refreshes the buttons whether or not sign-in
    /// succeeded.
    /// </summary>
    void OnClickSignIn()
    {
        BMSoundHelper.Play("button", false);

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        Scene.Lock(true, "");
        Context.SocialPlatformBase.Authenticate((bool success) =>
        {
            Scene.Unlock();

            SetGooglePlayBtn();
        });
    }

    void OnClickSignOut()
    {
        BMSoundHelper.Play("button", false);

        // UnAuthenticate takes no callback, so the buttons are refreshed right away.
        Context.SocialPlatformBase.UnAuthenticate();
        SetGooglePlayBtn();
    }

    void OnClickAchievement()
    {
        BMSoundHelper.Play("button", false);
        DWATTHelper.logEvent("Ahievement", new object[] { "Click", "GooglePlayPopup" });

        // Local achievements are reported and synced before the achievements UI opens, so the
        // platform shows the latest progress.
        if (Context.SocialPlatformBase.Authenticated == true)
        {
            ReportAchievement();
            SocialInfoReporter.SyncAchievements();
            Context.SocialPlatformBase.ShowAchievementsUI();
        }
        else
        {
            Scene.Lock("Loading");

            Context.SocialPlatformBase.Authenticate((bool success) =>
            {
                Scene.Unlock();
                SetGooglePlayBtn();

                if (success == true)
                {
                    ReportAchievement();
                    SocialInfoReporter.SyncAchievements();
                    Context.SocialPlatformBase.ShowAchievementsUI();
                    Context.SocialPlatformBase.Authenticate(null);
                }
                else
                {
                    Debug.LogWarning("SocialInit Fail");
                }
            });
        }
    }

    void OnClickLeaderboard()
    {
        BMSoundHelper.Play("button", false);
        DWATTHelper.logEvent("Leaderboard", new object[] { "Click", "GooglePlayPopup" });

        // Same order as the achievement path: report the score, sync, then open the UI, with
        // authentication first when needed.
        if (Context.SocialPlatformBase.Authenticated == true)
        {
            ReportLeaderboard();
            SocialInfoReporter.SyncLeaderBoard();
            Context.SocialPlatformBase.ShowLeaderboardUI();
        }
        else
        {
            Scene.Lock("Loading");

            Context.SocialPlatformBase.Authenticate((bool success) =>
            {
                Scene.Unlock();
                SetGooglePlayBtn();

                if (success == true)
                {
                    ReportLeaderboard();
                    SocialInfoReporter.SyncLeaderBoard();
                    Context.SocialPlatformBase.ShowLeaderboardUI();
                    Context.SocialPlatformBase.Authenticate(null);
                }
                else
                {
                    Debug.LogWarning("SocialInit Fail");
                }
            });
        }
    }

    /// <summary>
    /// Submits the stored high score, 0 if none is saved, under the platform key that GetSocialKey
    /// maps from the readable key; the result callback ignores success.
    /// </summary>
    void ReportLeaderboard()
    {
        int highScore = PlayerPrefs.GetInt("HIGHSCORE_AMOUNT", 0);
        string leaderBoardKey = "com.privelio.ap.blockpuzzlestarfinder.highscore";

        Social.ReportScore(highScore, Context.SocialPlatformBase.GetSocialKey(leaderBoardKey), (bool success) =>
        {
        });
    }
    
    /// <summary>
    /// The four categories are independent: each reads its own PlayerPrefs value, and an early
    /// return inside one does not stop the others.
    /// </summary>
    void ReportAchievement()
    {
        // score
        ReportScoreAchievement();

        // star
        ReportStarAchievement();

        // remove line
        ReportRemoveLineAchievement();

        // play
        ReportPlayAchievement();
    }

    /// <summary>
    /// Thresholds ascend, and the first unmet one returns, so every achievement at or below the
    /// high score is reported. For example, 3500 reports rookie, risingstar, mania and superstar,
    /// then returns at the 5000 check.
    /// </summary>
    void ReportScoreAchievement()
    {
        int highScore = PlayerPrefs.GetInt("HIGHSCORE_AMOUNT", 0);

        if (highScore >= 500)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.rookie");
        }
        else
        {
            return;
        }
        if (highScore >= 700)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.risingstar");
        }
        else
        {
            return;
        }
        if (highScore >= 1000)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.mania");
        }
        else
        {
            return;
        }
        if (highScore >= 3000)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.superstar");
        }
        else
        {
            return;
        }
        if (highScore >= 5000)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.expert");
        }
        else
        {
            return;
        }
        if (highScore >= 10000)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.master");
        }
        else
        {
            return;
        }
        if (highScore >= 50000)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.worldrecord");
        }
        else
        {
            return;
        }
        if (highScore >= 100000)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.godofpuzzle");
        }
    }

    /// <summary>
    /// Same ascending pattern on the lifetime star total; for example, 600 stars reports the first
    /// three and stops at 1000.
    /// </summary>
    void ReportStarAchievement()
    {
        int totalStarCount = PlayerPrefs.GetInt("TOTAL_GAINED_STAR", 0);

        if (totalStarCount >= 50)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.twinklelittlestar");
        }
        else
        {
            return;
        }
        if (totalStarCount >= 300)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.shootingstar");
        }
        else
        {
            return;
        }
        if (totalStarCount >= 500)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.starcollector");
        }
        else
        {
            return;
        }
        if (totalStarCount >= 1000)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.starfinder");
        }
        else
        {
            return;
        }
        if (totalStarCount >= 3000)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.starrynight");
        }
    }

    /// <summary>
    /// Unlike the other categories, these flags are checked separately rather than chained, and
    /// each must equal exactly 1 to report.
    /// </summary>
    void ReportRemoveLineAchievement()
    {
        var removeLine = 0;

        removeLine = PlayerPrefs.GetInt("remove_2line", 0);
        if (removeLine == 1)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.beginnersluck");
        }

        removeLine = PlayerPrefs.GetInt("remove_3line", 0);
        if (removeLine == 1)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.lucky");
        }

        removeLine = PlayerPrefs.GetInt("remove_4line", 0);
        if (removeLine == 1)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.specialist");
        }

        removeLine = PlayerPrefs.GetInt("remove_5line", 0);
        if (removeLine == 1)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.champion");
        }

        removeLine = PlayerPrefs.GetInt("remove_6line", 0);
        if (removeLine == 1)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.missionimpossible");
        }
    }

    /// <summary>
    /// The day count is the streak kept by PlaySceneHandler.CheckContinuousRetern; for example, 6
    /// reports promising, blocklover and blockholic, then returns at 7.
    /// </summary>
    void ReportPlayAchievement()
    {
        int dayCount = PlayerPrefs.GetInt("continuous_return_day", 0);

        if (dayCount >= 2)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.promising");
        }
        else
        {
            return;
        }

        if (dayCount >= 3)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.blocklover");
        }
        else
        {
            return;
        }

        if (dayCount >= 5)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.blockholic");
        }
        else
        {
            return;
        }
        if (dayCount >= 7)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.dontstopmenow");
        }
        else
        {
            return;
        }
        if (dayCount >= 10)
        {
            ReportProgress("com.privelio.ap.blockpuzzlestarfinder.achievement.longrun");
        }

    }

    /// <summary>
    /// Submits 100 percent progress only while the is_achieved_ flag for the key is 0. A failed
    /// report leaves the flag unset, so it is retried on the next click. The flag is written only
    /// inside the callback, so clicks before it arrives can send the same report again.
    /// </summary>
    void ReportProgress(string key)
    {
        string prefixKey = "is_achieved_" + key;

        if (PlayerPrefs.GetInt(prefixKey, 0) == 0)
        {
            SocialInfoReporter.ReportProgress(100, Context.SocialPlatformBase.GetSocialKey(key), (bool success) =>
            {
                if (success)
                {
                    PlayerPrefs.SetInt(prefixKey, 1);
                    PlayerPrefs.Save();
                }
            });
        }
    }

    #endregion
}
