/*
 * Completes a quest once 3,000 stars are collected. BeginTracking subscribes OnAchievedTarget to
 * BlockJam.OnCollectStars, and the handler sets State to ACHIEVED and saves a PlayerPrefs flag
 * that IsAchieved reads back.
 */
using System;
using PriveLio;
using UnityEngine;

public class Collect3000Stars : BJQuest
{
	public const string IS_ACHIEVED_KEY = "isCollect3000Stars";

	public const int TARGET_COUNT = 3000;

	public override int GroupIndex
	{
		get
		{
			return 1;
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
			return "Star Collector";
		}
	}

	public override string Description
	{
		get
		{
			return "Collect 3,000 stars";
		}
	}

	public override BJConst.BLOCK_TYPE RewardBlockType
	{
		get
		{
			return BJConst.BLOCK_TYPE.R5_10;
		}
	}

	public override string RewardItemName
	{
		get
		{
			return "R5_10";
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
			return "Collect3000Stars";
		}
	}

	protected override bool IsAchieved
	{
		get
		{
			return PlayerPrefs.GetInt("isCollect3000Stars", 0) == 1;
		}
	}

	public override void BeginTracking()
	{
		BlockJam.OnCollectStars += OnAchievedTarget;
	}

	public override void EndTracking()
	{
		BlockJam.OnCollectStars -= OnAchievedTarget;
	}

	public override float Progress
	{
		get
		{
			float starCount = PlayerPrefs.GetInt("ACHIEVED_STAR_COUNT", 0);
			// The stored count is read into a float, so the division keeps its fraction: 1,500
			// stars gives 0.5. Nothing clamps the ratio, so 6,000 stars gives 2.0.
			return starCount / TARGET_COUNT;
		}
	}

	private void OnAchievedTarget(int achievedCount)
	{
		if (IsAchieved)
		{
			return;
		}
		// The test uses the count passed by the event, not the stored count that Progress reads.
		// It is inclusive, so 3,000 completes the quest and 2,999 does not.
		if (achievedCount >= TARGET_COUNT)
		{
			base.State = PriveLio.Quest.STATE.ACHIEVED;
			PlayerPrefs.SetInt("isCollect3000Stars", 1);
			PlayerPrefs.Save();
		}
	}
}
