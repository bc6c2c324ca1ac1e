/*
 * Completes a quest once a 10,000-point count is reported. BeginTracking subscribes
 * OnAchievedTarget to BlockJam.OnGetPoints, and the handler sets State to ACHIEVED and saves a
 * PlayerPrefs flag that IsAchieved reads back.
 */
using System;
using PriveLio;
using UnityEngine;

public class Get10000Points : BJQuest
{
	public const string IS_ACHIEVED_KEY = "isGet10000Points";

	public const int TARGET_POINT = 10000;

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
			return 5;
		}
	}

	public override string Title
	{
		get
		{
			return "Master";
		}
	}

	public override string Description
	{
		get
		{
			return "Get 10,000 points";
		}
	}

	public override BJConst.BLOCK_TYPE RewardBlockType
	{
		get
		{
			return BJConst.BLOCK_TYPE.R5_5;
		}
	}

	public override string RewardItemName
	{
		get
		{
			return "R5_5";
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
			return "Get10000Points";
		}
	}

	protected override bool IsAchieved
	{
		get
		{
			return PlayerPrefs.GetInt("isGet10000Points", 0) == 1;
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
			// The stored amount is read as a float, so 5,000 points gives 0.5. The ratio is not
			// clamped, so 20,000 gives 2.0.
			return points / TARGET_POINT;
		}
	}

	private void OnAchievedTarget(int achievedCount)
	{
		if (IsAchieved)
		{
			return;
		}
		// The test is inclusive and uses the event's argument, not the stored amount that Progress
		// reads: 10,000 completes the quest and 9,999 does not.
		if (achievedCount >= TARGET_POINT)
		{
			base.State = PriveLio.Quest.STATE.ACHIEVED;
			PlayerPrefs.SetInt("isGet10000Points", 1);
			PlayerPrefs.Save();
		}
	}
}
