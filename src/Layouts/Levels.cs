using UnityEngine;
using TMPro;

/// <summary>
/// The levels and the play screen. One orthographic camera 24 units high looks at the play screen
/// in portrait: the board of 8x8 cells in the middle, the tray of three slots under it, score and
/// pause at the top, the rotate gauge and its buttons at the bottom.
/// </summary>
public static class Levels
{
    const float CAMERA_SIZE = 12f;
    const float BOARD_Y = -3f;
    const float TRAY_Y = -8f;
    const float BOTTOM_Y = -11f;

    [RuntimeInitializeOnLoadMethod]
    static void Register()
    {
        EngineHost.RegisterLevel("EmptyScene", EmptyScene);
        EngineHost.RegisterLevel("Play", Play);
        Scene.RegisterLayout("PlayScene", PlayScene);
    }

    static void EmptyScene()
    {
        GameObject camera = Layout.Root("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<EmptyScene>().cam = camera.AddComponent<tk2dCamera>();
        camera.SetActive(true);
    }

    static void Play()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.transform.position = new Vector3(0f, 0f, -10f);
        camera.AddComponent<Camera>().orthographicSize = CAMERA_SIZE;
        camera.AddComponent<tk2dCamera>();

        GameObject director = new GameObject("1.Director");
        Layout.Child(director, "Director").AddComponent<Director>();

        // Effects that come many at once (stars landing, lines, taps) play on few channels.
        SoundMaxChannel channels = Layout.Root("SoundMaxChannel").AddComponent<SoundMaxChannel>();
        string[] limited = { "button", "put", "remove", "rotate", "combo_hit_bonus", "charge_02" };
        channels.sounds = new SoundMaxChannel.SoundChannel[limited.Length + 6];
        for (int i = 0; i < limited.Length; i++)
        {
            channels.sounds[i] = new SoundMaxChannel.SoundChannel(limited[i], 1);
        }
        for (int i = 0; i < 6; i++)
        {
            channels.sounds[limited.Length + i] = new SoundMaxChannel.SoundChannel("combo_hit_0" + i, 2);
        }
        channels.gameObject.SetActive(true);

        new GameObject("Scene").AddComponent<Scene>();

        // Banners slide down from just above the screen, in front of the play screen.
        QuestBannerHandler banners = Layout.Root("QuestBannerHandler").AddComponent<QuestBannerHandler>();
        Layout.Set(banners, "questBannerRoot", Layout.Child(banners.gameObject, "questBannerRoot", 0f, CAMERA_SIZE + 0.8f, -50f).transform);
        banners.gameObject.SetActive(true);
    }

    static GameObject PlayScene()
    {
        PlaySceneHandler h = Layout.Popup<PlaySceneHandler>("PlayScene");
        GameObject root = h.gameObject;
        GameObject form = Layout.Child(root, "form");
        h.form = form.transform;

        // The top bar moves down by the ad banner's height.
        GameObject top = Layout.Child(form, "top");
        h.bannerAnchor = top.AddComponent<BannerAnchor>();
        Layout.Button(top, root, "OnClickPause", -5.2f, 10.9f);
        h.currentScoreLabel = Layout.Child<TextMeshPro>(top, "score", 0f, 10.9f);
        h.currentScoreLabel.gameObject.AddComponent<CountAnimation>().text = h.currentScoreLabel;
        h.bestScoreUI = Layout.Child(top, "bestScoreUI", 0f, 9.9f);
        h.highscoreLabel = Layout.Child<TextMeshPro>(h.bestScoreUI, "best");

        // The play info labels and their toggle, shown with cheats on.
        h.playInfo = Layout.Child(form, "playInfo", 4.6f, 0f, -1f);
        h.playTime = Layout.Child<TextMesh>(h.playInfo, "playTime", 0f, 10.9f);
        h.difficulty = Layout.Child<TextMesh>(h.playInfo, "difficulty", 0f, 10.4f);
        h.setNumber = Layout.Child<TextMesh>(h.playInfo, "setNumber", 0f, 9.9f);
        h.fillrate = Layout.Child<TextMesh>(h.playInfo, "fillrate", 0f, 9.4f);
        h.rotate = Layout.Child<TextMesh>(h.playInfo, "rotate", 0f, 8.9f);
        h.dataSet = Layout.Child<TextMesh>(h.playInfo, "dataSet", 0f, 8.4f);
        Layout.Button(h.playInfo, root, "OnClickPlayInfo", -3.4f, BOTTOM_Y, null, 1.8f);
        Layout.Button(h.playInfo, root, "OnClickCheat", -1.4f, BOTTOM_Y, null, 1.8f);

        h.blockJam = BlockJam(form);
        return root;
    }

