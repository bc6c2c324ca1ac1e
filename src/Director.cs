/*
 * Boots the game's services and routes to the first scene. Awake notes whether this is a first run
 * and initializes the platform, Facebook, Playtomic and, when cheats are on, an alternate data
 * set. It then migrates and loads the instant save before the quest manager starts. Start handles
 * terms, frame rate, input and ads, then changes to the editor or play scene. Pause, quit and
 * wallet callbacks handle alarms, an AppsFlyer event and turning ads off for "adfree".
 */
using PriveLio.Context;
using UnityEngine;
using Facebook.Unity;

public class Director : MonoBehaviour
{
	bool isFirstRun;
	static bool sendTokenToAppsFlyer = false;

	void Awake()
    {
        // This is taken in Awake from the absence of "lastPlayed" and is used only for the launch
        // log in Start.
        isFirstRun = !PlayerPrefs.HasKey("lastPlayed");

        PriveLio.Platform.Init();
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            // FB.ActivateApp needs an initialized SDK, so it is deferred into Init's callback when
            // the SDK isn't ready yet.
            FB.Init(() =>
            {
                FB.ActivateApp();
            });
        }

        InitPlayTomic();

        if(PriveLio.Profile.IsEnableCheat == true)
        {
            // Only with cheats enabled, a non-empty "EDIT_DATA_SET" string picks an alternate data
            // set by postfix, before any data is loaded below.
            if(PlayerPrefs.GetString("EDIT_DATA_SET",string.Empty) != string.Empty)
            {
                DataContainer<Data.Root>.SetPostfix(PlayerPrefs.GetString("EDIT_DATA_SET"));
            }
        }


        // Migration is called before the instant save is deserialized into the data root, and the
        // quest manager starts only after that data is assigned.
        DataMigration.InstantSaveMigration();
        DataContainer<Data.Root>.Data.instantSaveData = SaveInstantData.DeserializeGame();

        PriveLio.Quest.QuestManager.Init();
    }
	
	void Start()
	{
        BMSoundHelper.VolumeBGM = 0.5f;

        if (Application.systemLanguage == SystemLanguage.Korean)
        {
            // Terms are shown only on devices whose system language is Korean and that have not
            // yet agreed.
            if(BMTerms.IsTermsAgree() == false)
            {
                BMTerms.ShowTerms();
            }
        }

        if (isFirstRun)
            DWATTLight.logEvent("APPINIT", "Director.Start1", Time.realtimeSinceStartup.ToString());

        // An EDIT_MODE of 1 routes to the editor scene. Any other value, including an absent key
        // read as 0, goes to play.
        if (PlayerPrefs.GetInt("EDIT_MODE", 0) == 1)
            Scene.ChangeTo("EditorScene");
        else
            Scene.ChangeTo("PlayScene");


        Application.targetFrameRate = 60;

        Scene.EnableAndroidEscapeEvent = true;

        Input.multiTouchEnabled = false;

        // Ads run unless the purchase state reports rich, and ad-test mode forces them on
        // regardless.
        if (PriveLio.Store.UncleBill.IsRich == false || PriveLio.Profile.IsAdTest == true)
        {
            PriveLio.Context.AdManager.Run();


            string GoogleADMobID = string.Empty;
            GoogleADMobID = "YOUR_ADMOB_AD_UNIT_ID";


            ResumeAdManager.Initialize(this.gameObject, GoogleADMobID);


            // This is the platform's own first-run flag, separate from the field set in Awake.
            if (BMPlatform.isFirstRun == true)
            {
                PriveLio.Context.AdManager.SkipInterstitial(180);
            }
        }
        else
        {
            PriveLio.Context.AdManager.Stop();
        }

        PriveLio.Alarm.Init();
        // Stops the spinner that EmptyScene starts just before loading the Play level.
        Handheld.StopActivityIndicator();
    }

    void Update()
    {
    }

    public static System.Action onQuestTest;

    void OnEnable()
    {
        // This subscription is paired with the one in OnDisable, so a disabled Director gets no
        // wallet changes.
        PriveLio.Wallet.itemChangedCallback += OnChangeItem;
    }

    void OnDisable()
    {
        PriveLio.Wallet.itemChangedCallback -= OnChangeItem;
    }

    void OnApplicationPause(bool isPause)
    {
        // Alarms are registered while the app is backgrounded and all cleared again on resume.
        if (isPause == true)
        {
            BJAlarm.RegisterAlarm();
			
			AppsFlyerLogEvent();
        }
        else
        {
            BJAlarm.AllUnRegister();
        }
    }

    void OnApplicationQuit()
    {
        BJAlarm.RegisterAlarm();
		
		AppsFlyerLogEvent();
    }

    void OnChangeItem(PriveLio.InventoryItem item, int count)
    {
        switch(item.id)
        {
            case "adfree":
                // Only a positive adfree count disables ads. Nothing here turns them back on.
                if(count > 0)
                {
                    PriveLio.Context.AdManager.Stop();
                    ResumeAdManager.DeInitialize(this.gameObject);
                }
                break;
        }
    }


    void InitPlayTomic()
    {
        string postFix = "_private";
        string playtomicURL = "http://playtomic.example:3000/";

        // The secret key is the app ID with "_private" appended.
        Playtomic.Initialize(BMPlatform.appID, BMPlatform.appID + postFix, playtomicURL);
    }
	
	
	void AppsFlyerLogEvent()
	{
		// The event is sent only in a first-run session with at least three played games. A count
		// of 2 returns early, while 5 sends "5". No sent flag is kept, so each pause or quit that
		// meets both conditions sends it again.
		if (!PriveLio.Context.BMPlatform.isFirstRun)
			return;
		
		int playCount = PlayerPrefs.GetInt("PLAYED_GAME_COUNT");
		if (playCount < 3)
			return;
		
		string eventName = "af_play_3times_over";
		var eventVals = new System.Collections.Generic.Dictionary<string, string>();
		eventVals.Add("af_play_count", playCount.ToString());
		
		AppsFlyer.trackRichEvent(eventName, eventVals);
		Debug.Log("AppsFlyer.EventLog - af_play_3times_over : af_play_count=" + playCount.ToString());
	}
}
