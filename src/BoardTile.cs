using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// One cell of the board. It is a UI item with a collider so that tk2dUIManager.RaycastForUIItem
/// finds it under a dragged block's tiles.
/// </summary>
public class BoardTile : tk2dUIItem
{
    // The empty cell; hidden on a tile outside the play area.
    public tk2dSprite background;
    // The block that fills the cell.
    public tk2dSprite block;
    public tk2dSprite star;
    // Where the dragged block would land.
    public tk2dSprite shadow;
    // The only placement left.
    public tk2dSprite hint;
    // The flash of a cleared board.
    public tk2dSprite glow;

    private int index;
    private BJConst.BOARD_TYPE boardType = BJConst.BOARD_TYPE.BASIC;
    private BJConst.BLOCK_TYPE blockType = BJConst.BLOCK_TYPE.T1_1;
    private bool hasBlock;
    private bool hasStar;
    private bool hasShadow;
    private bool isAnimateOn;

    public int Index
    {
        get { return index; }
        set { index = value; }
    }

    public BJConst.BOARD_TYPE BoardType
    {
        get { return boardType; }
    }

    public BJConst.BLOCK_TYPE BlockType
    {
        get { return blockType; }
    }

    public bool HasBlock
    {
        get { return hasBlock; }
    }

    // A star shows only on a tile that holds a block; a drag may set the flag on an empty tile.
    public bool HasStar
    {
        get { return hasStar; }
        set
        {
            hasStar = value;
            star.gameObject.SetActive(hasBlock && hasStar);
        }
    }

    // Marks a tile whose star is to fly to the gauge when its line is removed.
    public bool IsAnimateOn
    {
        get { return isAnimateOn; }
        set { isAnimateOn = value; }
    }

    public bool HasShadow
    {
        get { return hasShadow; }
    }

    public bool Enable
    {
        get { return boardType == BJConst.BOARD_TYPE.BASIC; }
    }

    public bool CanPlaceBlock
    {
        get { return Enable && !hasBlock; }
    }

    public void InitWithType(BJConst.BOARD_TYPE _boardType)
    {
        Init(_boardType, BJConst.BLOCK_TYPE.T1_1, false, false);
    }

    /// <summary>
    /// The arguments follow a saved tile: {boardType, blockType, hasBlock, hasStar}.
    /// </summary>
    public void Init(BJConst.BOARD_TYPE _boardType, BJConst.BLOCK_TYPE _blockType, bool _hasBlock, bool _hasStar)
    {
        HOTween.Kill(TweenId("block"));
        boardType = _boardType;
        blockType = _blockType;
        hasBlock = _hasBlock;
        isAnimateOn = false;

        background.gameObject.SetActive(Enable);
        SetBlockSprite();
        HideShadow();
        HideHint();
        HasStar = _hasStar;
        glow.gameObject.SetActive(false);
    }

    public void PlaceBlock(Block _block)
    {
        HOTween.Kill(TweenId("block"));
        blockType = _block.Type;
        hasBlock = true;
        SetBlockSprite();
        HasStar = hasStar;
    }

    public void RemoveBlock()
    {
        hasBlock = false;
    }

    public void RemoveBlockUI()
    {
        HideBlockSprite(EaseType.EaseInOutBack);
    }

    public void RemoveBlockSquareUI()
    {
        HideBlockSprite(EaseType.Linear);
    }

    public void ShowShadow(Block _block)
    {
        hasShadow = true;
        shadow.spriteName = SpriteName(_block.Type);
        shadow.color = new Color(1f, 1f, 1f, 0.5f);
        shadow.gameObject.SetActive(true);
    }

    public void HideShadow()
    {
        hasShadow = false;
        // A drag copies star flags onto the empty tiles under it; once it moves on they go.
        if (!hasBlock)
        {
            hasStar = false;
        }
        shadow.gameObject.SetActive(false);
    }

    public void HighlightBlock(Block _block)
    {
        block.spriteName = SpriteName(_block.Type);
    }

    public void ClearHighlightBlock()
    {
        block.spriteName = SpriteName(blockType);
    }

    public void ShowHint()
    {
        HOTween.Kill(TweenId("hint"));
        hint.gameObject.SetActive(true);
        hint.color = Color.white;
        TweenParms parms = new TweenParms()
            .Prop("color", new Color(1f, 1f, 1f, 0.2f))
            .Id(TweenId("hint"))
            .Ease(EaseType.Linear)
            .Loops(6, LoopType.Yoyo);
        HOTween.To(hint, 0.4f, parms);
    }

    public void HideHint()
    {
        HOTween.Kill(TweenId("hint"));
        hint.gameObject.SetActive(false);
    }

    public void AnimateTileToGray()
    {
        block.spriteName = "block_gray";
        TweenParms parms = new TweenParms()
            .Prop("localScale", Vector3.one * 1.2f)
            .Id(TweenId("block"))
            .Ease(EaseType.EaseOutQuad)
            .Loops(2, LoopType.Yoyo);
        HOTween.To(block.transform, 0.1f, parms);
    }

    public void AnimateGlow()
    {
        HOTween.Kill(TweenId("glow"));
        glow.gameObject.SetActive(true);
        glow.color = Color.white;
        TweenParms parms = new TweenParms()
            .Prop("color", new Color(1f, 1f, 1f, 0f))
            .Id(TweenId("glow"))
            .Ease(EaseType.Linear)
            .OnComplete(() =>
            {
                glow.gameObject.SetActive(false);
            });
        HOTween.To(glow, 0.4f, parms);
    }

    private void SetBlockSprite()
    {
        block.spriteName = SpriteName(blockType);
        block.color = Color.white;
        block.transform.localScale = Vector3.one;
        block.gameObject.SetActive(hasBlock);
    }

    private static string SpriteName(BJConst.BLOCK_TYPE type)
    {
        return string.Format("block_{0}", BJConst.COLOR[(int)type]);
    }

    private string TweenId(string part)
    {
        return string.Format("{0}_{1}", GetInstanceID(), part);
    }

    private void HideBlockSprite(EaseType easeType)
    {
        star.gameObject.SetActive(false);
        TweenParms parms = new TweenParms()
            .Prop("localScale", Vector3.zero)
            .Id(TweenId("block"))
            .Ease(easeType)
            .OnComplete(() =>
            {
                // A block placed here while the tween ran keeps its sprite.
                block.transform.localScale = Vector3.one;
                block.gameObject.SetActive(hasBlock);
            });
        HOTween.To(block.transform, 0.2f, parms);
    }
}
