/*
 * Runs the end-of-game screen. OnEnterPopup expects an object array of current score, high score
 * and a new-best flag. It shows the high score and ribbon at once, counts the current score up
 * over COUNT_ANIMATION_SEC, and hides the retry button for that same time before wobbling it and
 * animating the quest banner. UpdateButtons swaps the rate/help and ad-free/leaderboard buttons
 * based on stored state. The handlers run purchase, share, store and leaderboard flows,
 * authenticating first when the leaderboard needs it.
 */
using System.Collections;
using UnityEngine;
using PriveLio;
using Context = PriveLio.Context;
using PriveLio.Quest;
using PriveLio.Diagnostics;
using System;

public class ResultPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;

    /// <summary>
    /// Shared by the score count-up and the retry delay, so the retry button appears as the count
    /// finishes.
    /// </summary>
    const float COUNT_ANIMATION_SEC = 1.4f;

    public TMPro.TextMeshPro currentScoreLabel;
    public TMPro.TextMeshPro highScoreLabel;
	public GameObject retryButton;

    public GameObject purchased;
    public GameObject notPurchased;

    public GameObject ribbonTitle;
    public GameObject button1Rate;
    public GameObject button1Help;
    public GameObject button2Adfree;
    public GameObject button2Leaderboard;
    public GameObject button2Help;
    public GameObject button3Share;

    public QuestBannerButton questBanner;
    public RenderTextureCamera renderTextureCamera;

    public ResultPopupHandler()
    {

    }

    void Awake()
    {
        // Asserts that the required inspector references are set, once when the object wakes.
        CheckInspectorMemebr();
    }

    public void DoDataExchange()
    {

    }
    
	public void OnEnterPopup (object param)
    {
        BMSoundHelper.Play("score");

        UpdateButtons();
        UpdateData(param);
        StartCoroutine(coMakeADInterstitialTime());

        StartCoroutine(coShowCountAnimation(param));
        questBanner.transform.localPosition = new Vector3(0f, -5.2f, 0f);
    }

    public void OnLeavePopup()
    {
    }

    void OnClickRetry() {
        BMSoundHelper.Play("button");
        // Escape also closes with "RETRY", so both paths return the same result.
        Scene.ClosePopup("ResultPopup", "RETRY");
    }

    void OnClickAdFree() {
        BMSoundHelper.Play("button");
        ShopItem item = PriveLio.Context.UncleBill.GetShopItemByID("adfree");
        Debugger.Assert(item != null);

        Scene.Lock("Loading...");
        // Same purchase flow as the pause popup: the lock holds until the callback. On success it
        // stops ads, credits the first reward count, saves, and swaps the ad-free button for the
        // leaderboard button.
        PriveLio.Store.UncleBill.AskForBuy(item.GetPriceID(), item.consumable, (success) =>
        {
            Scene.Unlock();
            if (success)
            {
                PriveLio.Context.AdManager.Stop();
                PriveLio.Wallet.Gain(item.id, item.rewards[0].count, null);
                PriveLio.Wallet.Save();
                UpdateButtons();

                GameObject go = GameObject.Find("1.Director/Director");
                ResumeAdManager.DeInitialize(go);
            }
        });
    }

    void OnClickShare() {
        BMSoundHelper.Play("button");

        // Bake ScreenShot
        renderTextureCamera.gameObject.SetActive(true);

        Texture2D bufferTex = null;
        bufferTex = renderTextureCamera.BuildTexture2D();

        if(null == bufferTex) {
            Debug.Log("Fail to Build Texture2D");
        }

        BMCommon.BMTool.ConvertToNonTransparent(bufferTex);

        // Share
        string title = "Block Puzzle!";
        string link = string.Empty;
        
        // The store link in the message depends on which store the build runs on.
        if(PriveLio.Context.UncleBill.storeType == PlatformContext.StoreType.GoogleStore)
            link = "https://play.google.com/store/apps/details?id=com.privelio.go.blockpuzzlestarfinder";
        else
            link = "amzn://apps/android?p=com.privelio.go.blockpuzzlestarfinder";

        // The shared score is the high score label with any "Best  " prefix removed.
        string scoreString = highScoreLabel.text.Replace("Best  ", string.Empty);
        string desc = string.Format("I scored {0} points with Block Puzzle : Star Finder! Can you beat this? Join this game and score high! #BlockPuzzle {1}", scoreString, link);

        NativeInterface.ShowShare(title, desc, bufferTex, null);
        renderTextureCamera.gameObject.SetActive(false);
    }

    void OnClickRate()
    {
        BMSoundHelper.Play("button");
        PriveLio.Store.UncleBill.OpenStore(null, true);
    }

    void OnClickHelp()
    {
        BMSoundHelper.Play("button");
        BMCommon.Share.SendFeedback();
    }

    void OnClickLeaderboard()
    {
        BMSoundHelper.Play("button");
        DWATTHelper.logEvent("Leaderboard", "Click", "ResultPopup");

        // Without an authenticated session, the screen locks while signing in. On success it
        // reports the stored high score, syncs and opens the leaderboard, just as the
        // authenticated path does; on failure it only logs a warning.
        if(Context.SocialPlatformBase.Authenticated)
        {
            ReportLeaderboard();
            SocialInfoReporter.SyncLeaderBoard();
            Context.SocialPlatformBase.ShowLeaderboardUI();
        }
        else
        {
            Scene.Lock("Loading");
            Context.SocialPlatformBase.Authenticate((success) =>
            {
                Scene.Unlock();
                if (success)
                {
                    ReportLeaderboard();
                    SocialInfoReporter.SyncLeaderBoard();
                    Context.SocialPlatformBase.ShowLeaderboardUI();
                    Context.SocialPlatformBase.Authenticate(null);
                }
                else
                {
                    Debug.LogWarning("SocialInit Fail");
                }
            });
        }
    }
    
    void OnClickQuestBanner()
    {
        BMSoundHelper.Play("button");
        Scene.ShowPopup("QuestPopup");
    }
    
    void UpdateData(object _param)
    {
        Debugger.Assert(_param != null, "UpdateData : parameter _param is null");
        object[] param = (object[])_param;

        // Parameters are read by position: index 1 is the high score and index 2 the new-best
        // flag, while index 0, the current score, is animated in coShowCountAnimation. The values
        // must be a boxed int and bool, or the casts throw.
        highScoreLabel.text = string.Format("{0}", (int)param[1]);
        var isNewBestScore = (bool)param[2];
        ribbonTitle.SetActive(isNewBestScore);
    }
    
    IEnumerator coMakeADInterstitialTime()
    {
        retryButton.SetActive(false);

        yield return new WaitForSeconds(COUNT_ANIMATION_SEC);

        retryButton.SetActive(true);
        AnimateRetryButton();
        questBanner.AnimateBanner();
    }
    
    void AnimateRetryButton()
    {
        retryButton.transform.localRotation = Quaternion.identity;
        // The sequence is keyed by the button transform's instance ID. It tilts the button 5
        // degrees about z over 0.3 seconds, then springs back to identity over 0.5 seconds with an
        // elastic ease.
        Holoville.HOTween.Sequence sequence = new Holoville.HOTween.Sequence(
            new Holoville.HOTween.SequenceParms().IntId(retryButton.transform.GetInstanceID()));

        Holoville.HOTween.TweenParms parms = new Holoville.HOTween.TweenParms()
            .Prop("localRotation", Vector3.forward * 5f)
            .Ease(Holoville.HOTween.EaseType.EaseOutQuad);
        sequence.Append(Holoville.HOTween.HOTween.To(retryButton.transform, 0.3f, parms));

        parms = new Holoville.HOTween.TweenParms()
            .Prop("localRotation", Quaternion.identity)
            .Ease(Holoville.HOTween.EaseType.EaseOutElastic);
        sequence.Append(Holoville.HOTween.HOTween.To(retryButton.transform, 0.5f, parms));

        sequence.Play();
    }
    
    IEnumerator coShowCountAnimation(object _param)
    {
        object[] param = (object[])_param;

        currentScoreLabel.text = "0";
        CountAnimation ca = currentScoreLabel.GetComponent<CountAnimation>();
        // The label starts at 0, and the coroutine yields until the count-up reaches param[0].
        ca.Reset();
        yield return StartCoroutine(ca.Do((int)param[0], COUNT_ANIMATION_SEC).WaitForCompletion());
    }
    
    void UpdateButtons()
    {
        // Any nonzero HAVINGFUN_SHOW_COUNT converts to true, which replaces the rate button with
        // the help button.
        bool isShownHavingFunDialog = Convert.ToBoolean(PlayerPrefs.GetInt("HAVINGFUN_SHOW_COUNT", 0));

        bool purchasedAD = false;
        purchasedAD = Wallet.GetItemCount("adfree") > 0;

        button1Rate.SetActive(!isShownHavingFunDialog);
        button1Help.SetActive(isShownHavingFunDialog);

        button2Adfree.SetActive(!purchasedAD);
        // Owning the adfree item swaps the ad-free button for the leaderboard button.
        button2Leaderboard.SetActive(purchasedAD);
    }

    void ReportLeaderboard()
    {
        // Reports the locally stored high score, defaulting to 0, under the platform key mapped
        // from the fixed identifier; the result callback does nothing.
        int highScore = PlayerPrefs.GetInt("HIGHSCORE_AMOUNT", 0);
        string key = "com.privelio.ap.blockpuzzlestarfinder.highscore";
        Social.ReportScore(highScore, Context.SocialPlatformBase.GetSocialKey(key), (success) =>
        {
        });
    }

    float GetBannerHeightInWorld(GameObject go, float _offsetMilli)
    {
        Debugger.Assert(go != null, "GetBannerHeightInWorld : parameter go is null");

        // If no camera renders the object, the method returns 0. Otherwise the millimetre offset
        // and the ad banner's pixel height are each converted to world length with that camera and
        // summed.
        Camera camera = Scene.FindCameraForObject(go);
        if (null == camera)
        {
            Debug.Log("camera not found. use mainCamera");
            camera = Camera.main;
            Debugger.Assert(camera != null, "mainCamera is null");
            return 0;
        }

        float offset = BMCommon.BMTool.ConvertMillimeterToWorldLength(camera, _offsetMilli);

        int heightPixel = AdManagerV3.GetBannerHeightInPixel();
        float heightWorld = BMCommon.BMTool.ConvertPixelToWorldLength(camera, heightPixel) + offset;

        return heightWorld;
    }

    void OnEscape()
    {
        Scene.ClosePopup("ResultPopup", "RETRY");
    }

    void CheckInspectorMemebr()
    {
        Debugger.Assert(cam != null, "Inspector member cam is null");
        Debugger.Assert(curtain != null, "Inspector member curtain is null");
        Debugger.Assert(currentScoreLabel != null, "Inspector member currentScoreLabel is null");
        Debugger.Assert(highScoreLabel != null, "Inspector member highScoreLabel is null");
        Debugger.Assert(retryButton != null, "Inspector member retryButton is null");
        Debugger.Assert(renderTextureCamera != null, "Inspector member renderTextureCamera is null");
    }
}
