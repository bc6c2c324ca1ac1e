/*
 * Completes a quest once 300 stars are collected. BeginTracking subscribes OnAchievedTarget to
 * BlockJam.OnCollectStars, and the handler sets State to ACHIEVED and saves a PlayerPrefs flag
 * that IsAchieved reads back.
 */
using System;
using PriveLio;
using UnityEngine;

public class Collect300Stars : BJQuest
{
	public const string IS_ACHIEVED_KEY = "isCollect300Stars";

	public const int TARGET_COUNT = 300;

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
			return 0;
		}
	}

	public override string Title
	{
		get
		{
			return "Twinkle Star";
		}
	}

	public override string Description
	{
		get
		{
			return "Collect 300 stars";
		}
	}

	public override BJConst.BLOCK_TYPE RewardBlockType
	{
		get
		{
			return BJConst.BLOCK_TYPE.R4_2;
		}
	}

	public override string RewardItemName
	{
		get
		{
			return "R4_2";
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
			return "Collect300Stars";
		}
	}

	protected override bool IsAchieved
	{
		get
		{
			return PlayerPrefs.GetInt("isCollect300Stars", 0) == 1;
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
			// The division is done in floats, so 150 stored stars gives 0.5. Counts past the
			// target are not clamped, so 600 gives 2.0.
			return starCount / TARGET_COUNT;
		}
	}

	private void OnAchievedTarget(int achievedCount)
	{
		// Once the flag is saved, later star events return here and touch neither State nor
		// PlayerPrefs again.
		if (IsAchieved)
		{
			return;
		}
		if (achievedCount >= TARGET_COUNT)
		{
			base.State = PriveLio.Quest.STATE.ACHIEVED;
			PlayerPrefs.SetInt("isCollect300Stars", 1);
			PlayerPrefs.Save();
		}
	}
}
