using UnityEngine;

/// <summary>
/// Game constants: modes, tile kinds, block types and their shapes, star cells and colours.
/// Shapes are indexed [row, column] with row 0 the bottom row, as Block lays tiles out.
/// </summary>
public static class BJConst
{
    public enum GAME_MODE
    {
        NORMAL
    }

    public enum BOARD_TYPE
    {
        BASIC = 1,
        // A tile outside the play area: never filled, never part of a cleared line.
        BLANK = 2
    }

    public enum BLOCK_TYPE
    {
        T1_1,
        T2_1,
        T2_2,
        T3_1,
        T3_2,
        T3_3,
        T3_4,
        T4_1,
        T4_2,
        T4_3,
        T4_4,
        T4_5,
        T4_6,
        T4_7,
        T5_1,
        T5_2,
        T5_3,
        T9_1,
        R1_1,
        R4_1,
        R4_2,
        R4_3,
        R5_1,
        R5_2,
        R5_3,
        R5_4,
        R5_5,
        R5_6,
        R5_7,
        R5_8,
        R5_9,
        R5_10,
        R5_11,
        R5_12,
        R6_1,
        R6_2,
        R9_1,
        // A tray slot already placed, as the save writes it.
        NONE
    }

    // Set by BlockJam.Awake from the screen aspect before any board is built.
    public static float TILE_GAP = 1.45f;
    public static float TILE_SCALE = 1.27f;

    // The scale of a block lying in a tray slot.
    public static readonly Vector3 BLOCK_GEN_SIZE = new Vector3(0.5f, 0.5f, 1f);

    public static readonly int[][,] BLOCK_SHAPES =
    {
        new int[,] { { 1 } },                                       // T1_1
        new int[,] { { 1, 1 } },                                    // T2_1 horizontal
        new int[,] { { 1 }, { 1 } },                                // T2_2 vertical
        new int[,] { { 1, 1, 1 } },                                 // T3_1 horizontal
        new int[,] { { 1 }, { 1 }, { 1 } },                         // T3_2 vertical
        new int[,] { { 1, 1 }, { 1, 0 } },                          // T3_3 a cell, its right and above
        new int[,] { { 1, 1 }, { 0, 1 } },                          // T3_4
        new int[,] { { 1, 1, 1, 1 } },                              // T4_1
        new int[,] { { 1 }, { 1 }, { 1 }, { 1 } },                  // T4_2
        new int[,] { { 1, 1 }, { 1, 1 } },                          // T4_3
        new int[,] { { 1, 1, 1 }, { 0, 1, 0 } },                    // T4_4
        new int[,] { { 1, 1 }, { 1, 0 }, { 1, 0 } },                // T4_5
        new int[,] { { 1, 1, 0 }, { 0, 1, 1 } },                    // T4_6
        new int[,] { { 0, 1, 1 }, { 1, 1, 0 } },                    // T4_7
        new int[,] { { 1, 1, 1, 1, 1 } },                           // T5_1
        new int[,] { { 1 }, { 1 }, { 1 }, { 1 }, { 1 } },           // T5_2
        new int[,] { { 1, 1, 1 }, { 1, 0, 0 }, { 1, 0, 0 } },       // T5_3
        new int[,] { { 1, 1, 1 }, { 1, 1, 1 }, { 1, 1, 1 } },       // T9_1
        new int[,] { { 1 } },                                       // R1_1
        new int[,] { { 0, 1, 0 }, { 1, 1, 1 } },                    // R4_1
        new int[,] { { 1, 1, 1 }, { 1, 0, 0 } },                    // R4_2
        new int[,] { { 1, 1, 1 }, { 0, 0, 1 } },                    // R4_3
        new int[,] { { 1, 1, 0 }, { 0, 1, 1 }, { 0, 1, 0 } },       // R5_1
        new int[,] { { 1, 1 }, { 1, 1 }, { 1, 0 } },                // R5_2
        new int[,] { { 1, 1, 1 }, { 0, 1, 0 }, { 0, 1, 0 } },       // R5_3
        new int[,] { { 1, 0, 1 }, { 1, 1, 1 } },                    // R5_4
        new int[,] { { 0, 1, 0 }, { 1, 1, 1 }, { 0, 1, 0 } },       // R5_5
        new int[,] { { 1, 0, 0 }, { 1, 1, 0 }, { 0, 1, 1 } },       // R5_6
        new int[,] { { 0, 0, 1 }, { 1, 1, 1 }, { 1, 0, 0 } },       // R5_7
        new int[,] { { 1, 1, 1, 1 }, { 0, 1, 0, 0 } },              // R5_8
        new int[,] { { 1, 1, 0, 0 }, { 0, 1, 1, 1 } },              // R5_9
        new int[,] { { 1, 1, 1, 1 }, { 1, 0, 0, 0 } },              // R5_10
        new int[,] { { 1, 1, 1, 1, 1 } },                           // R5_11
        new int[,] { { 1, 1, 1 }, { 1, 0, 0 }, { 1, 0, 0 } },       // R5_12
        new int[,] { { 1, 1, 1 }, { 1, 1, 1 } },                    // R6_1
        new int[,] { { 1, 1 }, { 1, 1 }, { 1, 1 } },                // R6_2
        new int[,] { { 1, 1, 1 }, { 1, 1, 1 }, { 1, 1, 1 } }        // R9_1
    };

