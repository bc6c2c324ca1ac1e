/*
 * Two quest UI pieces. QuestBanner fills a pooled banner with a quest's title and a fixed "quest
 * completed" line. QuestBannerButton shows a "new" badge while the IS_FIRST_QUEST preference is 1,
 * and a mark while any quest is in the ACHIEVED state. It listens for quest events only while
 * enabled. Its collider stays off until AnimateBanner has slid it into place, and only then can
 * the mark start bouncing.
 */
using UnityEngine;
using PriveLio.Diagnostics;
using BMCommon;
using Holoville.HOTween;

public class QuestBanner : BMRecycler {
  
  [SerializeField]
  private TextMesh title; 
  [SerializeField]
  private TextMesh titleShadow;
  [SerializeField]
  private TextMesh description;
  [SerializeField]
  private TextMesh descriptionShadow;

	public void Init(PriveLio.Quest.Quest quest)
	{
		// The quest is checked before any of its fields are read.
		Debugger.Assert(quest != null, "QuestBanner.Init - quest is null");

    title.text = quest.Title;
    titleShadow.text = quest.Title;
    description.text = "Congrats! Quest completed!";
    descriptionShadow.text = "Congrats! Quest completed!";
	}
}

public class QuestBannerButton : MonoBehaviour {

	[SerializeField]
	private tk2dSprite newBadge;
	[SerializeField]
	private tk2dSprite newMark;

  /// <summary>
  /// Number of quests in the ACHIEVED state, counted in UpdateUI and OnClickGetEvent and read by
  /// AnimateBounceMark.
  /// </summary>
  private int achievedCount = 0;
	private Tweener bounceAnimation;

  void OnEnable()
  {
    QuestPopupHandler.OnEnteredQuestEvent += OnEnteredQuestEvent;
    QuestItem.OnClickGetEvent += OnClickGetEvent;

    // The button can't be tapped until AnimateBanner's slide-in finishes and turns the collider
    // back on.
    GetComponent<BoxCollider>().enabled = false;
    UpdateUI();
  }

  void OnDisable()
  {
    QuestPopupHandler.OnEnteredQuestEvent -= OnEnteredQuestEvent;
    QuestItem.OnClickGetEvent -= OnClickGetEvent;

    // Puts the mark back where it started, removing the backward offset AnimateBounceMark adds, so
    // the next enable starts from the same place.
    newMark.transform.localPosition = new Vector3(-1.4f, 0.6f, -0.3f);
    HOTween.Kill(bounceAnimation);
  }

	public void AnimateBounceMark()
  {
    if (achievedCount > 0)
    {
      // Vector3.back moves the mark one unit toward negative z, from −0.3 to −1.3, before it
      // bounces.
      newMark.transform.localPosition = newMark.transform.localPosition + Vector3.back * 1.0f;
      bounceAnimation = newMark.gameObject.Bounce(0.5f, -1, 1.5f, null);
    }
	}

  public void AnimateBanner()
  {
    Sequence seq = new Sequence();
    TweenParms pam;
   
    pam = new TweenParms()
      .Prop("localPosition", transform.localPosition + Vector3.down * 3.0f).Ease(EaseType.EaseOutBack)
      .OnComplete(()=>
      {
        GetComponent<BoxCollider>().enabled = true;
        AnimateBounceMark();
      });
		seq.Append(HOTween.To(transform, 0.5f, pam));

		seq.Play();
  }

  void UpdateUI()
  {
    // A missing key reads as 1, so the badge shows until some other code stores a value other than
    // 1.
    bool isFirst = PlayerPrefs.GetInt("IS_FIRST_QUEST", 1) == 1;

    newBadge.gameObject.SetActive(isFirst);

    //achieved quest count
    achievedCount = PriveLio.Quest.QuestManager.Quests.FindAll(q => { return q.State == PriveLio.Quest.STATE.ACHIEVED; }).Count;
    if (achievedCount > 0)
    {
      newMark.gameObject.SetActive(true);
    }
    else
    {
      newMark.gameObject.SetActive(false);
    }

  }

  void OnEnteredQuestEvent()
  {
    bool isEnable = PlayerPrefs.GetInt("IS_FIRST_QUEST", 1) == 1;
    newBadge.gameObject.SetActive(isEnable);
  }

  void OnClickGetEvent()
  {
    // After a reward is taken the count is taken again; the mark is only hidden and reset here
    // once no achieved quests remain, and is not shown again by this handler.
    achievedCount = PriveLio.Quest.QuestManager.Quests.FindAll(q => { return q.State == PriveLio.Quest.STATE.ACHIEVED; }).Count;
    if (achievedCount <= 0)
    {
      newMark.gameObject.SetActive(false);
      newMark.transform.localPosition = new Vector3(-1.4f, 0.6f, -0.3f);
			if (bounceAnimation != null)
			{
				HOTween.Kill(bounceAnimation);
			}
    }
  }

}
