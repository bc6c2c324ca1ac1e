/*
 * Completes a quest once a 700-point count is reported. BeginTracking subscribes OnAchievedTarget
 * to BlockJam.OnGetPoints, and the handler sets State to ACHIEVED and saves a PlayerPrefs flag
 * that IsAchieved reads back.
 */
using System;
using PriveLio;
using UnityEngine;

public class Get700Points : BJQuest
{
	public const string IS_ACHIEVED_KEY = "isGet700Points";

	public const int TARGET_POINT = 700;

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
			return 0;
		}
	}

	public override string Title
	{
		get
		{
			return "Rookie";
		}
	}

	public override string Description
	{
		get
		{
			return "Get 700 points";
		}
	}

	public override BJConst.BLOCK_TYPE RewardBlockType
	{
		get
		{
			return BJConst.BLOCK_TYPE.R4_1;
		}
	}

	public override string RewardItemName
	{
		get
		{
			return "R4_1";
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
			return "Get700Points";
		}
	}

	protected override bool IsAchieved
	{
		get
		{
			return PlayerPrefs.GetInt("isGet700Points", 0) == 1;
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
			// Float division: 350 stored points gives 0.5, and 1,400 gives 2.0 since the ratio is
			// not clamped.
			return points / TARGET_POINT;
		}
	}

	private void OnAchievedTarget(int achievedCount)
	{
		if (IsAchieved)
		{
			return;
		}
		// The test is inclusive on the event's argument: 700 completes the quest and 699 does not.
		// Save writes the flag to disk at once.
		if (achievedCount >= TARGET_POINT)
		{
			base.State = PriveLio.Quest.STATE.ACHIEVED;
			PlayerPrefs.SetInt("isGet700Points", 1);
			PlayerPrefs.Save();
		}
	}
}
