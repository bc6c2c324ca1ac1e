/*
 * Drives the game through Host with scripted commands on prepared PlayerPrefs state. The tests
 * then check saved moves, restored boards, reminders, return streaks, migration of an older JSON
 * record, cheat info, analytics output and sound. Each test builds its start with Game.Saved,
 * PlayTests.Saved or Host.Boot, and runs commands such as drag, wait, press and quit. It then
 * reads back Game.Jam, PlayerPrefs or Host.Printed. Host.Start takes the prefs string first and
 * its commands in order, and Host.Run sends further commands without one.
 */
using System;
using System.Linq;
using BMCommon;
using Data;
using PriveLio;
using UnityEngine;
using Xunit;
using static BJConst.BLOCK_TYPE;
using Object = UnityEngine.Object;

public class ServiceTests
{
    static string Board()
    {
        // Renders the board as one character per tile, # for a tile with a block and . otherwise,
        // so two boards compare as plain strings.
        return string.Concat(Game.Jam.board.Tiles.Select(t => t.HasBlock ? "#" : "."));
    }

    [Fact]
    public void EveryMoveIsSavedAndRestoredWithTheThreePreviousMovesAndLeavingTheSceneClearsIt()
    {
        string prefs = Game.Saved(20, new[] { 0, 0, 0 });
        Host.Start(prefs, "drag 0 0 0", "drag 1 2 0", "wait 3", "quit");
        string board = Board();
        int seed = BMTool.Seed;
        int time = SaveInstantData.DeserializeGame().savePlayedSec;
        Assert.True(time > 30);
        // After two drags from score 20, slot 0 holds 21 and slot 1 holds 20, so slot 0 is the
        // newer of the previous moves.
        Assert.Equal(new[] { 21, 20 }, new[] { 0, 1 }.Select(i => SaveInstantData.DeserializePreviousMove(i).saveCurrentScore));

        // The seed is overwritten here so the later equality shows that the restore brings back
        // the saved seed.
        BMTool.Seed = 1;
        Host.Start(prefs, "show");
        Assert.Equal(board, Board());
        Assert.Equal(22, Game.Jam.CurrentScore);
        Assert.Equal(seed, BMTool.Seed);
        // Play time resumes from the saved seconds, and the upper bound allows for the few seconds
        // of the new session.
        Assert.InRange(Game.Jam.PlayTime, time, time + 4);
        Assert.Equal(new[] { 2 }, Game.Jam.blockManager.Blocks.Where(b => b.State == RECYCLE_STATE.OCCUPIED).Select(b => b.Index));

        // Switching the data set leaves the scene: the next entry starts a new game.
        Host.Run("press Pause", "press A");
        Assert.Equal(0, Game.Jam.CurrentScore);

        // The bonus of an emptied board comes after the move is saved, and is saved too.
        prefs = PlayTests.Saved(PlayTests.Empty.Take(7).Append("#######.").ToArray(), new[] { T1_1, NONE, NONE }, 2);
        Host.Start(prefs, "drag 0 7 0", "wait 1", "quit");
        Host.Start(prefs);
        Assert.Equal(211, Game.Jam.CurrentScore);
    }

    [Fact]
    public void RemindersAreRegisteredInTheBackgroundAndOnQuitAndClearedOnReturn()
    {
        Host.Start(Game.Saved(20, new[] { 0, 0, 0 }), "pause");
        // Six reminders are registered while paused, cleared by resume and registered again by
        // EngineHost.Quit.
        Assert.Equal(6, Alarm.Registered.Count);
        Host.Run("resume");
        Assert.Empty(Alarm.Registered);
        EngineHost.Quit();
        Assert.Equal(6, Alarm.Registered.Count);
    }

    [Fact]
    public void ReturnStreakCountsConsecutiveDays()
    {
        // Days since the last return, the streak before, the streak after.
        int[][] cases = { new[] { 1, 2, 3 }, new[] { 0, 2, 2 }, new[] { 2, 4, 0 }, new[] { -1, 2, 2 } };
        // For example, the first case puts the last return one day ago with a streak of 2, and the
        // start raises it to 3. A gap of two days resets it to 0, while the same day or a future
        // date leaves it unchanged.
        foreach (int[] c in cases)
        {
            string prefs = Game.Saved(20, new[] { 0, 0, 0 });
            string last = DateTime.Today.AddDays(-c[0]).ToString("yyyy/MM/dd");
            PlayerPrefs.SetString("last_return_date", last);
            PlayerPrefs.SetInt("continuous_return_day", c[1]);
            Host.Start(prefs);
            Assert.Equal(c[2], PlayerPrefs.GetInt("continuous_return_day"));
            // A date ahead of today is left in place.
            Assert.Equal(c[0] < 0 ? last : DateTime.Today.ToString("yyyy/MM/dd"), PlayerPrefs.GetString("last_return_date"));
        }
    }

