/*
 * Handles a video-unlock quest rather than a counter. BeginTracking subscribes OnReward to
 * QuestItem.OnWatchVideoToTry, and OnReward sets IsOnReward only when the reported id equals this
 * quest's ID.
 */
using System;
using PriveLio;
using UnityEngine;

public class WatchVideoToTry2 : BJQuest
{
	public const string IS_ACHIEVED_KEY = "isWatchVideoToTry2";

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
			return 2;
		}
	}

	public override string Title
	{
		get
		{
			return "Starry Night";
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
			return BJConst.BLOCK_TYPE.R9_1;
		}
	}

	public override string RewardItemName
	{
		get
		{
			return "R9_1";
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
			return "WatchVideoToTry2";
		}
	}

	protected override bool IsAchieved
	{
		get
		{
			return PlayerPrefs.GetInt("isWatchVideoToTry2", 0) == 1;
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
			// The value is either 0 or 1 and follows the saved flag alone. This class reads that
			// key but does not write it.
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
		// The handler acts only when the event's id equals ID and IsOnReward is still false, so a
		// second matching event leaves the state as it is.
		if (!IsOnReward && !(_id != ID))
		{
			IsOnReward = true;
		}
	}
}