    static BlockJam BlockJam(GameObject form)
    {
        GameObject go = Layout.Child(form, "BlockJam");
        BlockJam b = go.AddComponent<BlockJam>();
        b.cam = Camera.main;

        // Board.GenerateBoard puts cell (x, y) at (x, y) * TILE_GAP in the container, which
        // AlignBoard centres in x; BlockJam.Awake centres the background on the cells.
        b.board = Layout.Child<Board>(go, "Board", 0f, BOARD_Y);
        b.board.cam = Camera.main;
        b.board.boardContainer = Layout.Child(b.board.gameObject, "container").transform;
        b.boardBG = Layout.Child<tk2dSprite>(b.board.gameObject, "boardBG", 0f, 0f, 0.5f);

        b.blockManager = Layout.Child<BlockManager>(go, "BlockManager");
        b.blockManager.slots = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            b.blockManager.slots[i] = Layout.Child(b.blockManager.gameObject, "slot" + i, 4.5f * (i - 1), TRAY_Y, -1f).transform;
        }

        b.scoreFeedbackContainer = Layout.Child(go, "scoreFeedbacks", 0f, 0f, -6f).transform;
        b.detonateCover = Layout.Hidden<tk2dSlicedSprite>(go, "detonateCover", 0f, 0f, -2f);
        b.tutorial1 = Tutorial(go, "tutorial1");
        b.tutorial2 = Tutorial(go, "tutorial2");
        b.board.tutorial1 = b.tutorial1;
        b.board.tutorial2 = b.tutorial2;

        // The rotate gauge: stars fly to it; the toggle over it turns rotate mode on.
        GameObject gauge = Layout.Child(go, "gauge", -4.4f, BOTTOM_Y);
        b.board.rotate = gauge.transform;
        b.progress = gauge.AddComponent<Renderer>();
        gauge.AddComponent<AngleAnimation>();
        b.rotateButtonInactive = Layout.Child(gauge, "rotateInactive", 0f, 0f, -0.2f);
        b.rotateButton = Layout.Toggle(gauge, b.blockManager.gameObject, "OnToggleRotate", 0f, 0f).gameObject;
        b.rotateButton.SetActive(false);
        b.rotateButtonActive = b.rotateButton;
        b.rotateCurtain = Layout.Hidden(gauge, "rotateCurtain", 0f, 0f, -1f);
        b.badge = Layout.Hidden(gauge, "badge", 1f, 0.6f, -1f);
        b.chargeCount = Layout.Child<TextMesh>(b.badge, "chargeCount");
        b.buttonEffect = Layout.Child<tk2dSprite>(gauge, "buttonEffect", 0f, 0f, 0.1f);
        b.charging = Layout.Child<ParticleSystem>(gauge, "charging");
        b.fullCharging = Layout.Child<ParticleSystem>(gauge, "fullCharging");
        b.readyLooping = Layout.Hidden<ParticleSystem>(gauge, "readyLooping");
        b.rotateVideoButton = Layout.Button(go, go, "OnClickVideo", -1.6f, BOTTOM_Y);
        b.rotateVideoButton.SetActive(false);

        b.newBestImage = Layout.Hidden<tk2dSprite>(go, "newBest", 2.4f, 9.9f, -1f);
        b.trophy = Layout.Hidden<Animator>(go, "trophy", 0f, 3f, -8f);
        b.trophyBG = Layout.Child(b.trophy.gameObject, "trophyBG");
        b.trophyGameObject = Layout.Child(b.trophy.gameObject, "trophy");
        b.ribbonTitle = Layout.Child<SpriteRenderer>(b.trophy.gameObject, "ribbonTitle");
        b.newText = Layout.Child<SpriteRenderer>(b.trophy.gameObject, "newText");
        return b;
    }

    /// <summary>
    /// Four step objects, a mask over the board and the skip button, all hidden until the tutorial
    /// shows them.
    /// </summary>
    static TutorialManager Tutorial(GameObject parent, string name)
    {
        TutorialManager t = Layout.Child<TutorialManager>(parent, name);
        t.steps = new GameObject[4];
        for (int i = 0; i < t.steps.Length; i++)
        {
            t.steps[i] = Layout.Hidden(t.gameObject, "step" + (i + 1));
        }
        t.boardMask = Layout.Hidden(t.gameObject, "boardMask", 0f, BOARD_Y, -0.5f);
        t.skipButton = Layout.Button(t.gameObject, t.gameObject, "OnClickSkip", 5.4f, BOTTOM_Y);
        t.skipButton.SetActive(false);
        return t;
    }
}
