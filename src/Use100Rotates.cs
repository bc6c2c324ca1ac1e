/*
 * Completes a quest once 100 rotations are reported. BeginTracking subscribes OnAchievedTarget to
 * BlockJam.OnUseRotates, and the handler sets State to ACHIEVED and saves a PlayerPrefs flag that
 * IsAchieved reads back.
 */
using System;
using PriveLio;
using UnityEngine;

public class Use100Rotates : BJQuest
{
	public const string IS_ACHIEVED_KEY = "isUse100Rotates";

	public const int TARGET_COUNT = 100;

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
			return 1;
		}
	}

	public override string Title
	{
		get
		{
			return "Pinwheel";
		}
	}

	public override string Description
	{
		get
		{
			return "Rotate blocks 100 times";
		}
	}

	public override BJConst.BLOCK_TYPE RewardBlockType
	{
		get
		{
			return BJConst.BLOCK_TYPE.R4_3;
		}
	}

	public override string RewardItemName
	{
		get
		{
			return "R4_3";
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
			return "Use100Rotates";
		}
	}

	protected override bool IsAchieved
	{
		get
		{
			return PlayerPrefs.GetInt("isUse100Rotates", 0) == 1;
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
			// The stored rotation count is read as a float, so 50 rotations gives 0.5. The ratio
			// is not clamped, so 200 gives 2.0.
			return rotateCount / TARGET_COUNT;
		}
	}

	private void OnAchievedTarget(int achievedCount)
	{
		if (IsAchieved)
		{
			return;
		}
		// The test is inclusive and uses the event's count, not the stored one that Progress
		// reads: 100 completes the quest and 99 does not.
		if (achievedCount >= TARGET_COUNT)
		{
			base.State = PriveLio.Quest.STATE.ACHIEVED;
			PlayerPrefs.SetInt("isUse100Rotates", 1);
			PlayerPrefs.Save();
		}
	}
}