    // For T types the cell that may roll a star; for R types the cells that always show one.
    public static readonly int[][,] BLOCK_STAR =
    {
        new int[,] { { 1 } },
        new int[,] { { 1, 0 } },
        new int[,] { { 1 }, { 0 } },
        new int[,] { { 0, 1, 0 } },
        new int[,] { { 0 }, { 1 }, { 0 } },
        new int[,] { { 1, 0 }, { 0, 0 } },
        new int[,] { { 0, 1 }, { 0, 0 } },
        new int[,] { { 0, 1, 0, 0 } },
        new int[,] { { 0 }, { 1 }, { 0 }, { 0 } },
        new int[,] { { 1, 0 }, { 0, 0 } },
        new int[,] { { 0, 1, 0 }, { 0, 0, 0 } },
        new int[,] { { 1, 0 }, { 0, 0 }, { 0, 0 } },
        new int[,] { { 0, 1, 0 }, { 0, 0, 0 } },
        new int[,] { { 0, 0, 0 }, { 0, 1, 0 } },
        new int[,] { { 0, 0, 1, 0, 0 } },
        new int[,] { { 0 }, { 0 }, { 1 }, { 0 }, { 0 } },
        new int[,] { { 1, 0, 0 }, { 0, 0, 0 }, { 0, 0, 0 } },
        new int[,] { { 0, 0, 0 }, { 0, 1, 0 }, { 0, 0, 0 } },
        new int[,] { { 1 } },
        new int[,] { { 0, 1, 0 }, { 0, 0, 0 } },
        new int[,] { { 1, 0, 0 }, { 0, 0, 0 } },
        new int[,] { { 0, 0, 1 }, { 0, 0, 0 } },
        new int[,] { { 0, 0, 0 }, { 0, 1, 0 }, { 0, 0, 0 } },
        new int[,] { { 1, 0 }, { 0, 1 }, { 0, 0 } },
        new int[,] { { 0, 1, 0 }, { 0, 0, 0 }, { 0, 0, 0 } },
        new int[,] { { 1, 0, 1 }, { 0, 0, 0 } },
        new int[,] { { 0, 0, 0 }, { 0, 1, 0 }, { 0, 0, 0 } },
        new int[,] { { 0, 0, 0 }, { 0, 1, 0 }, { 0, 0, 0 } },
        new int[,] { { 0, 0, 0 }, { 0, 1, 0 }, { 0, 0, 0 } },
        new int[,] { { 0, 1, 0, 0 }, { 0, 0, 0, 0 } },
        new int[,] { { 0, 1, 0, 0 }, { 0, 0, 0, 0 } },
        new int[,] { { 1, 0, 0, 0 }, { 0, 0, 0, 0 } },
        new int[,] { { 1, 0, 0, 0, 1 } },
        new int[,] { { 1, 0, 0 }, { 0, 0, 0 }, { 0, 0, 0 } },
        new int[,] { { 1, 0, 0 }, { 0, 0, 1 } },
        new int[,] { { 1, 0 }, { 0, 0 }, { 0, 1 } },
        new int[,] { { 1, 0, 1 }, { 0, 1, 0 }, { 1, 0, 1 } }
    };

    // Sprite colour of each type, used as "block_" + colour.
    public static readonly string[] COLOR =
    {
        "yellow", "orange", "orange", "pink", "pink", "green", "green",
        "sky", "sky", "yellow", "purple", "blue", "red", "red",
        "mint", "mint", "blue", "navy",
        "gold", "gold", "gold", "gold", "gold", "gold", "gold", "gold", "gold",
        "gold", "gold", "gold", "gold", "gold", "gold", "gold", "gold", "gold", "gold"
    };
}
