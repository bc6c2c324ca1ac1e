/*
 * Registers with BMPool a factory for each pooled prefab name. Every factory builds an inactive
 * root through Layout.Root, adds the prefab's script, and wires that script's parts, either by
 * assigning public fields or through Layout.Set by field name. The blockTile/questBlockTile pair
 * shares one factory, and so does the block/questBlock pair; only the root's name differs within
 * each pair. The roots are returned inactive, so a factory's wiring is complete before any of the
 * script's Awake runs.
 */
using UnityEngine;
using TMPro;
using BMCommon;

/// <summary>
/// The pooled prefabs BMPool builds by name.
/// </summary>
public static class Prefabs
{
    [RuntimeInitializeOnLoadMethod]
    static void Register()
    {
        BMPool.RegisterPrefab("boardTile", BoardTile);
        // The name passed in becomes the root's name, and that is the only difference between the
        // normal and quest versions.
        BMPool.RegisterPrefab("blockTile", () => BlockTile("blockTile"));
        BMPool.RegisterPrefab("questBlockTile", () => BlockTile("questBlockTile"));
        BMPool.RegisterPrefab("block", () => Block("block"));
        BMPool.RegisterPrefab("questBlock", () => Block("questBlock"));
        // The gained star is just a sprite on an inactive root, so it is built inline.
        BMPool.RegisterPrefab("gainedStar", () => Layout.Root("gainedStar").AddComponent<tk2dSprite>().gameObject);
        BMPool.RegisterPrefab("scoreFeedback", ScoreFeedback);
        BMPool.RegisterPrefab("wordEffect", WordEffect);
        BMPool.RegisterPrefab("NewBestScore", NewBestScore);
        BMPool.RegisterPrefab("handManager", HandManager);
        BMPool.RegisterPrefab("QuestItem", QuestItem);
        BMPool.RegisterPrefab("QuestBanner", QuestBanner);
    }

    /// <summary>
    /// A cell of the board: its box fills the cell, so a dragged tile anywhere over it finds it.
    /// The renderer gives the board its bounds for Board.AlignBoard.
    /// </summary>
    static GameObject BoardTile()
    {
        GameObject root = Layout.Root("boardTile");
        // The box side is TILE_GAP / TILE_SCALE in local units. At a scale of TILE_SCALE that
        // works out to TILE_GAP, the spacing between cells, so neighbouring boxes meet.
        float cell = BJConst.TILE_GAP / BJConst.TILE_SCALE;
        root.AddComponent<BoxCollider>().size = new Vector3(cell, cell, 0.1f);
        root.AddComponent<Renderer>();
        BoardTile tile = root.AddComponent<BoardTile>();
        // The camera looks along +z from z -10, so smaller z draws in front. From back to front:
        // background 0.1, block 0, shadow and hint -0.05, star -0.1, glow -0.2.
        tile.background = Layout.Child<tk2dSprite>(root, "background", 0f, 0f, 0.1f);
        tile.block = Layout.Child<tk2dSprite>(root, "block");
        tile.star = Layout.Child<tk2dSprite>(root, "star", 0f, 0f, -0.1f);
        tile.shadow = Layout.Child<tk2dSprite>(root, "shadow", 0f, 0f, -0.05f);
        tile.hint = Layout.Child<tk2dSprite>(root, "hint", 0f, 0f, -0.05f);
        tile.glow = Layout.Child<tk2dSprite>(root, "glow", 0f, 0f, -0.2f);
        return root;
    }

    static GameObject BlockTile(string name)
    {
        GameObject root = Layout.Root(name);
        BlockTile tile = root.AddComponent<BlockTile>();
        tile.sprite = Layout.Child<tk2dSprite>(root, "sprite");
        // The star starts hidden just in front of the sprite. The drop shadow sits behind it, 0.1
        // lower.
        tile.star = Layout.Hidden<tk2dSprite>(root, "star", 0f, 0f, -0.1f);
        tile.dropShadow = Layout.Hidden(root, "dropShadow", 0f, -0.1f, 0.1f);
        return root;
    }

