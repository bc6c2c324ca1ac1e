/*
 * A quest with the ID "WatchVideoToTry3" that turns its reward flag on when
 * QuestItem.OnWatchVideoToTry fires with this quest's ID. IsAchieved reads the
 * "isWatchVideoToTry3" preference, which this class never writes, and Progress is 1 or 0 from that
 * flag.
 */
using PriveLio.Quest;
using Holoville.HOTween;
using UnityEngine;

public class WatchVideoToTry3 : BJQuest
{
    public const string IS_ACHIEVED_KEY = "isWatchVideoToTry3";
    public const int TARGET_COUNT = 1;

    public override int GroupIndex { get { return -1; } }

    public override int Index { get { return 3; } }

    public override string Title { get { return "Merry-go-round"; } }

    public override string Description { get { return "Watch a video to use"; } }

    public override BJConst.BLOCK_TYPE RewardBlockType { get { return BJConst.BLOCK_TYPE.R6_1; } }

    public override string RewardItemName { get { return BJConst.BLOCK_TYPE.R6_1.ToString(); } }

    public override int RewardCount { get { return 0; } }

    public override string ID
    {
        get
        {
            return "WatchVideoToTry3";
        }
    }

    protected override bool IsAchieved
    {
        get
        {
            return PlayerPrefs.GetInt(IS_ACHIEVED_KEY, 0) == 1;
        }
    }

    public override void BeginTracking()
    {
        // BeginTracking and EndTracking must be called in pairs, since each call adds or removes
        // one handler on the static event.
        QuestItem.OnWatchVideoToTry += OnReward;
    }

    public override void EndTracking()
    {
        QuestItem.OnWatchVideoToTry -= OnReward;
    }


    public override float Progress { get { return IsAchieved ? 1 : 0; } }

    public override bool IsExperienceReward
    {
        get
        {
            return true;
        }
    }

    void OnReward(string _id)
    {
        // Events for other quest IDs, and repeats after the flag is on, leave it unchanged.
        // Setting IsOnReward saves it to PlayerPrefs at once.
        if (IsOnReward) return;
        if (_id != ID) return;

        IsOnReward = true;
    }
}
