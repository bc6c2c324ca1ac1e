using System.Linq;
using System.Reflection;
using Data;
using PriveLio.Context;
using PriveLio.Quest;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>
/// Sets up a saved game that the start restores, and finds and taps parts of the live game.
/// </summary>
static class Game
{
    /// <summary>Only the 1-tile block fits, on any free cell, and it clears no line.</summary>
    public static readonly int[] OneMove = { 0, 2, 2 };
    /// <summary>Nothing fits: the game is over as soon as it is restored.</summary>
    public static readonly int[] NoMove = { 1, 2, 37 };

    /// <summary>
    /// Boots on a new PlayerPrefs file holding a game after the tutorial: every other cell taken
    /// (no two free cells side by side), the tray and the score given. More settings may be set on
    /// PlayerPrefs before Host.Start.
    /// </summary>
    public static string Saved(int score, int[] tray, bool continued = false)
    {
        return Saved(new InstantSave
        {
            saveCurrentScore = score, saveBoardSize = new[] { 8, 8 }, saveDrawedBlockCount = 0, savePlayedSec = 30, setNumber = 1, didContinued = continued,
            saveBoardState = Enumerable.Range(0, 64).Select(i => (i / 8 + i % 8) % 2 == 0 ? new[] { 1, 0, 0, 0 } : new[] { 1, 3, 1, 0 }).ToArray(),
            saveBlockManagerState = tray.Select(t => new[] { t, 0 }).ToArray()
        });
    }

    /// <summary>
    /// Boots on a new PlayerPrefs file holding the game given, after the tutorial; returns the file.
    /// </summary>
    public static string Saved(InstantSave game)
    {
        string prefs = Host.Boot();
        PlayerPrefs.SetInt("FINISH_TUTORIAL", 1);
        PlayerPrefs.SetString("InstantSaveMigration", "true");
        SaveInstantData.SerializeGame(game);
        return prefs;
    }

    /// <summary>
    /// Taps the button given, found through what holds it (a quest item's Video), where the start's
    /// press NAME N would need its place among the buttons of that name.
    /// </summary>
    public static void Tap(GameObject button)
    {
        Vector3 at = Camera.main.WorldToScreenPoint(button.GetComponent<BoxCollider>().bounds.center);
        EngineHost.SetMouse(at, true);
        EngineHost.Step(2);
        EngineHost.SetMouse(at, false);
        EngineHost.Step(30);
    }

    /// <summary>The item of the quest in the open quest list.</summary>
    public static QuestItem Item(string id)
    {
        FieldInfo quest = typeof(QuestItem).GetField("bJQuest", BindingFlags.NonPublic | BindingFlags.Instance);
        return Object.FindObjectsOfType<QuestItem>().First(i => ((BJQuest)quest.GetValue(i)).ID == id);
    }

    /// <summary>The quest of the ID.</summary>
    public static BJQuest Quest(string id)
    {
        return (BJQuest)QuestManager.Quests.Single(q => q.ID == id);
    }

    public static BlockJam Jam
    {
        get { return Object.FindObjectOfType<BlockJam>(); }
    }

    public static string Top
    {
        get { return Scene.OpenPopups.LastOrDefault(); }
    }
}