    /// <summary>
    /// A block of the tray: its box takes the touch for the whole block; at the tray's scale it is
    /// 4 units wide.
    /// </summary>
    static GameObject Block(string name)
    {
        GameObject root = Layout.Root(name);
        // The 8 by 8 local box becomes 4 units wide at the tray's scale, which implies that scale
        // halves it.
        root.AddComponent<BoxCollider>().size = new Vector3(8f, 8f, 0.1f);
        Block block = root.AddComponent<Block>();
        // The indicator, glow and shine sit 0.2 behind the block. The indicator ring is the only
        // effect here that starts visible.
        block.indicator = Layout.Hidden<tk2dSprite>(root, "indicator", 0f, 0f, 0.2f);
        block.indicatorAppear = Layout.Hidden<ParticleSystem>(root, "indicatorAppear");
        block.indicatorRing = Layout.Child<ParticleSystem>(root, "indicatorRing");
        block.glow = Layout.Hidden<ParticleSystem>(root, "glow", 0f, 0f, 0.2f);
        block.shine = Layout.Hidden(root, "shine", 0f, 0f, 0.2f);
        block.shine.AddComponent<AnimateShine>();
        // The video button starts hidden, 1 unit in front, with the two gift images as its
        // children.
        block.videoButton = Layout.Hidden(root, "videoButton", 0f, 0f, -1f);
        block.giftImage1 = Layout.Child<tk2dSprite>(block.videoButton, "giftImage1");
        block.giftImage2 = Layout.Child<tk2dSprite>(block.videoButton, "giftImage2");
        return root;
    }

    static GameObject ScoreFeedback()
    {
        GameObject root = Layout.Root("scoreFeedback");
        // Each text prefab's script gets its TextMeshPro label as a direct child.
        root.AddComponent<ScoreFeedback>().label = Layout.Child<TextMeshPro>(root, "label");
        return root;
    }

    static GameObject WordEffect()
    {
        GameObject root = Layout.Root("wordEffect");
        root.AddComponent<WordEffect>().label = Layout.Child<TextMeshPro>(root, "label");
        return root;
    }

    static GameObject NewBestScore()
    {
        GameObject root = Layout.Root("NewBestScore");
        // The best-score prefab holds only a SpriteRenderer image under its script.
        root.AddComponent<NewBestScore>().image = Layout.Child<SpriteRenderer>(root, "image");
        return root;
    }

    /// <summary>
    /// The hand that shows the first magic block where to go, over a background and a mask, with
    /// a dashed outline around the 3x3 cells it is to cover.
    /// </summary>
    static GameObject HandManager()
    {
        GameObject root = Layout.Root("handManager");
        HandManager hand = root.AddComponent<HandManager>();
        GameObject handObject = Layout.Child(root, "hand");
        // The hand object is both a field of its own and the parent of the hand image.
        Layout.Set(hand, "hand", handObject);
        Layout.Set(hand, "handImage", Layout.Child<tk2dSprite>(handObject, "handImage"));
        Layout.Set(hand, "bg", Layout.Child<tk2dSlicedSprite>(root, "bg"));
        Layout.Set(hand, "mask", Layout.Child<tk2dUIMask>(root, "mask"));

        GameObject bound = Layout.Child(root, "dashBound");
        bound.AddComponent<MeshFilter>();
        bound.AddComponent<Renderer>().sharedMaterial = new Material();
        DashBound dashBound = bound.AddComponent<DashBound>();
        // Setting blockScale to TILE_GAP lets the outline's cell-unit points match the board's
        // cell spacing.
        dashBound.blockScale = BJConst.TILE_GAP;
        dashBound.points = new Point[9];
        for (int i = 0; i < 9; i++)
        {
            // Taking i % 3 as the column and i / 3 as the row turns i = 5 into (2, 1). All nine
            // points together cover cells (0, 0) to (2, 2).
            dashBound.points[i] = new Point(i % 3, i / 3);
        }
        Layout.Set(hand, "dashBound", dashBound);
        return root;
    }

