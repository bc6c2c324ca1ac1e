/*
 * Shows the reward for a completed quest. Entry plays two sounds, takes the BJQuest passed as the
 * popup parameter, and sets the title and its shadow. It then abandons any earlier reward blocks
 * under rewardRoot and builds a fresh pooled block for the quest's reward type. A shine appears
 * half a second later and is hidden again on leave, so each showing starts without it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestRewardPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;

    [SerializeField]
    TextMesh title;
    [SerializeField]
    TextMesh titleShadow;

    [SerializeField]
    Transform rewardRoot;

    [SerializeField]
    SpriteRenderer shine;

    BJQuest bJQuest;

    public QuestRewardPopupHandler()
    {

    }

    public void DoDataExchange()
    {

    }
    
	public void OnEnterPopup (object param)
    {
        BMSoundHelper.Play("newbest");
        BMSoundHelper.Play("applause");
        // The parameter must be a BJQuest, or this cast throws.
        bJQuest = (BJQuest)param;

        UpdateUI();
    }
    public void OnLeavePopup()
    {
        shine.gameObject.SetActive(false);
    }

    void UpdateUI()
    {
        title.text = bJQuest.Title;
        titleShadow.text = bJQuest.Title;

        Block[] blocks = rewardRoot.GetComponentsInChildren<Block>();
        foreach(Block block in blocks)
        {
            block.Abandon();
        }

        Block item = BMPool.GetItem<Block>("questBlock", rewardRoot);
        item.GenerateQuestBlock(BJHelper.CurrentMode, bJQuest.RewardBlockType, Block.ROTATION.COUNT);
        item.ActiveTilesDropShadow(true);
        // The shown block has drop shadows and no collider, sits at z -1 and is scaled by 1.2.
        item.SetEnableCollider(false);

        item.transform.localPosition = new Vector3(0f, 0f, -1f);
        item.transform.localRotation = Quaternion.identity;
        var color = Color.white;
        item.transform.localScale = Vector3.one * 1.2f;

        StartCoroutine("CoAnimateShine");
    }
    
    IEnumerator CoAnimateShine()
    {
        yield return new WaitForSeconds(0.5f);
        shine.gameObject.SetActive(true);
    }

    void OnEscape()
    {
        Scene.ClosePopup("QuestRewardPopup");
    }
    void OnClickOK()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("QuestRewardPopup");
    }
}
