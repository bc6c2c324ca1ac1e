/*
 * Rebuilds the quest list each time the popup opens. Pooled rows from the last showing are
 * returned, quests are sorted by group and index and then by state, and rows are laid out top to
 * bottom in a fixed priority. SetQuestItem places each row and advances the shared counters
 * currentY, totalLength and achievedCount; SetupQuestList resets these first and uses them
 * afterward for the achieved label and the scroll length. Entry also clears the first-quest flag
 * and raises OnEnteredQuestEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PriveLio.Quest;
using TMPro;

public class QuestPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;

    [SerializeField]
    BlockJam blockJam;
    [SerializeField]
    Transform questRoot;
    [SerializeField]
    tk2dUIScrollableArea scrollArea;
    [SerializeField]
    TextMeshPro textAchievedCount;

    const float ITEM_GAP_Y = 2.8f;
    string prevPopup;
    float currentY = 0f;
    float totalLength = 0f;
    int achievedCount = 0;

    public static Action OnEnteredQuestEvent;

    public QuestPopupHandler()
    {

    }

    public void DoDataExchange()
    {

    }
    
	public void OnEnterPopup (object param)
    {
        // The scroll position returns to the top before the list is rebuilt.
        scrollArea.Value = 0f;
        SetupQuestList();
        PlayerPrefs.SetInt("IS_FIRST_QUEST", 0);

        if(null != OnEnteredQuestEvent)
            OnEnteredQuestEvent();

        DWATTHelper.logEvent("Quest", "QuestPopup");
    }
    public void OnLeavePopup()
    {
    }

    void OnEscape()
    {
        Scene.ClosePopup("QuestPopup");
    }

    void SetupQuestList()
    {
        // Rows are pooled, so every existing QuestItem under the root is handed back before new
        // ones are taken.
        QuestItem[] oldItems = questRoot.GetComponentsInChildren<QuestItem>();
        for(int i = 0; i < oldItems.Length; ++i)
        {
            BMPool.Abandon(oldItems[i].gameObject);
        }

        currentY = 0f;
        totalLength = 0f;
        achievedCount = 0;

        // The sort key GroupIndex * 100 + Index puts group 2 index 5 at 205, after every group 1
        // quest, as long as Index stays below 100.
        List<Quest> quests = QuestManager.Quests;
        List<BJQuest> onRewards = new List<BJQuest>();

        // 그룹키 인덱스 기준.
        quests = quests.OrderBy(q => q.GroupIndex * 100 + q.Index).ToList();

        // 보여질 순서.
        Dictionary<STATE, int> orderLookup = GetOrderLookup();

        // OrderBy is a stable sort, so this second sort keeps the group/index order within each
        // state.
        quests = quests.AsEnumerable().OrderBy(q => orderLookup[q.State]).ToList();

        // 그리기
        foreach (Quest quest in quests)
        {
            // Each quest is cast to BJQuest, so QuestManager must hold only that type. Across the
            // four passes each quest is placed exactly once: achieved quests first, then
            // unachieved experience rewards and waiting watch quests, then the rest, with
            // on-reward quests last.
            BJQuest bJQuest = (BJQuest)quest;
            if (quest.State == STATE.ACHIEVED)
            {
                SetQuestItem(bJQuest);
            }
        }

        // Experience-reward quests not yet drawn come next; watch quests only while WAITING.
        foreach(Quest quest in quests)
        {
            BJQuest bJQuest = (BJQuest)quest;
            
            if(bJQuest.IsExperienceReward && quest.State != STATE.ACHIEVED)
            {
                SetQuestItem(bJQuest);
            }
            // 비디오퀘스트는 진행 중일 때만 그림.
            else if (bJQuest.IsWatchReward && bJQuest.State == STATE.WAITING)
            {
                SetQuestItem(bJQuest);
            }
        }

        foreach (Quest quest in quests)
        {
            BJQuest bJQuest = (BJQuest)quest;
            if (bJQuest.IsExperienceReward)
                continue;

            if (bJQuest.IsWatchReward && bJQuest.State == STATE.WAITING)
            {
                continue;
            }

            if (bJQuest.State == STATE.ACHIEVED)
                continue;

            if (bJQuest.IsOnReward)
            {
                onRewards.Add(bJQuest);
                continue;
            }

            SetQuestItem(bJQuest);
        }

        if (onRewards.Count > 0)
        {
            foreach (BJQuest bJQuest in onRewards)
            {
                SetQuestItem(bJQuest);
            }
        }

        // achievedCount counts every drawn row not in WAITING, so rewarded and tracking quests
        // also count. The total is all quests.
        textAchievedCount.text = string.Format("{0}/{1}", achievedCount, quests.Count);
        CalculateScrollAreaLength(totalLength);
    }

    void SetQuestItem(BJQuest bJQuest)
    {
        QuestItem item = BMPool.GetItem<QuestItem>("QuestItem", questRoot);
        item.Init(bJQuest);
        item.transform.localPosition = new Vector3(0f, currentY, -1f);

        // Rows step down 2.8 units: the third row sits at -5.6, leaving totalLength at 8.4.
        currentY -= ITEM_GAP_Y;
        totalLength += ITEM_GAP_Y;

        if (bJQuest.State != STATE.WAITING)
            ++achievedCount;
    }

    Dictionary<STATE, int> GetOrderLookup()
    {
        // Only four states are covered; a quest in any other state makes the dictionary lookup in
        // SetupQuestList throw.
        Dictionary<STATE, int> orderLookup = new Dictionary<STATE, int>();
        orderLookup.Add(STATE.ACHIEVED, 1);
        orderLookup.Add(STATE.REWARDED, 2);
        orderLookup.Add(STATE.TRACKING, 3);
        orderLookup.Add(STATE.WAITING, 4);

        return orderLookup;
    }

    void CalculateScrollAreaLength(float totalLength)
    {
        float bottomSpace = 1f;
        // Content length is the rows plus one unit of bottom space, against a fixed visible length
        // of 16.8; ten rows give 28 + 1 = 29.
        scrollArea.ContentLength = totalLength + bottomSpace;
        scrollArea.VisibleAreaLength = Mathf.Abs(16.8f);
    }
    
    void OnClickClose() {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("QuestPopup");
    }
}
