/*
 * Completes a quest once a 2,000-point count is reported. BeginTracking subscribes
 * OnAchievedTarget to BlockJam.OnGetPoints, and the handler sets State to ACHIEVED and saves a
 * PlayerPrefs flag that IsAchieved reads back.
 */
using System;
using PriveLio;
using UnityEngine;

public class Get2000Points : BJQuest
{
	public const string IS_ACHIEVED_KEY = "isGet2000Points";

	public const int TARGET_POINT = 2000;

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
			return 2;
		}
	}

	public override string Title
	{
		get
		{
			return "Mania";
		}
	}

	public override string Description
	{
		get
		{
			return "Get 2,000 points";
		}
	}

	public override BJConst.BLOCK_TYPE RewardBlockType
	{
		get
		{
			return BJConst.BLOCK_TYPE.R5_2;
		}
	}

	public override string RewardItemName
	{
		get
		{
			return "R5_2";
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
			return "Get2000Points";
		}
	}

	protected override bool IsAchieved
	{
		get
		{
			return PlayerPrefs.GetInt("isGet2000Points", 0) == 1;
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
			// The stored amount becomes a float before the division, so 1,000 points gives 0.5.
			// Amounts past the target give more than 1, for example 4,000 gives 2.0.
			return points / TARGET_POINT;
		}
	}

	private void OnAchievedTarget(int achievedCount)
	{
		// After the flag is saved, every later point event stops here, so State is set only on the
		// first qualifying event.
		if (IsAchieved)
		{
			return;
		}
		if (achievedCount >= TARGET_POINT)
		{
			base.State = PriveLio.Quest.STATE.ACHIEVED;
			PlayerPrefs.SetInt("isGet2000Points", 1);
			PlayerPrefs.Save();
		}
	}
}