public class PopupTests
{
    [Fact]
    public void GameOverGraysTheBoardShowsTheResultStoresAndReportsTheBestAndRetryStartsAgain()
    {
        string prefs = Game.Saved(50, Game.OneMove);
        PlayerPrefs.SetInt("HIGHSCORE_AMOUNT", 40);
        PlayerPrefs.SetInt("PLAYED_GAME_COUNT", 3);
        Host.Start(prefs, "press Pause", "press GooglePlay", "press SignIn", "press Close", "press Resume", "drag 0 0 0", "wait 6");

        Assert.Equal(BlockJam.GAME_STATE.OVER, Game.Jam.GameState);
        Assert.All(Game.Jam.board.Tiles.Where(t => t.HasBlock), t => Assert.Equal("block_gray", t.block.spriteName));
        Assert.True(Game.Jam.trophy.gameObject.activeSelf);
        Assert.Equal("ResultPopup", Game.Top);
        Assert.Contains("sound: fireworks", Host.Printed);
        ResultPopupHandler result = Object.FindObjectOfType<ResultPopupHandler>();
        Assert.Equal(new[] { "51", "51" }, new[] { result.currentScoreLabel.text, result.highScoreLabel.text });
        Assert.Equal(51, PlayerPrefs.GetInt("HIGHSCORE_AMOUNT"));
        Assert.Contains("sign-in: score 51 reported to com.privelio.ap.blockpuzzlestarfinder.highscore", Host.Printed);

        // The fourth game on a new best brings the rate popup once the result closes; RATE opens the store.
        Host.Run("press Retry");
        Assert.Equal(BlockJam.GAME_STATE.PLAY, Game.Jam.GameState);
        Assert.Equal(0, Game.Jam.CurrentScore);
        Assert.DoesNotContain(Game.Jam.board.Tiles, t => t.HasBlock);
        Assert.Equal(3, Game.Jam.blockManager.Blocks.Count(b => b.State == RECYCLE_STATE.OCCUPIED));
        Assert.Equal("RateUsPopup", Game.Top);
        Assert.Contains("store: open review page", Host.Run("press Send"));

        // A game that passed the best before the app quit, and ends as soon as it is resumed.
        prefs = Game.Saved(151, Game.NoMove, true);
        PlayerPrefs.SetInt("HIGHSCORE_AMOUNT", 100);
        PlayerPrefs.SetInt("PLAYED_GAME_COUNT", 3);
        PlayerPrefs.SetInt("didAchieveHighscore", 1);
        Host.Start(prefs, "wait 6");
        Assert.True(Game.Jam.trophy.gameObject.activeSelf);
        Assert.Equal("151", Object.FindObjectOfType<ResultPopupHandler>().highScoreLabel.text);
        Assert.Equal(151, PlayerPrefs.GetInt("HIGHSCORE_AMOUNT"));
    }

    /// <summary>
    /// Ends a restored game, with the one placement first when the tray allows it, and closes the
    /// result with Retry; gives the popup on top then and the stored best.
    /// </summary>
    static (string top, int best) EndGame(int score, int[] tray, int best, int played, int rateShown = 0)
    {
        string prefs = Game.Saved(score, tray);
        PlayerPrefs.SetInt("HIGHSCORE_AMOUNT", best);
        PlayerPrefs.SetInt("PLAYED_GAME_COUNT", played);
        PlayerPrefs.SetInt("HAVINGFUN_SHOW_COUNT", rateShown);
        Host.Start(prefs, tray == Game.OneMove ? "drag 0 0 0" : "show", "wait 6", "press Retry");
        return (Game.Top, PlayerPrefs.GetInt("HIGHSCORE_AMOUNT"));
    }

    [Fact]
    public void BestScoreAndRatePopupRules()
    {
        // The first finished game sets the best whatever it was.
        Assert.Equal((null, 10), EndGame(10, Game.NoMove, 40, 0));
        // Later, a lower score keeps the best, and a new best is the score after the last move.
        Assert.Equal((null, 40), EndGame(10, Game.NoMove, 40, 5));
        // The rate popup: not in the first three games even on a new best; after that on a new best
        // or on every 15th game; never with a best of 0; once only.
        Assert.Equal((null, 51), EndGame(50, Game.OneMove, 40, 2));
        Assert.Equal(("RateUsPopup", 40), EndGame(10, Game.NoMove, 40, 14));
        Assert.Equal((null, 40), EndGame(10, Game.NoMove, 40, 15));
        Assert.Equal((null, 0), EndGame(0, Game.NoMove, 0, 14));
        Assert.Equal((null, 51), EndGame(50, Game.OneMove, 40, 3, 1));
    }

    [Fact]
    public void ContinueOffersAVideoThatClearsTheFullestSquare()
    {
        string screen = Host.Start(Game.Saved(150, Game.OneMove), "drag 0 0 0", "show");
        Assert.Contains("popups: ContinuePopup", screen);
        Assert.Contains("score \"151\"", screen);

        string printed = Host.Run("press PlayOn");
        Assert.Contains("VideoAds Receive Continue", printed);
        Assert.Equal(BlockJam.GAME_STATE.PLAY, Game.Jam.GameState);
        Assert.Null(Game.Top);
        // The bottom left square held nine blocks, one more than any other.
        Assert.Equal(24, Game.Jam.board.Tiles.Count(t => t.HasBlock));
        Assert.DoesNotContain(Game.Jam.board.Tiles, t => t.HasBlock && t.Index % 8 < 4 && t.Index / 8 < 4);
    }

