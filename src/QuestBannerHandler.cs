/*
 * Shows a sliding banner for each achieved quest. Awake hooks OnAchievedQuest to QuestManager's
 * event. Each call takes a pooled banner under questBannerRoot, waits for the CoAnimateBanner
 * sequence to finish, then returns the banner to the pool. currentZ gives overlapping banners
 * separate depths.
 */
using UnityEngine;
using System.Collections;
using Debugger = PriveLio.Diagnostics.Debugger;
using PriveLio.Quest;

public class QuestBannerHandler : MonoBehaviour
{
    [SerializeField] private Transform questBannerRoot;

    /// <summary>
    /// Starts at 0, drops by one for each banner on screen and is restored as each banner finishes,
    /// so two overlapping banners sit at z 0 and -1.
    /// </summary>
    private float currentZ;
    private const float BANNER_HEIGHT = 1.55f;
    private const float QUEST_DOWN_TIME = 0.5f;
    private const float QUEST_WAIT_TIME = 2.5f;
    private const float QUEST_FADE_OUT = 0.5f;

	void Awake ()
	{
        QuestManager.OnAchievedQuest += OnAchievedQuest;
	}

    public void DoDataExchange()
    {

    }

    IEnumerator OnAchievedQuest(Quest quest)
    {
        Debugger.Assert(quest != null, "QuestBannerHandler.OnAchievedQuest - quest is null");

        QuestBanner banner = BMPool.GetItem("QuestBanner", questBannerRoot).GetComponent<QuestBanner>();
        banner.transform.localPosition = new Vector3(0f, 0f, currentZ);
        banner.Init(quest);
        currentZ -= 1;

        // Waits for the whole 3.5 s sequence before the banner goes back to the pool.
        yield return StartCoroutine(CoAnimateBanner(banner).WaitForCompletion());

        BMPool.Abandon(banner.gameObject);

        currentZ += 1;
    }

    Holoville.HOTween.Sequence CoAnimateBanner(QuestBanner banner)
    {
        BMSoundHelper.Play("selection", false, 1f);

        var totalTween = new Holoville.HOTween.Sequence();

        // EaseOutBack overshoots y -2.79 slightly before settling there.
        var tweenDown = new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3(0f, -2.79f, banner.transform.localPosition.z)).Ease(Holoville.HOTween.EaseType.EaseOutBack);
        totalTween.AppendCallback(() => { BMSoundHelper.Play("newbest", false, 1f); });

        totalTween.Append(Holoville.HOTween.HOTween.To(banner.transform, QUEST_DOWN_TIME, tweenDown));
        totalTween.AppendInterval(QUEST_WAIT_TIME);
        totalTween.AppendCallback(() => { });

        // The target depth is currentZ as read when the sequence is built, which the caller has
        // already lowered.
        var tweenUp = new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3(0, 0, currentZ));
        totalTween.Append(Holoville.HOTween.HOTween.To(banner.transform, QUEST_FADE_OUT, tweenUp));

        // The sequence is started here, and the caller only waits on it. It runs 0.5 s down, 2.5 s
        // hold and 0.5 s back to y 0, for 3.5 s in total.
        totalTween.Play();

        return totalTween;
    }
}
