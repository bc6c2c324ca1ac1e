/*
 * Completes a quest once a 5,000-point count is reported. BeginTracking subscribes
 * OnAchievedTarget to BlockJam.OnGetPoints, and the handler sets State to ACHIEVED and saves a
 * PlayerPrefs flag that IsAchieved reads back.
 */
using System;
using PriveLio;
using UnityEngine;

public class Get5000Points : BJQuest
{
	public const string IS_ACHIEVED_KEY = "isGet5000Points";

	public const int TARGET_POINT = 5000;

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
			return 4;
		}
	}

	public override string Title
	{
		get
		{
			return "Expert";
		}
	}

	public override string Description
	{
		get
		{
			return "Get 5,000 points";
		}
	}

	public override BJConst.BLOCK_TYPE RewardBlockType
	{
		get
		{
			return BJConst.BLOCK_TYPE.R5_4;
		}
	}

	public override string RewardItemName
	{
		get
		{
			return "R5_4";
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
			return "Get5000Points";
		}
	}

	protected override bool IsAchieved
	{
		get
		{
			return PlayerPrefs.GetInt("isGet5000Points", 0) == 1;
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
			// Float division of the stored amount: 2,500 points gives 0.5. Nothing clamps the
			// result, so 10,000 gives 2.0.
			return points / TARGET_POINT;
		}
	}

	private void OnAchievedTarget(int achievedCount)
	{
		if (IsAchieved)
		{
			return;
		}
		// The test is inclusive on the count from the event, not the stored amount: 5,000
		// completes the quest and 4,999 does not.
		if (achievedCount >= TARGET_POINT)
		{
			base.State = PriveLio.Quest.STATE.ACHIEVED;
			PlayerPrefs.SetInt("isGet5000Points", 1);
			PlayerPrefs.Save();
		}
	}
}
