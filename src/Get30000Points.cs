/*
 * Completes a quest once a 30,000-point count is reported. BeginTracking subscribes
 * OnAchievedTarget to BlockJam.OnGetPoints, and the handler sets State to ACHIEVED and saves a
 * PlayerPrefs flag that IsAchieved reads back.
 */
using System;
using PriveLio;
using UnityEngine;

public class Get30000Points : BJQuest
{
	public const string IS_ACHIEVED_KEY = "isGet30000Points";

	public const int TARGET_POINT = 30000;

	public override int GroupIndex
	{
		get
		{
			return 0;
		}
	}

	public override int Index
	{
		get
		{
			return 6;
		}
	}

	public override string Title
	{
		get
		{
			return "World Record";
		}
	}

	public override string Description
	{
		get
		{
			return "Get 30,000 points";
		}
	}

	public override BJConst.BLOCK_TYPE RewardBlockType
	{
		get
		{
			return BJConst.BLOCK_TYPE.R5_6;
		}
	}

	public override string RewardItemName
	{
		get
		{
			return "R5_6";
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
			return "Get30000Points";
		}
	}

	protected override bool IsAchieved
	{
		get
		{
			return PlayerPrefs.GetInt("isGet30000Points", 0) == 1;
		}
	}

	public override void BeginTracking()
	{
		BlockJam.OnGetPoints += OnAchievedTarget;
	}

	public override void EndTracking()
	{
		BlockJam.OnGetPoints -= OnAchievedTarget;
	}

	public override float Progress
	{
		get
		{
			float points = PlayerPrefs.GetInt("ACHIEVED_AMOUNT", 0);
			// Float division: 15,000 stored points gives 0.5, and 60,000 gives 2.0 since the ratio
			// is not clamped.
			return points / TARGET_POINT;
		}
	}

	private void OnAchievedTarget(int achievedCount)
	{
		if (IsAchieved)
		{
			return;
		}
		// The test is inclusive on the count from the event, not the stored amount: 30,000
		// completes the quest and 29,999 does not.
		if (achievedCount >= TARGET_POINT)
		{
			base.State = PriveLio.Quest.STATE.ACHIEVED;
			PlayerPrefs.SetInt("isGet30000Points", 1);
			PlayerPrefs.Save();
		}
	}
}