    [Fact]
    public void MigrationBringsTheOldRecordsGameBackOnTheFirstStartOnly()
    {
        // Row 0 full but column 7; the tray T1_1, T2_1, T2_2.
        string prefs = Host.Boot();
        PlayerPrefs.SetInt("FINISH_TUTORIAL", 1);
        // Tiles are listed row by row, so entries 0 to 6 are columns 0 to 6 of row 0; score 57 and
        // 30 played seconds come with them.
        PlayerPrefs.SetString("Data.Record", "{\"saveCurrentScore\":57,\"saveBoardSize\":[8,8],\"saveBoardState\":["
            + string.Join(",", Enumerable.Range(0, 64).Select(i => i < 7 ? "[1,3,1,0]" : "[1,0,0,0]"))
            + "],\"saveBlockManagerState\":[[0,0],[1,0],[2,0]],\"saveDrawedBlockCount\":0,\"savePlayedSec\":30,\"saveLastSeed\":1}");
        string screen = Host.Start(prefs, "show", "drag 0 7 0", "wait 1", "quit");
        Assert.Contains("score 57 ", screen);
        Assert.Contains("  0  # # # # # # # .", screen);
        Assert.Contains("slot 2: T2_2", screen);

        // The next start resumes the new score: the old record is not copied again.
        Host.Start(prefs);
        // 268 is 57 plus what the drag into column 7 earned; copying the record again would have
        // put 57 back.
        Assert.Equal(268, Game.Jam.CurrentScore);
    }

    /// <summary>
    /// Starts a fresh game with the tutorial marked finished and returns the scene's
    /// PlaySceneHandler after three seconds of play.
    /// </summary>
    static PlaySceneHandler NewGame()
    {
        string prefs = Host.Boot();
        PlayerPrefs.SetInt("FINISH_TUTORIAL", 1);
        Host.Start(prefs, "wait 3");
        return Object.FindObjectOfType<PlaySceneHandler>();
    }

    [Fact]
    public void CheatsShowThePlayInfoAndTheDataFilesBoard()
    {
        PlaySceneHandler play = NewGame();
        Assert.False(play.playInfo.activeSelf);
        Assert.DoesNotContain(Game.Jam.board.Tiles, t => t.HasBlock);

        // The flag is reset in finally so that a failing start does not leave cheats on for later
        // tests.
        Profile.IsEnableCheat = true;
        try
        {
            play = NewGame();
        }
        finally
        {
            Profile.IsEnableCheat = false;
        }
        Assert.True(play.playInfo.activeSelf);
        // The fill rate is shown from the first placement on.
        Assert.Matches("^00:0[3-5]$", play.playTime.text);
        Assert.Equal(new[] { "normal", "1", "0/0/0", "A" }, new[] { play.difficulty.text, play.setNumber.text, play.rotate.text, play.dataSet.text });
        string[] plan = DataContainer<Root>.Data.gameData.board;
        // Each board entry starting with 01 marks a tile that must hold a block in the new game.
        Assert.Equal(plan.Select(p => p.StartsWith("01")), Game.Jam.board.Tiles.Select(t => t.HasBlock));

        Host.Run("press PlayInfo");
        Assert.False(play.playTime.gameObject.activeSelf);
        Assert.False(play.dataSet.gameObject.activeSelf);
    }

    [Fact]
    public void AnalyticsEventsReachTheStandIns()
    {
        string prefs = Game.Saved(50, Game.NoMove);
        PlayerPrefs.SetInt("PLAYED_GAME_COUNT", 2);
        // PLAYED_GAME_COUNT starts at 2, so this game is the third and yields the
        // af_play_3times_over event with af_play_count=3.
        Host.Start(prefs, "wait 6", "press QuestBanner", "pause");
        foreach (string line in new[] { "analytics: stage start Normal", "analytics: stage end cleared=True", "analytics: playinfo Score 50",
            "analytics: Quest QuestPopup", "appsflyer: af_play_3times_over af_play_count=3" })
        {
            Assert.Contains(line, Host.Printed);
        }
    }

    [Fact]
    public void SoundIsSilentWhenToggledOffAndCappedPerClip()
    {
        Host.Start(PlayTests.Saved(PlayTests.OnlyUpright, new[] { T1_1, T3_1, NONE }, 1, 1, "ROTATE_GAUGE_KEY", 6), "press Pause");
        Assert.Contains("sound: bgm", Host.Printed);
        Assert.Contains("sound: button", Host.Printed);

        Host.Run("press BGM", "press SFX");
        Assert.DoesNotContain("sound:", Host.Run("press Resume", "drag 0 1 0"));
        Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying);

        // Rotate mode off turns the block back by three turns at once; the rotate clip has one channel.
        Host.Run("press Pause", "press SFX", "press BGM", "press Resume", "press Rotate", "tap 1");
        string printed = Host.Run("press Rotate");
        Assert.Single(printed.Split('\n'), l => l == "sound: rotate");
        // Turning BGM back on makes the bgm clip play again.
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "bgm");
    }
}
