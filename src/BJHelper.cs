/*
 * Exposes game settings as static properties. CurrentMode is read from the "GAMEMODE" preference.
 * The tuning numbers branch on whether DataContainer's postfix is "A", and both branches return
 * the same value.
 */
using PriveLio;
using PriveLio.Quest;
using UnityEngine;

public static class BJHelper
{
    public static BJConst.GAME_MODE CurrentMode
    {
        get
        {
            // A missing key reads as 0, so the mode falls back to the enum member whose value is
            // 0.
            return (BJConst.GAME_MODE)PlayerPrefs.GetInt("GAMEMODE");
        }
    }

    public static int RotateChargeCount
    {
        get
        {
            if (DataContainer<Data.Root>.GetPostfix() == "A") return 6;
            else return 6;
        }
    }

    public static int BlockStarGenRate
    {
        get
        {
            if (DataContainer<Data.Root>.GetPostfix() == "A") return 60;
            else return 60;
        }
    }

    public static int ContinueNeedScore
    {
        get
        {
            if (DataContainer<Data.Root>.GetPostfix() == "A") return 100;
            else return 100;
        }
    }

    public static int BaseSetNumber
    {
        get
        {
            if (DataContainer<Data.Root>.GetPostfix() == "A") return 3;
            else return 3;
        }
    }
}