    [Fact]
    public void ContinueRules()
    {
        // The score after the last move must be 100; once a game; No Thanks and the 10 s time out end it.
        Assert.Equal("ResultPopup", Ended(98, false, "wait 8"));
        Assert.Equal("ContinuePopup", Ended(99, false, "wait 6"));
        Assert.Equal("ResultPopup", Ended(150, true, "wait 8"));
        Assert.Equal("ResultPopup", Ended(150, false, "press NoThanks", "wait 6"));
        Assert.Equal("ResultPopup", Ended(150, false, "wait 6", "wait 12"));

        // Without a video the game ends.
        Host.Start(Game.Saved(150, Game.OneMove));
        AdManager.Stop();
        Assert.Contains("VideoAds RequestFail Continue", Host.Run("drag 0 0 0", "wait 6"));
        Assert.Equal("ResultPopup", Game.Top);
    }

    static string Ended(int score, bool continued, params string[] then)
    {
        Host.Start(Game.Saved(score, Game.OneMove, continued), new[] { "drag 0 0 0" }.Concat(then).ToArray());
        return Game.Top;
    }

    [Fact]
    public void PausePopupTogglesAreKeptAndItsButtonsWork()
    {
        string prefs = Game.Saved(20, new[] { 0, 0, 0 });
        Host.Start(prefs, "pause", "press BGM", "press SFX", "press Notice", "press Help", "press Resume", "press Pause", "press Restart");
        Assert.Contains("OpenURL: mailto:", Host.Printed);
        Assert.Null(Game.Top);
        Assert.Equal(0, Game.Jam.CurrentScore);
        Assert.DoesNotContain(Game.Jam.board.Tiles, t => t.HasBlock);

        string screen = Host.Start(prefs, "press Pause", "show");
        Assert.Contains("toggle BGM off", screen);
        Assert.Contains("toggle SFX off", screen);
        Assert.Contains("toggle Notice off", screen);
        Assert.Contains("version \"v", screen);
        Assert.DoesNotContain("PrivacyNotice", screen);

        // The data set switch reloads the play scene with the other set.
        Host.Run("press C");
        Assert.Equal("C", DataContainer<Root>.GetPostfix());
        Assert.Equal("C", PlayerPrefs.GetString("DataSet_1.0.17"));
        Assert.Null(Game.Top);
        Assert.Equal(BlockJam.GAME_STATE.PLAY, Game.Jam.GameState);
    }

    [Fact]
    public void AdFreePurchaseAndRestoreAnswerUnpaid()
    {
        string screen = Host.Start(Game.Saved(20, new[] { 0, 0, 0 }), "press Pause", "press AdFree", "press Restore", "show");
        Assert.Contains("store: adfree not bought", Host.Printed);
        Assert.Contains("store: no purchases to restore", Host.Printed);
        Assert.Contains("button AdFree", screen);
        Assert.False(Scene.IsLocked);
    }

