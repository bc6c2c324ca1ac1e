/*
 * Registers a builder with Scene for each popup by name. Each builder starts from Layout.Popup,
 * which returns the handler on an inactive root that already holds the camera and the dim curtain.
 * It then adds the popup's children and buttons, and every tap sends its method name to that root,
 * where the handler lives. Public handler fields are filled directly. Other fields go through
 * Layout.Set, which finds them by name string.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// The popups, centred on the screen; Scene places them in front of the play screen.
/// </summary>
public static class Popups
{
    /// <summary>
    /// Unity calls this static method on load, so the layouts are registered without any object
    /// placed in a scene.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void Register()
    {
        Scene.RegisterLayout("PausePopup", PausePopup);
        Scene.RegisterLayout("ResultPopup", ResultPopup);
        Scene.RegisterLayout("ContinuePopup", ContinuePopup);
        // The lambdas defer building, so each request to Scene gets a fresh object tree rather
        // than a shared one.
        Scene.RegisterLayout("RewardPopup", () => TwoButtons<RewardPopupHandler>("RewardPopup", "OnClickWatch", "OnClickNoThanks"));
        Scene.RegisterLayout("MagicBlockPopup", MagicBlockPopup);
        Scene.RegisterLayout("RateUsPopup", () => TwoButtons<RateUsPopupHandler>("RateUsPopup", "OnClickSend", "OnClickNoThanks"));
        Scene.RegisterLayout("WarningPopup", () => TwoButtons<WarningPopupHandler>("WarningPopup", "OnClickQuit", "OnClickPlayOn"));
        Scene.RegisterLayout("QuestPopup", QuestPopup);
        Scene.RegisterLayout("QuestRewardPopup", QuestRewardPopup);
        Scene.RegisterLayout("GooglePlayPopup", GooglePlayPopup);
    }

    /// <summary>
    /// Both buttons send to the popup's own root. They are the default 2.4 units wide and centred
    /// at x -1.5 and 1.5, which leaves a 0.6 gap between them.
    /// </summary>
    static GameObject TwoButtons<T>(string name, string first, string second) where T : MonoBehaviour
    {
        GameObject root = Layout.Popup<T>(name).gameObject;
        Layout.Button(root, root, first, -1.5f, -1f);
        Layout.Button(root, root, second, 1.5f, -1f);
        return root;
    }

    static GameObject PausePopup()
    {
        PausePopupHandler h = Layout.Popup<PausePopupHandler>("PausePopup");
        GameObject root = h.gameObject;
        // UpdateUI moves these groups to their rows.
        h.bg = Layout.Child(root, "bg");
        h.topButtons = Layout.Child(root, "topButtons");
        // Each toggle is named after its method minus "OnToggle", giving BGM, SFX and Notice. The
        // three sit 3 units apart in the top row.
        h.bgmToggle = Layout.Toggle(h.topButtons, root, "OnToggleBGM", -3f, 0f);
        h.sfxToggle = Layout.Toggle(h.topButtons, root, "OnToggleSFX", 0f, 0f);
        h.noticeToggle = Layout.Toggle(h.topButtons, root, "OnToggleNotice", 3f, 0f);
        Layout.Button(h.topButtons, root, "OnClickHelp", -1.5f, -1.4f);
        h.googlePlay = Layout.Button(h.topButtons, root, "OnClickGooglePlay", 1.5f, -1.4f);
        // The TextMesh is added to the button's own object, so the label and its tap box share one
        // position. The button is named SetLable.
        h.setText = Layout.Button(root, root, "OnClickSetLable", 0f, 1f).AddComponent<TextMesh>();
        h.storeItems = Layout.Child(root, "storeItems");
        h.adFree = Layout.Button(h.storeItems, root, "OnClickAdFree", -1.5f, 0f);
        // This dimmed object is placed at the same spot as the ad-free button, (-1.5, 0).
        h.adFreeDimd = Layout.Child(h.storeItems, "adFreeDimd", -1.5f, 0f);
        Layout.Button(h.storeItems, root, "OnClickRestore", 1.5f, 0f);
        // One button a data set, named by the set's postfix, which OnClickSetLable2 reads.
        for (int i = 0; i < 7; i++)
        {
            // Character arithmetic gives "A" for i = 0 up to "G" for i = 6.
            string set = ((char)('A' + i)).ToString();
            // The explicit name overrides the default, which would be SetLable2 for all seven. The
            // x values run from -4.8 to 4.8 in steps of 1.6, and a width of 1.4 leaves a 0.2 gap
            // between neighbours.
            Layout.Button(root, root, "OnClickSetLable2", -4.8f + 1.6f * i, -1.4f, set, 1.4f);
        }
        h.bottomButtons = Layout.Child(root, "bottomButtons");
        Layout.Button(h.bottomButtons, root, "OnClickResume", -1.5f, 0f);
        Layout.Button(h.bottomButtons, root, "OnClickRestart", 1.5f, 0f);
        h.version = Layout.Child<TextMesh>(root, "version");
        // The privacy notice text sits on its button's object, at the popup's centre.
        h.privacyNotice = Layout.Button(root, root, "OnClickPrivacyNotice", 0f, 0f).AddComponent<TextMesh>();
        // Banner taps go to this root, so the pause handler receives OnClickQuestBanner.
        h.questBanner = Layout.QuestBanner(root, root);
        return root;
    }

    static GameObject ResultPopup()
    {
        ResultPopupHandler h = Layout.Popup<ResultPopupHandler>("ResultPopup");
        GameObject root = h.gameObject;
        // The ribbon, the current score and the high score stack downward at y 5, 3.5 and 2.
        h.ribbonTitle = Layout.Child(root, "ribbonTitle", 0f, 5f);
        h.currentScoreLabel = Layout.Child<TextMeshPro>(root, "currentScore", 0f, 3.5f);
        h.currentScoreLabel.gameObject.AddComponent<CountAnimation>().text = h.currentScoreLabel;
        h.highScoreLabel = Layout.Child<TextMeshPro>(root, "highScore", 0f, 2f);
        h.purchased = Layout.Child(root, "purchased");
        h.notPurchased = Layout.Child(root, "notPurchased");
        h.retryButton = Layout.Button(root, root, "OnClickRetry", 0f, 0f);
        // The rate and help buttons share the left slot at (-3, -2). The ad-free and leaderboard
        // buttons share the middle slot.
        h.button1Rate = Layout.Button(root, root, "OnClickRate", -3f, -2f);
        h.button1Help = Layout.Button(root, root, "OnClickHelp", -3f, -2f);
        h.button2Adfree = Layout.Button(root, root, "OnClickAdFree", 0f, -2f);
        h.button2Leaderboard = Layout.Button(root, root, "OnClickLeaderboard", 0f, -2f);
        // Unlike its neighbours, this is a plain hidden object with no collider and no click
        // method.
        h.button2Help = Layout.Hidden(root, "button2Help");
        h.button3Share = Layout.Button(root, root, "OnClickShare", 3f, -2f);
        h.questBanner = Layout.QuestBanner(root, root);
        h.renderTextureCamera = Layout.Hidden<RenderTextureCamera>(root, "renderTextureCamera");
        return root;
    }

    static GameObject ContinuePopup()
    {
        ContinuePopupHandler h = Layout.Popup<ContinuePopupHandler>("ContinuePopup");
        GameObject root = h.gameObject;
        h.score = Layout.Child<TextMeshPro>(root, "score", 0f, 2f);
        // This is the same pairing as the play screen's gauge: a Renderer driven by an
        // AngleAnimation on the same object.
        h.progress = Layout.Child<Renderer>(root, "progress", 0f, 0.5f);
        h.progress.gameObject.AddComponent<AngleAnimation>();
        Layout.Button(root, root, "OnClickPlayOn", 0f, -1f);
        Layout.Button(root, root, "OnClickNoThanks", 0f, -2.5f);
        return root;
    }

    static GameObject MagicBlockPopup()
    {
        // TwoButtons returns only the root, so the handler is fetched back from it with
        // GetComponent.
        GameObject root = TwoButtons<MagicBlockPopupHandler>("MagicBlockPopup", "OnClickWatch", "OnClickNoThanks");
        MagicBlockPopupHandler h = root.GetComponent<MagicBlockPopupHandler>();
        // Both UI groups are centred at (0, 2), above the buttons.
        Layout.Set(h, "tryUI", Layout.Child(root, "tryUI", 0f, 2f));
        Layout.Set(h, "watchUI", Layout.Child(root, "watchUI", 0f, 2f));
        return root;
    }

    static GameObject QuestPopup()
    {
        QuestPopupHandler h = Layout.Popup<QuestPopupHandler>("QuestPopup");
        GameObject root = h.gameObject;
        // The lookup runs when the popup is built. It finds an already active BlockJam, and yields
        // null if there is none.
        Layout.Set(h, "blockJam", Object.FindObjectOfType<BlockJam>());
        // The count and the close button sit at y 10.5, near the top of the 24-unit-high view that
        // Levels sets up.
        Layout.Set(h, "textAchievedCount", Layout.Child<TextMeshPro>(root, "achievedCount", 0f, 10.5f));
        Layout.Button(root, root, "OnClickClose", 4.5f, 10.5f);
        // The list's top row sits under the title; the scroll area moves the rows up.
        tk2dUIScrollableArea scrollArea = Layout.Child<tk2dUIScrollableArea>(root, "scrollArea", 0f, 8f);
        // The rows go under questRoot, which is also the scroll area's content container. The
        // handler gets both, the container as a Transform.
        GameObject questRoot = Layout.Child(scrollArea.gameObject, "questRoot");
        scrollArea.contentContainer = questRoot;
        Layout.Set(h, "scrollArea", scrollArea);
        Layout.Set(h, "questRoot", questRoot.transform);
        return root;
    }

    static GameObject QuestRewardPopup()
    {
        QuestRewardPopupHandler h = Layout.Popup<QuestRewardPopupHandler>("QuestRewardPopup");
        GameObject root = h.gameObject;
        Layout.Set(h, "title", Layout.Child<TextMesh>(root, "title", 0f, 4f));
        // The shadow copy sits 0.1 further back at the same x and y, so the title draws over it.
        Layout.Set(h, "titleShadow", Layout.Child<TextMesh>(root, "titleShadow", 0f, 4f, 0.1f));
        Layout.Set(h, "rewardRoot", Layout.Child(root, "rewardRoot").transform);
        // The shine starts hidden and carries its own AnimateShine.
        SpriteRenderer shine = Layout.Hidden<SpriteRenderer>(root, "shine", 0f, 0f, 0.2f);
        shine.gameObject.AddComponent<AnimateShine>();
        Layout.Set(h, "shine", shine);
        Layout.Button(root, root, "OnClickOK", 0f, -4f);
        return root;
    }

    static GameObject GooglePlayPopup()
    {
        GooglePlayPopupHandler h = Layout.Popup<GooglePlayPopupHandler>("GooglePlayPopup");
        GameObject root = h.gameObject;
        // Sign-in and sign-out share (0, 2).
        Layout.Set(h, "signIn", Layout.Button(root, root, "OnClickSignIn", 0f, 2f));
        Layout.Set(h, "signOut", Layout.Button(root, root, "OnClickSignOut", 0f, 2f));
        // The dimmed buttons of a player not signed in sign in first.
        Layout.Set(h, "achievement", Layout.Button(root, root, "OnClickAchievement", -1.5f, 0f));
        // Layout.Set needs the exact field name, case included, as in "Leaderboard" below. A name
        // it cannot find leaves GetField returning null, and the SetValue call then throws.
        Layout.Set(h, "achievementOff", Layout.Button(root, root, "OnClickAchievement", -1.5f, 0f));
        Layout.Set(h, "Leaderboard", Layout.Button(root, root, "OnClickLeaderboard", 1.5f, 0f));
        Layout.Set(h, "LeaderboardOff", Layout.Button(root, root, "OnClickLeaderboard", 1.5f, 0f));
        Layout.Button(root, root, "OnClickClose", 0f, -2f);
        return root;
    }
}
