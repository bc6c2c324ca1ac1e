/*
 * Completes a quest once 50 rotations are reported. BeginTracking subscribes OnAchievedTarget to
 * BlockJam.OnUseRotates, and the handler sets State to ACHIEVED and saves a PlayerPrefs flag that
 * IsAchieved reads back.
 */
using System;
using PriveLio;
using UnityEngine;

public class Use50Rotates : BJQuest
{
	public const string IS_ACHIEVED_KEY = "isUse50Rotates";

	public const int TARGET_COUNT = 50;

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
			return 0;
		}
	}

	public override string Title
	{
		get
		{
			return "Baby Spinner";
		}
	}

	public override string Description
	{
		get
		{
			return "Rotate blocks 50 times";
		}
	}

	public override BJConst.BLOCK_TYPE RewardBlockType
	{
		get
		{
			return BJConst.BLOCK_TYPE.R1_1;
		}
	}

	public override string RewardItemName
	{
		get
		{
			return "R1_1";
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
			return "Use50Rotates";
		}
	}

	protected override bool IsAchieved
	{
		get
		{
			return PlayerPrefs.GetInt("isUse50Rotates", 0) == 1;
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
			// Float division: 25 stored rotations gives 0.5, and 100 gives 2.0 since the ratio is
			// not clamped.
			return rotateCount / TARGET_COUNT;
		}
	}

	private void OnAchievedTarget(int achievedCount)
	{
		if (IsAchieved)
		{
			return;
		}
		// The test is inclusive and uses the count from the event: 50 completes the quest and 49
		// does not.
		if (achievedCount >= TARGET_COUNT)
		{
			base.State = PriveLio.Quest.STATE.ACHIEVED;
			PlayerPrefs.SetInt("isUse50Rotates", 1);
			PlayerPrefs.Save();
		}
	}
}