    /// <summary>
    /// A row of the quest list; QuestItem lays its parts out by the quest's state.
    /// </summary>
    static GameObject QuestItem()
    {
        GameObject root = Layout.Root("QuestItem");
        QuestItem item = root.AddComponent<QuestItem>();
        // The new badge sits at the row's top left, 1 unit in front.
        Layout.Set(item, "newBadge", Layout.Child<tk2dSprite>(root, "newBadge", -6f, 1f, -1f));
        Layout.Set(item, "outline", Layout.Child<tk2dSlicedSprite>(root, "outline"));
        // The mask background lies 0.5 behind the rest of the row.
        Layout.Set(item, "maskBg", Layout.Child<tk2dSlicedSprite>(root, "maskBg", 0f, 0f, 0.5f));

        GameObject texts = Layout.Child(root, "texts");
        Layout.Set(item, "texts", texts);
        // Each shadow text repeats its text's position 0.1 further back.
        Layout.Set(item, "titleText", Layout.Child<TextMesh>(texts, "title", 0f, 0.5f));
        Layout.Set(item, "titleTextShadow", Layout.Child<TextMesh>(texts, "titleShadow", 0f, 0.5f, 0.1f));
        Layout.Set(item, "descText", Layout.Child<TextMesh>(texts, "description", 0f, -0.5f));
        Layout.Set(item, "descTextShadow", Layout.Child<TextMesh>(texts, "descriptionShadow", 0f, -0.5f, 0.1f));

        // The get button, the video button and the use toggle are all centred on the row's origin
        // and all send to the root. The toggle is named Use.
        Layout.Set(item, "button", Layout.Button(root, root, "OnClickGet", 0f, 0f));
        GameObject video = Layout.Button(root, root, "OnClickVideo", 0f, 0f);
        Layout.Set(item, "videoButton", video);
        Layout.Set(item, "videoButtonText", Layout.Child<tk2dSprite>(video, "text"));
        Layout.Set(item, "toggle", Layout.Toggle(root, root, "OnToggleUse", 0f, 0f));

        GameObject progressBar = Layout.Child(root, "progressBar");
        Layout.Set(item, "progressBar", progressBar);
        Layout.Set(item, "progress", Layout.Child<tk2dTiledSprite>(progressBar, "progress"));
        // The progress text sits 0.1 in front of the tiled bar.
        Layout.Set(item, "progressText", Layout.Child<TextMeshPro>(progressBar, "progressText", 0f, 0f, -0.1f));

        GameObject timer = Layout.Child(root, "timer");
        Layout.Set(item, "timer", timer);
        Layout.Set(item, "timerText", Layout.Child<TextMesh>(timer, "timerText"));
        Layout.Set(item, "timerTextShadow", Layout.Child<TextMesh>(timer, "timerTextShadow", 0f, 0f, 0.1f));

        GameObject blockHolder = Layout.Child(root, "blockHolder");
        Layout.Set(item, "blockHolder", blockHolder.transform);
        // The holder's background lies 0.5 behind whatever block is put in the holder.
        Layout.Set(item, "blockHolderBG", Layout.Child<tk2dSprite>(blockHolder, "bg", 0f, 0f, 0.5f));
        // The two effects are visible children of the row's root.
        Layout.Set(item, "activeEffect", Layout.Child<ParticleSystem>(root, "activeEffect"));
        Layout.Set(item, "inactiveEffect", Layout.Child<ParticleSystem>(root, "inactiveEffect"));
        return root;
    }

    static GameObject QuestBanner()
    {
        GameObject root = Layout.Root("QuestBanner");
        QuestBanner banner = root.AddComponent<QuestBanner>();
        // The title sits 0.3 above centre and the description 0.3 below. Each has a shadow copy
        // 0.1 behind it.
        Layout.Set(banner, "title", Layout.Child<TextMesh>(root, "title", 0f, 0.3f));
        Layout.Set(banner, "titleShadow", Layout.Child<TextMesh>(root, "titleShadow", 0f, 0.3f, 0.1f));
        Layout.Set(banner, "description", Layout.Child<TextMesh>(root, "description", 0f, -0.3f));
        Layout.Set(banner, "descriptionShadow", Layout.Child<TextMesh>(root, "descriptionShadow", 0f, -0.3f, 0.1f));
        return root;
    }
}
