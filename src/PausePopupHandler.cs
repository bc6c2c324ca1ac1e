/*
 * Drives the pause menu. On entry it syncs the ad-free buttons, lays out the panel, loads the
 * sound and notice toggles from stored settings, and shows the bundle version; the quest banner
 * animates 0.25 seconds later. The handlers write settings back, start purchase or restore flows
 * through the store and wallet, or close the popup and hand off to other popups or scenes. The two
 * set-label handlers switch the active data set, reload data and the instant save, store the
 * choice and restart the play scene.
 */
using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using PriveLio;
using PriveLio.Quest;

using Data;

public class PausePopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;

    public TextMesh setText;
    public tk2dUIToggleButton bgmToggle;
    public tk2dUIToggleButton sfxToggle;
    public tk2dUIToggleButton noticeToggle;
    public TextMesh version;
    public TextMesh privacyNotice;

    public GameObject bg;
    public GameObject topButtons;
    public GameObject googlePlay;
    public GameObject storeItems;
    public GameObject adFree;
    public GameObject adFreeDimd;
    public GameObject bottomButtons;
    public QuestBannerButton questBanner;
    
    Tweener bounceAnimation;
    int achievedCount = 0;

    /// <summary>
    /// OnClickRestart invokes this only when something has subscribed; with no subscriber, restart
    /// just closes the popup.
    /// </summary>
    public static System.Action OnRestart;

    public PausePopupHandler() {

    }
    public void DoDataExchange() {

    }

    public void OnEnterPopup(object param) {

        UpdateStoreItemsUI();
        UpdateUI();

        bool resumeOnly = false;

        bgmToggle.IsOn = BMSoundHelper.EnableBGM;
        sfxToggle.IsOn = BMSoundHelper.EnableSFX;
        // A missing key reads as 1, so notices count as enabled until the player turns them off.
        noticeToggle.IsOn = 1 == PlayerPrefs.GetInt("Setting.enableNotice", 1);

        var bundleVersion = PriveLio.NativeInterface.GetBundleVersion();
        this.version.text = string.Format("v{0}", bundleVersion);
        StartCoroutine("CoAnimateQuestBanner");
    }
    
    public void OnLeavePopup() {

    }
    
    private IEnumerator CoAnimateQuestBanner()
    {
        yield return new WaitForSeconds(0.25f);
        questBanner.AnimateBanner();
    }
    
    void OnEscape() {
        Scene.ClosePopup("PausePopup");
    }

    void UpdateUI() {
        // The privacy notice appears only when BMGDPR reports an EU user. The positions below are
        // a fixed layout applied on every entry.
        privacyNotice.gameObject.SetActive(BMGDPR.IsEU());
        bool isFirstQuest = PlayerPrefs.GetInt("IS_FIRST_QUEST", 1) == 1;
        googlePlay.SetActive(true);

        bg.transform.localScale = new Vector3(1f, 1.15f, 1f);
        topButtons.transform.localPosition = new Vector3(0f, 3.8f, 0f);
        storeItems.transform.localPosition = new Vector3(0f, -0.2f, -1f);
        bottomButtons.transform.localPosition = new Vector3(0f, -2.8f, 0f);
        version.transform.localPosition = new Vector3(-3.6f, -4.4f, -1f);
        privacyNotice.transform.localPosition = new Vector3(2.4f, -4.4f, -1f);
        questBanner.transform.localPosition = new Vector3(0f, -3.8f, 0f);
    }

    void UpdateStoreItemsUI() {
        bool purchasedAD = false;
        // Any owned count of the adfree item counts as purchased, and that picks which one of the
        // two ad-free objects is active.
        purchasedAD = PriveLio.Wallet.GetItemCount("adfree") > 0;

        adFree.SetActive(!purchasedAD);
        adFreeDimd.SetActive(purchasedAD);
    }

    void OnToggleBGM(tk2dUIToggleButton button) {
        BMSoundHelper.Play("button");
        // The flag follows the toggle's new state. Music is restarted only when the toggle turns
        // on; switching off only clears the flag here.
        BMSoundHelper.EnableBGM = button.IsOn;
        if (button.IsOn) {
            BMSoundHelper.PlayBGM("bgm", 0, true, true);
        }
    }

    void OnToggleSFX(tk2dUIToggleButton button) {
        BMSoundHelper.Play("button");
        BMSoundHelper.EnableSFX = button.IsOn;
    }

    void OnToggleNotice(tk2dUIToggleButton button) {
        BMSoundHelper.Play("button");
        // Stored as 1 or 0 to match the default read in OnEnterPopup. It is saved at once so the
        // choice is written out immediately.
        PlayerPrefs.SetInt("Setting.enableNotice", button.IsOn ? 1 : 0);
        PlayerPrefs.Save();
    }

    void OnClickHelp() {
        BMSoundHelper.Play("button");
        BMCommon.Share.SendFeedback();
    }
    
    void OnClickGooglePlay() {
        BMSoundHelper.Play("button");
        Scene.ShowPopup("GooglePlayPopup");
    }

    void OnClickAdFree() {
        BMSoundHelper.Play("button");

        ShopItem item = PriveLio.Context.UncleBill.GetShopItemByID("adfree");
        PriveLio.Diagnostics.Debugger.Assert(item != null);
        // The screen stays locked until the store callback runs Unlock, whether or not the
        // purchase succeeds.
        Scene.Lock("Loading...");
        PriveLio.Store.UncleBill.AskForBuy(item.GetPriceID(), item.consumable, (success) =>
        {
            Scene.Unlock();
            if (success)
            {
                PriveLio.Context.AdManager.Stop();
                // Credits the wallet with the count of the item's first reward package and saves.
                // It then refreshes the store buttons so the dimmed ad-free state shows.
                PriveLio.Wallet.Gain(item.id, item.rewards[0].count, null);
                PriveLio.Wallet.Save();
                UpdateStoreItemsUI();

                GameObject go = GameObject.Find("1.Director/Director");
                ResumeAdManager.DeInitialize(go);
            }
        });
    }
    
    void OnClickRestore() {
        BMSoundHelper.Play("button");
        Scene.Lock("Loading...");
        PriveLio.Store.UncleBill.RestoreAllPurchases((items) =>
        {
            Scene.Unlock();
            if (null != items)
            {
                // 다수의 item을 구매한 경우.
                foreach (var item in items)
                {
                    ShopItem shopItem = PriveLio.Context.UncleBill.GetShopItemByID(item);
                    // Unknown IDs and consumables are skipped. Only non-consumable purchases are
                    // credited: every one of their reward packages is granted tagged "restore",
                    // and the wallet is saved after each grant.
                    if (null == shopItem || shopItem.consumable == true)
                        continue;

                    foreach (ShopItem.Package reward in shopItem.rewards)
                    {
                        PriveLio.Wallet.Gain(reward.itemId, reward.count, "restore");
                        PriveLio.Wallet.Save();
                    }
                }
            }
        });
    }
    
    void OnClickResume() {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("PausePopup");
    }
    
    void OnClickRestart() {
        BMSoundHelper.Play("button");
        if (null != OnRestart) {
            // Logs the stage end before the restart callback runs; the popup closes afterward in
            // either case.
            DWATTHelper.endStageEvent(true);
            OnRestart();
        }
        Scene.ClosePopup("PausePopup");
    }
    
    void OnClickQuestBanner() {
        BMSoundHelper.Play("button");
        Scene.ShowPopup("QuestPopup");
    }
    
    void OnClickPrivacyNotice() {
        BMCommon.Share.ShowPrivacyPolicyNotice();
    }

    void OnClickSetLable() {

        // The current postfix steps one letter along the cycle A to G and wraps, so C becomes D
        // and G becomes A. Any other current postfix leaves string.Empty, which is then set and
        // saved.
        string postfix     = string.Empty;
        if(DataContainer<Root>.GetPostfix() == "A") {
            postfix = "B";
        } else if (DataContainer<Root>.GetPostfix() == "B") {
            postfix = "C";
        } else if (DataContainer<Root>.GetPostfix() == "C") {
            postfix = "D";
        } else if (DataContainer<Root>.GetPostfix() == "D") {
            postfix = "E";
        } else if (DataContainer<Root>.GetPostfix() == "E") {
            postfix = "F";
        } else if (DataContainer<Root>.GetPostfix() == "F") {
            postfix = "G";
        } else if (DataContainer<Root>.GetPostfix() == "G") {
            postfix = "A";
        }

        // Order matters. The new postfix is set, data is reloaded for it, and the instant save is
        // migrated and deserialized into the reloaded data. Only then is the choice stored under
        // DataSet_1.0.17 and the play scene restarted.
        DataContainer<Root>.SetPostfix(postfix);
        DataContainer<Root>.Reload();

        DataMigration.InstantSaveMigration();
        DataContainer<Root>.Data.instantSaveData = SaveInstantData.DeserializeGame();

        PlayerPrefs.SetString("DataSet_1.0.17", postfix);
        setText.text = string.Format("SET : {0}", DataContainer<Root>.GetPostfix());
        DWATTHelper.endStageEvent(true);

        Scene.ClosePopup("PausePopup");
        Scene.ChangeTo("PlayScene");
    }

    void OnClickSetLable2(tk2dUIItem item) {
        // The clicked item's object name is used directly as the postfix, so these buttons must be
        // named after data sets. The steps that follow match OnClickSetLable.
        string postfix = item.name;

        DataContainer<Root>.SetPostfix(postfix);
        DataContainer<Root>.Reload();

        DataMigration.InstantSaveMigration();
        DataContainer<Root>.Data.instantSaveData = SaveInstantData.DeserializeGame();

        PlayerPrefs.SetString("DataSet_1.0.17", postfix);
        DWATTHelper.endStageEvent(true);
        Scene.ClosePopup("PausePopup");
        Scene.ChangeTo("PlayScene");
    }
}
