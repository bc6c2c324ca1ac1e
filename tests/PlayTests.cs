using System.Linq;
using Data;
using UnityEngine;
using Xunit;
using static BJConst.BLOCK_TYPE;

public class PlayTests
{
    internal static readonly string[] Empty = { "........", "........", "........", "........", "........", "........", "........", "........" };

    // No three free tiles in a row anywhere; three free tiles stand in column 0, rows 0 to 2.
    internal static readonly string[] OnlyUpright = { "#.#.#.#.", ".#.#.#.#", "#.#.#.#.", ".#.#.#.#", "#.#.#.#.", ".#.#.#.#", "..#.#.#.", ".#.#.#.#" };

    /// <summary>
    /// Boots with the tutorial done and a saved game: the board as the start shows it (top row first;
    /// # block, * block with a star, . empty, - outside), the tray's types (NONE: placed), the
    /// placements made so far, the seed; then the PlayerPrefs given as key, value pairs.
    /// </summary>
    internal static string Saved(string[] rows, BJConst.BLOCK_TYPE[] tray, int placed = 0, int seed = 1, params object[] prefs)
    {
        int[][] board = new int[64][];
        for (int i = 0; i < 64; i++)
        {
            char c = rows[7 - i / 8][i % 8];
            board[i] = new[] { c == '-' ? 2 : 1, 0, c == '#' || c == '*' ? 1 : 0, c == '*' ? 1 : 0 };
        }
        string path = Game.Saved(new InstantSave
        {
            saveCurrentScore = 0, saveDrawedBlockCount = 0, savePlayedSec = 0, saveBoardSize = new[] { 8, 8 },
            saveBoardState = board, saveBlockManagerState = tray.Select(t => new[] { (int)t, 0 }).ToArray(),
            saveLastSeed = seed, placedBlockCount = placed, setNumber = placed / 3 + 1
        });
        for (int i = 0; i < prefs.Length; i += 2)
        {
            PlayerPrefs.SetInt((string)prefs[i], (int)prefs[i + 1]);
        }
        return path;
    }

    /// <summary>
    /// What the last show printed.
    /// </summary>
    internal static string Last(string screen)
    {
        return screen.Substring(screen.LastIndexOf("> show"));
    }

    /// <summary>
    /// What each show printed, in order.
    /// </summary>
    internal static string[] Shows(string screen)
    {
        return screen.Split("> show").Skip(1).ToArray();
    }

    static string[] Lines(string screen, string prefix)
    {
        return screen.Split('\n').Where(l => l.TrimStart().StartsWith(prefix)).ToArray();
    }

    [Fact]
    public void StartDealsANewGameAfterTheTutorialAndBringsASavedGameBack()
    {
        string prefs = Host.Boot();
        PlayerPrefs.SetInt("FINISH_TUTORIAL", 1);
        string[] shows = Shows(Host.Start(prefs, "show", "drag 0 3 3", "show"));
        Assert.DoesNotContain("tutorial", shows[0]);
        Assert.Contains("  0  . . . . . . . .", shows[0]);
        Assert.Equal(3, Lines(shows[0], "slot").Count(l => !l.Contains("empty")));
        Assert.Contains("slot 0: empty", shows[1]);

        string screen = Host.Start(prefs, "show");
        Assert.Equal(Board(shows[1]), Board(screen));
        Assert.Equal(Lines(shows[1], "slot").Select(l => l.Split(',')[0]), Lines(screen, "slot").Select(l => l.Split(',')[0]));
    }

    static string Board(string screen)
    {
        int start = screen.IndexOf("score");
        return screen.Substring(start, screen.IndexOf("tray") - start);
    }

    [Fact]
    public void TutorialClearsOneToFourLinesThenPlaysOnOrEndsAtSkip()
    {
        string screen = Host.Start(Host.Boot(), "drag 1 5 4", "wait 3", "show", "drag 1 6 3", "wait 3", "show",
            "drag 1 3 3", "wait 3", "show", "drag 1 3 3", "wait 3", "show");
        string[] steps = Shows(screen);
        Assert.Contains("score 11 ", steps[0]);
        Assert.Contains("score 43 ", steps[1]);
        Assert.Contains("score 106 ", steps[2]);
        Assert.Contains("score 209 ", steps[3]);
        Assert.Contains("tutorial step 4 of 4", steps[2]);
        Assert.DoesNotContain("tutorial", steps[3]);
        Assert.Equal(3, Lines(steps[3], "slot").Count(l => !l.Contains("empty")));

        screen = Last(Host.Start(Host.Boot(), "press Skip", "show"));
        Assert.DoesNotContain("tutorial", screen);
        Assert.Contains("score 0 ", screen);
        Assert.Equal(3, Lines(screen, "slot").Count(l => !l.Contains("empty")));
    }

    [Fact]
    public void PlacingScoresClearsLinesSendsStarsAndDealsANewSetAfterThree()
    {
        string prefs = Saved(new[] { "........", "........", "........", "........", "........", "........", "........", "*######." },
            new[] { T1_1, T2_1, T9_1 });
        string screen = Host.Start(prefs, "drag 0 0 0", "drag 2 7 0", "show", "drag 0 7 0", "show", "drag 1 6 6", "drag 2 0 0", "show");
        string[] shows = Shows(screen);
        // A drop on a taken tile and one off the board snap back.
        Assert.Contains("score 0 ", shows[0]);
        Assert.Contains("slot 0: T1_1", shows[0]);
        Assert.Contains("slot 2: T9_1", shows[0]);
        // One tile, one line and the emptied board; the star flew to the gauge.
        Assert.Contains("score 211 ", shows[1]);
        Assert.Contains("(stars 1)", shows[1]);
        Assert.Contains("  0  . . . . . . . .", shows[1]);
        // Two more placements deal a new set of three.
        Assert.Contains("score 222 ", shows[2]);
        Assert.Equal(3, Lines(shows[2], "slot").Count(l => !l.Contains("empty")));
    }

