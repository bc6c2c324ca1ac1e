/*
 * Drives the play screen. On entry it subscribes to the game's static events, the ad manager and
 * the wallet. It then leaves the start to the tutorial, resumes the game held in the instant save
 * data, or starts a new 8x8 game. Leaving unsubscribes everything and clears the save. Score and
 * debug labels are refreshed from game events. The save record uses -1 and null as "no game"
 * markers, written by SetDefaultSaveData and checked by HasSavedGame. Pause and escape popups are
 * guarded by isPopupOpen, and isPrevAdShow stops an ad's focus loss from opening the pause popup.
 */
using UnityEngine;
using PriveLio;
using Context = PriveLio.Context;
using PriveLio.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Data;
using BMCommon;

public class PlaySceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
    #region Inspector Members
    [SerializeField] Camera cam;
    [SerializeField] GameObject curtain;
    #endregion

    public BlockJam blockJam;
    public TextMeshPro currentScoreLabel;
    public TextMeshPro highscoreLabel;
    public GameObject bestScoreUI;
    public Transform form;

    public GameObject playInfo;
    public TextMesh playTime;
    public TextMesh difficulty;
    public TextMesh setNumber;
    public TextMesh fillrate;
    public TextMesh rotate;
    public TextMesh dataSet;

    public BannerAnchor bannerAnchor;

    /// <summary>
    /// Set while this handler's pause or warning popup is open and cleared in that popup's result
    /// callback; escape is ignored while it is true.
    /// </summary>
    private bool isPopupOpen;
    /// <summary>
    /// Set just before an interstitial or video ad shows; the next OnApplicationPause consumes it
    /// and returns early.
    /// </summary>
    private bool isPrevAdShow;

    private List<Data.InstantSave> playHistory = new List<Data.InstantSave>();

    public delegate void PlaySceneEvent(string s);
    public static event PlaySceneEvent OnEnter;

    void Awake()
    {
        CheckInspectorMemebr();
    }

    // Use this for initialization
    void Start()
    {
        CheckContinuousRetern();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void DoDataExchange()
    {
    }

    public void OnEnterScene(object param)
    {
        // Every subscription here has a matching unsubscribe in OnLeaveScene. These are static
        // events, so a handler left subscribed would keep being called after the scene is gone.
        Context.AdManager.OnPrevShow += OnPrevAdShow;

        BlockJam.OnNewGame += OnNewGame;
        BlockJam.OnEndGame += OnEndGame;
        BlockJam.OnUpdateScore += OnUpdateScore;
        BlockJam.OnUpdateHighScore += OnUpdateHighScore;
        BlockJam.OnTimeChanged += OnTimeChanged;
        BlockJam.OnDifficultyChanged += OnDifficultyChanged;
        BlockJam.OnSetNumberChanged += OnSetNumberChanged;
        BlockJam.OnFillrateChanged += OnFillrateChanged;
        BlockJam.OnRotateCountChanged += OnRotateCountChanged;

        TutorialManager.OnTutorialSkip += OnTutorialSkip;

        dataSet.text = string.Format("{0}", DataContainer<Root>.GetPostfix());

        Wallet.itemChangedCallback += OnChangeItem;

        isPopupOpen = false;
        isPrevAdShow = false;

        SettingDataSetLabel();

        // Without FINISH_TUTORIAL no game starts here; OnDidEnterScene starts the tutorial one
        // frame later instead.
        if (PlayerPrefs.HasKey("FINISH_TUTORIAL") == false)
        {
            // this method is called by OnDidEnterScene()
        }
        else if (HasSavedGame(DataContainer<Root>.Data.instantSaveData))
        {
            Scene.SceneChangeTime = 1.0f;
            LoadSavedGame();
        }
        else
        {
            blockJam.NewGame(8, 8);
        }

        PlayBGM();

        if (OnEnter != null)
            OnEnter("PlayScene");
    }

    public void OnLeaveScene()
    {
        Context.AdManager.OnPrevShow -= OnPrevAdShow;

        BlockJam.OnNewGame -= OnNewGame;
        BlockJam.OnEndGame -= OnEndGame;
        BlockJam.OnUpdateScore -= OnUpdateScore;
        BlockJam.OnUpdateHighScore -= OnUpdateHighScore;
        BlockJam.OnTimeChanged -= OnTimeChanged;
        BlockJam.OnDifficultyChanged -= OnDifficultyChanged;
        BlockJam.OnSetNumberChanged -= OnSetNumberChanged;
        BlockJam.OnFillrateChanged -= OnFillrateChanged;
        BlockJam.OnRotateCountChanged -= OnRotateCountChanged;

        TutorialManager.OnTutorialSkip -= OnTutorialSkip;

        Wallet.itemChangedCallback -= OnChangeItem;

        // Clearing the save on leave means a game is resumable only while this scene is never left
        // normally.
        SetDefaultSaveData();
    }

    public void OnDidEnterScene()
    {
        bannerAnchor.UpdatePosition();

        if (PlayerPrefs.HasKey("FINISH_TUTORIAL") == false)
        {
            StartCoroutine(coStartTutorial());
        }
    }

    void CheckContinuousRetern()
    {
        // On first run the default is today, so diff is 0 and only the date is stored. Both
        // ToString and ParseExact use the current culture's separator for '/', and a stored string
        // that does not match throws FormatException.
        string lastReturnDate = PlayerPrefs.GetString("last_return_date", System.DateTime.Today.ToString("yyyy/MM/dd"));

        System.TimeSpan diff = System.DateTime.Today - System.DateTime.ParseExact(lastReturnDate,"yyyy/MM/dd", null);

        // Example: last date yesterday gives 1, so the streak goes up by one; three days ago gives
        // 3, so it resets to 0; the same day leaves it unchanged.
        if (diff.Days == 1)
        {
            int dayCount = PlayerPrefs.GetInt("continuous_return_day", 0);
            PlayerPrefs.SetInt("continuous_return_day", dayCount + 1);
        }
        else if (diff.Days > 1)
        {
            // reset
            PlayerPrefs.SetInt("continuous_return_day", 0);
        }

        // A negative diff, from a clock moved back, leaves both the streak and the stored date
        // untouched.
        if (diff.Days >= 0) // day 0 == last return correctly
        {
            PlayerPrefs.SetString("last_return_date", System.DateTime.Today.ToString("yyyy/MM/dd"));
        }
    }

    void SettingDataSetLabel()
    {
        bool isPopupCheatOn = false;
        // isPopupCheatOn is a local constant false, so only Profile.IsEnableCheat shows the debug
        // info panel.
        if (isPopupCheatOn || Profile.IsEnableCheat)
        {
            playInfo.SetActive(true);
        }
        else
        {
            playInfo.SetActive(false);
        }
    }

    IEnumerator coStartTutorial()
    {
        // Waits one frame before setting up the tutorial, then starts it at step 0 on an 8x8
        // board.
        yield return null;

        blockJam.isTutorialMode = true;
        blockJam.SetupTutorialPlans();
        blockJam.Tutorial.Setup();

        int stepIdx = 0;

        blockJam.NewGameForTutorial(8, 8, stepIdx);
    }

    void OnTutorialSkip()
    {
        // Skipping marks the tutorial finished, forces step 4 and starts a regular game, so the
        // tutorial does not return on the next entry.
        PlayerPrefs.SetInt("FINISH_TUTORIAL", 1);

        blockJam.isTutorialMode = false;
        blockJam.Tutorial.CurrentStep = 4;

        blockJam.Tutorial.SetActiveStep();

        blockJam.NewGame(8, 8);
    }

    void OnTimeChanged(float _playTime)
    {
        // Example: 125.7 seconds truncates to 125 and shows "02:05"; minutes past 99 simply print
        // more digits.
        playTime.text = string.Format("{0:D2}:{1:D2}", (int)_playTime / 60, (int)_playTime % 60);
    }

    void OnDifficultyChanged(string _difficulty)
    {
        difficulty.text = _difficulty;
    }

    void OnSetNumberChanged(int _setNumber)
    {
        setNumber.text = string.Format("{0}", _setNumber);
    }

    void OnFillrateChanged(int _fillrate)
    {
        fillrate.text = string.Format("{0}%", _fillrate);
    }

    void OnRotateCountChanged(int _usedCount, int _totalCount)
    {
        // GetInt without a default returns 0 when no stars have been saved yet.
        int gainedStarTotalCount = PlayerPrefs.GetInt("TOTAL_GAINED_STAR");
        rotate.text = string.Format("{0}/{1}/{2}", _usedCount, _totalCount, gainedStarTotalCount);
    }

    void OnChangeItem(PriveLio.InventoryItem item, int count)
    {
    }

    void OnUpdateScore(int _score)
    {
        UpdateScoreLabel(_score);
    }

    void OnUpdateHighScore(int _highScore)
    {
        UpdateHighScoreLabel(_highScore);
    }

    void OnNewGame()
    {
        UpdateScoreLabel(blockJam.CurrentScore);
        // -1 makes UpdateHighScoreLabel fall back to the stored high score.
        UpdateHighScoreLabel(-1);
    }

    void OnEndGame()
    {
        SetDefaultSaveData();
    }

    void UpdateScoreLabel(int score)
    {
        currentScoreLabel.GetComponent<CountAnimation>().Do(score, 0.3f);
    }

    void UpdateHighScoreLabel(int _highScore)
    {
        int score = _highScore;
        // Any value of 0 or below falls back to HIGHSCORE_AMOUNT, or 0 if that key is missing.
        if (score <= 0)
        {
            score = PlayerPrefs.GetInt("HIGHSCORE_AMOUNT", 0);
        }
        highscoreLabel.text = string.Format("{0}", score);
    }

    void AlignBestScoreUI()
    {
        var extents = Scene.GetBound(bestScoreUI).extents;
        var localPos = bestScoreUI.transform.localPosition;

        bestScoreUI.transform.localPosition = new Vector3(-extents.x, localPos.y, localPos.z);
    }

    void PlayBGM()
    {
        BMSoundHelper.StopBGM(0, true, 0.5f);
        BMSoundHelper.PlayBGM("bgm", 0, true, true);
    }

    void LoadSavedGame()
    {
        int currentScore = DataContainer<Root>.Data.instantSaveData.saveCurrentScore;
        int[] boardSize = DataContainer<Root>.Data.instantSaveData.saveBoardSize;
        int[][] boardState = DataContainer<Root>.Data.instantSaveData.saveBoardState;
        int[][] blockOrder = DataContainer<Root>.Data.instantSaveData.saveBlockManagerState;
        int drawed = DataContainer<Root>.Data.instantSaveData.saveDrawedBlockCount;
        int playSec = DataContainer<Root>.Data.instantSaveData.savePlayedSec;

        int lastSeed = DataContainer<Root>.Data.instantSaveData.saveLastSeed;

        blockJam.NewGameForSave(boardSize[0], boardSize[1], boardState, blockOrder, currentScore, drawed, playSec, lastSeed);
    }

    void SaveGame()
    {
        DataContainer<Root>.Data.instantSaveData.saveLastSeed = BMTool.Seed;

        SaveBoardStateWithSize();
        SaveBlocks();

        DataContainer<Root>.Data.instantSaveData.saveDrawedBlockCount = Block.drawCount;
        DataContainer<Root>.Data.instantSaveData.savePlayedSec = (int)blockJam.PlayTime;

        SaveInstantData.SerializeGame(DataContainer<Root>.Data.instantSaveData);
    }
    
    void SaveGameForHistory(bool didUseYumyum = false)
    {
        DataContainer<Root>.Data.instantSaveData.saveLastSeed = BMTool.Seed;

        SaveBoardStateWithSize();
        SaveBlocks();
        
        SaveInstantData.SerializeGameForHistory(DataContainer<Root>.Data.instantSaveData);
    }

    void SaveBoardStateWithSize()
    {
        // Each tile is stored, in Tiles order, as [boardType, blockType, hasBlock, hasStar], with
        // hasStar forced to 0 on empty tiles. The width and height are saved alongside so
        // LoadSavedGame can rebuild the board.
        List<int[]> tilesHasState = new List<int[]>();

        for (int i = 0; i < blockJam.board.Tiles.Count; ++i)
        {
            int boardType = (int)blockJam.board.Tiles[i].BoardType;
            int blockType = (int)blockJam.board.Tiles[i].BlockType;
            int hasBlock = blockJam.board.Tiles[i].HasBlock ? 1 : 0;
            int hasStar = (hasBlock == 1 && blockJam.board.Tiles[i].HasStar) ? 1 : 0;

            tilesHasState.Add(new int[] { boardType, blockType, hasBlock, hasStar });
        }

        DataContainer<Root>.Data.instantSaveData.savePlayedSec = (int)blockJam.PlayTime;
        DataContainer<Root>.Data.instantSaveData.saveCurrentScore = blockJam.CurrentScore;
        DataContainer<Root>.Data.instantSaveData.starCount = blockJam.GainedStarCount;
        DataContainer<Root>.Data.instantSaveData.setNumber = blockJam.SetNumber;
        DataContainer<Root>.Data.instantSaveData.occupied = blockJam.Fillrate;
        DataContainer<Root>.Data.instantSaveData.rotateCount = blockJam.UsedRotateCount;
        DataContainer<Root>.Data.instantSaveData.saveBoardState = tilesHasState.ToArray();
        DataContainer<Root>.Data.instantSaveData.saveBoardSize = new int[] { blockJam.board.Width, blockJam.board.Height };
    }

    void SaveBlocks()
    {
        List<int[]> blockTypeState = new List<int[]>();

        // One entry per block slot, kept in slot order. Unoccupied slots store NONE and
        // ROTATION.COUNT as empty markers, so slot positions survive a reload.
        for (int i = 0; i < blockJam.blockManager.Blocks.Count; ++i)
        {
            int blockType = (int)BJConst.BLOCK_TYPE.NONE;
            int rotateState = (int)Block.ROTATION.COUNT;
            if (blockJam.blockManager.Blocks[i].State == RECYCLE_STATE.OCCUPIED)
            {
                blockType = (int)blockJam.blockManager.Blocks[i].Type;
                rotateState = (int)blockJam.blockManager.Blocks[i].Rotation;
            }
            blockTypeState.Add(new int[] { blockType, rotateState });
        }

        DataContainer<Root>.Data.instantSaveData.saveBlockManagerState = blockTypeState.ToArray();
    }

    bool HasSavedGame(InstantSave save)
    {
        // Any one missing marker means no resumable game; the star, set and rotate fields are not
        // checked.
        if (save.saveCurrentScore == -1)
            return false;

        if (save.saveDrawedBlockCount == -1)
            return false;

        if (save.savePlayedSec == -1)
            return false;

        if (save.saveBoardSize == null)
            return false;

        if (save.saveBoardState == null)
            return false;

        if (save.saveBlockManagerState == null)
            return false;

        return true;
    }

    void SetDefaultSaveData()
    {
        // Writes the "no game" markers and serializes at once, so a later launch sees no save.
        DataContainer<Root>.Data.instantSaveData.saveCurrentScore = -1;
        DataContainer<Root>.Data.instantSaveData.saveDrawedBlockCount = -1;
        DataContainer<Root>.Data.instantSaveData.savePlayedSec = -1;
        DataContainer<Root>.Data.instantSaveData.saveBoardSize = null;
        DataContainer<Root>.Data.instantSaveData.saveBoardState = null;
        DataContainer<Root>.Data.instantSaveData.saveBlockManagerState = null;

        SaveInstantData.SerializeGame(DataContainer<Root>.Data.instantSaveData);
    }

    void UpdateUIPosByBannerHieght()
    {
        var bannerHeight = GetBannerHeightInWorld(gameObject, 0.0f);
        if (bannerHeight > 0f)
        {
            form.SetLocalPositionY(-bannerHeight / 2f);
        }
    }

    void OnEscape()
    {
        // Guards against stacking a second warning popup on repeated escape presses.
        if (isPopupOpen == true)
            return;

        isPopupOpen = true;

        Scene.ShowPopup("WarningPopup", string.Empty, (object result) => {
            isPopupOpen = false;
        });
    }

    void OnApplicationPause(bool paused)
    {
        // The ad flag is checked first, so it is consumed even during the tutorial or while a
        // popup is open.
        if (isPrevAdShow)
        {
            isPrevAdShow = false;
            return;
        }

        if (blockJam.isTutorialMode)
            return;

        if (Scene.IsPopupOpen())
            return;

        // Only going into pause opens the popup; resuming does nothing here.
        if (paused)
        {
            isPopupOpen = true;

            Scene.ShowPopup("PausePopup", string.Empty, (object result) => {
                isPopupOpen = false;
            });

        }
    }

    void OnPrevAdShow(AdManagerV3.AdType adType)
    {
        if (adType == AdManagerV3.AdType.INTERSTITIAL || adType == AdManagerV3.AdType.VIDEO)
        {
            isPrevAdShow = true;
        }
    }

    float GetBannerHeightInWorld(GameObject go, float _offsetMilli)
    {
        Debugger.Assert(go != null, "GetBannerHeightInWorld : parameter go is null");

        var camera = Scene.FindCameraForObject(go);

        // Without a camera found for go this returns 0, so the caller moves nothing.
        if (camera == null)
        {
            Debug.Log("camera not found. use mainCamera");
            camera = Camera.main;
            Debugger.Assert(camera != null, "mainCamera is null");

            return 0f;
        }

        float totalOffsetMillimeter = BMTool.ConvertMillimeterToWorldLength(camera, _offsetMilli);

        int heightInPixel = AdManagerV3.GetBannerHeightInPixel();

        // The banner height in pixels is turned into world length through the camera, then the
        // millimetre offset, also turned into world length, is added.
        float worldHeight = BMTool.ConvertPixelToWorldLength(camera, heightInPixel) + totalOffsetMillimeter;

        return worldHeight;
    }

    #region button callback
    void OnClickPause()
    {
        // Unlike escape, this does not check isPopupOpen before opening the pause popup.
        if (blockJam.isTutorialMode == true)
            return;

        BMSoundHelper.Play("button", false);

        isPopupOpen = true;

        Scene.ShowPopup("PausePopup", string.Empty, (object result) => {
            isPopupOpen = false;
        });
    }

    void OnClickPlayInfo()
    {
        // Each label flips from its own state, so labels that start out of step stay out of step.
        playTime.gameObject.SetActive(!playTime.gameObject.activeSelf);
        difficulty.gameObject.SetActive(!difficulty.gameObject.activeSelf);
        setNumber.gameObject.SetActive(!setNumber.gameObject.activeSelf);
        fillrate.gameObject.SetActive(!fillrate.gameObject.activeSelf);
        rotate.gameObject.SetActive(!rotate.gameObject.activeSelf);
        dataSet.gameObject.SetActive(!dataSet.gameObject.activeSelf);
    }

    void OnClickCheat()
    {
    }

    #endregion

    void CheckInspectorMemebr()
    {
        // Only these seven inspector fields are asserted; the play-info labels and bannerAnchor
        // are not checked.
        Debugger.Assert(cam != null, "Inspector member cam is null");
        Debugger.Assert(curtain != null, "Inspector member curtain is null");

        Debugger.Assert(blockJam != null, "Inspector member blockJam is null");
        Debugger.Assert(currentScoreLabel != null, "Inspector member currentScoreLabel is null");
        Debugger.Assert(highscoreLabel != null, "Inspector member highscoreLabel is null");

        Debugger.Assert(bestScoreUI != null, "Inspector member bestScoreUI is null");
        Debugger.Assert(form != null, "Inspector member form is null");
    }
}
