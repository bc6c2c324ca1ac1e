/*
 * Reads command lines from standard input, drops everything after a #, echoes each command as ">
 * ..." and runs it. An exception from a command is printed as "! message", and reading goes on.
 * Commands become simulated touches: the world position of a tray block, a board tile or a button
 * collider goes through the main camera to a screen point, which feeds EngineHost.SetMouse, and
 * then EngineHost.Step advances a number of frames. Most commands are followed by COMMAND_SECONDS
 * of game time so that motion settles before the next one. Show prints the screen as text. It
 * orders entries with TopDown, the same order press uses to pick the nth button.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using TMPro;

/// <summary>
/// The start: does the engine host's part. It boots the engine stand-in with a PlayerPrefs file and
/// a portrait screen, loads the first level and plays the commands read from standard input as a
/// device would give them. The screen goes to standard output, the stand-ins' prints to standard
/// error.
/// </summary>
public static class Program
{
    const int SCREEN_WIDTH = 720;
    const int SCREEN_HEIGHT = 1280;
    const float COMMAND_SECONDS = 2f;

    public static int Main(string[] args)
    {
        // Used when --prefs is not given. Any other argument, or --prefs with nothing after it,
        // prints the usage line and exits with 2.
        string prefs = "blockpuzzle.prefs";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--prefs" && i + 1 < args.Length)
            {
                // The pre-increment consumes the file name so the loop does not read it as another
                // flag.
                prefs = args[++i];
            }
            else
            {
                Console.Error.WriteLine("usage: BlockPuzzle [--prefs FILE]   (commands on standard input)");
                return 2;
            }
        }

        EngineHost.Boot(prefs, SCREEN_WIDTH, SCREEN_HEIGHT);
        EngineHost.LoadLevel("EmptyScene");
        // Lets two seconds of game time pass after the first level loads, before the first command
        // is read.
        EngineHost.Wait(COMMAND_SECONDS);

        string line = null;
        // Reading stops as soon as the game asks to quit, even with input left. In that case line
        // still holds the last command read and is non-null.
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // A # begins a comment.
            int comment = line.IndexOf('#');
            // For example, "drag 0 3 4 # place it" becomes ["drag", "0", "3", "4"]. A blank or
            // comment-only line gives no words, and it is skipped without an echo.
            string[] words = (comment < 0 ? line : line.Substring(0, comment)).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            Console.WriteLine("> " + string.Join(" ", words));
            try
            {
                // A bad number, a missing argument or a "no block in slot" error ends only this
                // command.
                Run(words);
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.Message);
            }
            // Checked after Run because Run returns at once for quit, with no wait.
            if (words[0] == "quit")
            {
                break;
            }
        }
        // Left before the end of the input, on quit or on the game's own Application.Quit (Quit in the
        // warning popup): the app quits. At the end of the input only the program ends.
        if (line != null)
        {
            EngineHost.Quit();
        }
        return 0;
    }

    static void Run(string[] words)
    {
        // Handled commands that reach the break get the COMMAND_SECONDS wait at the end. Wait,
        // quit and unknown words return early and do not.
        switch (words[0])
        {
            case "quit":
                return;
            case "show":
                Show();
                break;
            case "drag":
                Drag(Int(words, 1), Int(words, 2), Int(words, 3));
                break;
            case "tap":
                Tap(Int(words, 1));
                break;
            case "press":
                // Without N the first match from the top is pressed.
                Press(words.Length > 1 ? words[1] : string.Empty, words.Length > 2 ? Int(words, 2) : 1);
                break;
            case "back":
                EngineHost.PressBack();
                break;
            case "pause":
                EngineHost.Pause();
                break;
            case "resume":
                EngineHost.Resume();
                break;
            case "wait":
                // Parsed with the invariant culture, so the decimal point is always "." as in
                // "0.5". It returns rather than breaks so no extra two seconds are added.
                EngineHost.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                return;
            default:
                Console.WriteLine("! commands: show, drag S C R, tap S, press NAME [N], back, pause, resume, wait SECONDS, quit");
                return;
        }
        EngineHost.Wait(COMMAND_SECONDS);
    }

    static int Int(string[] words, int index)
    {
        // Throws when the word is missing or is not an integer. Main catches both cases.
        return int.Parse(words[index], CultureInfo.InvariantCulture);
    }

    // ---- input, as a finger on the screen

    static Vector3 ToScreen(Vector3 world)
    {
        // Only x and y are used as the pointer position, so depth is zeroed.
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        return new Vector3(p.x, p.y, 0f);
    }

    static void Touch(Vector3 world, bool pressed, int frames)
    {
        EngineHost.SetMouse(ToScreen(world), pressed);
        // The pointer holds this position and pressed state for all the stepped frames.
        EngineHost.Step(frames);
    }

    /// <summary>
    /// Presses and releases at once.
    /// </summary>
    static void Click(Vector3 world)
    {
        // One frame down, then one frame up at the same point.
        Touch(world, true, 1);
        Touch(world, false, 1);
    }

    /// <summary>
    /// The block in the tray slot, else null.
    /// </summary>
    static Block TrayBlock(BlockJam blockJam, int slot)
    {
        // Only a block handed out by the pool, still active, and carrying this slot index counts.
        // The first such block in Blocks order wins.
        return blockJam.blockManager.Blocks.FirstOrDefault(b => b.Index == slot && b.State == RECYCLE_STATE.OCCUPIED && b.gameObject.activeInHierarchy);
    }

    static Block SlotBlock(BlockJam blockJam, int slot)
    {
        // With no BlockJam in the scene, the slot is reported empty with the same error.
        Block block = blockJam == null ? null : TrayBlock(blockJam, slot);
        if (block == null)
        {
            throw new InvalidOperationException("no block in slot " + slot);
        }
        return block;
    }

    static void Tap(int slot)
    {
        Click(SlotBlock(UnityEngine.Object.FindObjectOfType<BlockJam>(), slot).transform.position);
    }

    /// <summary>
    /// Presses the block, moves the finger over a few frames until the block's first tile lies over
    /// the cell (the block is held above the finger), and lets go.
    /// </summary>
    static void Drag(int slot, int column, int row)
    {
        BlockJam blockJam = UnityEngine.Object.FindObjectOfType<BlockJam>();
        Block block = SlotBlock(blockJam, slot);
        Board board = blockJam.board;
        // Checked before indexing. Tiles are stored row by row, so with Width 8, column 3 and row
        // 2 the index is 2*8+3 = 19.
        if (column < 0 || column >= board.Width || row < 0 || row >= board.Height)
        {
            throw new InvalidOperationException("no cell " + column + " " + row);
        }
        Vector3 cell = board.Tiles[row * board.Width + column].transform.position;
        Vector3 start = block.transform.position;
        Touch(start, true, 1);

        // A first guess for the finger. The correction loop below removes the remaining miss.
        Vector3 finger = cell + Vector3.down * 3f;
        const int moves = 6;
        // Six held frames, each stepping i/6 of the way from the block to the finger, so the last
        // one lands exactly on finger.
        for (int i = 1; i <= moves; i++)
        {
            Touch(Vector3.Lerp(start, finger, (float)i / moves), true, 1);
        }
        // Extra held frames so the block has caught up before its position is measured.
        EngineHost.Step(6);
        // Up to four corrections, each holding for 3 frames. For example, if the first tile sits
        // 0.3 right of the cell, miss.x is -0.3 and the finger moves 0.3 left. The loop stops once
        // the miss is under 0.05, and the Count check keeps Tiles[0] in range.
        for (int i = 0; i < 4 && block.Tiles.Count > 0; i++)
        {
            Vector3 miss = cell - block.Tiles[0].transform.position;
            miss.z = 0f;
            if (miss.magnitude < 0.05f)
            {
                break;
            }
            finger += miss;
            Touch(finger, true, 3);
        }
        // Lets go wherever the correction ended. Whether the block lands is left to the game.
        Touch(finger, false, 1);
    }

    /// <summary>
    /// Taps the centre of the named button or toggle; of several with the name, the nth from the
    /// top of the screen.
    /// </summary>
    static void Press(string name, int nth)
    {
        // Only the top layer is searched, so buttons under an open popup cannot be pressed.
        GameObject layer = TopLayer();
        BoxCollider box = layer == null ? null : layer.GetComponentsInChildren<BoxCollider>()
            .Where(b => b.enabled && b.name == name && IsButton(b.gameObject))
            .TopDown(b => b.transform.position).Skip(nth - 1).FirstOrDefault();
        if (box == null)
        {
            throw new InvalidOperationException("no button or toggle " + name + (nth > 1 ? " " + nth : string.Empty) + " on the top layer");
        }
        // Clicks the world-space centre of the collider's bounds.
        Click(box.bounds.center);
    }

    static bool IsButton(GameObject go)
    {
        // && binds before ||. This matches a UI item that is not a board tile, or any object with
        // a toggle button.
        return go.GetComponent<tk2dUIItem>() != null && go.GetComponent<BoardTile>() == null
            || go.GetComponent<tk2dUIToggleButton>() != null;
    }

    /// <summary>
    /// The top popup, else the scene.
    /// </summary>
    static GameObject TopLayer()
    {
        if (Scene.OpenPopups.Count == 0)
        {
            return Scene.CurrentScene;
        }
        // The last open popup is the topmost one. Its active root object is found by name. If none
        // is found the result is null: Press then reports no button and Show skips the layer.
        string top = Scene.OpenPopups[Scene.OpenPopups.Count - 1];
        return EngineHost.RootObjects.FirstOrDefault(go => go.name == top && go.activeSelf);
    }

    // ---- the screen as text

    static void Show()
    {
        Console.WriteLine("screen: " + (Scene.CurrentSceneName ?? "(none)")
            + (Scene.OpenPopups.Count > 0 ? " | popups: " + string.Join(", ", Scene.OpenPopups) : string.Empty)
            + (Scene.IsLocked ? " | input locked" : string.Empty));

        // Play details are shown only while a PlaySceneHandler exists.
        PlaySceneHandler play = UnityEngine.Object.FindObjectOfType<PlaySceneHandler>();
        if (play != null)
        {
            ShowPlay(play);
        }
        foreach (QuestBanner banner in UnityEngine.Object.FindObjectsOfType<QuestBanner>())
        {
            Console.WriteLine("quest banner: " + string.Join(" / ", Texts(banner.gameObject)));
        }

        GameObject layer = TopLayer();
        if (layer != null)
        {
            Console.WriteLine("top layer " + layer.name + ":");
            ShowLayer(layer.transform, "  ");
        }
    }

    static void ShowPlay(PlaySceneHandler play)
    {
        BlockJam blockJam = play.blockJam;
        Console.WriteLine("score " + play.currentScoreLabel.text + "   best " + play.highscoreLabel.text
            + "   state " + blockJam.GameState + (blockJam.newBestImage.gameObject.activeSelf ? "   NEW BEST" : string.Empty)
            + (blockJam.trophy.gameObject.activeSelf ? "   trophy" : string.Empty));
        if (blockJam.isTutorialMode)
        {
            int steps = blockJam.Tutorial.steps.Length;
            // With 3 steps and CurrentStep 3, the Min keeps the text at "3 of 3".
            Console.WriteLine("tutorial step " + Math.Min(blockJam.Tutorial.CurrentStep + 1, steps) + " of " + steps);
        }

        Board board = blockJam.board;
        Console.WriteLine("board (# block, * block with a star, x grayed, . empty, + hint, - outside the play area):");
        // The top row prints first, as on screen, and each row starts with its y so drag's row can
        // be read off.
        for (int y = board.Height - 1; y >= 0; y--)
        {
            string row = "  " + y + " ";
            for (int x = 0; x < board.Width; x++)
            {
                BoardTile tile = board.Tiles[y * board.Width + x];
                // Checked in order: outside the play area "-"; empty "+" if its hint shows, else
                // "."; filled with the gray sprite "x", with a star "*", otherwise "#".
                row += " " + (!tile.Enable ? "-" : !tile.HasBlock ? (tile.hint.gameObject.activeSelf ? "+" : ".")
                    : tile.block.spriteName == "block_gray" ? "x" : tile.HasStar ? "*" : "#");
            }
            Console.WriteLine(row);
        }
        Console.WriteLine("    " + string.Concat(Enumerable.Range(0, board.Width).Select(x => " " + x)));

        Console.WriteLine("tray (# tile, * tile with a star; first tile x,y from the bottom-left: drag puts it on the cell):");
        // The tray has slots 0 to 2.
        for (int slot = 0; slot < 3; slot++)
        {
            Block block = TrayBlock(blockJam, slot);
            if (block == null)
            {
                Console.WriteLine("  slot " + slot + ": empty");
                continue;
            }
            string first = "-";
            // BlockRows reads Tiles[0], so a block without tiles keeps first as "-" and prints no
            // rows.
            List<string> rows = block.Tiles.Count > 0 ? BlockRows(block, out first) : new List<string>();
            // Judged from the first tile's alpha alone.
            bool dimmed = block.Tiles.Count > 0 && block.Tiles[0].sprite.color.a < 1f;
            // The Rotation value times 90; for example, 2 prints "turned 180".
            Console.WriteLine("  slot " + slot + ": " + block.Type + " turned " + (int)block.Rotation * 90 + ", first tile " + first
                + (dimmed ? ", dimmed" : string.Empty)
                + (block.IsMagicBlock ? ", magic" : string.Empty)
                + (block.IsEnabledVideoButton ? ", video button" : string.Empty)
                + (block.indicator.gameObject.activeSelf || block.indicatorAppear.gameObject.activeSelf ? ", rotate indicator" : string.Empty));
            foreach (string row in rows)
            {
                Console.WriteLine("      " + row);
            }
        }

        // The gauge percent is the progress material's _Angle value, rounded.
        Console.WriteLine("gauge " + Mathf.RoundToInt(blockJam.progress.material.GetFloat("_Angle")) + "% (stars " + blockJam.GaugeCount
            + ")   badge " + (blockJam.badge.activeSelf ? blockJam.chargeCount.text : "off")
            + "   rotate " + (blockJam.rotateButton.activeSelf ? (blockJam.rotateButton.GetComponent<tk2dUIToggleButton>().IsOn ? "on" : "ready") : "not charged")
            + (blockJam.rotateCurtain.activeSelf ? " (covered)" : string.Empty)
            + "   rotate video " + (blockJam.rotateVideoButton.activeSelf ? "shown" : "hidden"));
        if (UnityEngine.Object.FindObjectsOfType<HandManager>().Length > 0)
        {
            Console.WriteLine("hand guide shown");
        }
    }

    /// <summary>
    /// The block's tiles as they lie on the screen, top row first, and where its first tile lies
    /// from the bottom-left corner.
    /// </summary>
    static List<string> BlockRows(Block block, out string first)
    {
        // One grid step in world units. For example, TILE_GAP 1.45 at a lossy scale of 0.5 gives
        // 0.725.
        float gap = BJConst.TILE_GAP * block.transform.lossyScale.x;
        Vector3 origin = block.Tiles[0].transform.position;
        // Each tile's offset from the first tile, in whole grid steps, rounded to absorb float
        // error.
        var cells = block.Tiles.Select(t => new
        {
            x = Mathf.RoundToInt((t.transform.position.x - origin.x) / gap),
            y = Mathf.RoundToInt((t.transform.position.y - origin.y) / gap),
            star = t.HasStar
        }).ToList();
        int minX = cells.Min(c => c.x), maxX = cells.Max(c => c.x), minY = cells.Min(c => c.y), maxY = cells.Max(c => c.y);
        // The first tile's place from the bottom-left of the bounding box. With x in {-1, 0, 1}
        // and y in {0, 1}, first is "1,0".
        first = (-minX) + "," + (-minY);
        List<string> rows = new List<string>();
        // Highest y first. Missing cells print as spaces, and trailing spaces are trimmed.
        for (int y = maxY; y >= minY; y--)
        {
            string row = string.Empty;
            for (int x = minX; x <= maxX; x++)
            {
                var cell = cells.FirstOrDefault(c => c.x == x && c.y == y);
                row += cell == null ? " " : cell.star ? "*" : "#";
            }
            rows.Add(row.TrimEnd());
        }
        return rows;
    }

    /// <summary>
    /// The visible texts, buttons and toggles, from the top of the screen down.
    /// </summary>
    static void ShowLayer(Transform layer, string indent)
    {
        // All lines are collected first so texts and buttons can be interleaved by screen
        // position.
        List<KeyValuePair<Vector3, string>> lines = new List<KeyValuePair<Vector3, string>>();
        foreach (Transform t in layer.GetComponentsInChildren<Transform>())
        {
            GameObject go = t.gameObject;
            string text = Text(go);
            if (text != null)
            {
                lines.Add(new KeyValuePair<Vector3, string>(t.position, go.name + " \"" + text + "\""));
            }
            BoxCollider box = go.GetComponent<BoxCollider>();
            // The same object can add both a text line and a button line.
            if (box != null && IsButton(go))
            {
                tk2dUIToggleButton toggle = go.GetComponent<tk2dUIToggleButton>();
                lines.Add(new KeyValuePair<Vector3, string>(t.position, (toggle != null ? "toggle " + go.name + (toggle.IsOn ? " on" : " off") : "button " + go.name)
                    + (box.enabled ? string.Empty : " (disabled)")));
            }
        }
        foreach (KeyValuePair<Vector3, string> line in lines.TopDown(l => l.Key))
        {
            Console.WriteLine(indent + line.Value);
        }
    }

    /// <summary>
    /// The text the object shows, else null; the Shadow copy of a text counts as none.
    /// </summary>
    static string Text(GameObject go)
    {
        TextMesh mesh = go.GetComponent<TextMesh>();
        TextMeshPro pro = go.GetComponent<TextMeshPro>();
        // TextMesh is checked before TextMeshPro.
        string text = go.name.EndsWith("Shadow") ? null : mesh != null ? mesh.text : pro != null ? pro.text : null;
        return string.IsNullOrEmpty(text) ? null : text;
    }

    static IEnumerable<string> Texts(GameObject go)
    {
        // Texts come in hierarchy order, not screen order.
        return go.GetComponentsInChildren<Transform>().Select(t => Text(t.gameObject)).Where(s => s != null);
    }

    /// <summary>
    /// From the top of the screen down, and left to right along a row.
    /// </summary>
    static IEnumerable<T> TopDown<T>(this IEnumerable<T> items, Func<T, Vector3> position)
    {
        // y is rounded to one decimal and negated so higher items come first. For example, y 1.23
        // and 1.18 both round to 1.2 and count as one row, ordered by x.
        return items.OrderBy(i => -Math.Round(position(i).y, 1)).ThenBy(i => position(i).x);
    }
}
