/*
 * Shows one quest as a row in a list and handles its buttons. Init stores the quest, then lays the
 * row out for its state (tracking, achieved or rewarded) and builds a pooled reward block whose
 * size, transparency and shine follow that state. The click, video and toggle handlers change the
 * quest's State, IsOnReward or WatchedVideoTime and then rerun the layout and block methods, so
 * the row follows the data. Video and experience rewards add a rewarded-ad path and a three-hour
 * countdown coroutine. Static events let other screens react when a reward is taken or a video is
 * watched.
 */
using UnityEngine;
using System;
using System.Collections;
using PriveLio.Context;
using PriveLio.Quest;
using Holoville.HOTween;

public class QuestItem : BMRecycler
{
	#region UI Variables

	[SerializeField]
	private tk2dSprite newBadge;
	[SerializeField]
	private tk2dSlicedSprite outline;
	[SerializeField]
	private tk2dSlicedSprite maskBg;

	[SerializeField]
	private GameObject texts;
	[SerializeField]
	private TextMesh titleText;
	[SerializeField]
	private TextMesh titleTextShadow;
	[SerializeField]
	private TextMesh descText;
	[SerializeField]
	private TextMesh descTextShadow;
	
	[SerializeField]
	private GameObject button;
	[SerializeField]
	private GameObject videoButton;
	[SerializeField]
	private tk2dSprite videoButtonText;
	[SerializeField]
	private tk2dUIToggleButton toggle;

	[SerializeField]
	private GameObject progressBar;
	[SerializeField]
	private tk2dTiledSprite progress;
	[SerializeField]
	private TMPro.TextMeshPro progressText;

	[SerializeField]
	private GameObject timer;
	[SerializeField]
	private TextMesh timerText;
	[SerializeField]
	private TextMesh timerTextShadow;

	[SerializeField]
	private Transform blockHolder;
	[SerializeField]
	private tk2dSprite blockHolderBG;

	[SerializeField]
	private ParticleSystem activeEffect;
	[SerializeField]
	private ParticleSystem inactiveEffect;

	#endregion

	#region Events

	/// <summary>
	/// Static events, so one subscriber hears every row: OnClickGetEvent fires after the reward
	/// popup's callback has updated the row, OnWatchVideo receives the new stored watch total, and
	/// OnWatchVideoToTry receives the quest ID.
	/// </summary>
	public static Action OnClickGetEvent;
	public static Action<int> OnWatchVideo;
	public static Action<string> OnWatchVideoToTry;
	#endregion

	#region Variables
	private BJQuest bJQuest;
	private Block block;

	#endregion


	#region Methods
	/// <summary>
	/// The quest must be set before the three steps run, because each of them reads it; the layout
	/// is set before the block is built.
	/// </summary>
	public void Init(BJQuest quest)
	{
		bJQuest = quest;

		SetTexts();
		SetQuestUI();
		SetRewardBlock();
	}

	void SetTexts()
	{
		titleText.text = bJQuest.Title;
		titleTextShadow.text = bJQuest.Title;

		descText.text = bJQuest.Description;
		descTextShadow.text = bJQuest.Description;
	}

	void SetQuestUI()
	{
		// A state outside these three cases leaves the row's objects as they were.
		switch (bJQuest.State)
		{
		case PriveLio.Quest.STATE.TRACKING:
			SetTrackingQuestUI();
			break;
		case PriveLio.Quest.STATE.ACHIEVED:
			SetAchievedQuestUI();
			break;
		case PriveLio.Quest.STATE.REWARDED:
			SetRewardedQuestUI();
			break;
		}
	}

	void SetTrackingQuestUI()
	{
		outline.gameObject.SetActive(false);
		newBadge.gameObject.SetActive(false);
		maskBg.gameObject.SetActive(false);
		button.SetActive (false);
		toggle.gameObject.SetActive(false);
		timer.SetActive(false);
		
		texts.transform.localPosition =  new Vector3(-5.6f, 0.0f, -1.0f);
		blockHolder.localPosition =  new Vector3(4.8f, 0.0f, -1.0f);
		blockHolderBG.spriteName = "quest_list_block_bg_01";

		// Three kinds of tracking quest: a watch reward shows the video button labelled with a
		// count, an experience reward shows a "try" video button unless it is already in use, and
		// any other quest shows a progress bar.
		if (bJQuest.IsWatchReward)
		{
			progressBar.SetActive(false);
			videoButton.SetActive(true);
			videoButton.transform.localPosition =  new Vector3(1.8f, 0.0f, -1.0f);
			float value = bJQuest.Progress;
			// Progress is used as a count here and cut to an int, so 3.0 picks the sprite
			// "text_x3".
			videoButtonText.spriteName = string.Format("text_x{0}", (int)value);
		}
		else if (bJQuest.IsExperienceReward)
		{
			if (bJQuest.IsOnReward)
			{
				// An experience reward stays in the tracking state while it is in use, so the
				// rewarded layout with its countdown is drawn instead.
				SetRewardedQuestUI();
			}
			else
			{
				progressBar.SetActive(false);
				videoButton.SetActive(true);
				videoButton.transform.localPosition =  new Vector3(1.8f, 0.0f, -1.0f);
				videoButtonText.spriteName = string.Format("text_{0}", "try");
			}
		}
		else
		{
			videoButton.SetActive(false);
			progressBar.SetActive(true);
			progressBar.transform.localPosition =  new Vector3(1.8f, 0.0f, -1.0f);
			float value = bJQuest.Progress;
			// Progress is read as a fraction of 1: 0.42 gives a bar 168 × 0.42 = 70.56 wide and
			// the label "42%".
			progress.dimensions = new Vector2(168.0f * value, 30.0f);
			progressText.text = string.Format("{0}%", (int)(value * 100.0f));
		}
	}

