/*
 * Base class for quests that keeps per-quest reward flags and a watched-video time in PlayerPrefs.
 * Each key is a prefix plus the quest's ID, for example "IS_ON_REWARD" + "WatchVideoToTry3".
 * Subclasses override the virtual defaults: zero progress, no watch reward, no experience reward,
 * and an R1_1 reward block type.
 */
using UnityEngine;
using PriveLio.Quest;

public abstract class BJQuest : Quest
{
    /// <summary>
    /// These prefixes are protected and not readonly, so a subclass that changes one reads and
    /// writes different keys.
    /// </summary>
    protected string IS_ON_REWARD_KEY_PREFIX = "IS_ON_REWARD";
    protected string IS_SHOW_REWARD_KEY_PREFIX = "IS_SHOW_REWARD";
    protected string WATCHED_TIME_KEY_PREFIX = "WATCHED_TIME";
    protected string IS_TRY_MODE_KEY_PREFIX = "IS_TRY_MODE";

    public virtual float Progress
    {
        get
        {
            return 0;
        }
    }

    public virtual bool IsOnReward
    {
        get
        {
            return PlayerPrefs.GetInt(IS_ON_REWARD_KEY_PREFIX + ID, 0) == 1 ? true : false;
        }
        set
        {
            // Each setter saves at once, so a flag persists right after it is set. A key that was
            // never set reads as false.
            PlayerPrefs.SetInt(IS_ON_REWARD_KEY_PREFIX + ID, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public virtual bool IsShowReward
    {
        get
        {
            return PlayerPrefs.GetInt(IS_SHOW_REWARD_KEY_PREFIX + ID, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(IS_SHOW_REWARD_KEY_PREFIX + ID, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public virtual BJConst.BLOCK_TYPE RewardBlockType
    {
        get
        {
            return BJConst.BLOCK_TYPE.R1_1;
        }
    }

    public virtual bool IsWatchReward {  get { return false; } }

    public virtual bool IsExperienceReward
    {
        get
        {
            return false;
        }
    }

    public virtual string WatchedVideoTime
    {
        get
        {
            // Returns an empty string when no time has been stored.
            return PlayerPrefs.GetString(WATCHED_TIME_KEY_PREFIX + ID, string.Empty);
        }
        set
        {
            PlayerPrefs.SetString(WATCHED_TIME_KEY_PREFIX + ID, value);
            PlayerPrefs.Save();
        }
    }
}
