/*
 * Completes a quest once a 1,000-point count is reported. BeginTracking subscribes
 * OnAchievedTarget to BlockJam.OnGetPoints, and the handler sets State to ACHIEVED and saves a
 * PlayerPrefs flag that IsAchieved reads back.
 */
using System;
using PriveLio;
using UnityEngine;

public class Get1000Points : BJQuest
{
	public const string IS_ACHIEVED_KEY = "isGet1000Points";

	public const int TARGET_POINT = 1000;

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
			return 1;
		}
	}

	public override string Title
	{
		get
		{
			return "Rising Star";
		}
	}

	public override string Description
	{
		get
		{
			return "Get 1,000 points";
		}
	}

	public override BJConst.BLOCK_TYPE RewardBlockType
	{
		get
		{
			return BJConst.BLOCK_TYPE.R5_1;
		}
	}

	public override string RewardItemName
	{
		get
		{
			return "R5_1";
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
			return "Get1000Points";
		}
	}

	protected override bool IsAchieved
	{
		get
		{
			return PlayerPrefs.GetInt("isGet1000Points", 0) == 1;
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
			// Float division of the stored amount: 500 points gives 0.5. Nothing clamps the
			// result, so 2,000 gives 2.0.
			return points / TARGET_POINT;
		}
	}

	private void OnAchievedTarget(int achievedCount)
	{
		if (IsAchieved)
		{
			return;
		}
		// The test is inclusive on the event's argument: 1,000 completes the quest and 999 does
		// not. The flag is saved right away.
		if (achievedCount >= TARGET_POINT)
		{
			base.State = PriveLio.Quest.STATE.ACHIEVED;
			PlayerPrefs.SetInt("isGet1000Points", 1);
			PlayerPrefs.Save();
		}
	}
}
