/*
 * Completes a quest once 300 rotations are reported. BeginTracking subscribes OnAchievedTarget to
 * BlockJam.OnUseRotates, and the handler sets State to ACHIEVED and saves a PlayerPrefs flag that
 * IsAchieved reads back.
 */
using System;
using PriveLio;
using UnityEngine;

public class Use300Rotates : BJQuest
{
	public const string IS_ACHIEVED_KEY = "isUse300Rotates";

	public const int TARGET_COUNT = 300;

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
			return 2;
		}
	}

	public override string Title
	{
		get
		{
			return "Windmill";
		}
	}

	public override string Description
	{
		get
		{
			return "Rotate blocks 300 times";
		}
	}

	public override BJConst.BLOCK_TYPE RewardBlockType
	{
		get
		{
			return BJConst.BLOCK_TYPE.R5_12;
		}
	}

	public override string RewardItemName
	{
		get
		{
			return "R5_12";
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
			return "Use300Rotates";
		}
	}

	protected override bool IsAchieved
	{
		get
		{
			return PlayerPrefs.GetInt("isUse300Rotates", 0) == 1;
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
			// Float division: 150 stored rotations gives 0.5, and 600 gives 2.0 because nothing
			// clamps the ratio.
			return rotateCount / TARGET_COUNT;
		}
	}

	private void OnAchievedTarget(int achievedCount)
	{
		if (IsAchieved)
		{
			return;
		}
		// The test is inclusive on the event's argument: 300 completes the quest and 299 does not.
		// The flag is saved right away.
		if (achievedCount >= TARGET_COUNT)
		{
			base.State = PriveLio.Quest.STATE.ACHIEVED;
			PlayerPrefs.SetInt("isUse300Rotates", 1);
			PlayerPrefs.Save();
		}
	}
}
