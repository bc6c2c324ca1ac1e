/*
 * Completes a quest once a 50,000-point count is reported. BeginTracking subscribes
 * OnAchievedTarget to BlockJam.OnGetPoints, and the handler sets State to ACHIEVED and saves a
 * PlayerPrefs flag that IsAchieved reads back.
 */
using System;
using PriveLio;
using UnityEngine;

public class Get50000Points : BJQuest
{
	public const string IS_ACHIEVED_KEY = "isGet50000Points";

	public const int TARGET_POINT = 50000;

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
			return 7;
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
			return "Get 50,000 points";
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
			return "Get50000Points";
		}
	}

	protected override bool IsAchieved
	{
		get
		{
			return PlayerPrefs.GetInt("isGet50000Points", 0) == 1;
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
			// The stored amount is read as a float, so 25,000 points gives 0.5. The ratio is not
			// clamped, so 100,000 gives 2.0.
			return points / TARGET_POINT;
		}
	}

	private void OnAchievedTarget(int achievedCount)
	{
		if (IsAchieved)
		{
			return;
		}
		// The test is inclusive and uses the event's argument: 50,000 completes the quest and
		// 49,999 does not.
		if (achievedCount >= TARGET_POINT)
		{
			base.State = PriveLio.Quest.STATE.ACHIEVED;
			PlayerPrefs.SetInt("isGet50000Points", 1);
			PlayerPrefs.Save();
		}
	}
}
