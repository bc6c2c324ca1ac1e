/*
 * Builds a grid of pooled tiles, stored row by row in one list so the tile at column x, row y sits
 * at index y * width + x. It then finds full rows and columns, removes their blocks, and plays the
 * matching effects: removal sweeps, highlights, hints, shakes, gray and glow sweeps, and stars
 * that fly from cleared tiles. Line removal changes tile data at once and leaves the visuals to
 * coroutines, so callers see the new board state before the animation ends. Stars are counted in
 * starAnimCount from launch until arrival. Each arrival raises the static OnArrivedStarPoint
 * event.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using PriveLio.Diagnostics;
using System.Collections;

public class Board : MonoBehaviour
{

    /// <summary>
    /// Camera into whose world space a star's on-screen position is converted before it flies, so
    /// the star appears where the tile was seen through Scene.SceneCamera.
    /// </summary>
    public Camera cam;

    public Transform boardContainer;

    /// <summary>
    /// Stars fly toward this transform's position, moved 5 units along -z.
    /// </summary>
    public Transform rotate;

    /// <summary>
    /// One of tutorial1 or tutorial2, picked in Awake from the screen aspect; GainStar reads its
    /// CurrentStep to choose the star animation.
    /// </summary>
    private TutorialManager tutorial;

    public TutorialManager tutorial1;
    public TutorialManager tutorial2;

    /// <summary>
    /// Static, so it is shared by every Board; it is raised once for each star that reaches the
    /// star point.
    /// </summary>
    public static System.Action OnArrivedStarPoint;

    private List<BoardTile> tiles = new List<BoardTile>();// 다이나믹 배열과 비슷. 몇개나 나올지 정해지지 않았을 때 한정된 메모리 안에서 쓸 수 있게 하려고 씀

    /// <summary>
    /// Tiles currently drawn as highlighted, kept so the next SetHighlightRemoveableLines call can
    /// clear their highlight.
    /// </summary>
    private List<BoardTile> highlightTiles = new List<BoardTile>();

    private int width, height;

    /// <summary>
    /// Number of gained stars still in flight: raised when a star is taken from a tile and lowered
    /// when its flight tween completes, so zero means no star animation is pending.
    /// </summary>
    private int starAnimCount = 0;

    /// <summary>
    /// Extra flight seconds added to each tutorial star.
    /// </summary>
    private float starSequence = 0f;

    /// <summary>
    /// Held so HideHintBlock can stop the loop; it stays null until the first ShowHintBlock, so
    /// hiding before any hint does nothing.
    /// </summary>
    private IEnumerator hintCoroutine;

    void Awake()
    {
        // Runs first so that a missing boardContainer is reported before anything else uses it.
        CheckInspectorMemebr();

        // Wider screens get tutorial1: a 3:4 screen has aspect 0.75 and gets tutorial1, while a
        // 9:16 portrait screen has aspect 0.5625 and gets tutorial2.
        if (Camera.main.aspect > 0.6f)
            tutorial = tutorial1;
        else
            tutorial = tutorial2;
    }

    public List<BoardTile> Tiles
    {
        get { return tiles; }
    }

    public int Width
    {
        get { return width; }
    }

    public int Height
    {
        get { return height; }
    }

    public int StarAnimCount
    {
        get { return starAnimCount; }
    }

    // 실제 보드 만들어주는 부분
    public void GenerateBoard(int _width, int _height)
    {
        // Resetting the size and star count here keeps later index math and StarAnimCount in step
        // with the new grid.
        width = _width;
        height = _height;
        starAnimCount = 0;

        tiles.Clear();

        int cnt = 0;
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                BoardTile boardTile;

                // Tiles come from the pool under boardContainer, so AlignBoard can measure them
                // all through that one parent.
                boardTile = BMPool.GetItem<BoardTile>("boardTile", boardContainer);

                boardTile.name = "Tile(" + j + "," + i + ")";

                // Row i is placed at y = TILE_GAP * i, so row 0 is at the container's origin and
                // higher rows sit higher in local y.
                boardTile.transform.localPosition = new Vector3(BJConst.TILE_GAP * j, BJConst.TILE_GAP * i, 0.0f);
                boardTile.transform.localScale = Vector3.one * BJConst.TILE_SCALE;

                boardTile.InitWithType(BJConst.BOARD_TYPE.BASIC);
                // Index matches the tile's position in tiles, e.g. column 2 of row 1 on an 8-wide
                // board gets 1 * 8 + 2 = 10.
                boardTile.Index = cnt++;

                tiles.Add(boardTile);
            }
        }

        AlignBoard();
    }

    public void GenerateBoard(int _width, int _height, int[][] plan)
    {
        width = _width;
        height = _height;
        starAnimCount = 0;

        tiles.Clear();

        int cnt = 0;
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                // Each plan row is read as board type, block type, has-block flag (1) and has-star
                // flag (1). It must have at least four entries.
                var planIndex = (i * width + j);

                BoardTile boardTile;

                boardTile = BMPool.GetItem<BoardTile>("boardTile", boardContainer);

                boardTile.name = "Tile(" + j + "," + i + ")";

                boardTile.transform.localPosition = new Vector3(BJConst.TILE_GAP * j, BJConst.TILE_GAP * i, 0.0f);
                boardTile.transform.localScale = Vector3.one * BJConst.TILE_SCALE;

                // plan is indexed by cell, not by row: cell (j, i) reads plan[i * width + j], so
                // plan needs width * height entries.
                BJConst.BOARD_TYPE boardType = (BJConst.BOARD_TYPE)plan[planIndex][0];
                BJConst.BLOCK_TYPE blockType = (BJConst.BLOCK_TYPE)plan[planIndex][1];
                bool hasBlock = plan[planIndex][2] == 1;
                bool hasStar = plan[planIndex][3] == 1;

                boardTile.Init(boardType, blockType, hasBlock, hasStar);
                boardTile.Index = cnt++;

                tiles.Add(boardTile);
            }
        }

        AlignBoard();
    }

    public void GenerateBoardFromData(int _width, int _height, string[] plan)
    {
        width = _width;
        height = _height;
        starAnimCount = 0;

        tiles.Clear();

        int cnt = 0;
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                // Each cell string must be at least 6 characters: two digits for the has-block
                // flag, then two for the block type, then two for the has-star flag. A shorter string
                // or non-digits make Int32.Parse or Substring throw.
                var planString = plan[i * width + j];

                BoardTile boardTile;

                boardTile = BMPool.GetItem<BoardTile>("boardTile", boardContainer);

                boardTile.name = "Tile(" + j + "," + i + ")";

                boardTile.transform.localPosition = new Vector3(BJConst.TILE_GAP * j, BJConst.TILE_GAP * i, 0.0f);
                boardTile.transform.localScale = Vector3.one * BJConst.TILE_SCALE;

                // Boards built from string data always use the BASIC board type; only block, block
                // type and star vary.
                BJConst.BOARD_TYPE boardType = BJConst.BOARD_TYPE.BASIC;
                // For example, a cell "010301" gives has-block 01 (true), block type 3 and
                // has-star 01 (true).
                BJConst.BLOCK_TYPE blockType = (BJConst.BLOCK_TYPE)System.Int32.Parse(planString.Substring(2, 2));
                bool hasBlock = System.Int32.Parse(planString.Substring(0, 2)) == 1;
                bool hasStar = System.Int32.Parse(planString.Substring(4, 2)) == 1;

                boardTile.Init(boardType, blockType, hasBlock, hasStar);
                boardTile.Index = cnt++;

                tiles.Add(boardTile);
            }
        }

        AlignBoard();
    }

    // 보드의 블록 없애주는 부분
    public List<int> CheckAndRemoveEachLines()
    {
        // The returned list holds one number, the count of rows plus columns cleared; 2 rows and 1
        // column give [3].
        List<int> result = new List<int>();

        // Both sets are found before any block is removed, so a tile where a full row crosses a
        // full column belongs to both.
        List<int> horCandidates = GetRemoveableHorizonLines();
        List<int> verCandidates = GetRemoveableVerticalLines();

        for (int i = 0; i < horCandidates.Count; i++)
        {
            for (int j = 0; j < width; j++)
            {
                BoardTile targetTile = tiles[horCandidates[i] * width + j];
                // Clearing HasStar here means a star on a crossing tile is counted once, even
                // though the column pass visits that tile again.
                if (targetTile.HasStar)
                {
                    starAnimCount++;
                    targetTile.HasStar = false;
                    // IsAnimateOn hands the star to the removal coroutine, which launches it when
                    // the sweep reaches this tile.
                    targetTile.IsAnimateOn = true;
                }
                targetTile.RemoveBlock();
                tiles[horCandidates[i] * width + j].RemoveBlock();
            }

            // Block data is already gone at this point; the coroutine only plays the visual
            // removal, one tile at a time.
            StartCoroutine(coRemoveHorizonLine(horCandidates[i]));
        }

        for (int i = 0; i < verCandidates.Count; i++)
        {
            for (int j = 0; j < height; j++)
            {
                BoardTile targetTile = tiles[j * width + verCandidates[i]];
                if (targetTile.HasStar)
                {
                    starAnimCount++;
                    targetTile.HasStar = false;
                    targetTile.IsAnimateOn = true;
                }
                targetTile.RemoveBlock();
                tiles[j * width + verCandidates[i]].RemoveBlock();
            }

            StartCoroutine(coRemoveVerticalLine(verCandidates[i]));
        }

        // 지워야할 줄이 몇개인지
        int lineCnt = horCandidates.Count + verCandidates.Count;
        result.Add(lineCnt);
        return result;
    }

    /// <summary>
    /// Sweeps one row from column 0 upward, 0.05 s per tile, so an 8-wide row finishes in about 0.4
    /// s.
    /// </summary>
    IEnumerator coRemoveHorizonLine(int horizonRemoveableLines)
    {
        for (int j = 0; j < width; j++)
        {
            BoardTile bt = tiles[horizonRemoveableLines * width + j];
            // The row and the column sweep may both reach a crossing tile; the first one to get
            // there launches its star and clears the flag, so only one star flies.
            if (bt.IsAnimateOn)
            {
                GainStar(bt);
                bt.IsAnimateOn = false;
            }
            bt.RemoveBlockUI();
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Same sweep as the row version, moving through the column from row 0 upward.
    /// </summary>
    IEnumerator coRemoveVerticalLine(int verticalRemoveableLines)
    {
        for (int j = 0; j < height; j++)
        {
            BoardTile bt = tiles[j * width + verticalRemoveableLines];
            if (bt.IsAnimateOn)
            {
                GainStar(bt);
                bt.IsAnimateOn = false;
            }
            bt.RemoveBlockUI();
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Takes a star sprite from the pool at the tile's world position and scale, then starts its
    /// flight.
    /// </summary>
    void GainStar(BoardTile bt)
    {
        tk2dSprite starSprite = BMPool.GetItem<tk2dSprite>("gainedStar", this.transform);

        starSprite.transform.position = bt.transform.position;
        starSprite.transform.localScale = bt.transform.localScale;
        // Resetting to opaque white is needed because coDestroyGainStar fades the pooled sprite to
        // alpha 0 before returning it.
        starSprite.color = Color.white;

        // During tutorial step 2 the star uses the slower tutorial flight.
        if (tutorial.CurrentStep == 2)
            AnimateGainStarTutorial(starSprite);
        else
            AnimateGainStar(starSprite);

    }

    /// <summary>
    /// Returns the full rows at [0] and the full columns at [1], without removing anything.
    /// </summary>
    public List<int>[] GetRemoveableAllLines()
    {
        List<int> horizon = GetRemoveableHorizonLines();
        List<int> vertical = GetRemoveableVerticalLines();

        return new List<int>[] { horizon, vertical };
    }


    public void SetHighlightRemoveableLines(Block block)
    {
        // With isHighlight set, tiles under the placement shadow count as filled, so these are the
        // lines the shadowed block would complete.
        bool isHighlight = true;
        List<int> rowLineCandidates = GetRemoveableHorizonLines(isHighlight);
        List<int> columnLineCandidates = GetRemoveableVerticalLines(isHighlight);

        // Removes the highlight from tiles marked on the previous call before marking the new set.
        if (highlightTiles.Count > 0)
            for (int j = 0; j < highlightTiles.Count; j++)
            {
                highlightTiles[j].ClearHighlightBlock();
            }

        // The tracked list is emptied only when there are new lines to record.
        if (rowLineCandidates.Count > 0 || columnLineCandidates.Count > 0)
            highlightTiles.Clear();

        for (int i = 0; i < rowLineCandidates.Count; i++)
        {
            for (int j = 0; j < width; j++)
            {
                BoardTile targetTile = tiles[rowLineCandidates[i] * width + j];

                // Tiles under the shadow are left alone; only the tiles already holding blocks in
                // the line are highlighted with the dragged block.
                if (!targetTile.HasShadow)
                {
                    targetTile.HighlightBlock(block);
                    highlightTiles.Add(targetTile);
                }
            }
        }

        for (int i = 0; i < columnLineCandidates.Count; i++)
        {
            for (int j = 0; j < height; j++)
            {
                BoardTile targetTile = tiles[j * width + columnLineCandidates[i]];

                if (!targetTile.HasShadow)
                {
                    targetTile.HighlightBlock(block);
                    highlightTiles.Add(targetTile);
                }
            }
        }
    }

    /// <summary>
    /// Empties the tracked list without calling ClearHighlightBlock on its tiles.
    /// </summary>
    public void ClearHighlightRemoveableLines()
    {
        highlightTiles.Clear();
    }


    /// <summary>
    /// Returns every tile to the pool and empties the list, so Width and Height no longer match
    /// tiles until the next Generate call.
    /// </summary>
    public void AbandonAllTiles()
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            BMPool.Abandon(tiles[i].gameObject);
        }

        tiles.Clear();
    }

    public void HideAllShadows()
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].HideShadow();
        }
    }

    /// <summary>
    /// indices are positions in tiles (row * width + column); they are shown at once and then kept
    /// alive by coAnimateHint.
    /// </summary>
    public void ShowHintBlock(List<int> indices)
    {
        foreach (var i in indices)
        {
            tiles[i].ShowHint();
        }

        hintCoroutine = coAnimateHint(indices);

        StartCoroutine(hintCoroutine);
    }

    public void HideHintBlock()
    {
        // A null coroutine means no hint was ever shown.
        if (hintCoroutine == null)
            return;

        StopCoroutine(hintCoroutine);

        // All tiles are cleared, not only the ones passed to ShowHintBlock.
        for (int i = 0; i < tiles.Count; i++)
        {
            tiles[i].HideHint();
        }
    }

    /// <summary>
    /// Runs until stopped, counting seconds with no key, mouse or touch held; every 20 idle seconds
    /// it shows the hint tiles again and restarts the count.
    /// </summary>
    IEnumerator coAnimateHint(List<int> indices)
    {
        var noInputTime = 0f;

        while (true)
        {
            // Any held input resets the idle timer, so the hint returns only after 20 full seconds
            // without input.
            if (Input.anyKey)
            {
                noInputTime = 0f;
            }
            else
            {
                noInputTime += Time.deltaTime;

                if (noInputTime > 20f)
                {
                    foreach (var i in indices)
                    {
                        tiles[i].ShowHint();
                    }
                    noInputTime = 0f;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Starts a gray sweep over the tiles that hold blocks.
    /// </summary>
    public void ToGrayTiles()
    {
        StartCoroutine(coTileToGray());
    }

    /// <summary>
    /// Starts a glow sweep over all tiles.
    /// </summary>
    public void ClearEffectTiles()
    {
        StartCoroutine(coTileClearEffect());
    }

    /// <summary>
    /// Slides a 4x4 window over every position that fits and keeps the filled tiles of the window
    /// holding the most blocks; ties keep the window found first.
    /// </summary>
    public List<BoardTile> GetMaxSquareTiles()
    {
        var maxSquareTileList = new List<BoardTile>();

        var squareTileList = new List<BoardTile>();

        // The bound height - 3 makes the last start row height - 4, so the window's fourth row is
        // the board's top row; boards smaller than 4 in either direction skip the loop and return
        // an empty list.
        for (int i = 0; i < height - 3; i++)
        {
            for (int j = 0; j < width - 3; j++)
            {
                squareTileList = GetSquareTiles(j, i);

                if (squareTileList.Count > maxSquareTileList.Count)
                    maxSquareTileList = squareTileList;
            }
        }


        return maxSquareTileList;
    }

    /// <summary>
    /// Returns only the filled tiles of the 4x4 area whose lowest-left cell is (_x, _y); callers
    /// must keep _x &lt;= width - 4 and _y &lt;= height - 4.
    /// </summary>
    public List<BoardTile> GetSquareTiles(int _x, int _y)
    {
        var squareTileList = new List<BoardTile>();

        for (int i = _y; i < _y + 4; i++)
        {
            for (int j = _x; j < _x + 4; j++)
            {
                BoardTile targetTile = tiles[i * width + j];

                if (targetTile.HasBlock)
                    squareTileList.Add(targetTile);
            }
        }
        return squareTileList;

    }

    /// <summary>
    /// Like GetMaxSquareTiles with a 3x3 window, but returns all nine tiles of the best window,
    /// filled or not.
    /// </summary>
    public List<BoardTile> GetMaxSquare3X3Tiles()
    {
        var maxSquareTileList = new List<BoardTile>();

        var squareTileList = new List<BoardTile>();

        for (int i = 0; i < height - 2; i++)
        {
            for (int j = 0; j < width - 2; j++)
            {
                squareTileList = GetSquare3X3Tiles(j, i);

                // Windows are compared by filled-tile count, so when no window holds a block the
                // result stays empty.
                if (squareTileList.FindAll(t => t.HasBlock).Count > maxSquareTileList.FindAll(t => t.HasBlock).Count)
                {
                    maxSquareTileList = squareTileList;

                }

            }
        }


        return maxSquareTileList;
    }

    /// <summary>
    /// Returns the nine tiles of the 3x3 area starting at (_x, _y) in row order, with no bounds
    /// check.
    /// </summary>
    public List<BoardTile> GetSquare3X3Tiles(int _x, int _y)
    {
        var squareTileList = new List<BoardTile>();

        for (int i = _y; i < _y + 3; i++)
        {
            for (int j = _x; j < _x + 3; j++)
            {
                BoardTile targetTile = tiles[i * width + j];

                squareTileList.Add(targetTile);
            }
        }
        return squareTileList;

    }

    /// <summary>
    /// Each tile gets its own sequence of 14 short moves lasting 0.2 * 4 + 0.1 * 4 + 0.05 * 6 = 1.5
    /// s, with the moves getting shorter toward the end.
    /// </summary>
    public void ShakeTiles(List<BoardTile> _tiles)
    {
        foreach (var bt in _tiles)
        {
            // Finishing any running tween on the tile first puts it back at its resting spot
            // before that spot is saved.
            HOTween.Complete(bt.gameObject.transform);

            Vector3 completePosition = bt.transform.localPosition;

            // When the sequence ends, the tile is moved back to the saved spot so it stays put
            // after the shake.
            var seq = new Sequence(new SequenceParms().OnComplete(() =>
            {
                bt.transform.localPosition = completePosition;
            }));

            // Each Shake call adds its path to the end of seq, so the moves play one after another
            // rather than together.
            Shake(bt.gameObject, 0.2f, ref seq);
            Shake(bt.gameObject, 0.2f, ref seq);
            Shake(bt.gameObject, 0.2f, ref seq);
            Shake(bt.gameObject, 0.2f, ref seq);
            Shake(bt.gameObject, 0.1f, ref seq);
            Shake(bt.gameObject, 0.1f, ref seq);
            Shake(bt.gameObject, 0.1f, ref seq);
            Shake(bt.gameObject, 0.1f, ref seq);
            Shake(bt.gameObject, 0.05f, ref seq);
            Shake(bt.gameObject, 0.05f, ref seq);
            Shake(bt.gameObject, 0.05f, ref seq);
            Shake(bt.gameObject, 0.05f, ref seq);
            Shake(bt.gameObject, 0.05f, ref seq);
            Shake(bt.gameObject, 0.05f, ref seq);
            seq.Play();
        }
    }

    /// <summary>
    /// Removes the blocks and plays the square removal effect; stars on these tiles are left in
    /// place.
    /// </summary>
    public void RemoveRandomSquare(List<BoardTile> _tiles)
    {
        foreach (var bt in _tiles)
        {
            bt.RemoveBlock();
            bt.RemoveBlockSquareUI();
        }
    }

    /// <summary>
    /// Every tile in the list loses its block.
    /// </summary>
    public void RemoveByMagicBlock(List<BoardTile> _tiles)
    {
        foreach (var bt in _tiles)
        {
            bt.RemoveBlock();
            bt.RemoveBlockSquareUI();

            // A star flies from each removed tile that carries one, counted as a line clear counts it.
            if (bt.HasStar)
            {
                starAnimCount++;
                bt.HasStar = false;
                GainStar(bt);
            }
        }
    }

    /// <summary>
    /// Picks one of eight three-point paths at random and adds it to seq; each point is 0.05 units
    /// from the position the tile has when the path is added.
    /// </summary>
    public void Shake(GameObject go, float dur, ref Sequence seq)
    {
        var dirs = new List<Vector3[]>();
        float dist = 0.05f;

        dirs.Add(new Vector3[] { Vector3.up, Vector3.right, Vector3.down });
        dirs.Add(new Vector3[] { Vector3.up, Vector3.left, Vector3.down });
        dirs.Add(new Vector3[] { Vector3.down, Vector3.right, Vector3.up });
        dirs.Add(new Vector3[] { Vector3.down, Vector3.left, Vector3.up });
        dirs.Add(new Vector3[] { Vector3.right, Vector3.up, Vector3.left });
        dirs.Add(new Vector3[] { Vector3.right, Vector3.down, Vector3.left });
        dirs.Add(new Vector3[] { Vector3.left, Vector3.up, Vector3.right });
        dirs.Add(new Vector3[] { Vector3.left, Vector3.down, Vector3.right });

        // For example, the first set gives offsets (0, 0.05), (0.05, 0) and (0, -0.05): up, across
        // to the right, then down.
        var dir = dirs[Random.Range(0, dirs.Count)];

        Vector3[] path = new Vector3[] {
            go.transform.localPosition + dir[0]*dist,
            go.transform.localPosition + dir[1]*dist,
            go.transform.localPosition + dir[2]*dist,
        };

        // With a linear path and linear easing, the tile moves at constant speed through the three
        // points within dur seconds.
        TweenParms parms = new TweenParms()
            .Prop("localPosition", new PlugVector3Path(path, PathType.Linear))
            .Ease(EaseType.Linear)
            .Loops(1, LoopType.Yoyo);

        seq.Append(HOTween.To(go.transform, dur, parms));
    }

    /// <summary>
    /// Only go is passed on; the rocking always uses the fixed timing and angle of coShakeRot.
    /// </summary>
    public void ShakeRot(GameObject go, float dur, float angle)
    {
        StartCoroutine(coShakeRot(go));
    }

    /// <summary>
    /// Rocks go between +15 and -15 degrees on z, 0.075 s per swing, for 1.5 s, then sets its
    /// rotation back to zero.
    /// </summary>
    IEnumerator coShakeRot(GameObject go)
    {
        // Loops(-1) repeats the sequence with no end, so the Kill after the wait is what stops it.
        var seq = new Sequence(new SequenceParms().Loops(-1));

        seq.Append(HOTween.To(go.transform, 0.075f, new TweenParms().Prop("localEulerAngles", new Vector3(0f, 0f, 15f))));
        seq.Append(HOTween.To(go.transform, 0.075f, new TweenParms().Prop("localEulerAngles", new Vector3(0f, 0f, -15f))));
        seq.Play();

        yield return new WaitForSeconds(1.5f);

        seq.Kill();

        go.transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// On a square board this grays blocked tiles one anti-diagonal at a time, starting at row 0,
    /// column 0, with 0.05 s between diagonals.
    /// </summary>
    IEnumerator coTileToGray()
    {
        for (var i = 0; i < width; i++)
        {
            // down column
            for (var j = 0; j < i + 1; j++)
            {
                // i + j * (width - 1) equals j * width + (i - j), i.e. row j, column i - j, so
                // each pass covers the diagonal where row + column = i; with width 8, i = 2, j = 1
                // gives 9, row 1 column 1.
                int tileIdx = i + (j * (width - 1));

                if (!tiles[tileIdx].HasBlock)
                    continue;

                tiles[tileIdx].AnimateTileToGray();
            }
            yield return new WaitForSeconds(0.05f);
        }

        // down row
        for (var i = 0; i < width - 1; i++)
        {
            for (var j = i + 1; j < width; j++)
            {
                // This equals j * width + (width + i - j), i.e. row j, column width + i - j,
                // covering the diagonals where row + column runs from width to 2 * width - 2.
                int tileIdx = i + width + (j * (width - 1));

                if (!tiles[tileIdx].HasBlock)
                    continue;

                tiles[tileIdx].AnimateTileToGray();
            }
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// On a square board this makes tiles glow one diagonal at a time, starting at the corner at
    /// the highest row and column 0 and ending at row 0 and the last column, 0.03 s apart.
    /// </summary>
    IEnumerator coTileClearEffect()
    {
        for (var i = height - 1; i >= 0; i--)
        {
            for (var j = 0; j < height - i; j++)
            {
                // Uses height as the row stride: row i + j, column j, i.e. the diagonal where
                // column - row = -i.
                int tileIdx = (i + j) * height + j;

                tiles[tileIdx].AnimateGlow();
            }
            yield return new WaitForSeconds(0.03f);
        }

        for (var i = 1; i < width; i++)
        {
            for (var j = height - i; j > 0; j--)
            {
                // Row j - 1, column j + i - 1: the diagonal where column - row = i, growing toward
                // row 0 and the last column.
                int tileIdx = width * (j - 1) + j + (i - 1);

                tiles[tileIdx].AnimateGlow();
            }
            yield return new WaitForSeconds(0.03f);
        }
    }

    /// <summary>
    /// Same flight as AnimateGainStar, but it starts after 0.5 to 0.6 s and each star flies longer
    /// than the one before.
    /// </summary>
    void AnimateGainStarTutorial(tk2dSprite go)
    {
        // Maps the tile's spot from Scene.SceneCamera's view into cam's world space, so the star
        // appears where the player saw the tile.
        var screenPos = Scene.SceneCamera.WorldToScreenPoint(go.transform.position);
        var tPoint = cam.ScreenToWorldPoint(screenPos);

        Vector3 pointingWorldPos = Vector3.zero;

        pointingWorldPos = rotate.position + Vector3.back * 5f;


        // Places the star 2 units further along -z than the target point.
        tPoint.z = pointingWorldPos.z - 2f;
        go.transform.position = tPoint;

        Vector3 originalScale = go.transform.localScale;

        var seq = new Sequence(new SequenceParms().OnComplete(() =>
        {
            go.transform.localScale = originalScale;
        }));

        float randX = Random.Range(0.5f, 2f);
        // Random.Range with the larger bound second is still a value between -1.5 and -1; since it
        // is subtracted, the first path point sits 1 to 1.5 units above the start.
        float randY = Random.Range(-1f, -1.5f);

        var rightdir = Random.Range(0, 2) == 0;

        if (!rightdir)
            randX *= -1f;

        // The longer delay than in AnimateGainStar holds the star on the tile for a while before
        // it moves.
        float startDelay = Random.Range(0.5f, 0.6f);

        var bounceTweenParam = new TweenParms().Prop("localScale", originalScale * 1.3f).Ease(EaseType.EaseOutExpo);

        seq.Insert(startDelay, HOTween.To(go.transform, 0.3f, bounceTweenParam));

        Vector3[] path = new Vector3[2];


        // The path bends out sideways by 0.5 to 2 units to a random side and up, then runs
        // straight to the target.
        path[0] = new Vector3(tPoint.x + randX, tPoint.y - randY, tPoint.z);
        path[1] = pointingWorldPos;

        bounceTweenParam = new TweenParms()
            .Prop("position", new PlugVector3Path(path, PathType.Linear))
            .Ease(EaseType.Linear).OnComplete(() =>
                                              {
                                                  OnArrivedStarPoint();

                                                  starAnimCount--;
                                                  StartCoroutine(coDestroyGainStar(go));
                                              });

        float gSec = Random.Range(1.2f, 1.5f);


        // Each tutorial star flies 0.5 s longer than the one before, because starSequence is never
        // reset in this class.
        seq.Insert(startDelay, HOTween.To(go.transform, gSec + starSequence, bounceTweenParam));

        bounceTweenParam = new TweenParms().Prop("localScale", originalScale * 0.9f).Ease(EaseType.Linear);

        seq.Insert(startDelay + 0.7f, HOTween.To(go.transform, 0.4f, bounceTweenParam));

        Vector3 spinRotation = new Vector3(0, 0, -360);
        bounceTweenParam = new TweenParms().Loops(-1).Prop("localEulerAngles", spinRotation).Ease(EaseType.Linear);

        seq.Insert(startDelay, HOTween.To(go.transform, 0.7f, bounceTweenParam));


        seq.Play();

        starSequence += 0.5f;
    }

    /// <summary>
    /// Plays a star flight: it scales up to 1.3x over 0.3 s, flies along a two-point path for 1.2
    /// to 1.5 s, shrinks to 0.9x 0.7 s after starting, and spins the whole time; when it arrives it
    /// raises OnArrivedStarPoint, lowers starAnimCount and fades out.
    /// </summary>
    void AnimateGainStar(tk2dSprite go)
    {
        var screenPos = Scene.SceneCamera.WorldToScreenPoint(go.transform.position );
        var tPoint = cam.ScreenToWorldPoint(screenPos);

        Vector3 pointingWorldPos = Vector3.zero;

        pointingWorldPos = rotate.position + Vector3.back * 5f;


        tPoint.z = pointingWorldPos.z - 2f;
        go.transform.position = tPoint;

        Vector3 originalScale = go.transform.localScale;

        var seq = new Sequence(new SequenceParms().OnComplete(() =>
        {
            go.transform.localScale = originalScale;
        }));

        float randX = Random.Range(0.5f, 2f);
        float randY = Random.Range(-1f, -1.5f);

        var rightdir = Random.Range(0, 2) == 0;

        if (!rightdir)
            randX *= -1f;

        Vector3[] path = new Vector3[2];


        path[0] = new Vector3(tPoint.x + randX, tPoint.y - randY, tPoint.z);
        path[1] = pointingWorldPos;

        // A delay of up to 0.1 s spreads out the stars of one clear so they do not move as one.
        float startDelay = Random.Range(0f, 0.1f);

        var bounceTweenParam = new TweenParms().Prop("localScale", originalScale * 1.3f).Ease(EaseType.EaseOutExpo);

        seq.Insert(startDelay, HOTween.To(go.transform, 0.3f, bounceTweenParam));

        bounceTweenParam = new TweenParms()
            .Prop("position", new PlugVector3Path(path, PathType.Linear))
            .Ease(EaseType.Linear).OnComplete(() =>
                                              {
                                                  // Arrival order is the order of flight completion,
                                                  // which differs from launch order because delays and
                                                  // durations are random.
                                                  OnArrivedStarPoint();

                                                  starAnimCount--;
                                                  StartCoroutine(coDestroyGainStar(go));
                                              });

        float gSec = Random.Range(1.2f, 1.5f);
        seq.Insert(startDelay, HOTween.To(go.transform, gSec, bounceTweenParam));

        bounceTweenParam = new TweenParms().Prop("localScale", originalScale * 0.9f).Ease(EaseType.Linear);

        // The shrink starts before the 1.3x pop has ended and the flight has ended, so the star
        // gets smaller as it nears the target.
        seq.Insert(startDelay + 0.7f, HOTween.To(go.transform, 0.4f, bounceTweenParam));

        Vector3 spinRotation = new Vector3(0, 0, -360);
        bounceTweenParam = new TweenParms().Loops(-1).Prop("localEulerAngles", spinRotation).Ease(EaseType.Linear);

        // Unlike the other tweens the spin starts at time 0, and with Loops(-1) it turns one full
        // circle every 0.7 s until the sequence ends.
        seq.Insert(0, HOTween.To(go.transform, 0.7f, bounceTweenParam));


        seq.Play();

    }

    /// <summary>
    /// Fades the star to clear over 0.3 s, then returns it to the pool after 2 s; GainStar resets
    /// the color when the sprite is reused.
    /// </summary>
    IEnumerator coDestroyGainStar(tk2dSprite go)
    {
        Color targetColor = Color.white;
        targetColor.a = 0f;

        TweenParms parms = new TweenParms().Prop("color", targetColor).Ease(EaseType.Linear);
        HOTween.To(go, 0.3f, parms);

        yield return new WaitForSeconds(2f);

        BMPool.Abandon(go.gameObject);
    }

    // 좌우로 눕힌 줄을 찾는다. 찾아서 걔네들의 인덱스를 반환한다.
    private List<int> GetRemoveableHorizonLines(bool isHighlight = false)
    {
        // A row is full when every one of its tiles is filled; a board with width 0 yields no
        // rows.
        List<int> returnlines = new List<int>();

        //수평줄 찾기
        for (int i = 0; i < height; i++)
        {
            bool isSucess = false;

            for (int j = 0; j < width; j++)
            {
                BoardTile targetTile = tiles[i * width + j];

                // With isHighlight, a shadow tile fills its cell just as a block does.
                if (targetTile.HasBlock || (isHighlight && targetTile.HasShadow))
                {
                    isSucess = true;
                }
                else
                {
                    // One empty tile rules out the row, so the scan stops at the first gap.
                    isSucess = false;
                    break;
                }
            }

            if (isSucess)
            {
                returnlines.Add(i);
            }
        }

        return returnlines;
    }

    /// <summary>
    /// Column version of the row check: column i is full when rows 0 to height - 1 are all filled
    /// in it.
    /// </summary>
    private List<int> GetRemoveableVerticalLines(bool isHighlight = false)
    {
        List<int> returnlines = new List<int>();

        //수직줄 찾기
        for (int i = 0; i < width; i++)
        {
            bool isSucess = false;

            for (int j = 0; j < height; j++)
            {
                BoardTile targetTile = tiles[j * width + i];

                if (targetTile.HasBlock || (isHighlight && targetTile.HasShadow))
                {
                    isSucess = true;
                }
                else
                {
                    isSucess = false;
                    break;
                }
            }

            if (isSucess)
            {
                returnlines.Add(i);
            }
        }

        return returnlines;
    }

    /// <summary>
    /// Shifts the container left by half the width of its bounds less half a tile gap; if the tiles
    /// span 8 units with a gap of 1, the shift is 4 - 0.5 = 3.5 units, so the columns sit from -3.5
    /// to 3.5.
    /// </summary>
    private void AlignBoard()
    {
        float boundWidth = Scene.GetBound(boardContainer.gameObject).extents.x;

        // Only x is set; y and z of the container become 0 here.
        boardContainer.localPosition = Vector3.left * (boundWidth - (BJConst.TILE_GAP * 0.5f));
    }

    /// <summary>
    /// Asserts that boardContainer was assigned in the Inspector, since every tile is created under
    /// it and AlignBoard measures it.
    /// </summary>
    private void CheckInspectorMemebr()
    {
        Debugger.Assert(boardContainer != null, "Inspector memeber boardContainer is null");

    }
}
