/*
 * Handles a video-unlock quest rather than a counter. BeginTracking subscribes OnReward to
 * QuestItem.OnWatchVideoToTry, and OnReward sets IsOnReward only when the reported id equals this
 * quest's ID.
 */
using System;
using PriveLio;
using UnityEngine;

public class WatchVideoToTry1 : BJQuest
{
	public const string IS_ACHIEVED_KEY = "isWatchVideoToTry1";

	public const int TARGET_COUNT = 1;

	public override int GroupIndex
	{
		get
		{
			return -1;
		}
	}

	public override int Index
	{
		get
		{
			return 1;
		}
	}

	public override string Title
	{
		get
		{
			return "God of Puzzle";
		}
	}

	public override string Description
	{
		get
		{
			return "Watch a video to use";
		}
	}

	public override BJConst.BLOCK_TYPE RewardBlockType
	{
		get
		{
			return BJConst.BLOCK_TYPE.R5_7;
		}
	}

	public override string RewardItemName
	{
		get
		{
			return "R5_7";
		}
	}

	public override int RewardCount
	{
		get
		{
			return 0;
		}
	}

	public override string ID
	{
		get
		{
			return "WatchVideoToTry1";
		}
	}

	protected override bool IsAchieved
	{
		get
		{
			return PlayerPrefs.GetInt("isWatchVideoToTry1", 0) == 1;
		}
	}

	public override void BeginTracking()
	{
		QuestItem.OnWatchVideoToTry += OnReward;
	}

	public override void EndTracking()
	{
		QuestItem.OnWatchVideoToTry -= OnReward;
	}

	public override float Progress
	{
		get
		{
			// Progress is all or nothing: 0 until the saved flag reads 1, then 1. This class only
			// reads that flag and never writes it.
			return (!IsAchieved) ? 0 : 1;
		}
	}

	public override bool IsExperienceReward
	{
		get
		{
			return true;
		}
	}

	private void OnReward(string _id)
	{
		// The expression !(_id != ID) is true when the ids are equal, so events for other quests
		// are ignored. The IsOnReward check means a repeat event for this id changes nothing.
		if (!IsOnReward && !(_id != ID))
		{
			IsOnReward = true;
		}
	}
}
