/*
 * Completes a quest once 500 rotations are reported. BeginTracking subscribes OnAchievedTarget to
 * BlockJam.OnUseRotates, and the handler sets State to ACHIEVED and saves a PlayerPrefs flag that
 * IsAchieved reads back.
 */
using System;
using PriveLio;
using UnityEngine;

public class Use500Rotates : BJQuest
{
	public const string IS_ACHIEVED_KEY = "isUse500Rotates";

	public const int TARGET_COUNT = 500;

	public override int GroupIndex
	{
		get
		{
			return 2;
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
			return "Merry-go-round";
		}
	}

	public override string Description
	{
		get
		{
			return "Rotate blocks 500 times";
		}
	}

	public override BJConst.BLOCK_TYPE RewardBlockType
	{
		get
		{
			return BJConst.BLOCK_TYPE.R6_1;
		}
	}

	public override string RewardItemName
	{
		get
		{
			return "R6_1";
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
			return "Use500Rotates";
		}
	}

	protected override bool IsAchieved
	{
		get
		{
			return PlayerPrefs.GetInt("isUse500Rotates", 0) == 1;
		}
	}

	public override void BeginTracking()
	{
		BlockJam.OnUseRotates += OnAchievedTarget;
	}

	public override void EndTracking()
	{
		BlockJam.OnUseRotates -= OnAchievedTarget;
	}

	public override float Progress
	{
		get
		{
			float rotateCount = PlayerPrefs.GetInt("ACHIEVED_ROTATE_COUNT", 0);
			// The stored count becomes a float before the division, so 250 rotations gives 0.5.
			// Counts past the target give more than 1, for example 1,000 gives 2.0.
			return rotateCount / TARGET_COUNT;
		}
	}

	private void OnAchievedTarget(int achievedCount)
	{
		// Once the flag is saved, later rotation events return here, so State is set only on the
		// first event that reaches the target.
		if (IsAchieved)
		{
			return;
		}
		if (achievedCount >= TARGET_COUNT)
		{
			base.State = PriveLio.Quest.STATE.ACHIEVED;
			PlayerPrefs.SetInt("isUse500Rotates", 1);
			PlayerPrefs.Save();
		}
	}
}