    [Fact]
    public void AChargedRotateTurnsTheBlockThatFitsOnlyUprightAndIsSpentByPlacingIt()
    {
        string prefs = Saved(OnlyUpright, new[] { T1_1, T3_1, NONE }, 1, 1, "ROTATE_GAUGE_KEY", 6);
        string[] shows = Shows(Host.Start(prefs, "show", "press Rotate", "tap 1", "show", "press Rotate", "drag 1 0 2", "show",
            "press Rotate", "tap 1", "drag 1 0 2", "show"));
        Assert.Contains("slot 1: T3_1 turned 0, first tile 0,0, dimmed", shows[0]);
        Assert.Contains("rotate ready", shows[0]);
        Assert.Contains("slot 1: T3_1 turned 90", shows[1]);
        Assert.DoesNotContain("dimmed", shows[1]);
        Assert.Contains("rotate on", shows[1]);
        // Switching rotate mode off turns the block back: it does not fit, and the charge stays.
        Assert.Contains("slot 1: T3_1 turned 0, first tile 0,0, dimmed", shows[2]);
        Assert.Contains("score 0 ", shows[2]);
        Assert.Contains("rotate ready", shows[2]);
        Assert.Contains("score 3 ", shows[3]);
        Assert.Contains("  1  # . # . # . # .", shows[3]);
        Assert.Contains("(stars 0)", shows[3]);
        Assert.Contains("rotate not charged", shows[3]);
    }

    [Fact]
    public void RotateVideoExplainsOnceThenGivesAFreeRotate()
    {
        // Three rotates used in finished games, the third set, a charge that the first placement spends.
        string ThirdSet()
        {
            return Saved(Empty, new[] { T1_1, T1_1, T1_1 }, 6, 1, "TOTAL_USED_ROTATE_COUNT_KEY", 3, "ROTATE_GAUGE_KEY", 6);
        }
        string[] shows = Shows(Host.Start(ThirdSet(), "show", "press Rotate", "drag 0 0 0", "show", "press Video", "show",
            "press Watch", "show", "drag 1 7 7", "show"));
        Assert.Contains("rotate video hidden", shows[0]);
        Assert.Contains("rotate not charged", shows[1]);
        Assert.Contains("rotate video shown", shows[1]);
        Assert.Contains("popups: RewardPopup", shows[2]);
        Assert.Contains("rotate on", shows[3]);
        Assert.Contains("rotate indicator", shows[3]);
        // The free rotate costs no stars.
        Assert.Contains("(stars 0)", shows[4]);
        Assert.Contains("rotate not charged", shows[4]);

        // A free rotate left unused at a restart: the new game's toggle is off.
        Host.Start(ThirdSet(), "press Rotate", "drag 0 0 0", "press Video", "press Watch", "press Pause", "press Restart");
        Assert.False(Game.Jam.rotateButton.GetComponent<tk2dUIToggleButton>().IsOn);
    }

    [Fact]
    public void ThreeByThreeThatFitsNowhereBecomesAMagicBlockThatRemovesTheTilesUnderIt()
    {
        // Two stars lie under the block.
        string[] board = { "#.#.#.#.", ".#.#.#.#", "#.#.*.#.", ".#.*.#.#", "#.#.#.#.", ".#.#.#.#", "..#.#.#.", ".#.#.#.#" };
        string prefs = Saved(board, new[] { T9_1, T1_1, NONE }, 1);
        string[] shows = Shows(Host.Start(prefs, "show", "tap 0", "show", "press Watch", "show", "drag 0 3 3", "show"));
        Assert.Contains("slot 0: T9_1 turned 0, first tile 0,0, dimmed", shows[0]);
        Assert.Contains("slot 0: T9_1 turned 0, first tile 0,0, dimmed, video button", shows[1]);
        Assert.Contains("popups: MagicBlockPopup", shows[1]);
        Assert.Contains("slot 0: T9_1 turned 0, first tile 0,0, magic", shows[2]);
        Assert.Contains("hand guide shown", shows[2]);
        Assert.Contains("  5  # . # . . . # .", shows[3]);
        Assert.Contains("  4  . # . . . . . #", shows[3]);
        Assert.DoesNotContain("hand guide", shows[3]);
        // Their stars flew to the gauge, and no flight is left counted.
        Assert.Contains("(stars 2)", shows[3]);
        Assert.Equal(0, Game.Jam.board.StarAnimCount);
        Assert.DoesNotContain(Game.Jam.board.Tiles, t => t.HasStar);
    }

    [Fact]
    public void SwitchedOnRewardBlockIsDealtInANewSet()
    {
        // With this seed the first new set carries the reward; without the reward it holds none.
        string on = Last(Host.Start(Saved(Empty, new[] { T1_1, NONE, NONE }, 2, 3, "IS_ON_REWARDGet700Points", 1), "drag 0 0 0", "show"));
        string off = Last(Host.Start(Saved(Empty, new[] { T1_1, NONE, NONE }, 2, 3), "drag 0 0 0", "show"));
        Assert.Contains("slot 0: R4_1", on);
        Assert.DoesNotContain(": R", off);
    }
}
