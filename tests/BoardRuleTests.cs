/*
 * Plays saved boards through the console start and checks the printed screen: which blocks fit or
 * are dimmed, when the game is over, how crossing lines clear, how stars charge and spend a
 * rotate, and at which difficulty a new set is dealt.
 */
using System.Linq;
using Xunit;
using static BJConst.BLOCK_TYPE;
using static PlayTests;

public class BoardRuleTests
{
    /// <summary>
    /// Ends with a show, so Last gives the screen after every command has run.
    /// </summary>
    static string Show(string prefs, params string[] commands)
    {
        return Last(Host.Start(prefs, commands.Concat(new[] { "show" }).ToArray()));
    }

    [Fact]
    public void BlockFitsOnlyOnFreeTilesInsideTheBoardAndThePlayArea()
    {
        // Tile 7 (row 0's end) and tile 8 (row 1's start) follow each other in the list but do not
        // touch; a free tile in the top row has no tile above it. The only placement left is hinted.
        string screen = Show(Saved(new[] { "###.####", "########", "########", "########", "########", "########", ".#######", "######.." },
            new[] { T2_1, T2_2, NONE }));
        // The last string is row 0; its free tiles at columns 6 and 7 are the two + hints on row
        // 0's line.
        Assert.Contains("state PLAY", screen);
        // The line break right after the tile means there is no dimmed mark, so T2_1 fits.
        Assert.Contains("slot 0: T2_1 turned 0, first tile 0,0\n", screen);
        Assert.Contains("slot 1: T2_2 turned 0, first tile 0,0, dimmed", screen);
        Assert.Contains("  0  # # # # # # + +", screen);

        // Tiles outside the play area are never filled.
        screen = Show(Saved(new[] { "--------", "--------", "--------", "--------", "--------", "--------", "--------", "..-..-.." },
            new[] { T3_1, T2_2, T2_1 }));
        Assert.Contains("slot 0: T3_1 turned 0, first tile 0,0, dimmed", screen);
        Assert.Contains("slot 1: T2_2 turned 0, first tile 0,0, dimmed", screen);
        Assert.Contains("slot 2: T2_1 turned 0, first tile 0,0\n", screen);
        // T2_1 fits at three places in row 0, so no tile is hinted.
        Assert.DoesNotContain("+", screen.Substring(screen.IndexOf("  7 ")));
    }

    [Fact]
    public void GameIsOverOnlyWhenNoRotationFitsEitherWhileARotateIsCharged()
    {
        // Six stars charge a rotate, and a turned T3_1 fits; five stars do not, and T4_1 fits in
        // no turn.
        Assert.Contains("state PLAY", Show(Saved(OnlyUpright, new[] { T3_1, NONE, NONE }, 0, 1, "ROTATE_GAUGE_KEY", 6)));
        Assert.Contains("state OVER", Show(Saved(OnlyUpright, new[] { T3_1, NONE, NONE }, 0, 1, "ROTATE_GAUGE_KEY", 5)));
        Assert.Contains("state OVER", Show(Saved(OnlyUpright, new[] { T4_1, NONE, NONE }, 0, 1, "ROTATE_GAUGE_KEY", 6)));
    }

    [Fact]
    public void CrossingLinesClearTogetherScoreByTheirCountAndTheirSharedStarCountsOnce()
    {
        // The block fills row 1's gap and column 1's gap; the two cross on the star.
        string screen = Show(Saved(new[] { ".#......", ".#......", ".#......", ".#......", ".#......", ".#......", ".*######", "........" },
            new[] { R4_2, T1_1, NONE }), "drag 0 0 0", "wait 3");
        Assert.Contains("score 34 ", screen);
        // The star where both lines cross counts once.
        Assert.Contains("(stars 1)", screen);
        // Every star counted has landed.
        Assert.Equal(0, Game.Jam.board.StarAnimCount);
        // Row 1 and column 1 are emptied; of row 0, only the block's tiles at columns 0 and 2
        // stay.
        Assert.Contains("  7  . . . . . . . .", screen);
        Assert.Contains("  1  . . . . . . . .", screen);
        Assert.Contains("  0  # . # . . . . .", screen);
    }

    [Fact]
    public void EverySixStarsChargeARotateAndARotatedPlacementSpendsSix()
    {
        string prefs = Saved(new[] { "........", "........", "........", "........", "........", "........", "*######.", "*######." },
            new[] { T1_1, T1_1, T1_1 }, 0, 1, "ROTATE_GAUGE_KEY", 5);
        // Drag takes the slot, then the column and the row; each drag fills a row and adds that
        // row's star at column 0.
        string[] shows = Shows(Host.Start(prefs, "show", "drag 0 7 0", "wait 1", "show", "drag 1 7 1", "wait 1", "show", "press Rotate", "drag 2 3 3", "show"));
        // 5 stars show 83% and 7 show 16%: the one star past a full charge of six, 1/6, is cut
        // down, not rounded.
        Assert.Contains("gauge 83% (stars 5)   badge off   rotate not charged", shows[0]);
        Assert.Contains("gauge 100% (stars 6)   badge off   rotate ready", shows[1]);
        Assert.Contains("gauge 16% (stars 7)   badge 1   rotate ready", shows[2]);
        // The rotated placement spends six of the seven stars, leaving 1.
        Assert.Contains("gauge 16% (stars 1)   badge off   rotate not charged", shows[3]);
    }

    [Fact]
    public void DifficultyFollowsTheSetNumberTheFillRateAndEveryTenthGame()
    {
        string[] rows = { "#######.", "#######.", "#######.", "#######.", "#######.", "#######.", "#######.", "........" };
        var cases = new[]
        {
            // placed before, filled rows, played games, difficulty of the set dealt
            new { placed = 5, filled = 0, games = 0, difficulty = "normal" },
            new { placed = 8, filled = 0, games = 0, difficulty = "hard" },
            new { placed = 8, filled = 4, games = 0, difficulty = "normal" },
            new { placed = 8, filled = 6, games = 0, difficulty = "easy" },
            new { placed = 8, filled = 7, games = 0, difficulty = "special" },
            new { placed = 2, filled = 0, games = 9, difficulty = "special" }
        };
        foreach (var c in cases)
        {
            // The first c.filled strings, from row 7 down, get seven filled tiles each.
            string[] board = rows.Select((r, i) => i < c.filled ? r : "........").ToArray();
            Host.Start(Saved(board, new[] { T1_1, NONE, NONE }, c.placed, 1, "PLAYED_GAME_COUNT", c.games), "drag 0 7 0");
            BlockJam game = Game.Jam;
            Assert.Equal(c.difficulty, game.CurrentDifficulty);
            // Worked: 8 placed gives 8 / 3 = 2 in integer division, plus 2 makes set 4.
            Assert.Equal(c.placed / 3 + 2, game.SetNumber);
            if (c.placed > 5 || c.games > 0)
            {
                // The dealt types must equal one entry of the GameData list named difficulty_ plus
                // the difficulty, read by reflection.
                byte[][] list = (byte[][])typeof(Data.GameData).GetField("difficulty_" + c.difficulty).GetValue(DataContainer<Data.Root>.Data.gameData);
                byte[] dealt = game.blockManager.Blocks.Select(b => (byte)b.Type).ToArray();
                Assert.Contains(list, e => e.SequenceEqual(dealt));
            }
        }
    }
}