	void SetAchievedQuestUI()
	{
		outline.gameObject.SetActive(true);
		newBadge.gameObject.SetActive(true);
		maskBg.gameObject.SetActive(true);
		button.SetActive (true);
		videoButton.SetActive(false);
		toggle.gameObject.SetActive(false);
		timer.SetActive(false);
		progressBar.SetActive(false);
		
		texts.transform.localPosition =  new Vector3(-5.6f, 0.0f, -1.0f);
		button.transform.localPosition =  new Vector3(1.8f, 0.0f, -1.0f);
		blockHolder.localPosition =  new Vector3(4.8f, 0.0f, -1.0f);
		blockHolderBG.spriteName = "quest_list_block_bg_01";
	}

	void SetRewardedQuestUI()
	{
		outline.gameObject.SetActive(false);
		newBadge.gameObject.SetActive(false);
		maskBg.gameObject.SetActive(true);
		button.SetActive (false);
		videoButton.SetActive(false);
		toggle.gameObject.SetActive(true);
		timer.SetActive(false);
		progressBar.SetActive(false);
		
		blockHolder.localPosition =  new Vector3(-4.8f, 0.0f, -1.0f);
		texts.transform.localPosition =  new Vector3(-3.2f, 0.0f, -1.0f);
		toggle.transform.localPosition =  new Vector3(4.2f, 0.0f, -1.0f);

		if (bJQuest.IsOnReward)
		{
			blockHolderBG.spriteName = "quest_list_block_bg_02";
		}
		else
		{
			blockHolderBG.spriteName = "quest_list_block_bg_01";
		}

		// An experience reward puts a countdown in the toggle's place, so it can't be switched off
		// by hand while its time runs.
		if (bJQuest.IsExperienceReward)
		{
			toggle.gameObject.SetActive(false);
			timer.SetActive(true);
			timer.transform.localPosition = new Vector3(4.2f, 0.0f, -1.0f);
			StartCoroutine("CoTimer");
		}

		// IsOn is set even when the toggle is hidden, so the toggle stays in step with IsOnReward.
		toggle.IsOn = bJQuest.IsOnReward;


	}

	void SetRewardBlock()
	{
		// Blocks from an earlier call go back to the pool first, so calling this again after a
		// reward is taken doesn't stack a second block.
		foreach (Block child in blockHolder.GetComponentsInChildren<Block>())
		{
			child.Abandon();
		}

		block = BMPool.GetItem<Block>("questBlock", blockHolder);
		block.GenerateQuestBlock(BJHelper.CurrentMode, bJQuest.RewardBlockType, Block.ROTATION.COUNT);
		block.ActiveTilesDropShadow(true);
		block.SetEnableCollider(false);
		block.transform.localPosition = new Vector3(0.0f, 0.05f, -1.0f);
		block.transform.localRotation = Quaternion.identity;
		// Tracking blocks are small (0.35) and half transparent, rewarded ones larger (0.45) and
		// opaque, and achieved ones small, opaque and shining.
		Color colo = Color.white;

		//locked
		if (bJQuest.State == PriveLio.Quest.STATE.TRACKING)
		{
			block.transform.localScale = Vector3.one * 0.35f;
			colo.a = 0.5f;
			block.SetTilesColor(colo);
			block.ShowShine(false);
		}
		//rewarded
		else if (bJQuest.State == PriveLio.Quest.STATE.REWARDED)
		{
			block.transform.localScale = Vector3.one * 0.45f;
			colo.a = 1.0f;
			block.SetTilesColor(colo);
			block.ShowShine(false);
		}
		//achieved
		else
		{
			block.transform.localScale = Vector3.one * 0.35f;
			colo.a = 1.0f;
			block.SetTilesColor(colo);
			block.ShowShine(true);
		}

		//experience
		if (bJQuest.IsExperienceReward)
		{
			//using
			if (bJQuest.IsOnReward)
			{
				// An experience reward in use takes the rewarded look, whatever its state.
				block.transform.localScale = Vector3.one * 0.45f;
				colo.a = 1.0f;
				block.SetTilesColor(colo);
				block.ShowShine(false);
			}
		}
	}