    [Fact]
    public void QuestsSlideABannerInAndAreGotUsedWatchedAndTriedFromThePopup()
    {
        string prefs = Game.Saved(699, new[] { 0, 0, 0 });
        PlayerPrefs.SetInt("ACHIEVED_WATCH_VIDEO_COUNT", 4);
        PlayerPrefs.SetInt("ACHIEVED_AMOUNT", 500);
        string screen = Host.Start(prefs, "drag 0 0 0", "show", "press Pause", "press QuestBanner", "show");
        Assert.Contains("quest banner: Rookie", screen);
        Assert.Equal(STATE.ACHIEVED, Game.Quest("Get700Points").State);
        // The achieved quest heads the list; a tracked one shows its progress.
        Assert.Equal(0f, Game.Item("Get700Points").transform.localPosition.y);
        Assert.Equal("50%", Game.Item("Get1000Points").transform.Find("progressBar/progressText").GetComponent<TMPro.TextMeshPro>().text);

        Host.Run("press Get");
        Assert.Equal("QuestRewardPopup", Game.Top);
        Host.Run("press OK");
        Assert.Equal(STATE.REWARDED, Game.Quest("Get700Points").State);
        Assert.True(Game.Quest("Get700Points").IsOnReward);
        Host.Run("press Use");
        Assert.False(Game.Quest("Get700Points").IsOnReward);

        // The fifth video watched achieves the video quest.
        Game.Tap(Game.Item("WatchVideos5Times").transform.Find("Video").gameObject);
        Assert.Equal(STATE.ACHIEVED, Game.Quest("WatchVideos5Times").State);

        // A try quest's video turns its block on for three hours, counted down in the list.
        Game.Tap(Game.Item("WatchVideoToTry2").transform.Find("Video").gameObject);
        Host.Run("press OK");
        Assert.True(Game.Quest("WatchVideoToTry2").IsOnReward);
        Assert.StartsWith("02:59:", Game.Item("WatchVideoToTry2").transform.Find("timer/timerText").GetComponent<TextMesh>().text);

        // The videos took the app to the background and back: the next pause opens the popup.
        Host.Run("back", "press Resume", "pause");
        Assert.Equal("PausePopup", Game.Top);

        // Two quests achieved at once: their banners stand at two depths. An achieved try quest is listed once.
        prefs = Game.Saved(999, new[] { 0, 0, 0 });
        PlayerPrefs.SetInt("isWatchVideoToTry1", 1);
        Host.Start(prefs, "drag 0 0 0");
        Assert.Equal(2, Object.FindObjectsOfType<QuestBanner>().Select(b => b.transform.localPosition.z).Distinct().Count());
        Host.Run("press Pause", "press QuestBanner");
        Assert.Equal(20, Object.FindObjectsOfType<QuestItem>().Length);
    }

    [Fact]
    public void GooglePlaySignsInReportsAchievementsAndTheBestAndSignsOut()
    {
        string prefs = Game.Saved(20, new[] { 0, 0, 0 });
        PlayerPrefs.SetInt("HIGHSCORE_AMOUNT", 1200);
        PlayerPrefs.SetInt("TOTAL_GAINED_STAR", 50);
        PlayerPrefs.SetInt("remove_3line", 1);
        PlayerPrefs.SetInt("continuous_return_day", 2);
        string screen = Host.Start(prefs, "press Pause", "press GooglePlay", "show", "press SignIn", "show", "press Leaderboard", "press Achievement", "press SignOut", "show");
        string[] parts = screen.Split("> show");
        Assert.Contains("button SignIn", parts[1]);
        Assert.Contains("button SignOut", parts[2]);
        Assert.Contains("button SignIn", parts[3]);
        Assert.Contains("com.privelio.ap.blockpuzzlestarfinder.highscore 1200", Host.Printed);
        // Rookie, rising star and mania from the best, one from the stars, lucky from three lines,
        // promising from the streak.
        Assert.Contains("sign-in: 6 achievements\n", Host.Printed.Replace("\r", string.Empty));
        Assert.False(SocialPlatformBase.Authenticated);
    }

    [Fact]
    public void BackKeyAsksBeforeQuittingAndClosesThePopupOnTop()
    {
        Host.Start(Game.Saved(20, new[] { 0, 0, 0 }), "back");
        Assert.Equal("WarningPopup", Game.Top);
        Host.Run("press PlayOn", "press Pause", "back");
        Assert.Null(Game.Top);
        Host.Run("back", "press Quit");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void ShareSendsAnOpaqueScreenAndTheBestScore()
    {
        string prefs = Game.Saved(50, Game.NoMove);
        PlayerPrefs.SetInt("HIGHSCORE_AMOUNT", 300);
        PlayerPrefs.SetInt("PLAYED_GAME_COUNT", 5);
        Host.Start(prefs, "wait 6", "press Share");
        Assert.Contains("I scored 300 points", Host.Printed);
        Assert.Contains("image 720x1280 opaque", Host.Printed);
    }
}
