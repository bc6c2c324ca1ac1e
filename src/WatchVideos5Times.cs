/*
 * A quest that becomes achieved once QuestItem.OnWatchVideo reports a count of at least five. It
 * then sets State to ACHIEVED and stores 1 under "isWatchVideos5Times", which blocks any further
 * handling. Progress reports how many views remain, using the count in the
 * "ACHIEVED_WATCH_VIDEO_COUNT" preference.
 */
using PriveLio.Quest;
using Holoville.HOTween;
using UnityEngine;

public class WatchVideos5Times : BJQuest
{
    public const string IS_ACHIEVED_KEY = "isWatchVideos5Times";
    public const int TARGET_COUNT = 5;

    public override int GroupIndex { get { return -1; } }

    public override int Index { get { return 0; } }

    public override string Title { get { return "Breaking News"; } }

    public override string Description { get { return "Watch videos 5 times"; } }

    public override BJConst.BLOCK_TYPE RewardBlockType { get { return BJConst.BLOCK_TYPE.R6_2; } }

    public override string RewardItemName { get { return BJConst.BLOCK_TYPE.R6_2.ToString(); } }

    public override int RewardCount { get { return 0; } }

    public override string ID
    {
        get
        {
            return "WatchVideos5Times";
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
        QuestItem.OnWatchVideo += OnAchievedTarget;
    }

    public override void EndTracking()
    {
        QuestItem.OnWatchVideo -= OnAchievedTarget;
    }


    public override float Progress {
        get
        {
            var watchedCount = PlayerPrefs.GetInt("ACHIEVED_WATCH_VIDEO_COUNT", 0);
            // For example, 2 stored views give 3, a missing key gives 5, and counts above five
            // give negative values.
            return TARGET_COUNT - watchedCount;
        }
    }

    public override bool IsWatchReward
    {
        get
        {
            return true;
        }
    }

    void OnAchievedTarget(int achievedCount)
    {
        // The guard reads the stored flag rather than State, so it still holds after a restart.
        if (IsAchieved) return;

        // Uses the count passed with the event, not the stored preference that Progress reads.
        if(achievedCount >= TARGET_COUNT)
        {
            State = PriveLio.Quest.STATE.ACHIEVED;
            PlayerPrefs.SetInt(IS_ACHIEVED_KEY, 1);
            PlayerPrefs.Save();
        }
    }
}
