/*
 * Completes a quest once 500 stars are collected. BeginTracking subscribes OnAchievedTarget to
 * BlockJam.OnCollectStars, and the handler sets State to ACHIEVED and saves a PlayerPrefs flag
 * that IsAchieved reads back.
 */
using System;
using PriveLio;
using UnityEngine;

public class Collect500Stars : BJQuest
{
	public const string IS_ACHIEVED_KEY = "isCollect500Stars";

	public const int TARGET_COUNT = 500;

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
			return 1;
		}
	}

	public override string Title
	{
		get
		{
			return "Shooting Star";
		}
	}

	public override string Description
	{
		get
		{
			return "Collect 500 stars";
		}
	}

	public override BJConst.BLOCK_TYPE RewardBlockType
	{
		get
		{
			return BJConst.BLOCK_TYPE.R5_8;
		}
	}

	public override string RewardItemName
	{
		get
		{
			return "R5_8";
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
			return "Collect500Stars";
		}
	}

	protected override bool IsAchieved
	{
		get
		{
			return PlayerPrefs.GetInt("isCollect500Stars", 0) == 1;
		}
	}

	public override void BeginTracking()
	{
		BlockJam.OnCollectStars += OnAchievedTarget;
	}

	/// <summary>
	/// This must mirror BeginTracking; a handler left subscribed keeps running on later star
	/// events.
	/// </summary>
	public override void EndTracking()
	{
		BlockJam.OnCollectStars -= OnAchievedTarget;
	}

	public override float Progress
	{
		get
		{
			float starCount = PlayerPrefs.GetInt("ACHIEVED_STAR_COUNT", 0);
			// Float division: 250 stored stars gives 0.5, and 1,000 gives 2.0 because the ratio is
			// not clamped.
			return starCount / TARGET_COUNT;
		}
	}

	private void OnAchievedTarget(int achievedCount)
	{
		if (IsAchieved)
		{
			return;
		}
		// The test is inclusive, so a count of 500 sets ACHIEVED. Save then writes the flag to
		// disk at once.
		if (achievedCount >= TARGET_COUNT)
		{
			base.State = PriveLio.Quest.STATE.ACHIEVED;
			PlayerPrefs.SetInt("isCollect500Stars", 1);
			PlayerPrefs.Save();
		}
	}
}
