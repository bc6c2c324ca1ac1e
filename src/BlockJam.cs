/*
 * Runs one block-placement puzzle session as a Unity component. It starts, restores or tutors a
 * game, turns press, drag and release events from the queued blocks into placements on the board,
 * and scores cleared lines. A rotate gauge filled by collected stars unlocks rotating blocks, and
 * the game either ends or offers a continue when no queued block fits anywhere. A drop runs
 * coPlaceBlock, which locks the scene, places and scores the block, advances the block set every
 * third placement, saves, and then rechecks whether anything can still be placed. Counters live in
 * fields, are mirrored into PlayerPrefs and are pushed to quest listeners through the static
 * actions. Rewarded video ads can grant a free rotate, a magic block that clears a region, or a
 * continue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Holoville.HOTween;
using BMCommon;
using PriveLio;
using PriveLio.Diagnostics;
using PriveLio.Context;
using PriveLio.Quest;

/// <summary>
/// Needs cam, board, blockManager, scoreFeedbackContainer and detonateCover assigned in the
/// Inspector (Awake asserts these five), plus the UI, particle and trophy references used by the
/// gauge, badge and end-of-game code.
/// </summary>
public class BlockJam : MonoBehaviour
{
    public delegate void BlockJamStateEvent();
    public delegate void BlockJamScoreEvent(int i);
    public delegate void BlockJamInputEvent();
    public delegate void BlockJamTutorialEvent();

    /// <summary>
    /// PLAY while input is accepted; OVER from the first step of coProcessEndGame; CONTINUE while
    /// the continue offer is pending. The video click handlers and CoShowVideoButton stop early in
    /// OVER and CONTINUE.
    /// </summary>
    public enum GAME_STATE
    {
        PLAY,
        OVER,
        CONTINUE
    }

    /// <summary>
    /// Tracks one touch: DOWN on press, DRAG once OnMouseDragEvent gets past its early returns, UP
    /// at the end of every release. NONE holds only until the first press.
    /// </summary>
    public enum MOUSE_STATE
    {
        NONE,
        DOWN,
        DRAG,
        UP
    }

    public enum ENDGAME_TYPE
    {
        DEFAULT,
        BOMB
    }

    /// <summary>
    /// OnNewGame is raised near the end of each new, restored or tutorial game, after the board and
    /// blocks are built. OnEndGame is raised early in coProcessEndGame, after the state turns OVER.
    /// </summary>
    public static event BlockJamStateEvent OnNewGame;
    public static event BlockJamStateEvent OnEndGame;

    /// <summary>
    /// OnUpdateScore receives the running total after each addition, not the amount added;
    /// OnUpdateHighScore receives the score just written as the high score.
    /// </summary>
    public static event BlockJamScoreEvent OnUpdateScore;
    public static event BlockJamScoreEvent OnUpdateHighScore;

    // for tutorial mode
    public static event BlockJamTutorialEvent OnGetRemoveableLines;

    //Quest
    public static System.Action<float> OnTimeChanged;
    /// <summary>
    /// The difficulty, set-number and fill-rate actions fire from their property setters, and only
    /// when the value actually changes. OnRotateCountChanged is called directly with this game's
    /// used rotates first and gained stars second.
    /// </summary>
    public static System.Action<string> OnDifficultyChanged;
    public static System.Action<int> OnSetNumberChanged;
    public static System.Action<int> OnFillrateChanged;
    public static System.Action<int, int> OnRotateCountChanged;
    /// <summary>
    /// These three are raised from TrackingQuest. Points are this game's score, while stars and
    /// rotates are lifetime totals, meaning the stored total plus this game's count.
    /// </summary>
    public static System.Action<int> OnGetPoints;
    public static System.Action<int> OnCollectStars;
    public static System.Action<int> OnUseRotates;
    /// <summary>
    /// Minimum drag distance in world units, measured from the press point. In rotate mode, or
    /// while the block shows its video button, a shorter move is still treated as a tap.
    /// </summary>
    private const float BLOCK_MOVE_MIN_DISTANCE = 0.3f;
    /// <summary>
    /// Length in seconds of the cooldown that CoVideoTimer counts in one-second steps before the
    /// rotate video button may reappear.
    /// </summary>
    private const int SHOW_VIDEO_TIME = 30;
    /// <summary>
    /// Bonus that CoBoardClear adds when a placement leaves the board empty; the perfect feedback
    /// shows the same number.
    /// </summary>
    private const int CLEAR_BOARD_SCORE = 200;

    public Camera cam;
    public Board board;
    public tk2dSprite boardBG;
    public BlockManager blockManager;
    public Transform scoreFeedbackContainer;
    public tk2dSlicedSprite detonateCover;


    /// <summary>
    /// The block being held. It is set on press and cleared once the block is snapped back or
    /// placed, and most input handlers return early while it is null.
    /// </summary>
    private Block selectedBlock;
    /// <summary>
    /// Velocity state that Vector3.SmoothDamp carries between drag frames; it must persist across
    /// calls for the smoothing to work.
    /// </summary>
    private Vector3 selectVelocity = Vector3.zero;

    /// <summary>
    /// World-space point of the press, used to measure how far the finger has moved before a tap
    /// turns into a drag.
    /// </summary>
    private Vector2 touchBeginPos = Vector2.zero;
    /// <summary>
    /// World position of the block when it was pressed. It is the snap-back target and the z
    /// reference for the raised pick-up position.
    /// </summary>
    private Vector3 selectedBlockOriginPos;
    private MOUSE_STATE currentMouseState = MOUSE_STATE.NONE;
    /// <summary>
    /// Tween sequence that is killed whenever SetupGaugeCount finds the gauge below a full charge.
    /// </summary>
    private Sequence seq;
    private Tweener bounceAnimation;
    /// <summary>
    /// Pooled hand animation for the first magic block grant; StopMagicBlockTutorial stops it and
    /// returns it to the pool.
    /// </summary>
    private HandManager handManager;

    /// <summary>
    /// Layout of the current tutorial step, chosen from tutorialPlans by step index.
    /// </summary>
    private int[][] tutorialPlan;
    /// <summary>
    /// Filled by SetupTutorialPlans and indexed by tutorial step in NewGameForTutorial, so it must
    /// be set up before the first tutorial board is built.
    /// </summary>
    private List<int[][]> tutorialPlans = new List<int[][]>();
    /// <summary>
    /// Board tile indices for one placement to show as a hint. Both placeability scans clear it
    /// first, and AddHintBlock runs only while it is empty, so it keeps the first placement found.
    /// </summary>
    private List<int> hintIndices = new List<int>();
    /// <summary>
    /// Tiles whose drop shadows were last shown during a drag.
    /// </summary>
    private List<BoardTile> prevTargetTiles = new List<BoardTile>();

    private int currentScore;
    /// <summary>
    /// Set number at which the magic block was last used. It is kept in memory only, while the
    /// matching used flag lives in PlayerPrefs; the IsUsedMagicBlock getter compares against it.
    /// </summary>
    private int lastSetNumberUsedMagicBlock = 0;
    /// <summary>
    /// Set to true when the rate popup is shown after a result popup.
    /// </summary>
    private bool hadAppearHavingFunPopup = false;

    /// <summary>
    /// While true, hints, board-clear bonuses, new-best checks, achievements, the rotate video
    /// button and game over are all skipped, and every placement advances the tutorial instead.
    /// </summary>
    public bool isTutorialMode = false;
    private bool isUsedMagicBlock = false;
    private bool didAchieveHighscore = false;
    private bool isRotateEnable = false;
    /// <summary>
    /// Refreshed by SetIsPossibleVideo at game start, after each rotate, and every five seconds in
    /// CoVideoTimer until it turns true.
    /// </summary>
    private bool isPossibleVideo = false; //Cache for not use network call
    /// <summary>
    /// Starts at the full cooldown, so the rotate video button may show before any countdown has
    /// run; CoVideoTimer resets it to 0.
    /// </summary>
    private int videoTimer = SHOW_VIDEO_TIME;
    /// <summary>
    /// Marks the current rotate as granted by an ad, so that coPlaceBlock skips the gauge deduction
    /// once and then clears the flag.
    /// </summary>
    private bool isRewardedRotate = false;
    private BJConst.GAME_MODE gameMode;
    /// <summary>
    /// Board layout for the first tutorial step: 64 entries of four ints, one per tile of the 8 by
    /// 8 board that coNextStep requests, handed unchanged to board.GenerateBoard.
    /// </summary>
    private int[][] missionPlan1 =
    {
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 1, 14, 1, 0 }, new[] { 1, 14, 1, 0 }, new[] { 1, 14, 1, 0 }, new[] { 1, 14, 1, 0 }, new[] { 1, 14, 1, 0 }, new[] { 1, 0, 0, 0 }, new[] { 1, 12, 1, 0 }, new[] { 1, 12, 1, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }
    };
    /// <summary>
    /// Board layout for the second tutorial step, in the same 64-entry form as missionPlan1.
    /// </summary>
    private int[][] missionPlan2 =
    {
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 1, 9, 1, 0 }, new[] { 1, 9, 1, 0 }, new[] { 1, 9, 1, 0 }, new[] { 1, 9, 1, 0 }, new[] { 1, 9, 1, 0 }, new[] { 1, 9, 1, 1 }, new[] { 1, 0, 0, 0 }, new[] { 1, 9, 1, 1 },
            new[] { 1, 0, 1, 0 }, new[] { 1, 0, 1, 0 }, new[] { 1, 0, 1, 0 }, new[] { 1, 0, 1, 0 }, new[] { 1, 0, 1, 1 }, new[] { 1, 0, 1, 0 }, new[] { 1, 0, 0, 0 }, new[] { 1, 0, 1, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }
    };
    /// <summary>
    /// Board layout for the third tutorial step, in the same 64-entry form.
    /// </summary>
    private int[][] missionPlan3 =
    {
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 1, 17, 1, 0 }, new[] { 1, 17, 1, 0 }, new[] { 1, 17, 1, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 1, 17, 1, 0 }, new[] { 1, 17, 1, 0 }, new[] { 1, 17, 1, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 1, 17, 1, 0 }, new[] { 1, 17, 1, 0 }, new[] { 1, 17, 1, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 1, 0, 0, 0 }, new[] { 1, 0, 0, 0 }, new[] { 1, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 1, 2, 1, 1 }, new[] { 1, 2, 1, 1 }, new[] { 1, 2, 1, 1 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 1, 11, 1, 0 }, new[] { 1, 11, 1, 0 }, new[] { 1, 7, 1, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 1, 11, 1, 0 }, new[] { 1, 11, 1, 0 }, new[] { 1, 7, 1, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 1, 7, 1, 0 }, new[] { 1, 7, 1, 0 }, new[] { 1, 7, 1, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }
    };
    /// <summary>
    /// Board layout for the fourth tutorial step, in the same 64-entry form.
    /// </summary>
    private int[][] missionPlan4 =
    {
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 1, 9, 1, 0 }, new[] { 1, 9, 1, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 1, 9, 1, 0 }, new[] { 1, 9, 1, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 1, 17, 1, 0 }, new[] { 1, 17, 1, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 1, 9, 1, 0 }, new[] { 1, 9, 1, 0 }, new[] { 1, 17, 1, 0 }, new[] { 1, 0, 0, 0 }, new[] { 1, 0, 0, 0 }, new[] { 1, 3, 1, 0 }, new[] { 1, 9, 1, 0 }, new[] { 1, 9, 1, 0 },
            new[] { 1, 9, 1, 0 }, new[] { 1, 9, 1, 0 }, new[] { 1, 17, 1, 0 }, new[] { 1, 0, 0, 0 }, new[] { 1, 3, 1, 0 }, new[] { 1, 3, 1, 0 }, new[] { 1, 9, 1, 0 }, new[] { 1, 9, 1, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 1, 17, 1, 0 }, new[] { 1, 17, 1, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 1, 9, 1, 0 }, new[] { 1, 9, 1, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 },
            new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 1, 9, 1, 0 }, new[] { 1, 9, 1, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }, new[] { 2, 0, 0, 0 }
    };

    private GAME_STATE gameState = GAME_STATE.PLAY;
    /// <summary>
    /// The setter ignores assignments of the current value, so the log line records only real
    /// transitions.
    /// </summary>
    public GAME_STATE GameState
    {
        get
        {
            return gameState;
        }
        set
        {
            if (gameState == value)
            {
                return;
            }
            Debug.Log(string.Format("STATE CHANGED : {0} => {1}", gameState, value));
            gameState = value;
        }
    }

    /// <summary>
    /// Awake picks one of these two by screen aspect and stores it in tutorial.
    /// </summary>
    public TutorialManager tutorial1;
    public TutorialManager tutorial2;

    private TutorialManager tutorial;
    public TutorialManager Tutorial
    {
        get
        {
            return tutorial;
        }
    }

    // Magic Block
    public bool IsUsedMagicBlock
    {
        // Reports the magic block as used only while the PlayerPrefs flag is set and fewer than 20
        // sets have passed since it was used. Once 20 have passed, the getter itself clears the
        // flag. For example, a use at set 3 is still counted at set 22 but expires at set 23,
        // because 23 - 3 = 20.
        get
        {
            if (PlayerPrefs.GetInt("isUsedMagicBlock", 0) == 0)
            {
                isUsedMagicBlock = false;
            }
            else
            {
                // Sets hold three blocks, so the set number is placedBlockCount / 3 + 1 in integer
                // math: 0 to 2 placed blocks is set 1, and 9 placed blocks is set 4.
                var currentSetNumber = DataContainer<Data.Root>.Data.instantSaveData.placedBlockCount / 3 + 1;
                if (currentSetNumber - lastSetNumberUsedMagicBlock >= 20)
                {
                    isUsedMagicBlock = false;
                    PlayerPrefs.SetInt("isUsedMagicBlock", 0);
                }
                else
                {
                    isUsedMagicBlock = true;
                }
            }
            return isUsedMagicBlock;
        }
        // Setting true also records the current set number, which starts the 20-set expiry window
        // that the getter checks.
        set
        {
            isUsedMagicBlock = value;
            if (value)
            {
                PlayerPrefs.SetInt("isUsedMagicBlock", 1);
                lastSetNumberUsedMagicBlock = DataContainer<Data.Root>.Data.instantSaveData.placedBlockCount / 3 + 1;
            }
            else
            {
                PlayerPrefs.SetInt("isUsedMagicBlock", 0);
            }
        }
    }

    /// <summary>
    /// Persisted on every set. NewGameForSave reads the key straight into the field, so a restored
    /// game keeps the value without writing it back.
    /// </summary>
    public bool DidAchieveHighscore
    {
        get
        {
            return didAchieveHighscore;
        }
        set
        {
            didAchieveHighscore = value;
            PlayerPrefs.SetInt("didAchieveHighscore", value ? 1 : 0);
        }
    }

    private int gaugeCount;
    /// <summary>
    /// Total stars collected toward rotates, persisted on every set. It can grow past
    /// BJHelper.RotateChargeCount, and each placement made in rotate mode subtracts one full charge
    /// from it.
    /// </summary>
    public int GaugeCount
    {
        get
        {
            return gaugeCount;
        }
        set
        {
            gaugeCount = value;
            PlayerPrefs.SetInt("ROTATE_GAUGE_KEY", value);
        }
    }

    private int rotateChargeCount;
    /// <summary>
    /// Negative values are clamped to 0, so the decrement in coPlaceBlock never stores a count
    /// below zero.
    /// </summary>
    public int RotateChargeCount
    {
        get
        {
            return rotateChargeCount;
        }
        set
        {
            if (value < 0)
            {
                value = 0;
            }

            rotateChargeCount = value;
            PlayerPrefs.SetInt("ROTATE_CHARGE_KEY", value);
        }
    }

    #region [QUEST]
    /// <summary>
    /// Timer name registered with BMRegenTimer for play time. A restored game adds its saved
    /// seconds to this timer.
    /// </summary>
    const string PLAY_TIME_KEY = "PLAY_TIME_SEC";
    const string HAVINGFUN_SHOW_COUNT_KEY = "HAVINGFUN_SHOW_COUNT";
    /// <summary>
    /// Counts how often the rotate video was clicked. Only the first click shows the explanatory
    /// RewardPopup.
    /// </summary>
    const string REWARD_VIDEO_SHOW_COUNT_KEY = "REWARD_VIDEO_SHOW_COUNT";
    /// <summary>
    /// Counts magic block offers. Values 0 and 1 select the popup paths in OnClickVideoMagicBlock,
    /// and it stops increasing at 2.
    /// </summary>
    const string REWARD_VIDEO_MAGIC_BLOCK_SHOW_COUNT_KEY = "REWARD_VIDEO_MAGIC_BLOCK_SHOW_COUNT";
    /// <summary>
    /// Lifetime rotates used, added to at game end. ShowRotateVideoButton stays silent until this
    /// reaches 3.
    /// </summary>
    const string TOTAL_USED_ROTATE_COUNT_KEY = "TOTAL_USED_ROTATE_COUNT_KEY";

    /// <summary>
    /// Seconds accumulated by Update. PlayTime mirrors it but only republishes on whole-second
    /// changes.
    /// </summary>
    private float elapsedTime;
    private float playTime;
    /// <summary>
    /// The setter compares whole seconds, so listeners get at most one call per second. For
    /// example, moving from 1.9 to 1.95 is ignored, and moving to 2.05 stores the value and fires
    /// OnTimeChanged.
    /// </summary>
    public float PlayTime
    {
        get
        {
            return playTime;
        }
        set
        {
            if ((int)playTime != (int)value)
            {
                playTime = value;
                if (OnTimeChanged != null)
                {
                    OnTimeChanged(playTime);
                }
            }
        }
    }

    private string currentDifficulty;
    /// <summary>
    /// Set to normal at each start and then by GetDifficulty; ReportDWATTLog checks it for the
    /// special tier.
    /// </summary>
    public string CurrentDifficulty
    {
        get
        {
            return currentDifficulty;
        }
        set
        {
            if (currentDifficulty != value)
            {
                currentDifficulty = value;
                if (OnDifficultyChanged != null)
                {
                    OnDifficultyChanged(value);
                }
            }
        }
    }

    private int setNumber;
    /// <summary>
    /// Set number of the current queue, advanced by coPlaceBlock every third placement.
    /// </summary>
    public int SetNumber
    {
        get
        {
            return setNumber;
        }
        set
        {
            if (setNumber != value)
            {
                setNumber = value;
                if (OnSetNumberChanged != null)
                {
                    OnSetNumberChanged(value);
                }
            }
        }
    }

    private int fillrate;
    /// <summary>
    /// Percentage of tiles holding a block, 0 to 100, from CheckFillrateOnBoard. It drives the
    /// difficulty tiers and the board-clear check.
    /// </summary>
    public int Fillrate
    {
        get
        {
            return fillrate;
        }
        set
        {
            if (fillrate != value)
            {
                fillrate = value;
                if (OnFillrateChanged != null)
                {
                    OnFillrateChanged(value);
                }
            }
        }
    }

    private int usedRotateCount;
    /// <summary>
    /// Incremented by OnRotateMode and added to the lifetime rotate totals at game end.
    /// </summary>
    public int UsedRotateCount
    {
        get
        {
            return usedRotateCount;
        }
    }

    private int gainedStarCount;
    /// <summary>
    /// Incremented by OnArrivedStarPoint and added to the lifetime star totals at game end.
    /// </summary>
    public int GainedStarCount
    {
        get
        {
            return gainedStarCount;
        }
    }
    #endregion

    /// <summary>
    /// Gauge renderer whose material float _Angle is animated from 0 to 100 by SetupGaugeCount.
    /// </summary>
    public Renderer progress;
    public TextMesh chargeCount;
    public GameObject badge;

    /// <summary>
    /// Button offering a rotate for a video; SetBadge, ShowRotateVideoButton and CoVideoTimer
    /// toggle it.
    /// </summary>
    public GameObject rotateVideoButton;
    public GameObject rotateButton;
    public tk2dSprite buttonEffect;

    public tk2dSprite newBestImage;
    public GameObject rotateButtonActive;
    public GameObject rotateButtonInactive;
    public GameObject rotateCurtain;

    /// <summary>
    /// charging plays on each star, fullCharging when the gauge fills or a rotate starts, and
    /// readyLooping stays active while a rotate is available.
    /// </summary>
    public ParticleSystem charging;
    public ParticleSystem fullCharging;
    public ParticleSystem readyLooping;

    /// <summary>
    /// Trophy scene shown after a new high score, before the result popup. The popup callback
    /// restores the parts that are hidden afterwards.
    /// </summary>
    public Animator trophy;
    public GameObject trophyBG;
    public GameObject trophyGameObject;
    public SpriteRenderer ribbonTitle;
    public SpriteRenderer newText;

    public BJConst.GAME_MODE GameMode
    {
        get
        {
            return gameMode;
        }
    }

    public int CurrentScore
    {
        get
        {
            return currentScore;
        }
    }

    /// <summary>
    /// Checks the Inspector references, then picks the tutorial and board layout by screen aspect.
    /// </summary>
    private void Awake()
    {
        CheckInspectorMemebr();
        // Aspect is width over height. A 1080x1920 portrait screen gives 0.5625 and takes the
        // second layout, while a 3:4 screen gives 0.75 and takes the first, with smaller tile gap
        // and scale.
        if (Camera.main.aspect > 0.6f)
        {
            tutorial = tutorial1;
            boardBG.transform.localPosition = new Vector3(0f, 5.11f, 0f);
            boardBG.scale = new Vector3(1f, 1f, 1f);
            // These BJConst values are static and read when tiles are laid out, so they must be
            // set here before any board is generated.
            BJConst.TILE_GAP = 1.45f;
            BJConst.TILE_SCALE = 1.27f;
        }
        else
        {
            tutorial = tutorial2;
            boardBG.transform.localPosition = new Vector3(0f, 5.35f, 0f);
            boardBG.scale = new Vector3(1.045f, 1.045f, 1f);
            BJConst.TILE_GAP = 1.52f;
            BJConst.TILE_SCALE = 1.33f;
        }
    }

    /// <summary>
    /// Subscribes to the static pause-menu, block-input, star and rotate events; OnDisable removes
    /// the same handlers so a disabled instance gets no callbacks.
    /// </summary>
    private void OnEnable()
    {
        PausePopupHandler.OnRestart += this.OnRestart;
        Block.OnMouseDownEvent += this.OnMouseDownEvent;
        Block.OnMouseDragEvent += this.OnMouseDragEvent;
        Block.OnMouseUpEvent += this.OnMouseUpEvent;

        Board.OnArrivedStarPoint += this.OnArrivedStarPoint;
        BlockManager.OnRotateMode += this.OnRotateMode;
    }

    private void OnDisable()
    {
        PausePopupHandler.OnRestart -= this.OnRestart;
        Block.OnMouseDownEvent -= this.OnMouseDownEvent;
        Block.OnMouseDragEvent -= this.OnMouseDragEvent;
        Block.OnMouseUpEvent -= this.OnMouseUpEvent;

        Board.OnArrivedStarPoint -= this.OnArrivedStarPoint;
        BlockManager.OnRotateMode -= this.OnRotateMode;
    }

    /// <summary>
    /// When the app pauses with a block still held, other blocks are re-enabled and the held block
    /// snaps back, so the game never resumes with a block stuck in the air.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (selectedBlock != null && currentMouseState != MOUSE_STATE.UP)
            {
                SetEnableNonSelectedBlocksCollider(true);
                ResetSelectedBlockWithSound();
            }
        }
    }

    #region Callbacks
    /// <summary>
    /// Adds frame time to elapsedTime, and PlayTime republishes it once per whole second.
    /// </summary>
    private void Update()
    {
        elapsedTime += Time.deltaTime;
        PlayTime = elapsedTime;
    }

    /// <summary>
    /// Restart from the pause menu stops the rotate indicator and any magic block hand, then starts
    /// a fresh game on a board of the same size.
    /// </summary>
    private void OnRestart()
    {
        blockManager.StopIndicator();
        StopMagicBlockTutorial();
        NewGame(board.Width, board.Height);
    }

    /// <summary>
    /// Does nothing if no hand animation has been taken from the pool.
    /// </summary>
    private void StopMagicBlockTutorial()
    {
        if (handManager != null)
        {
            handManager.StopAnimation();
            BMPool.Abandon(handManager.gameObject);
        }
    }
    #endregion Callbacks


    /// <summary>
    /// Returns a random seed from 0 to 63999, since the int overload of Random.Range excludes its
    /// upper bound.
    /// </summary>
    private int GetStageLevel()
    {
        return UnityEngine.Random.Range(0, 64000);
    }

    /// <summary>
    /// Clears the reward flag of experience-reward quests once three hours have passed since their
    /// video was watched.
    /// </summary>
    private void CheckExpireTime()
    {
        foreach (var quest in QuestManager.Quests)
        {
            var bjQuest = (BJQuest)quest;
            if (bjQuest.IsExperienceReward && bjQuest.IsOnReward)
            {
                var nowTime = DateTime.Now;
                DateTime lastTime;
                // If the stored time fails to parse, lastTime stays DateTime.MinValue, the
                // difference is far negative, and the reward is cleared.
                DateTime.TryParse(bjQuest.WatchedVideoTime, out lastTime);
                // For example, a video watched at 10:00 leaves 30 minutes at 12:30 and keeps the
                // reward, but at 13:00 the difference is 0 and the reward ends.
                var diffTime = lastTime.AddHours(3) - nowTime;
                if (diffTime.TotalSeconds <= 0)
                {
                    bjQuest.IsOnReward = false;
                }
            }
        }
    }

    /// <summary>
    /// Resets per-game state for a fresh normal game; both NewGame overloads call it before the
    /// gauge and board are rebuilt.
    /// </summary>
    private void Init()
    {
        this.GameState = GAME_STATE.PLAY;
        gameMode = BJHelper.CurrentMode;

        // For Tutorial Mode
        if (!PlayerPrefs.HasKey("FINISH_TUTORIAL"))
        {
            PlayerPrefs.SetInt("FINISH_TUTORIAL", 1);
        }
        else
        {
            currentScore = 0;
        }

        // A new random seed is stored in the save data and fed to BMTool, so a saved game can
        // later restore the same random stream through NewGameForSave.
        DataContainer<Data.Root>.Data.instantSaveData.savefirstSeed = GetStageLevel();

        BMTool.Seed = DataContainer<Data.Root>.Data.instantSaveData.savefirstSeed;

        // The set number and the magic block expiry both derive from placedBlockCount, so it must
        // restart at zero.
        DataContainer<Data.Root>.Data.instantSaveData.placedBlockCount = 0;
        DataContainer<Data.Root>.Data.instantSaveData.didContinued = false;
        // Goes through the setters so the PlayerPrefs copies are cleared as well.
        IsUsedMagicBlock = false;
        DidAchieveHighscore = false;

        CurrentDifficulty = "normal";
        elapsedTime = 0;
        PlayTime = 0;
        SetNumber = 1;
        Fillrate = 0;
        usedRotateCount = 0;
        gainedStarCount = 0;

        GaugeCount = 0;
        RotateChargeCount = 0;

        videoTimer = SHOW_VIDEO_TIME;

        // Makes the rotate button clickable and hides the curtain that GainRewardMagicBlock may
        // have left over it.
        SetEnbaleRotateButton(true);
        rotateButton.GetComponent<tk2dUIToggleButton>().IsOn = false;
        newBestImage.gameObject.SetActive(false);
        // Lets CoShowVideoButton log the magic block Show event once again in the new game.
        PlayerPrefs.SetInt("is_show_magicblock_video", 0);
        CheckExpireTime();
    }

    /// <summary>
    /// Starts a fresh normal game. It finishes all tweens and stops this component's coroutines, so
    /// a pending placement, video timer or video-button wait from the previous game cannot act on
    /// the new board.
    /// </summary>
    public void NewGame(int _width, int _height)
    {
        BMSoundHelper.Play("start");

        HOTween.Complete();
        board.HideHintBlock();
        StopAllCoroutines();

        StopMagicBlockTutorial();

        // DWATT
        DWATTHelper.startStageEvent("Normal");
        AppsFlyerLogEvent("d3_returned", "1");

        // Init runs before the gauge, badge and rotate-ready effect are refreshed, because those
        // read the counters that Init zeroes.
        Init();
        OnRotateCountChanged(usedRotateCount, gainedStarCount);

        SetupGaugeCount();
        SetBadge(RotateChargeCount);
        readyLooping.gameObject.SetActive(isRotateEnable);

        SetPlayTimeTimer();

        board.AbandonAllTiles();
        Debug.Log("Root.GetPostfix() : " + DataContainer<Data.Root>.GetPostfix());
        Debug.Log("Root.Data.gameData.board : " + DataContainer<Data.Root>.Data.gameData.board);

        // With cheats enabled and board data present in game data, the board is built from that
        // data instead of being generated.
        if (Profile.IsEnableCheat == true &&
                DataContainer<Data.Root>.Data.gameData.board != null)
        {
            board.GenerateBoardFromData(_width, _height, DataContainer<Data.Root>.Data.gameData.board);
        }
        else
        {
            board.GenerateBoard(_width, _height);
        }

        blockManager.TurnOn();

        // Deletes the three saved previous moves so that history from the old game cannot be
        // restored into this one.
        ResetPreviousMoveData();

        Scene.SendMessage<PlaySceneHandler>("SaveGame", null);

        if (OnNewGame != null)
        {
            OnNewGame();
        }

        // The returned count is ignored here; the call dims unplaceable blocks, arms magic block
        // video buttons and may show a hint.
        GetPlaceableBlockCount();
        SetIsPossibleVideo(); //Reset Is Possible Video For Cache
    }

    /// <summary>
    /// Same sequence as the other NewGame overload but built from a given layout, without the start
    /// sound, the tween completion or the cheat-board branch.
    /// </summary>
    public void NewGame(int _width, int _height, int[][] _plan)
    {
        board.HideHintBlock();
        StopAllCoroutines();

        StopMagicBlockTutorial();

        // DWATT
        DWATTHelper.startStageEvent("Normal");
        AppsFlyerLogEvent("d3_returned", "1");

        Init();
        OnRotateCountChanged(usedRotateCount, gainedStarCount);

        SetupGaugeCount();
        SetBadge(RotateChargeCount);
        readyLooping.gameObject.SetActive(isRotateEnable);

        SetPlayTimeTimer();

        board.AbandonAllTiles();
        board.GenerateBoard(_width, _height, _plan);
        blockManager.TurnOn();
        ResetPreviousMoveData();

        Scene.SendMessage<PlaySceneHandler>("SaveGame", null);

        if (OnNewGame != null)
        {
            OnNewGame();
        }

        GetPlaceableBlockCount();
        SetIsPossibleVideo(); //Reset Is Possible Video For Cache
    }

    /// <summary>
    /// Rebuilds a saved game from its layout, block queue, score, draw count and play time, then
    /// ends it at once if no queued block can be placed.
    /// </summary>
    public void NewGameForSave(int _width, int _height, int[][] _plan, int[][] _blockManageState, int _score, int _drawedBlockCount, int _playedSec, int _LastSeed)
    {
        // The seed is restored first, so later random draws continue the saved stream.
        BMTool.Seed = _LastSeed;

        // DWATT
        DWATTHelper.startStageEvent("Normal");
        AppsFlyerLogEvent("d3_returned", "1");

        this.GameState = GAME_STATE.PLAY;
        gameMode = BJHelper.CurrentMode;

        currentScore = _score;
        CurrentDifficulty = "normal";
        elapsedTime = _playedSec;
        // Set number, fill rate and rotate and star counts come from the save data rather than
        // being zeroed.
        SetNumber = DataContainer<Data.Root>.Data.instantSaveData.setNumber;
        Fillrate = DataContainer<Data.Root>.Data.instantSaveData.occupied;
        usedRotateCount = DataContainer<Data.Root>.Data.instantSaveData.rotateCount;
        gainedStarCount = DataContainer<Data.Root>.Data.instantSaveData.starCount;
        didAchieveHighscore = PlayerPrefs.GetInt("didAchieveHighscore", 0) == 1;
        OnRotateCountChanged(usedRotateCount, gainedStarCount);

        // The gauge and charge count are read back from the PlayerPrefs keys that their setters
        // wrote.
        GaugeCount = PlayerPrefs.GetInt("ROTATE_GAUGE_KEY", 0);
        RotateChargeCount = PlayerPrefs.GetInt("ROTATE_CHARGE_KEY", 0);
        SetupGaugeCount();
        SetBadge(RotateChargeCount);
        readyLooping.gameObject.SetActive(isRotateEnable);


        // The saved block queue is restored before the board is rebuilt from the saved layout.
        blockManager.TurnOnForSave(_blockManageState);
        board.AbandonAllTiles();
        board.GenerateBoard(_width, _height, _plan);
        SetPlayTimeTimer();
        // Adds the saved seconds to the play-time timer registered just above.
        BMRegenTimer.AddSeconds(PLAY_TIME_KEY, _playedSec);

        Block.drawCount = _drawedBlockCount;

        if (OnNewGame != null)
        {
            OnNewGame();
        }

        var canPlaceCount = GetPlaceableBlockCount();
        bool hasPlaceForBlock = canPlaceCount > 0;

        // When nothing fits as drawn but a rotate is available, rotated shapes are tried before
        // declaring the game over. Tutorial mode never ends here.
        if (isRotateEnable && canPlaceCount <= 0)
        {
            hasPlaceForBlock = GetPlaceableByRotate();
        }
        if (!hasPlaceForBlock && !isTutorialMode)
        {
            StartCoroutine(coProcessEndGame());
        }
        SetIsPossibleVideo(); //Reset Is Possible Video For Cache
    }

    /// <summary>
    /// Builds the board for one tutorial step without calling Init, so score, gauge and counters
    /// are left untouched. It resets placedBlockCount and hides the rotate video button.
    /// </summary>
    public void NewGameForTutorial(int _width, int _height, int _stepIdx)
    {
        this.GameState = GAME_STATE.PLAY;

        DataContainer<Data.Root>.Data.instantSaveData.placedBlockCount = 0;

        Scene.SendMessage<PlaySceneHandler>("SaveGame", null);

        // Indexes tutorialPlans, which has entries only after SetupTutorialPlans has run.
        tutorialPlan = tutorialPlans[_stepIdx];
        board.AbandonAllTiles();
        board.GenerateBoard(_width, _height, tutorialPlan);
        blockManager.TurnOnForTutorial(_stepIdx);
        GetPlaceableBlockCount();

        rotateVideoButton.SetActive(false);

        tutorial.SetActiveStep();

        if (OnNewGame != null)
        {
            OnNewGame();
        }
    }

    /// <summary>
    /// Animates the gauge to the share of the current charge that is filled and enables rotating
    /// once a full charge exists. For example, with BJHelper.RotateChargeCount at 5, a GaugeCount
    /// of 7 gives 7 % 5 * 100 / 5 = 40, while 10 gives the full 100 and plays fullCharging.
    /// </summary>
    private void SetupGaugeCount()
    {
        float originAngle = progress.material.GetFloat("_Angle");
        float targetAngle = 0;
        if (gaugeCount > 0 && gaugeCount % BJHelper.RotateChargeCount == 0)
        {
            targetAngle = 100;
            fullCharging.Play();
        }
        else
        {
            targetAngle = gaugeCount % BJHelper.RotateChargeCount * 100 / BJHelper.RotateChargeCount;
        }

        // A target below the current angle means a charge just completed and wrapped, so the
        // animation restarts from 0 instead of running backwards.
        if (originAngle > targetAngle)
        {
            originAngle = 0;
        }

        progress.GetComponent<AngleAnimation>().Do(progress, originAngle, targetAngle, 0.5f);
        // Rotating is available whenever at least one full charge is stored, regardless of the
        // wrapped gauge angle.
        if (GaugeCount >= BJHelper.RotateChargeCount)
        {
            rotateButton.SetActive(true);
            isRotateEnable = true;
            AnimateButtonEffect();
            rotateButtonInactive.SetActive(false);
        }
        else
        {
            if (seq != null)
            {
                seq.Kill();
            }
            isRotateEnable = false;
            rotateButton.SetActive(false);
            rotateButtonInactive.SetActive(true);
        }

        // Reports the lifetime star total to the collect-stars quest.
        TrackingQuest("star");
    }

    /// <summary>
    /// Shows the stored charge count and picks which control appears. Below one full charge, the
    /// video button may show if the cooldown has ended; at exactly one charge, neither appears;
    /// above one, the extra-charge badge shows. For example, with 5 per charge, a gauge of 7 shows
    /// the badge.
    /// </summary>
    private void SetBadge(int rotateChargeCount)
    {
        chargeCount.text = string.Format("{0}", rotateChargeCount);

        if (gaugeCount < BJHelper.RotateChargeCount)
        {
            badge.SetActive(false);
            if (videoTimer >= SHOW_VIDEO_TIME)
            {
                ShowRotateVideoButton();
            }
            else
            {
                rotateVideoButton.SetActive(false);
            }
        }
        else if (gaugeCount == BJHelper.RotateChargeCount)
        {
            badge.SetActive(false);
            rotateVideoButton.SetActive(false);
        }
        else
        {
            badge.SetActive(true);
            rotateVideoButton.SetActive(false);
        }
    }

    /// <summary>
    /// Runs the rotate video cooldown: it hides the button, counts SHOW_VIDEO_TIME seconds, waits
    /// until no star animation is playing, polls ad availability every five seconds, then asks
    /// ShowRotateVideoButton to show the button.
    /// </summary>
    private IEnumerator CoVideoTimer()
    {
        videoTimer = 0;
        rotateVideoButton.SetActive(false);

        while (videoTimer < SHOW_VIDEO_TIME)
        {
            yield return new WaitForSeconds(1f);
            videoTimer++;
        }

        yield return new WaitUntil(() => board.StarAnimCount == 0);

        //video 가능 여부 체크.
        while (isPossibleVideo == false)
        {
            // SetIsPossibleVideo updates the cached flag that this loop tests.
            SetIsPossibleVideo();
            yield return new WaitForSeconds(5f);
        }

        ShowRotateVideoButton();
    }

    /// <summary>
    /// Shows the rotate video button only when every gate passes: at least 3 lifetime rotates used,
    /// not in tutorial mode, cooldown over, no magic block active, gauge below one charge, and set
    /// 3 or later. Before set 3 the button is also hidden.
    /// </summary>
    private void ShowRotateVideoButton()
    {
        var totalUsedRotateCount = PlayerPrefs.GetInt(TOTAL_USED_ROTATE_COUNT_KEY, 0);
        if (totalUsedRotateCount < 3)
        {
            return;
        }
        if (isTutorialMode == true)
        {
            return;
        }

        if (videoTimer < SHOW_VIDEO_TIME)
        {
            return;
        }

        if (blockManager.IsMagicBlockMode == true)
        {
            return;
        }

        if (gaugeCount >= BJHelper.RotateChargeCount)
        {
            return;
        }

        if (SetNumber < 3)
        {
            rotateVideoButton.SetActive(false);
            return;
        }

        if (isPossibleVideo == true) //Show Video만을 할 수 있는 상태 여부
        {
            // The bounce starts only when the button becomes visible, so repeated calls do not
            // stack tweens. The Show event below is still logged on each call that gets this far.
            if (!rotateVideoButton.activeSelf)
            {
                rotateVideoButton.SetActive(true);
                bounceAnimation = rotateVideoButton.gameObject.Bounce(0.5f, 3, 1.5f);
            }

            DWATTHelper.logEvent("VideoAds", "Show", "Rotate");
        }
    }

    /// <summary>
    /// Handles a click on the rotate video button. It is ignored while stars animate, while a magic
    /// block is active, or when the game is over or waiting on a continue.
    /// </summary>
    private void OnClickVideo()
    {
        if (board.StarAnimCount > 0)
        {
            return;
        }

        if (blockManager.IsMagicBlockMode == true)
        {
            return;
        }

        //게임오버 상태, 이어하기 상태에서는 Ignore 한다
        if (gameState == GAME_STATE.OVER || gameState == GAME_STATE.CONTINUE)
        {
            return;
        }
        // The first click ever shows RewardPopup and plays the ad only if the player accepts;
        // later clicks go straight to the ad. The count is saved before the popup opens.
        if (PlayerPrefs.GetInt(REWARD_VIDEO_SHOW_COUNT_KEY, 0) < 1)
        {
            PlayerPrefs.SetInt(REWARD_VIDEO_SHOW_COUNT_KEY, 1);
            PlayerPrefs.Save();
            Scene.ShowPopup("RewardPopup", null, result =>
            {
                var isToReward = (bool)result;
                if (isToReward == true)
                {
                    ShowVideoAdRotate("Rotate", isToClaim =>
                    {
                        if (isToClaim == true)
                        {
                            GainRewardRotate();
                        }
                    });
                }
            });
        }
        else
        {
            ShowVideoAdRotate("Rotate", isToClaim =>
            {
                if (isToClaim == true)
                {
                    GainRewardRotate();
                }
            });
        }
    }

    /// <summary>
    /// Handles a tap on a stuck magic-type block's video button. The stored count picks the path:
    /// at 0 a popup grants the block with no ad, at 1 a popup leads to an ad, and from 2 on the ad
    /// plays directly.
    /// </summary>
    private void OnClickVideoMagicBlock(Block block)
    {
        if (board.StarAnimCount > 0)
        {
            return;
        }

        //게임오버 상태, 이어하기 상태에서는 Ignore 한다
        if (gameState == GAME_STATE.OVER || gameState == GAME_STATE.CONTINUE)
        {
            return;
        }

        // showCount is captured before the increment, so the popup and the nested check see the
        // old value; the stored count stops at 2.
        int showCount = PlayerPrefs.GetInt(REWARD_VIDEO_MAGIC_BLOCK_SHOW_COUNT_KEY, 0);
        if (showCount < 2)
        {
            PlayerPrefs.SetInt(REWARD_VIDEO_MAGIC_BLOCK_SHOW_COUNT_KEY, showCount + 1);
            PlayerPrefs.Save();
            Scene.ShowPopup("MagicBlockPopup", showCount, result =>
            {
                var isToReward = (bool)result;
                if (isToReward == true)
                {
                    if (showCount < 1)
                    {
                        GainRewardMagicBlock(block);
                    }
                    else
                    {
                        ShowVideoAdRotate("MagicBlock", isToClaim =>
                        {
                            if (isToClaim == true)
                            {
                                GainRewardMagicBlock(block);
                            }
                        });
                    }
                }
            });
        }
        else
        {
            ShowVideoAdRotate("MagicBlock", isToClaim =>
            {
                if (isToClaim == true)
                {
                    GainRewardMagicBlock(block);
                }
            });
        }
    }

    /// <summary>
    /// Plays a rewarded video and calls back with true only when the reward was earned; a cancelled
    /// video only logs. With no network it returns at once and never calls back.
    /// </summary>
    private void ShowVideoAdRotate(string name, System.Action<bool> callback)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        // The scene stays locked until the ad result arrives, and it is unlocked on both success
        // and cancel.
        Scene.Lock();
        AdManager.ShowVideo("rewardad", result =>
        {
            DWATTHelper.logEvent("VideoAds", "Impression", name);

            if (result == true)
            {
                callback(true);
                DWATTHelper.logEvent("VideoAds", "Receive", name);
            }
            else
            {
                DWATTHelper.logEvent("VideoAds", "Cancel", name);
            }
            Scene.Unlock();
        });
    }

    /// <summary>
    /// Sends each install-attribution event at most once per device, guarded by its own PlayerPrefs
    /// flag.
    /// </summary>
    private void AppsFlyerLogEvent(string eventName, string type)
    {
        switch (eventName)
        {
            case "reward":
                if (PlayerPrefs.GetInt("isFirstRewarded", 0) == 0)
                {
                    PlayerPrefs.SetInt("isFirstRewarded", 1);
                    AppsFlyer.trackRichEvent("af_video_received", new Dictionary<string, string>(){{"af_video_type", type}});
                }
                break;
            case "d3_returned":
                // d.Days counts whole days since install. A start 3 days and 5 hours after install
                // gives 3 and logs; one at 4 days gives 4 and logs nothing.
                TimeSpan d = DateTime.UtcNow - Profile.InstallTime.ToUniversalTime();
                if (d.Days != 3) return;

                if (PlayerPrefs.GetInt("isReturned3Days", 0) == 0)
                {
                    PlayerPrefs.SetInt("isReturned3Days", 1);
                    AppsFlyer.trackRichEvent("af_d3_returned", new Dictionary<string, string>(){{"af_d3_returned", type}});
                }
                break;
        }
    }

    /// <summary>
    /// Grants the continue: it marks the save as continued so that no second continue is offered,
    /// removes a square of tiles through coAnimateShake, and returns the state to PLAY.
    /// </summary>
    private void GainRewardContinue()
    {
        DataContainer<Data.Root>.Data.instantSaveData.didContinued = true;
        StartCoroutine(coAnimateShake());
        this.GameState = GAME_STATE.PLAY;

        AppsFlyerLogEvent("reward", "continue");
    }

    /// <summary>
    /// Enters rotate mode for free after an ad. The flag set here makes the next placement skip the
    /// gauge deduction, and the cooldown restarts.
    /// </summary>
    private void GainRewardRotate()
    {
        isRewardedRotate = true;

        rotateButton.SetActive(true);
        rotateButton.GetComponent<tk2dUIToggleButton>().IsOn = true;
        // The toggle is turned on and its collider disabled, so the player cannot switch the
        // granted rotate off; coPlaceBlock re-enables it.
        rotateButton.GetComponent<BoxCollider>().enabled = false;
        rotateButtonInactive.SetActive(false);
        blockManager.IsRotateMode = true;
        blockManager.StartIndicator();
        blockManager.StartIndicatorRing();

        // OnRotateMode counts the rotate and refreshes effects just like a normal rotate.
        OnRotateMode();

        // The string forms of StopCoroutine and StartCoroutine are paired, because Unity only
        // stops a coroutine by name if it was started by name.
        StopCoroutine("CoVideoTimer");
        StartCoroutine("CoVideoTimer");

        AppsFlyerLogEvent("reward", "rotate");
    }

    /// <summary>
    /// Turns every queued block of the tapped block's type into a magic block and dims and disables
    /// the rest, then locks the rotate button until the magic block is placed.
    /// </summary>
    private void GainRewardMagicBlock(Block _block)
    {
        rotateVideoButton.SetActive(false);

        blockManager.IsMagicBlockMode = true;
        SetEnbaleRotateButton(false);

        foreach (var b in blockManager.Blocks)
        {
            // Only blocks in the OCCUPIED state, which GetPlaceableBlockCount also treats as the
            // live queue, are changed.
            if (b.State != RECYCLE_STATE.OCCUPIED)
            {
                continue;
            }

            Color color = Color.white;

            if (b.Type == _block.Type)
            {
                b.ChangeToMagicBlock();
                b.IsMagicBlock = true;
                b.IsEnabledVideoButton = false;
            }
            else
            {
                color.a = 0.5f;
                b.SetEnableCollider(false);
            }

            b.SetTilesColor(color);
        }

        // The count read here already includes the increment from OnClickVideoMagicBlock, so a
        // value of 1 means this is the first grant, and only then is the hand animation shown.
        int showCount = PlayerPrefs.GetInt(REWARD_VIDEO_MAGIC_BLOCK_SHOW_COUNT_KEY, 0);
        if (showCount == 1)
        {
            handManager = BMPool.GetItem<HandManager>("handManager");

            List<BoardTile> tiles = board.GetMaxSquare3X3Tiles();
            // The hand moves from the block to the tile at index 4 of the 3x3 region the board
            // returns; the mask and dashed bound are placed from that same tile.
            handManager.StartAnimation(_block.transform.position, tiles[4].transform.position);
            handManager.SetPositionBG(transform.position + Vector3.back * 3f);
            handManager.SetPositionMask(tiles[4].transform.position + Vector3.back * 3f);
            handManager.SetPositionDashBound(tiles[4].transform.position + Vector3.back * 4f + Vector3.left * 1.48f + Vector3.down * 1.48f);
        }

        AppsFlyerLogEvent("reward", "magicblock");
    }

    /// <summary>
    /// Switches the rotate button's collider and shows the curtain over it whenever the button is
    /// disabled.
    /// </summary>
    private void SetEnbaleRotateButton(bool isActive)
    {
        rotateButtonActive.GetComponent<BoxCollider>().enabled = isActive;
        rotateCurtain.SetActive(!isActive);
    }

    /// <summary>
    /// Without network the flag is set to false without asking AdManager.
    /// </summary>
    private void SetIsPossibleVideo()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            isPossibleVideo = false;
            return;
        }

        isPossibleVideo = AdManager.IsPossibleToShowVideo();
    }

    private void AnimateButtonEffect()
    {
        readyLooping.gameObject.SetActive(isRotateEnable);
    }
    #region Event Handlers
    /// <summary>
    /// Records the pressed block, the press point and the block's origin, and stops the rotate
    /// indicator while the block is held.
    /// </summary>
    private void OnMouseDownEvent(Block block)
    {
        currentMouseState = MOUSE_STATE.DOWN;

        if (block != null)
        {
            selectedBlock = block;
            touchBeginPos = cam.ScreenToWorldPoint(Input.mousePosition);
            selectedBlockOriginPos = block.transform.position;
            blockManager.StopIndicator();
        }
    }

    /// <summary>
    /// Moves the held block toward a point above the finger, shows where it would land and
    /// highlights lines it would clear. Snapping blocks are ignored.
    /// </summary>
    private void OnMouseDragEvent()
    {
        if (selectedBlock == null)
        {
            return;
        }

        if (selectedBlock.IsSnapping)
        {
            return;
        }

        //손을 계속 누르고 무었을 확인 할 수 있게 한다
        var distance = Vector2.Distance(touchBeginPos, cam.ScreenToWorldPoint(Input.mousePosition));
        // Short moves are ignored in rotate mode so that a tap can still rotate, and while the
        // video button is enabled so that a tap can still open it.
        if (blockManager.IsRotateMode && distance < BLOCK_MOVE_MIN_DISTANCE)
        {
            return;
        }

        if (selectedBlock.IsEnabledVideoButton && distance < BLOCK_MOVE_MIN_DISTANCE)
        {
            return;
        }
        // A real drag removes the video button from the block.
        if (selectedBlock.IsEnabledVideoButton)
        {
            selectedBlock.IsEnabledVideoButton = false;
        }

        // Runs only on the first drag frame: it restores full scale, disables colliders so other
        // blocks cannot take touches, raises the shadow, completes running block tweens and
        // shrinks the tiles to 0.94.
        if (currentMouseState == MOUSE_STATE.DOWN)
        {
            AnimateSelcetedBlockScale(Vector3.one);
            selectedBlock.SetEnableCollider(false);
            SetEnableNonSelectedBlocksCollider(false);
            selectedBlock.ActiveTilesDropShadow(true);
            CompleteAllBlocksAllTweens();
            selectedBlock.AnimateTileScale(0.94f);
        }

        // The smoothing time of 0.01 seconds makes the block follow the finger almost at once.
        selectedBlock.transform.position = Vector3.SmoothDamp(selectedBlock.transform.position, GetSelectedBlockPickUpPos(), ref selectVelocity, 0.01f);

        board.HideAllShadows();

        // A non-null result means every tile of the block has a free target, so shadows are drawn
        // only for complete fits.
        var targetTiles = CheckTargetBoardTile(selectedBlock);
        if (targetTiles != null && targetTiles != prevTargetTiles)
        {
            for (int i = 0; i < targetTiles.Count; i++)
            {
                targetTiles[i].ShowShadow(selectedBlock);
            }
            prevTargetTiles = targetTiles;
        }

        // Line highlighting is skipped for a magic block, which removes tiles instead of filling
        // them.
        if (blockManager.IsMagicBlockMode == false)
        {
            board.SetHighlightRemoveableLines(selectedBlock);
        }


        currentMouseState = MOUSE_STATE.DRAG;
    }

    /// <summary>
    /// Handles release. After a drag, it places the block if it fits or snaps it back; after a tap,
    /// it rotates the block in rotate mode and opens the magic block offer when the video button is
    /// enabled.
    /// </summary>
    private void OnMouseUpEvent()
    {
        if (selectedBlock == null)
        {
            return;
        }

        if (currentMouseState == MOUSE_STATE.DRAG)
        {
            if (Scene.IsPopupOpen() == true && isTutorialMode == false)
            {
                return; // for fault tolerance
            }

            if (selectedBlock == null)
            {
                return;
            }
            if (selectedBlock.IsSnapping == true)
            {
                return; // for ignoring of multi-touch
            }

            // The target is checked again at release, since the finger may have moved since the
            // last drag frame.
            var targetTiles = CheckTargetBoardTile(selectedBlock);
            // Other blocks are re-enabled before the placement or snap-back starts.
            SetEnableNonSelectedBlocksCollider(true);
            if (targetTiles == null)
            {
                ResetSelectedBlockWithSound();
            }
            else
            {
                StartCoroutine(coPlaceBlock(targetTiles));
            }
            board.ClearHighlightRemoveableLines();
        }
        else
        {
            if (blockManager.IsRotateMode == true)
            {
                //회전은 여기서 가능
                selectedBlock.Rotate(b =>
                {
                    Color b_color = Color.white;
                    // Runs after the rotation ends: the rotated shape is dimmed if it fits
                    // nowhere. The indicator restarts only if the release has already set the
                    // state to UP, so a new press in the meantime keeps it off.
                    if (CheckCanPlaceCurrentBlocksOnBoard(b) <= 0)
                    {
                        b_color.a = 0.5f;
                    }

                    b.SetTilesColor(b_color);

                    if (currentMouseState == MOUSE_STATE.UP)
                    {
                        blockManager.StartIndicator();
                    }
                });
            }

            if (selectedBlock.IsEnabledVideoButton)
            {
                OnClickVideoMagicBlock(selectedBlock);
            }
        }
        // UP is set on every path that gets this far, so the rotate callback above can see the
        // release.
        currentMouseState = MOUSE_STATE.UP;
    }

    /// <summary>
    /// Adds one star to the gauge, plays the hit sound, and recomputes the charges, rotate
    /// availability, gauge, badge and quest counts.
    /// </summary>
    public void OnArrivedStarPoint()
    {
        // The sound index comes from the gauge before the increment. With 5 per charge, the fourth
        // star of a charge has GaugeCount 3 and plays combo_hit_03.
        BMSoundHelper.Play("combo_hit_0" + GaugeCount % BJHelper.RotateChargeCount);

        charging.Play();
        GaugeCount++;

        // Counts charges beyond the first. With 5 per charge, a gauge of 5 gives (5 - 1) / 5 = 0,
        // 6 gives 1 and 10 gives 1; this matches SetBadge, which shows the badge only above one
        // charge.
        RotateChargeCount = (GaugeCount - 1) / BJHelper.RotateChargeCount;
        if (GaugeCount % BJHelper.RotateChargeCount == 0)
        {
            BMSoundHelper.Play("combo_hit_bonus");
        }

        if (GaugeCount >= BJHelper.RotateChargeCount)
        {
            isRotateEnable = true;
        }
        else
        {
            isRotateEnable = false;
        }

        gainedStarCount++;

        SetupGaugeCount();

        SetBadge(RotateChargeCount);
        OnRotateCountChanged(usedRotateCount, gainedStarCount);
    }

    /// <summary>
    /// Called when rotate mode starts, whether from the gauge or from an ad. It counts the rotate,
    /// reports it to quests, stops the ready effect, refreshes ad availability and may show the
    /// video button.
    /// </summary>
    public void OnRotateMode()
    {
        fullCharging.Play();
        BMSoundHelper.Play("charge_02");

        usedRotateCount++;
        OnRotateCountChanged(usedRotateCount, gainedStarCount);

        TrackingQuest("rotate");
        readyLooping.gameObject.SetActive(false);

        SetIsPossibleVideo(); //Reset Is Possible Video For Cache
        if (videoTimer >= SHOW_VIDEO_TIME)
        {
            ShowRotateVideoButton();
        }

        // Blocks lose their magic block video buttons while rotating.
        blockManager.DisableVideoButton();
    }
    #endregion Event Handlers

    /// <summary>
    /// Snaps the held block back to where it was picked up. In normal mode it dims the block if it
    /// fits nowhere and, when that block is the magic-candidate type and the magic block is unused,
    /// arms its video button after half a second.
    /// </summary>
    private void ResetSelectedBlockWithSound(bool playSound = true)
    {
        // T9_1 is the candidate type unless the queue has none of it and has at least one R9_1;
        // GetPlaceableBlockCount applies the same rule.
        var t9_1BlockCount = blockManager.Blocks.FindAll(b => (b.Type == BJConst.BLOCK_TYPE.T9_1)).Count;
        var r9_1BlockCount = blockManager.Blocks.FindAll(b => (b.Type == BJConst.BLOCK_TYPE.R9_1)).Count;
        var magicBlockType = BJConst.BLOCK_TYPE.T9_1;

        if (t9_1BlockCount == 0 && r9_1BlockCount > 0)
        {
            magicBlockType = BJConst.BLOCK_TYPE.R9_1;
        }

        Color color = Color.white;
        if (blockManager.IsMagicBlockMode == false)
        {
            if (CheckCanPlaceCurrentBlocksOnBoard(selectedBlock) <= 0)
            {
                color.a = 0.5f;
                if (blockManager.IsRotateMode == false && selectedBlock.Type == magicBlockType && IsUsedMagicBlock == false)
                {
                    StartCoroutine(CoShowVideoButton(selectedBlock, 0.5f));
                }
            }
        }
        selectedBlock.SetTilesColor(color);

        // Returns the block to its origin, shrinks it to its queue size and drops the shadow
        // before selectedBlock is cleared.
        selectedBlock.SnapTo(selectedBlockOriginPos, false);
        AnimateSelcetedBlockScale(BJConst.BLOCK_GEN_SIZE);
        selectedBlock.ActiveTilesDropShadow(false);
        selectedBlock.AnimateTileScale(1f);

        selectedBlock = null;
        board.HideAllShadows();

        // In rotate mode the indicator, stopped on press, resumes.
        if (blockManager.IsRotateMode)
        {
            blockManager.StartIndicator();
        }
    }

    /// <summary>
    /// Finds the board tiles under each tile of the held block, or returns null if any is missing.
    /// A UI raycast at the first tile's screen position finds the anchor tile, and each other tile
    /// is located by its world offset from the first tile, applied to that anchor.
    /// </summary>
    private List<BoardTile> CheckTargetBoardTile(Block b)
    {
        Debugger.Assert((b != null), "CheckTargetBoardTile : parameter b is null");

        Vector3 mainScreenPos = cam.WorldToScreenPoint(selectedBlock.Tiles[0].transform.position);
        var mainTile = tk2dUIManager.Instance.RaycastForUIItem(mainScreenPos);
        if (mainTile == null)
        {
            return null;
        }
        var container = new List<BoardTile>();
        for (int i = 0; i < selectedBlock.Tiles.Count; ++i)
        {
            // For example, a tile 1.45 units right of the first tile is looked up 1.45 units right
            // of the anchor tile's centre, so the result is aligned to the board grid, not to the
            // block's raw position.
            var posGap = selectedBlock.Tiles[0].transform.position - selectedBlock.Tiles[i].transform.position;
            var screenPos = cam.WorldToScreenPoint(mainTile.transform.position - posGap);
            var detectedTile = tk2dUIManager.Instance.RaycastForUIItem(screenPos);
            if (detectedTile == null)
            {
                return null;
            }
            var targetTile = detectedTile.GetComponent<BoardTile>();
            if (targetTile == null)
            {
                return null;
            }

            // In normal mode every target must be enabled, empty and placeable; in magic block
            // mode any tile under the block is accepted.
            if (blockManager.IsMagicBlockMode == false)
            {
                if (targetTile.Enable == false ||
                    targetTile.HasBlock == true)
                {
                    return null;
                }

                if (targetTile.CanPlaceBlock == false)
                {
                    return null;
                }

                // The star flag is copied onto the target tile as the search goes, so tiles
                // checked before a later failure keep the copied value.
                targetTile.HasStar = selectedBlock.Tiles[i].HasStar;
            }

            container.Add(targetTile);
        }

        return container;
    }

    /// <summary>
    /// Completes a drop: it snaps the block, fills or clears tiles, spends a rotate charge if
    /// rotating, removes full lines, scores, advances the block set, saves, and then decides
    /// between playing on, continuing and ending. The scene stays locked for most of this.
    /// </summary>
    private IEnumerator coPlaceBlock(List<BoardTile> targetTiles)
    {
        Debugger.Assert((targetTiles != null), "coPlaceBlock : parameter targetTiles is null");

        Scene.Lock();

        // The snap target moves the block by the gap between its first tile and the first target
        // tile, so all its tiles land on their targets.
        var posGap = targetTiles[0].transform.position - selectedBlock.Tiles[0].transform.position;
        var snapTargetPos = selectedBlock.transform.position + posGap;
        yield return StartCoroutine(selectedBlock.SnapTo((Vector2)snapTargetPos).WaitForCompletion());

        // A magic block clears the tiles under it instead of filling them, ends magic mode,
        // restores colliders and the rotate button, and marks the magic block as used.
        if (blockManager.IsMagicBlockMode == true)
        {
            cam.gameObject.Shake(0.5f, Vector2.one * 0.5f);
            BMSoundHelper.Play("remove");
            board.RemoveByMagicBlock(targetTiles);
            blockManager.IsMagicBlockMode = false;
            selectedBlock.IsMagicBlock = false;
            SetEnableNonSelectedBlocksCollider(true);
            SetEnbaleRotateButton(true);

            ShowRotateVideoButton();
            IsUsedMagicBlock = true;

            StopMagicBlockTutorial();
        }
        else
        {
            for (int i = 0; i < targetTiles.Count; i++)
            {
                targetTiles[i].PlaceBlock(selectedBlock);
            }
        }

        // Placing in rotate mode uses up the rotate: it takes one charge from the gauge unless the
        // rotate came from an ad, lowers the stored charges, and resets the rotate button and
        // indicator.
        if (blockManager.IsRotateMode == true)
        {
            if (isRewardedRotate == true)
            {
                isRewardedRotate = false;
            }
            else
            {
                GaugeCount -= BJHelper.RotateChargeCount;
            }

            SetupGaugeCount();

            RotateChargeCount--;
            SetBadge(RotateChargeCount);
            blockManager.IsRotateMode = false;
            rotateButton.GetComponent<tk2dUIToggleButton>().IsOn = false;
            rotateButton.GetComponent<BoxCollider>().enabled = true;
            blockManager.StopIndicator();
            AnimateButtonEffect();
        }

        board.HideAllShadows();
        board.HideHintBlock();
        selectedBlock.ActiveTilesDropShadow(false);
        selectedBlock.AnimateTileScale(1f);

        // In tutorial mode the next step is scheduled here, while the rest of the placement still
        // runs.
        if (isTutorialMode == true)
        {
            if (OnGetRemoveableLines != null)
            {
                OnGetRemoveableLines();
            }
            StartCoroutine(coNextStep());
        }

        // Element 0 of the returned data is the number of lines removed.
        var removedData = board.CheckAndRemoveEachLines();
        var removedLineCount = removedData[0];

        if (removedLineCount > 0)
        {
            BMSoundHelper.Play("remove", false);
        }
        else
        {
            BMSoundHelper.Play("put", false);
        }

        //Achievement report.
        SaveRemoveAchievement(removedLineCount);

        // Each tile of the block scores one point and the line bonus is added on top. For example,
        // a 4-tile block that clears 2 lines scores 4 + 30 = 34.
        int scoreFromBlock = selectedBlock.Tiles.Count;
        int scoreFromLine = GetScorePerRemovedLine(removedLineCount);
        UpdateScore(scoreFromBlock);
        if (removedLineCount > 0)
        {
            AnimateScoreFeedback(scoreFromLine);
            UpdateScore(scoreFromLine);
        }

        if (removedLineCount > 1)
        {
            AnimateWordEffect(removedLineCount);
        }

        // The block is abandoned only after the feedback effects above have read its position.
        selectedBlock.Abandon();
        selectedBlock = null;

        Fillrate = CheckFillrateOnBoard();

        // 전체클리어
        if (isTutorialMode == false && Fillrate == 0)
        {
            // Started by name, and it runs alongside the rest of this coroutine.
            StartCoroutine("CoBoardClear");
        }

        // IsNewBestScore returns true at most once per game, so the best-score animation plays
        // only once.
        if (IsNewBestScore() == true)
        {
            StartCoroutine("CoNewBestScore");
        }

        TrackingQuest("point");

        // Every third placement completes a set. For example, the 9th placement sets SetNumber to
        // 9 / 3 + 1 = 4 and waits for a new list drawn from the difficulty chosen for that count.
        DataContainer<Data.Root>.Data.instantSaveData.placedBlockCount++;
        var placedBlockCount = DataContainer<Data.Root>.Data.instantSaveData.placedBlockCount;
        if (placedBlockCount % 3 == 0)
        {
            SetNumber = (placedBlockCount / 3) + 1;

            var difficulty = GetDifficulty(placedBlockCount);
            yield return StartCoroutine(blockManager.UpdateList(difficulty).WaitForCompletion());
        }

        // After the sixth placement, which starts set 3, the rotate video button gets its first
        // chance to appear.
        if (placedBlockCount == 6)
        {
            ShowRotateVideoButton();
        }

        // The history save runs after the set update, so it records the new queue.
        Scene.SendMessage<PlaySceneHandler>("SaveGameForHistory", false);

        var canPlaceCount = GetPlaceableBlockCount();

        bool hasPlaceForBlock = canPlaceCount > 0;

        // While stars are flying to the gauge, the scene is unlocked and the check waits, because
        // arriving stars can fill the gauge and enable rotating.
        if (board.StarAnimCount > 0)
        {
            Scene.Unlock();
            yield return new WaitUntil(() => board.StarAnimCount == 0);
        }

        if (isRotateEnable && canPlaceCount <= 0)
        {
            hasPlaceForBlock = GetPlaceableByRotate();
        }

        if (!hasPlaceForBlock && !isTutorialMode)
        {
            // A continue is offered only when the score reaches BJHelper.ContinueNeedScore and
            // this game has not continued yet; otherwise the game ends.
            if (currentScore < BJHelper.ContinueNeedScore ||
                    DataContainer<Data.Root>.Data.instantSaveData.didContinued == true)
            {
                yield return StartCoroutine(coProcessEndGame());
            }
            else
            {
                // CONTINUE blocks the video handlers and video-button coroutines while the offer
                // is pending.
                GameState = GAME_STATE.CONTINUE;

                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    yield return StartCoroutine(coProcessEndGame());
                }
                else if (AdManager.IsPossibleToShowVideo() == true)
                {
                    // After a second's pause, a block still held is returned before ContinuePopup
                    // opens; accepting plays the continue ad, and declining ends the game.
                    yield return new WaitForSeconds(1f);
                    if (selectedBlock != null)
                    {
                        ResetSelectedBlockWithSound(true);
                    }

                    Scene.ShowPopup("ContinuePopup", currentScore, result =>
                    {
                        var isToClaim = (bool)result;
                        if (isToClaim == true)
                        {
                            ShowVideoAd();
                        }
                        else
                        {
                            StartCoroutine(coProcessEndGame());
                        }
                    });
                }
                else
                {
                    yield return StartCoroutine(coProcessEndGame());
                    DWATTHelper.logEvent("VideoAds", "RequestFail", "Continue");
                }
            }
        }

        Scene.Unlock();
    }

    /// <summary>
    /// Shakes the camera, plays the clear effect on the tiles, then adds the fixed bonus and shows
    /// its feedback. The delays let the shake and tile effect play before the score changes.
    /// </summary>
    private IEnumerator CoBoardClear()
    {
        cam.gameObject.Shake(0.5f, Vector2.one * 0.5f);
        yield return new WaitForSeconds(0.6f);

        board.ClearEffectTiles();
        yield return new WaitForSeconds(0.2f);

        UpdateScore(CLEAR_BOARD_SCORE);
        AnimateScoreFeedback();
        AnimateWordEffect();

        // The move was saved before the bonus came; the game is saved again with it.
        Scene.SendMessage<PlaySceneHandler>("SaveGame", null);
    }

    /// <summary>
    /// Delays the best-score feedback briefly after the placement.
    /// </summary>
    private IEnumerator CoNewBestScore()
    {
        yield return new WaitForSeconds(0.3f);

        AnimateBestScore();
    }

    /// <summary>
    /// Sets a one-time flag for the first clear of 2, 3, 4, 5 or 6 lines at once; tutorial
    /// placements do not count, and other counts set nothing.
    /// </summary>
    private void SaveRemoveAchievement(int removedLineCount)
    {
        if (isTutorialMode == true)
        {
            return;
        }
        if (removedLineCount == 2 && PlayerPrefs.GetInt("remove_2line", 0) == 0)
        {
            PlayerPrefs.SetInt("remove_2line", 1);
        }
        else if (removedLineCount == 3 && PlayerPrefs.GetInt("remove_3line", 0) == 0)
        {
            PlayerPrefs.SetInt("remove_3line", 1);
        }
        else if (removedLineCount == 4 && PlayerPrefs.GetInt("remove_4line", 0) == 0)
        {
            PlayerPrefs.SetInt("remove_4line", 1);
        }
        else if (removedLineCount == 5 && PlayerPrefs.GetInt("remove_5line", 0) == 0)
        {
            PlayerPrefs.SetInt("remove_5line", 1);
        }
        else if (removedLineCount == 6 && PlayerPrefs.GetInt("remove_6line", 0) == 0)
        {
            PlayerPrefs.SetInt("remove_6line", 1);
        }
    }

    private void ShowVideoAd()
    {
        StartCoroutine(coShowVideoAd());
    }

    /// <summary>
    /// Waits one frame, then closes the continue popup if the network is gone, or plays the
    /// continue ad. Success grants the continue and a cancel ends the game, with the scene locked
    /// until the result arrives.
    /// </summary>
    private IEnumerator coShowVideoAd()
    {
        yield return null;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Scene.ClosePopup("ContinuePopup", false);
        }
        else
        {
            Scene.Lock();
            AdManager.ShowVideo("rewardad", result =>
            {
                DWATTHelper.logEvent("VideoAds", "Impression", "Continue");

                if (result == true)
                {
                    GainRewardContinue();
                    DWATTHelper.logEvent("VideoAds", "Receive", "Continue");
                }
                else
                {
                    StartCoroutine(coProcessEndGame());
                    DWATTHelper.logEvent("VideoAds", "Cancel", "Continue");
                }
                Scene.Unlock();
            });
        }
    }

    /// <summary>
    /// Carries out the continue: it shakes and removes the largest square region of tiles after 1.5
    /// seconds, then recomputes the fill rate, saves history, and ends the game again if still
    /// nothing fits.
    /// </summary>
    private IEnumerator coAnimateShake()
    {
        Scene.Lock();

        List<BoardTile> tiles = board.GetMaxSquareTiles();
        board.ShakeTiles(tiles);

        yield return new WaitForSeconds(1.5f);
        cam.gameObject.Shake(0.5f, Vector2.one * 0.5f);
        BMSoundHelper.Play("remove");

        board.RemoveRandomSquare(tiles);

        Fillrate = CheckFillrateOnBoard();

        Scene.SendMessage<PlaySceneHandler>("SaveGameForHistory", false);

        var canPlaceCount = GetPlaceableBlockCount();

        bool hasPlaceForBlock = canPlaceCount > 0;

        if (isRotateEnable && canPlaceCount <= 0)
        {
            hasPlaceForBlock = GetPlaceableByRotate();
        }

        if (!hasPlaceForBlock && !isTutorialMode)
        {
            StartCoroutine(coProcessEndGame());
        }

        Scene.Unlock();
    }

    /// <summary>
    /// Chooses the block list for the next set and sets CurrentDifficulty. Every tenth game uses
    /// the special list; otherwise, after BJHelper.BaseSetNumber sets, the fill rate picks special
    /// at 70 or more, easy at 50, normal at 30 and hard below. For example, a fill of 45 gives
    /// normal.
    /// </summary>
    private byte[][] GetDifficulty(int placedBlockCount)
    {
        byte[][] list = null;

        // PLAYED_GAME_COUNT is raised only at game end, so adding 1 gives the number of the game
        // being played; the 10th, 20th and so on are special.
        int playedGameCount = PlayerPrefs.GetInt("PLAYED_GAME_COUNT") + 1;
        if (playedGameCount % 10 == 0)
        {
            list = DataContainer<Data.Root>.Data.gameData.difficulty_special;
            CurrentDifficulty = "special";
        }
        else if ((placedBlockCount / 3) + 1 > BJHelper.BaseSetNumber)
        {
            if (Fillrate >= 70)
            {
                list = DataContainer<Data.Root>.Data.gameData.difficulty_special;
                CurrentDifficulty = "special";
            }
            else if (Fillrate >= 50)
            {
                list = DataContainer<Data.Root>.Data.gameData.difficulty_easy;
                CurrentDifficulty = "easy";
            }
            else if (Fillrate >= 30)
            {
                list = DataContainer<Data.Root>.Data.gameData.difficulty_normal;
                CurrentDifficulty = "normal";
            }
            else
            {
                list = DataContainer<Data.Root>.Data.gameData.difficulty_hard;
                CurrentDifficulty = "hard";
            }
        }

        return list;
    }

    /// <summary>
    /// Moves the tutorial on after a placement: it masks the board, waits for star animations and
    /// one second, then builds the next step. After the last step it leaves tutorial mode and
    /// starts a normal 8 by 8 game.
    /// </summary>
    private IEnumerator coNextStep()
    {
        tutorial.SetActiveBoardMask();
        var stepIdx = tutorial.CurrentStep;
        yield return null;
        yield return new WaitUntil(() => board.StarAnimCount == 0);
        yield return new WaitForSeconds(1f);
        // The step index is read before the waits, so the check uses the step that was current
        // when the placement happened.
        if (stepIdx < (tutorial.steps.Length))
        {
            NewGameForTutorial(8, 8, stepIdx);
        }
        else
        {
            isTutorialMode = false;
            tutorial.SetActiveStep();
            NewGame(8, 8);
        }
    }

    /// <summary>
    /// Public entry that runs the same end-of-game coroutine used when no block fits.
    /// </summary>
    public void EndGame()
    {
        StartCoroutine(coProcessEndGame());
    }

    /// <summary>
    ///  여기는 실제 Endgame 처리 !
    /// </summary>
    private IEnumerator coProcessEndGame()
    {
        // Ends the game in a fixed order: state and held block first, then events, logs and
        // lifetime totals, then the played-game count, the high score and leaderboard, then the
        // gray-board effect, an optional trophy, and finally the result popup.
        this.GameState = GAME_STATE.OVER;
        if (selectedBlock != null)
        {
            ResetSelectedBlockWithSound(true);
        }

        DWATTHelper.endStageEvent(true, -1);

        if (OnEndGame != null)
        {
            OnEndGame();
        }

        BMSoundHelper.StopBGM(0, true, 0.5f);
        ReportDWATTLog();

        // This game's stars and rotates are added to two pairs of lifetime totals; the ACHIEVED
        // pair also feeds TrackingQuest.
        PlayerPrefs.SetInt("TOTAL_GAINED_STAR", PlayerPrefs.GetInt("TOTAL_GAINED_STAR", 0) + gainedStarCount);
        PlayerPrefs.SetInt(TOTAL_USED_ROTATE_COUNT_KEY, PlayerPrefs.GetInt(TOTAL_USED_ROTATE_COUNT_KEY, 0) + usedRotateCount);

        PlayerPrefs.SetInt("ACHIEVED_STAR_COUNT", PlayerPrefs.GetInt("ACHIEVED_STAR_COUNT", 0) + gainedStarCount);
        PlayerPrefs.SetInt("ACHIEVED_ROTATE_COUNT", PlayerPrefs.GetInt("ACHIEVED_ROTATE_COUNT", 0) + usedRotateCount);

        PlayerPrefs.Save();

        // The played-game count goes up before UpdateHighScore runs, so at the end of a first game
        // the count is 1.
        var playedGameCount = PlayerPrefs.GetInt("PLAYED_GAME_COUNT");
        playedGameCount += 1;
        PlayerPrefs.SetInt("PLAYED_GAME_COUNT", playedGameCount);
        PlayerPrefs.Save();

        // 게임 점수 저장
        UpdateHighScore();

        // 리더보드에 점수 보고 하기
        if (DidAchieveHighscore)
        {
            ReportLeaderboard();
        }

        // The stored high score is read after UpdateHighScore, so the result popup gets the
        // updated value.
        int highScore = PlayerPrefs.GetInt("HIGHSCORE_AMOUNT", 0);

        object[] param = new object[] { currentScore, highScore, DidAchieveHighscore };
        // The rate-popup decision is taken before any waiting and passed on to the result popup's
        // callback.
        bool canAppearRatePopup = CheckCanShowHavingFunPopup();

        yield return StartCoroutine(coShowEndGameEffect());

        // The trophy scene plays for 3.5 seconds, and then its background, trophy, ribbon and text
        // are hidden; the result popup callback restores them for next time.
        if (DidAchieveHighscore && isTutorialMode == false)
        {
            trophy.gameObject.SetActive(true);
            BMSoundHelper.Play("fireworks");
            StartCoroutine("coPlaySoundApplause");
            yield return new WaitForSeconds(3.5f);
            trophyBG.SetActive(false);
            trophyGameObject.SetActive(false);
            ribbonTitle.enabled = false;
            newText.enabled = false;
        }
        Scene.ShowPopup("ResultPopup", param, parm =>
        {
            trophy.gameObject.SetActive(false);
            trophyBG.SetActive(true);
            trophyGameObject.SetActive(true);
            ribbonTitle.enabled = true;
            newText.enabled = true;

            ProcessResultPopupCallBack(parm, canAppearRatePopup);
        });

        yield return new WaitForSeconds(0.7f);
    }

    /// <summary>
    /// Plays the applause half a second after the fireworks.
    /// </summary>
    private IEnumerator coPlaySoundApplause()
    {
        yield return new WaitForSeconds(0.5f);
        BMSoundHelper.Play("applause");
    }

    /// <summary>
    /// Decides once per device whether to show the rate popup. It needs a stored high score above
    /// zero and more than 3 games played, then shows on a new high score or on every fifteenth
    /// game. Once it returns true it never does again.
    /// </summary>
    private bool CheckCanShowHavingFunPopup()
    {
        if (PlayerPrefs.GetInt(HAVINGFUN_SHOW_COUNT_KEY, 0) >= 1)
        {
            return false;
        }

        bool isNeedToUpdateScore = PlayerPrefs.GetInt("HIGHSCORE_AMOUNT", 0) == 0;
        if (isNeedToUpdateScore == true)
        {
            return false;
        }

        // UpdateHighScore runs again here, so the stored score is current before the count is
        // checked.
        UpdateHighScore();

        var playedGameCount = PlayerPrefs.GetInt("PLAYED_GAME_COUNT");
        if (playedGameCount > 3)
        {
            if (DidAchieveHighscore == true || (playedGameCount % 15) == 0)
            {
                PlayerPrefs.SetInt(HAVINGFUN_SHOW_COUNT_KEY, 1);
                PlayerPrefs.Save();

                return true;
            }
        }

        return false;
    }

    private int CheckFillrateOnBoard()
    {
        int tilesHasBlock = 0;
        for (int i = 0; i < board.Tiles.Count; i++)
        {
            if (board.Tiles[i].HasBlock)
                tilesHasBlock++;
        }

        // Integer percent rounded down. For example, 20 filled tiles on a 64-tile board give 2000
        // / 64 = 31.
        return (tilesHasBlock * 100) / board.Tiles.Count; // 보드 꽉찬비율
    }

    /// <summary>
    /// Counts the anchor tiles where the block's shape fits entirely on free, placeable tiles, and
    /// records the first fit found as a hint if no hint is held yet.
    /// </summary>
    private int CheckCanPlaceCurrentBlocksOnBoard(Block b)
    {
        Debugger.Assert((b != null), "CheckCanPlaceCurrentBlocksOnBoard : parameter b is null");

        var matrix = b.Matrix;
        var r = matrix.GetLength(0);
        var c = matrix.GetLength(1);
        var existIndices = new List<int>();
        for (int i = 0; i < r; ++i)
        {
            for (int j = 0; j < c; ++j)
            {
                if (matrix[i, j] == 0)
                {
                    continue;
                }
                // Each filled cell of the shape becomes a flat offset from the anchor: row times
                // board width plus column. For example, on an 8-wide board, cell (1, 2) becomes
                // offset 10.
                existIndices.Add(board.Width * i + j);
            }
        }

        int checkCount = 0;
        for (int i = 0; i < board.Tiles.Count; i++)
        {
            // Anchors where the shape would run off the bottom or right edge are skipped. For
            // example, on an 8 by 8 board a 2x3 shape at index 45 has row 5 + 2 = 7 and column 5 +
            // 3 = 8, both within range, while index 46 gives column 9 and is skipped.
            int rowLast = board.Tiles[i].Index / board.Height + r;
            if (rowLast > board.Height)
                continue;
            int columnLast = board.Tiles[i].Index % board.Width + c;
            if (columnLast > board.Width)
                continue;

            bool isPlaceable = true; // checks this cell can place block

            for (int j = 0; j < existIndices.Count; j++)
            {
                int index = board.Tiles[i].Index + existIndices[j];
                if (board.Tiles[index].CanPlaceBlock == false)
                {
                    isPlaceable = false;
                    break;
                }
            }

            if (isPlaceable == true)
            {
                checkCount++;
                // Only the first fit found across all scanned blocks becomes the hint, because
                // both callers clear the list before scanning.
                if (hintIndices.Count <= 0)
                {
                    AddHintBlock(board.Tiles[i].Index, existIndices);
                }
            }
        }

        return checkCount;
    }

    /// <summary>
    /// Converts shape offsets into absolute board indices by adding the anchor index.
    /// </summary>
    private void AddHintBlock(int boardTileIndex, List<int> blockIndices)
    {
        foreach (int tileIdx in blockIndices)
        {
            int hintIdx = boardTileIndex + tileIdx;
            hintIndices.Add(hintIdx);
        }
    }

    /// <summary>
    /// Adds to the running score and publishes the new total.
    /// </summary>
    public void UpdateScore(int amount)
    {
        currentScore += amount;

        if (OnUpdateScore != null)
        {
            OnUpdateScore(currentScore);
        }
    }

    /// <summary>
    /// Reports progress for one quest type. Points send this game's score, while stars and rotates
    /// send the stored lifetime total plus this game's count; other strings do nothing.
    /// </summary>
    public void TrackingQuest(string questType)
    {
        switch (questType)
        {
            case "point":
                if (OnGetPoints != null)
                {
                    OnGetPoints(currentScore);
                }
                break;
            case "star":
                var achievedStarCount = PlayerPrefs.GetInt("ACHIEVED_STAR_COUNT", 0) + gainedStarCount;
                if (OnCollectStars != null)
                {
                    OnCollectStars(achievedStarCount);
                }
                break;
            case "rotate":
                var achievedRotateCount = PlayerPrefs.GetInt("ACHIEVED_ROTATE_COUNT", 0) + usedRotateCount;
                if (OnUseRotates != null)
                {
                    OnUseRotates(achievedRotateCount);
                }
                break;
        }
    }

    /// <summary>
    /// Returns true the first time in a game that the score passes the stored high score, and it
    /// also sets DidAchieveHighscore then. In tutorial mode, and once the flag is already set, it
    /// returns false.
    /// </summary>
    private bool IsNewBestScore()
    {
        if (isTutorialMode == true)
        {
            return false;
        }

        if (DidAchieveHighscore == true)
        {
            return false;
        }

        var highScoreFromPlayerPrefs = PlayerPrefs.GetInt("HIGHSCORE_AMOUNT", 0);
        // If no game has yet been counted as played, the flag is still set but false is returned,
        // so the first game plays no new-best animation.
        if (currentScore > highScoreFromPlayerPrefs)
        {
            DidAchieveHighscore = true;

            var playedGameCount = PlayerPrefs.GetInt("PLAYED_GAME_COUNT");
            if (playedGameCount <= 0)
            {
                return false;
            }
        }

        return DidAchieveHighscore;
    }

    /// <summary>
    /// Writes the current score as the high score when this game beat it, or while at most one game
    /// has been counted; the latter covers the first finished game.
    /// </summary>
    private void UpdateHighScore()
    {
        var playedGameCount = PlayerPrefs.GetInt("PLAYED_GAME_COUNT");
        if (DidAchieveHighscore == true || playedGameCount <= 1)
        {
            PlayerPrefs.SetInt("HIGHSCORE_AMOUNT", currentScore);
            PlayerPrefs.SetInt("ACHIEVED_AMOUNT", currentScore);
            PlayerPrefs.Save();

            if (OnUpdateHighScore != null)
            {
                OnUpdateHighScore(currentScore);
            }
        }
    }

    /// <summary>
    /// Tweens the held block's scale. Tweens under the block's id are completed first, so scale
    /// animations never stack or fight.
    /// </summary>
    private void AnimateSelcetedBlockScale(Vector3 scale, float animatSec = 0.2f)
    {
        int id = selectedBlock.GetInstanceID();
        HOTween.Complete(id);

        TweenParms tParms = new TweenParms()
                            .Prop("localScale", scale)
                            .IntId(id)
                            .Ease(EaseType.EaseOutQuad);

        HOTween.To(selectedBlock.transform, animatSec, tParms);
    }

    /// <summary>
    /// Shows a floating line-score number at the held block's position for 1.5 seconds.
    /// </summary>
    private void AnimateScoreFeedback(int _score)
    {
        ScoreFeedback feedback = BMPool.GetItem<ScoreFeedback>("scoreFeedback", scoreFeedbackContainer);
        feedback.transform.position = selectedBlock.transform.position;
        float duration = 1.5f;
        feedback.Show(_score, duration);
    }

    /// <summary>
    /// Shows the multi-line word effect one unit above the held block.
    /// </summary>
    private void AnimateWordEffect(int _removedLineCount)
    {
        WordEffect feedback = BMPool.GetItem<WordEffect>("wordEffect", scoreFeedbackContainer);
        feedback.transform.position = selectedBlock.transform.position + Vector3.up * 1f;
        float duration = 1.3f;
        feedback.Show(_removedLineCount, duration);
    }

    /// <summary>
    /// Shows the board-clear bonus at a fixed spot in the feedback container, not at a block.
    /// </summary>
    private void AnimateScoreFeedback()
    {
        ScoreFeedback feedback = BMPool.GetItem<ScoreFeedback>("scoreFeedback", scoreFeedbackContainer);
        feedback.transform.localPosition = Vector3.zero + Vector3.up * 1f;
        float duration = 1.5f;
        feedback.ShowPerfect(CLEAR_BOARD_SCORE, duration);
    }

    private void AnimateWordEffect()
    {
        WordEffect feedback = BMPool.GetItem<WordEffect>("wordEffect", scoreFeedbackContainer);
        feedback.transform.localPosition = Vector3.zero + Vector3.up * 2.5f;
        float duration = 1f;
        feedback.ShowPerfect(duration);
    }

    /// <summary>
    /// Plays the new-best sound and shows the pooled banner, passing this component to it.
    /// </summary>
    private void AnimateBestScore()
    {
        BMSoundHelper.Play("newbest");

        NewBestScore feedback = BMPool.GetItem<NewBestScore>("NewBestScore", scoreFeedbackContainer);
        feedback.transform.localPosition = Vector3.zero + Vector3.up * 6f;
        float duration = 2f;
        feedback.Show(duration, this);
    }

    /// <summary>
    /// Pops the new-best badge up from zero scale over half a second.
    /// </summary>
    public void ShowNewBest()
    {
        newBestImage.gameObject.SetActive(true);
        newBestImage.transform.localScale = Vector3.zero;

        TweenParms tParms = new TweenParms()
                            .Prop("localScale", Vector3.one * 1)
                            .Ease(EaseType.EaseInOutBack);

        HOTween.To(newBestImage.transform, 0.5f, tParms);
    }

    private int GetScorePerRemovedLine(int count)
    {
        return (((count + 1) * 5) * count);
    }

    /// <summary>
    /// Raises the block 3 units above the finger so it is visible while dragged, and 3.2 units
    /// nearer in z than its origin so it draws above the queue.
    /// </summary>
    private Vector3 GetSelectedBlockPickUpPos()
    {
        Vector3 tempPos = cam.ScreenToWorldPoint(Input.mousePosition);

        return new Vector3(tempPos.x, tempPos.y + 3, selectedBlockOriginPos.z - 3.2f);
    }

    /// <summary>
    /// Skipped in magic block mode, so blocks disabled by GainRewardMagicBlock stay disabled until
    /// the magic block is placed.
    /// </summary>
    private void SetEnableNonSelectedBlocksCollider(bool active)
    {
        if (blockManager.IsMagicBlockMode)
        {
            return;
        }

        for (int i = 0; i < blockManager.Blocks.Count; i++)
        {
            if (blockManager.Blocks[i] == selectedBlock)
            {
                continue;
            }
            blockManager.Blocks[i].SetEnableCollider(active);
        }
    }

    /// <summary>
    /// Completes tweens under all three ids a block's tweens may be registered with: its transform,
    /// its GameObject and the component.
    /// </summary>
    private void CompleteAllBlocksAllTweens()
    {
        for (int i = 0; i < blockManager.Blocks.Count; ++i)
        {
            HOTween.Complete(blockManager.Blocks[i].transform.GetInstanceID());
            HOTween.Complete(blockManager.Blocks[i].gameObject.GetInstanceID());
            HOTween.Complete(blockManager.Blocks[i].GetInstanceID());
        }
    }

    private void SetPlayTimeTimer()
    {
        BMRegenTimer.Add(PLAY_TIME_KEY);
    }

    /// <summary>
    /// RATE opens the store page; CANCEL and any other value do nothing.
    /// </summary>
    private void ProcessHavingFunPopupCallBack(string param)
    {
        switch (param)
        {
            case "RATE":
                PriveLio.Store.UncleBill.OpenStore(null, true);
                break;
            case "CANCEL":
                break;
        }
    }

    /// <summary>
    /// RETRY restarts the background music and starts a new game of the same size; after that, the
    /// rate popup shows if it was allowed at game end.
    /// </summary>
    private void ProcessResultPopupCallBack(object parm, bool canAppearRatePopup)
    {
        switch ((string)parm)
        {
            case "RETRY":
                BMSoundHelper.PlayBGM("bgm", 0, true, true);
                NewGame(board.Width, board.Height);
                break;
        }

        if (canAppearRatePopup)
        {
            hadAppearHavingFunPopup = true;

            Scene.ShowPopup("RateUsPopup", false, p =>
            {
                ProcessHavingFunPopupCallBack((string)p);
            });
        }
    }

    /// <summary>
    /// Locks input while the board turns gray and the game-over sound plays, for about two seconds
    /// in all.
    /// </summary>
    private IEnumerator coShowEndGameEffect()
    {
        Scene.Lock();

        yield return new WaitForSeconds(0.5f);
        BMSoundHelper.Play("game_over_cartoon");
        board.ToGrayTiles();

        yield return new WaitForSeconds(1.5f);
        Scene.Unlock();
    }

    /// <summary>
    /// Logs the finished game's statistics.
    /// </summary>
    private void ReportDWATTLog()
    {
        DWATTHelper.logEvent("playinfo", "Score", currentScore.ToString());
        DWATTHelper.logEvent("playinfo", "Playtime", ((int)playTime).ToString());
        DWATTHelper.logEvent("playinfo", "Special", (currentDifficulty == "special").ToString());
        DWATTHelper.logEvent("playinfo", "GetStar", gainedStarCount.ToString());
        DWATTHelper.logEvent("playinfo", "Continue", DataContainer<Data.Root>.Data.instantSaveData.didContinued.ToString());
        DWATTHelper.logEvent("playinfo", "SetNumber", setNumber.ToString());
        DWATTHelper.logEvent("playinfo", "Occupied", fillrate.ToString());
        DWATTHelper.logEvent("playinfo", "Rotate", usedRotateCount.ToString());
        // Blocks left in the unfinished set. For example, 7 placements gives 3 - 7 % 3 = 2, and a
        // completed set gives 3.
        DWATTHelper.logEvent("playinfo", "BlockLeft", (3 - DataContainer<Data.Root>.Data.instantSaveData.placedBlockCount % 3).ToString());
    }

    /// <summary>
    /// Submits the score to the platform leaderboard; the result callback ignores success.
    /// </summary>
    private void ReportLeaderboard()
    {
        var leaderboardID = "com.privelio.ap.blockpuzzlestarfinder.highscore";
        // 리더보드에 점수 보고 하기
        Social.ReportScore(currentScore, SocialPlatformBase.GetSocialKey(leaderboardID), (bool success) =>
        {
        });
    }

    /// <summary>
    /// Returns how many queued blocks fit somewhere as drawn. Along the way it dims those that do
    /// not (unless rotating), arms the magic block video button on a stuck candidate, and shows a
    /// hint when exactly one placement exists across all blocks.
    /// </summary>
    private int GetPlaceableBlockCount()
    {
        hintIndices.Clear();
        int blockCount = 0;
        int checkCount = 0;

        var t9_1BlockCount = blockManager.Blocks.FindAll(b => (b.Type == BJConst.BLOCK_TYPE.T9_1)).Count;
        var r9_1BlockCount = blockManager.Blocks.FindAll(b => (b.Type == BJConst.BLOCK_TYPE.R9_1)).Count;
        var magicBlockType = BJConst.BLOCK_TYPE.T9_1;

        if (t9_1BlockCount == 0 && r9_1BlockCount > 0)
        {
            magicBlockType = BJConst.BLOCK_TYPE.R9_1;
        }

        for (int i = 0; i < blockManager.Blocks.Count; i++)
        {
            if (blockManager.Blocks[i].State != RECYCLE_STATE.OCCUPIED)
            {
                continue;
            }

            Color color = Color.white;
            int checkCountPerBlock = CheckCanPlaceCurrentBlocksOnBoard(blockManager.Blocks[i]);
            if (checkCountPerBlock > 0)
            {
                blockCount++;
                checkCount += checkCountPerBlock;

                if (blockManager.Blocks[i].Type == magicBlockType)
                {
                    blockManager.Blocks[i].IsEnabledVideoButton = false;
                }
            }
            else
            {
                if (blockManager.IsRotateMode == false)
                {
                    color.a = 0.5f;
                }
                if (blockManager.Blocks[i].Type == magicBlockType && IsUsedMagicBlock == false)
                {
                    StartCoroutine(CoShowVideoButton(blockManager.Blocks[i], 2f));
                }
            }

            blockManager.Blocks[i].SetTilesColor(color);
        }

        // A total of exactly one fit means the player has a single option, so it is highlighted
        // outside tutorial mode.
        if (checkCount == 1 && isTutorialMode == false)
        {
            ShowHintBlock();
        }

        return blockCount;
    }

    /// <summary>
    /// Waits, then arms a block's video button only if the game is still playing, no magic block is
    /// active, the block still fits nowhere, no touch is in progress and the block has finished
    /// snapping.
    /// </summary>
    private IEnumerator CoShowVideoButton(Block block, float time)
    {
        yield return new WaitForSeconds(time);

        if (gameState == GAME_STATE.OVER)
        {
            yield break;
        }

        if (gameState == GAME_STATE.CONTINUE)
        {
            yield break;
        }

        if (blockManager.IsMagicBlockMode)
        {
            yield break;
        }

        if (CheckCanPlaceCurrentBlocksOnBoard(block) > 0)
        {
            yield break;
        }

        if (currentMouseState == MOUSE_STATE.DOWN || currentMouseState == MOUSE_STATE.DRAG)
        {
            yield break;
        }

        yield return new WaitUntil(() => !block.IsSnapping);

        block.IsEnabledVideoButton = true;

        // The MagicBlock Show event is logged once per game; Init clears the flag.
        if (PlayerPrefs.GetInt("is_show_magicblock_video", 0) == 0)
        {
            DWATTHelper.logEvent("VideoAds", "Show", "MagicBlock");
            PlayerPrefs.SetInt("is_show_magicblock_video", 1);
        }
    }

    /// <summary>
    /// Tries each occupied block in four rotated orientations and stops at the first block with any
    /// fit, showing its hint. The blocks' matrices are rotated in place during the search.
    /// </summary>
    private bool GetPlaceableByRotate()
    {
        hintIndices.Clear();

        bool ret = false;

        for (int i = 0; i < blockManager.Blocks.Count; i++)
        {
            if (blockManager.Blocks[i].State != RECYCLE_STATE.OCCUPIED)
            {
                continue;
            }

            for (int r = 0; r < 4; r++)
            {
                blockManager.Blocks[i].RotateMatrix();

                if (CheckCanPlaceCurrentBlocksOnBoard(blockManager.Blocks[i]) > 0)
                {
                    ret = true;
                }
            }

            if (ret == true)
            {
                ShowHintBlock();
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Passes the recorded hint indices to the board for display.
    /// </summary>
    private void ShowHintBlock()
    {
        Debugger.Assert(hintIndices != null, "ShowHintBlock : hintIndices is null");

        board.ShowHintBlock(hintIndices);
    }

    /// <summary>
    /// Deletes the three saved previous-move slots.
    /// </summary>
    private void ResetPreviousMoveData()
    {
        PlayerPrefs.DeleteKey("BlockJam_Save_Previous_2");
        PlayerPrefs.DeleteKey("BlockJam_Save_Previous_1");
        PlayerPrefs.DeleteKey("BlockJam_Save_Previous_0");
        return;
    }

    /// <summary>
    /// Asserts the five Inspector references this component needs at startup.
    /// </summary>
    private void CheckInspectorMemebr()
    {
        Debugger.Assert(cam != null, "Inspector memeber cam is null");
        Debugger.Assert(board != null, "Inspector memeber board is null");
        Debugger.Assert(blockManager != null, "Inspector memeber blockManager is null");
        Debugger.Assert(scoreFeedbackContainer != null, "Inspector memeber scoreFeedbackContainer is null");
        Debugger.Assert(detonateCover != null, "Inspector memeber detonateCover is null");
    }

    /// <summary>
    /// Appends the four tutorial layouts in step order; each call appends them again.
    /// </summary>
    public void SetupTutorialPlans()
    {
        tutorialPlans.Add(missionPlan1);
        tutorialPlans.Add(missionPlan2);
        tutorialPlans.Add(missionPlan3);
        tutorialPlans.Add(missionPlan4);
        return;
    }
}
