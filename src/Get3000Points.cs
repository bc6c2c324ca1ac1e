/*
 * Completes a quest once a 3,000-point count is reported. BeginTracking subscribes
 * OnAchievedTarget to BlockJam.OnGetPoints, and the handler sets State to ACHIEVED and saves a
 * PlayerPrefs flag that IsAchieved reads back.
 */
using System;
using PriveLio;
using UnityEngine;

public class Get3000Points : BJQuest
{
	public const string IS_ACHIEVED_KEY = "isGet3000Points";

	public const int TARGET_POINT = 3000;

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
			return 3;
		}
	}

	public override string Title
	{
		get
		{
			return "Super Star";
		}
	}

	public override string Description
	{
		get
		{
			return "Get 3,000 points";
		}
	}

	public override BJConst.BLOCK_TYPE RewardBlockType
	{
		get
		{
			return BJConst.BLOCK_TYPE.R5_3;
		}
	}

	public override string RewardItemName
	{
		get
		{
			return "R5_3";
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
			return "Get3000Points";
		}
	}

	protected override bool IsAchieved
	{
		get
		{
			return PlayerPrefs.GetInt("isGet3000Points", 0) == 1;
		}
	}

	public override void BeginTracking()
	{
		// Call this once and pair it with EndTracking; each extra call adds another subscription,
		// so the handler would run again on the same event.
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
			// Float division: 1,500 stored points gives 0.5, and 6,000 gives 2.0 because the ratio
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
		if (achievedCount >= TARGET_POINT)
		{
			base.State = PriveLio.Quest.STATE.ACHIEVED;
			PlayerPrefs.SetInt("isGet3000Points", 1);
			PlayerPrefs.Save();
		}
	}
}
