/*
 * Completes a quest once 5,000 stars are collected. BeginTracking subscribes OnAchievedTarget to
 * BlockJam.OnCollectStars, and the handler sets State to ACHIEVED and saves a PlayerPrefs flag
 * that IsAchieved reads back.
 */
using System;
using PriveLio;
using UnityEngine;

public class Collect5000Stars : BJQuest
{
	public const string IS_ACHIEVED_KEY = "isCollect5000Stars";

	public const int TARGET_COUNT = 5000;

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
			return 4;
		}
	}

	public override string Title
	{
		get
		{
			return "Star Finder";
		}
	}

	public override string Description
	{
		get
		{
			return "Collect 5,000 stars";
		}
	}

	public override BJConst.BLOCK_TYPE RewardBlockType
	{
		get
		{
			return BJConst.BLOCK_TYPE.R5_11;
		}
	}

	public override string RewardItemName
	{
		get
		{
			return "R5_11";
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
			return "Collect5000Stars";
		}
	}

	protected override bool IsAchieved
	{
		get
		{
			return PlayerPrefs.GetInt("isCollect5000Stars", 0) == 1;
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
			// The int is widened to float before the division, so 2,500 stars yields 0.5 rather
			// than 0. Nothing clamps the ratio, so 10,000 yields 2.0.
			return starCount / TARGET_COUNT;
		}
	}

	private void OnAchievedTarget(int achievedCount)
	{
		if (IsAchieved)
		{
			return;
		}
		// The test is inclusive and uses the count passed by the event, not the stored one: 5,000
		// completes the quest and 4,999 does not.
		if (achievedCount >= TARGET_COUNT)
		{
			base.State = PriveLio.Quest.STATE.ACHIEVED;
			PlayerPrefs.SetInt("isCollect5000Stars", 1);
			PlayerPrefs.Save();
		}
	}
}