	/// <summary>
	/// Counts down to three hours after WatchedVideoTime, refreshing the text once a second; e.g.
	/// watched at 10:00:00 and now 11:15:30 shows 01:44:30.
	/// </summary>
	IEnumerator CoTimer()
	{
		DateTime watchedTime;
		DateTime.TryParse(bJQuest.WatchedVideoTime, out watchedTime);

		// If the stored time fails to parse, watchedTime keeps DateTime's default value, the
		// remaining time is negative, the loop is skipped and 00:00:00 is shown.
		TimeSpan remainTime = watchedTime.AddHours(3) - DateTime.Now;

		while (remainTime.TotalSeconds > 0)
		{
			remainTime = watchedTime.AddHours(3) - DateTime.Now;
			timerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remainTime.Hours, remainTime.Minutes, remainTime.Seconds);
			timerTextShadow.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remainTime.Hours, remainTime.Minutes, remainTime.Seconds);
			yield return new WaitForSeconds(1);
		}

		timerText.text = string.Format("00:00:00");
		timerTextShadow.text = string.Format("00:00:00");
	}

	#endregion

	#region Events
	public void OnClickGet()
	{
		BMSoundHelper.Play("button");

		// The popup's callback does the work: experience rewards keep their state and are only
		// marked in use, while other quests become REWARDED; then the row and block are rebuilt
		// and listeners told.
		Scene.ShowPopup("QuestRewardPopup", bJQuest, (object result) =>
     		{
				if (!bJQuest.IsExperienceReward)
				{
					bJQuest.State = PriveLio.Quest.STATE.REWARDED;
				}

				bJQuest.IsOnReward = true;

				SetQuestUI();
				SetRewardBlock();

				if (OnClickGetEvent != null)
				{
					OnClickGetEvent();
				}
		});

		//DWAT
		DWATTHelper.logEvent("Quest", "Get", bJQuest.Title);
	}

	public void OnClickVideo()
	{
		BMSoundHelper.Play("button");
		
		//no network connection
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			// Without a network the tap does nothing and logs no event.
			return;
		}

		if (AdManager.IsPossibleToShowVideo())
		{
			AdManager.ShowVideo("rewardad", (bool complete) => {
				
				// Every ad callback is logged as an impression, then as Receive or Cancel by
				// whether the video was completed.
				DWATTHelper.logEvent("VideoAds", "Impression", bJQuest.ID);
				if (complete)
				{
					OnWatchedVideo();
					DWATTHelper.logEvent("VideoAds", "Receive", bJQuest.ID);
				}
				else
				{
					DWATTHelper.logEvent("VideoAds", "Cancel", bJQuest.ID);
				}
				
			}, 0);
		}
		else
		{
			DWATTHelper.logEvent("VideoAds", "Fail", bJQuest.ID);
		}
	}

	/// <summary>
	/// The toggle's new IsOn chooses the sound, particle effect and background sprite, and is then
	/// stored in the quest's IsOnReward.
	/// </summary>
	public void OnToggleUse(tk2dUIToggleButton button)
	{

		ScaleUpDown();

		if (button.IsOn)
		{
			BMSoundHelper.Play("charge_02");
			activeEffect.Play();
			blockHolderBG.spriteName = "quest_list_block_bg_02";

			//DWAT
			DWATTHelper.logEvent("Quest", "Use", bJQuest.Title);
		}
		else
		{
			BMSoundHelper.Play("button");
			inactiveEffect.Play();
			blockHolderBG.spriteName = "quest_list_block_bg_01";

			//DWAT
			DWATTHelper.logEvent("Quest", "Unuse", bJQuest.Title);
		}

		bJQuest.IsOnReward = button.IsOn;
	}

	void ScaleUpDown()
	{
		// Finishing any running pulse first means the 1.5× target is taken from the resting scale
		// and not a mid-pulse one; the yoyo with two loops grows over 0.1 s and shrinks back over
		// another 0.1 s.
		HOTween.Complete(block.transform);
		TweenParms pam = new TweenParms()
			.Prop("localScale", block.transform.localScale * 1.5f).Ease(EaseType.EaseOutCubic)
				.Loops(2, LoopType.Yoyo);
		HOTween.To(block.transform, 0.1f, pam);
	}

	void OnWatchedVideo()
	{
		if (bJQuest.IsWatchReward)
		{
			// The watch total is kept in PlayerPrefs across sessions: a stored 4 is saved as 5 and
			// OnWatchVideo gets 5.
			int count = PlayerPrefs.GetInt("ACHIEVED_WATCH_VIDEO_COUNT", 0);
			PlayerPrefs.SetInt("ACHIEVED_WATCH_VIDEO_COUNT", count+1);
			PlayerPrefs.Save();

			if (OnWatchVideo != null)
			{
				OnWatchVideo(count+1);
			}
		}
		else if (bJQuest.IsExperienceReward)
		{
			// The format is one that DateTime.TryParse in CoTimer reads back to start the
			// countdown.
			bJQuest.WatchedVideoTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

			if (OnWatchVideoToTry != null)
			{
				OnWatchVideoToTry(bJQuest.ID);
			}

			// Reuses the Get path, which opens the reward popup and, once it closes, marks the
			// experience reward in use.
			OnClickGet();
		}

		// Redraws the row for the quest's current data whichever branch ran.
		SetQuestUI();
	}




	#endregion

}
