/*
 * Tests the quest list. Counting quests are raised through the game's events up to their targets.
 * Each try quest's video turns on a reward that a new game turns off after three hours. Quest
 * states persist across reboots on the same PlayerPrefs file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PriveLio.Quest;
using UnityEngine;
using Xunit;

public class QuestTests
{
    // Each counting quest names its target in its ID, after the kind of count it listens to.
    static readonly Dictionary<string, Action<int>> Raise = new Dictionary<string, Action<int>>
    {
        { "Get", n => BlockJam.OnGetPoints(n) },
        { "Collect", n => BlockJam.OnCollectStars(n) },
        { "Use", n => BlockJam.OnUseRotates(n) },
        { "WatchVideos", n => QuestItem.OnWatchVideo(n) }
    };

    /// <summary>
    /// Reads the first run of digits in the ID, e.g. Get700Points gives 700.
    /// </summary>
    static int Target(Quest quest)
    {
        return int.Parse(Regex.Match(quest.ID, @"\d+").Value);
    }

    [Fact]
    public void CountingQuestsAreAchievedAtTheirTargetsAndKeepTheRewardedState()
    {
        string prefs = Host.Boot();
        QuestManager.Init();
        Assert.Equal(20, QuestManager.Quests.Count);

        // With ascending targets, a raise of target minus one can only reach smaller targets that
        // the loop has already achieved, never a quest it has yet to check.
        List<Quest> counting = QuestManager.Quests.Where(q => !((BJQuest)q).IsExperienceReward).OrderBy(Target).ToList();
        Assert.Equal(17, counting.Count);
        foreach (Quest quest in counting)
        {
            // The ID's leading non-digits pick the event, e.g. WatchVideos5Times uses WatchVideos.
            Action<int> raise = Raise[Regex.Match(quest.ID, @"^\D+").Value];
            Assert.Equal(STATE.TRACKING, quest.State);
            raise(Target(quest) - 1);
            Assert.Equal(STATE.TRACKING, quest.State);
            raise(Target(quest));
            Assert.Equal(STATE.ACHIEVED, quest.State);
        }

        Game.Quest("Get700Points").State = STATE.REWARDED;
        BlockJam.OnGetPoints(100000);
        // Later counts do not pull a rewarded quest back to achieved.
        Assert.Equal(STATE.REWARDED, Game.Quest("Get700Points").State);

        // States are kept across starts.
        Host.Boot(prefs);
        QuestManager.Init();
        Assert.Equal(STATE.REWARDED, Game.Quest("Get700Points").State);
        Assert.Equal(STATE.ACHIEVED, Game.Quest("Get1000Points").State);
        // Get1000Points keeps the state the loop gave it. The try quest sits outside the counting
        // list and was never raised.
        Assert.Equal(STATE.TRACKING, Game.Quest("WatchVideoToTry1").State);
    }

    [Fact]
    public void TryRewardsTurnOnForTheirOwnVideoAndExpireAfterThreeHours()
    {
        Host.Start(Game.Saved(20, new[] { 0, 0, 0 }), "press Pause", "press QuestBanner");
        BJQuest[] tries = new[] { "WatchVideoToTry1", "WatchVideoToTry2", "WatchVideoToTry3" }.Select(Game.Quest).ToArray();
        Game.Tap(Game.Item("WatchVideoToTry2").transform.Find("Video").gameObject);
        Host.Run("press OK");
        // Each video turns on only its own quest's reward.
        Assert.Equal(new[] { false, true, false }, tries.Select(q => q.IsOnReward));
        Game.Tap(Game.Item("WatchVideoToTry1").transform.Find("Video").gameObject);
        Host.Run("press OK");
        Assert.Equal(new[] { true, true, false }, tries.Select(q => q.IsOnReward));

        // A new game turns off the reward whose video is three hours old.
        const string format = "yyyy/MM/dd HH:mm:ss";
        // Try1, watched one minute short of three hours ago, stays on. Try2, one second past three
        // hours, expires.
        tries[0].WatchedVideoTime = DateTime.Now.AddHours(-3).AddMinutes(1).ToString(format);
        tries[1].WatchedVideoTime = DateTime.Now.AddHours(-3).AddSeconds(-1).ToString(format);
        // The restart starts a new game, which checks the watched times.
        Host.Run("back", "press Restart", "press Pause", "press QuestBanner");
        Assert.Equal(new[] { true, false, false }, tries.Select(q => q.IsOnReward));
        // The expired quest offers its video again.
        Assert.True(Game.Item("WatchVideoToTry2").transform.Find("Video").gameObject.activeSelf);
    }
}
