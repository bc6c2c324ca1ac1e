/*
 * Pooled game piece built from a shape grid. A Generate method fetches one pooled tile for each
 * nonzero cell of the type's BLOCK_SHAPES entry, centres the tiles on the block's origin and keeps
 * that grid as the matrix. Rotate turns the block by -90 degrees with a tween, turns each tile
 * back, and rotates the matrix in step with ROTATION. Mouse callbacks go out through static events
 * shared by every block, and helper methods drive snapping, glow, shine, the indicator and the
 * video button. Abandon returns the tiles first and then the block itself to BMPool.
 */
using System;
using System.Collections.Generic;
using BMCommon;
using Holoville.HOTween;
using UnityEngine;

public class Block : BMRecycler
{
	public tk2dSprite indicator;

	public ParticleSystem indicatorAppear;

	public ParticleSystem indicatorRing;

	public ParticleSystem glow;

	public GameObject shine;

	public GameObject videoButton;

	public tk2dSprite giftImage1;

	public tk2dSprite giftImage2;

    private BJConst.BLOCK_TYPE type;
    private Block.ROTATION rotation;

	private Tweener bounceAnimation;

	/// <summary>
	/// Static, so one set of handlers serves every Block; the down event passes the touched block,
	/// while drag, up and rotate pass nothing.
	/// </summary>
	public static Action<Block> OnMouseDownEvent;

	public static Action OnMouseDragEvent;

	public static Action OnMouseUpEvent;

	public static Action OnRotateEvent;

	/// <summary>
	/// Counts every Generate call across all blocks; no code here resets it.
	/// </summary>
	public static int drawCount = 0;

	private List<BlockTile> tiles = new List<BlockTile>();

	/// <summary>
	/// Occupancy grid in the block's current orientation; rotation replaces it with a newly
	/// allocated array.
	/// </summary>
	private int[,] matrix;

	private Color blockColor = Color.white;

	/// <summary>
	/// Half the grid's width and height in world units, subtracted from each tile position so the
	/// shape is centred on the block's origin.
	/// </summary>
	private float offsetX;

	private float offsetY;

	/// <summary>
	/// True from SnapTo until its tween completes.
	/// </summary>
	private bool isSnapping;

	private int index;

	private bool isMagicBlock;

	public BJConst.BLOCK_TYPE Type
	{
		get
		{
			return this.type;
		}
	}

	public List<BlockTile> Tiles
	{
		get
		{
			return this.tiles;
		}
	}

	public Block.ROTATION Rotation
	{
		get
		{
			return this.rotation;
		}
	}

	public int[,] Matrix
	{
		get
		{
			return this.matrix;
		}
	}

	public bool IsSnapping
	{
		get
		{
			return this.isSnapping;
		}
	}

	public Color BlockColor
	{
		get
		{
			return this.blockColor;
		}
	}

	public int TileCount
	{
		get
		{
			return this.GetTileCount();
		}
	}

	public int Index
	{
		get
		{
			return this.index;
		}
		set
		{
			this.index = value;
		}
	}

	public bool IsMagicBlock
	{
		get
		{
			return this.isMagicBlock;
		}
		set
		{
			this.isMagicBlock = value;
			if (value)
			{
				this.AnimateGlow();
			}
			else
			{
				this.StopGlow();
			}
		}
	}

	/// <summary>
	/// The setter does nothing when the state is unchanged, so the bounce tween is not started
	/// twice or killed when already stopped.
	/// </summary>
	public bool IsEnabledVideoButton
	{
		get
		{
			return this.videoButton.activeSelf;
		}
		set
		{
			if (this.videoButton.activeSelf == value)
			{
				return;
			}
			this.videoButton.SetActive(value);
			if (value)
			{
				// The first gift image shows while the stored count is 0 or below; from 1 on, the
				// second image shows instead.
				int showCount = PlayerPrefs.GetInt("REWARD_VIDEO_MAGIC_BLOCK_SHOW_COUNT", 0);
				if (showCount < 1)
				{
					this.giftImage1.gameObject.SetActive(true);
					this.giftImage2.gameObject.SetActive(false);
				}
				else
				{
					this.giftImage1.gameObject.SetActive(false);
					this.giftImage2.gameObject.SetActive(true);
				}
				this.AnimateScaleVideoButton();
			}
			else
			{
				this.StopAnimateScaleVideoButton();
			}
		}
	}

	/// <summary>
	/// Clears the tile list, turns off the video button, magic glow and shine, then builds tiles
	/// from the type's shape. The rotation is only recorded; the matrix is always the unrotated
	/// shape.
	/// </summary>
	public void GenerateBlock(BJConst.GAME_MODE _mode, BJConst.BLOCK_TYPE _type, Block.ROTATION _rotation = Block.ROTATION.COUNT)
	{
		this.tiles.Clear();
		this.IsEnabledVideoButton = false;
		this.type = _type;
		this.IsMagicBlock = false;
		this.rotation = _rotation;
		this.ShowShine(false);
		int[,] shape = BJConst.BLOCK_SHAPES[(int)_type];
		// COUNT is the default argument and acts as "not given", so it falls back to A0.
		if (this.rotation == Block.ROTATION.COUNT)
		{
			this.rotation = Block.ROTATION.A0;
		}
		string spriteName = string.Format("block_{0}", BJConst.COLOR[(int)_type]);
		int rows = shape.GetLength(0);
		int cols = shape.GetLength(1);
		// With 3 columns, offsetX = (3 - 1) * TILE_GAP * 0.5 = TILE_GAP, so the columns sit at
		// -TILE_GAP, 0 and +TILE_GAP.
		this.offsetX = (cols - 1f) * BJConst.TILE_GAP * 0.5f;
		this.offsetY = (rows - 1f) * BJConst.TILE_GAP * 0.5f;
		for (int i = 0; i < rows; i++)
		{
			for (int j = 0; j < cols; j++)
			{
				if (shape[i, j] != 0)
				{
					BlockTile tile = BMPool.GetItem<BlockTile>("blockTile", this.transform);
					// Row i maps to y, so row 0 of the shape is the lowest row of tiles.
					tile.transform.localPosition = new Vector3(BJConst.TILE_GAP * j - this.offsetX, BJConst.TILE_GAP * i - this.offsetY, 0f);
					tile.transform.localRotation = Quaternion.identity;
					tile.transform.localScale = Vector3.one * BJConst.TILE_SCALE;
					tile.SetSprite(spriteName);
					tile.SetColor(Color.white);
					tile.SetStar(false);
					if (BJConst.BLOCK_STAR[(int)_type][i, j] == 1)
					{
						// Types below R1_1 roll a star per starred cell with probability
						// BlockStarGenRate percent (Rand 0..99 < rate); other types always show
						// their stars.
						if (_type < BJConst.BLOCK_TYPE.R1_1)
						{
							if (BMTool.Rand(0, 100) < BJHelper.BlockStarGenRate)
							{
								tile.SetStar(true);
							}
						}
						else
						{
							tile.SetStar(true);
						}
					}
					tile.ActiveDropShadow(false);
					this.tiles.Add(tile);
					this.videoButton.transform.localRotation = Quaternion.identity;
				}
			}
		}
		// Stores the BLOCK_SHAPES entry itself, not a copy; rotation never writes into it.
		this.matrix = shape;
		Block.drawCount++;
	}

	/// <summary>
	/// Same steps as GenerateBlock, but tiles come from the "questBlockTile" pool.
	/// </summary>
	public void GenerateQuestBlock(BJConst.GAME_MODE _mode, BJConst.BLOCK_TYPE _type, Block.ROTATION _rotation = Block.ROTATION.COUNT)
	{
		this.tiles.Clear();
		this.IsEnabledVideoButton = false;
		this.type = _type;
		this.IsMagicBlock = false;
		this.rotation = _rotation;
		this.ShowShine(false);
		int[,] shape = BJConst.BLOCK_SHAPES[(int)_type];
		if (this.rotation == Block.ROTATION.COUNT)
		{
			this.rotation = Block.ROTATION.A0;
		}
		string spriteName = string.Format("block_{0}", BJConst.COLOR[(int)_type]);
		int rows = shape.GetLength(0);
		int cols = shape.GetLength(1);
		this.offsetX = (cols - 1f) * BJConst.TILE_GAP * 0.5f;
		this.offsetY = (rows - 1f) * BJConst.TILE_GAP * 0.5f;
		for (int i = 0; i < rows; i++)
		{
			for (int j = 0; j < cols; j++)
			{
				if (shape[i, j] != 0)
				{
					BlockTile tile = BMPool.GetItem<BlockTile>("questBlockTile", this.transform);
					tile.transform.localPosition = new Vector3(BJConst.TILE_GAP * j - this.offsetX, BJConst.TILE_GAP * i - this.offsetY, 0f);
					tile.transform.localRotation = Quaternion.identity;
					tile.transform.localScale = Vector3.one * BJConst.TILE_SCALE;
					tile.SetSprite(spriteName);
					tile.SetColor(Color.white);
					tile.SetStar(false);
					if (BJConst.BLOCK_STAR[(int)_type][i, j] == 1)
					{
						if (_type < BJConst.BLOCK_TYPE.R1_1)
						{
							if (BMTool.Rand(0, 100) < BJHelper.BlockStarGenRate)
							{
								tile.SetStar(true);
							}
						}
						else
						{
							tile.SetStar(true);
						}
					}
					tile.ActiveDropShadow(false);
					this.tiles.Add(tile);
					this.videoButton.transform.localRotation = Quaternion.identity;
				}
			}
		}
		this.matrix = shape;
		Block.drawCount++;
	}

	/// <summary>
	/// Unlike the other builders, this leaves IsMagicBlock unchanged and has no random star roll.
	/// </summary>
	public void GenerateBlockFromData(BJConst.GAME_MODE _mode, BJConst.BLOCK_TYPE _type, Block.ROTATION _rotation = Block.ROTATION.COUNT)
	{
		this.tiles.Clear();
		this.IsEnabledVideoButton = false;
		this.type = _type;
		this.rotation = _rotation;
		this.ShowShine(false);
		int[,] shape = BJConst.BLOCK_SHAPES[(int)_type];
		if (this.rotation == Block.ROTATION.COUNT)
		{
			this.rotation = Block.ROTATION.A0;
		}
		string spriteName = string.Format("block_{0}", BJConst.COLOR[(int)_type]);
		int rows = shape.GetLength(0);
		int cols = shape.GetLength(1);
		this.offsetX = (cols - 1f) * BJConst.TILE_GAP * 0.5f;
		this.offsetY = (rows - 1f) * BJConst.TILE_GAP * 0.5f;
		for (int i = 0; i < rows; i++)
		{
			for (int j = 0; j < cols; j++)
			{
				if (shape[i, j] != 0)
				{
					BlockTile tile = BMPool.GetItem<BlockTile>("blockTile", this.transform);
					tile.transform.localPosition = new Vector3(BJConst.TILE_GAP * j - this.offsetX, BJConst.TILE_GAP * i - this.offsetY, 0f);
					tile.transform.localRotation = Quaternion.identity;
					tile.transform.localScale = Vector3.one * BJConst.TILE_SCALE;
					tile.SetSprite(spriteName);
					tile.SetColor(Color.white);
					tile.SetStar(false);
					// A starred cell shows its star only when the caller passed A90; any other
					// rotation, including the default, shows no stars.
					if (BJConst.BLOCK_STAR[(int)_type][i, j] == 1 && _rotation == Block.ROTATION.A90)
					{
						tile.SetStar(true);
					}
					tile.ActiveDropShadow(false);
					this.tiles.Add(tile);
					this.videoButton.transform.localRotation = Quaternion.identity;
				}
			}
		}
		this.matrix = shape;
		Block.drawCount++;
	}

	/// <summary>
	/// Tweens the block over 0.2 s to pos, moving it 3.2 further along z. The tween id is the
	/// transform's instance id. Child colliders are turned back on only when the tween completes,
	/// and the Tweener is returned so callers can chain on it.
	/// </summary>
	public Tweener SnapTo(Vector2 pos, bool success = true)
	{
		this.isSnapping = true;
		Vector3 targetPosition = new Vector3(pos.x, pos.y, this.transform.position.z + 3.2f);
		TweenParms tweenParms = new TweenParms().Prop("position", targetPosition).IntId(this.transform.GetInstanceID()).Ease(EaseType.EaseOutQuad).OnComplete(delegate
		{
			this.isSnapping = false;
			this.SetEnableChildCollider(true);
		});
		return HOTween.To(this.transform, 0.2f, tweenParms);
	}

	public void SetEnableCollider(bool enable)
	{
		this.GetComponent<BoxCollider>().enabled = enable;
	}

	public void SetEnableChildCollider(bool enable)
	{
		// GetComponentsInChildren also returns a BoxCollider on this object itself, so the block's
		// own collider is switched too.
		BoxCollider[] colliders = base.GetComponentsInChildren<BoxCollider>();
		for (int i = 0; i < colliders.Length; i++)
		{
			colliders[i].enabled = enable;
		}
	}

	/// <summary>
	/// Tiles go back to the pool before the block, while they are still its children.
	/// </summary>
	public void Abandon()
	{
		this.AbandonBlockTiles();
		BMPool.Abandon(base.gameObject);
	}

	public void SetTilesColor(Color color)
	{
		for (int i = 0; i < this.tiles.Count; i++)
		{
			this.tiles[i].SetColor(color);
		}
	}

	public void ActiveTilesDropShadow(bool active)
	{
		for (int i = 0; i < this.tiles.Count; i++)
		{
			this.tiles[i].ActiveDropShadow(active);
		}
	}

	public void AnimateTileScale(float scale)
	{
		// The scale is relative: 1 means the normal TILE_SCALE.
		scale *= BJConst.TILE_SCALE;
		for (int i = 0; i < this.tiles.Count; i++)
		{
			this.tiles[i].AnimateScale(scale);
		}
	}

	public void AbandonBlockTiles()
	{
		foreach (BlockTile tile in this.tiles)
		{
			BMPool.Abandon(tile.gameObject);
		}
	}

	/// <summary>
	/// Builds a cols-by-rows array where new[r, c] = old[c, cols-1-r]. Example: [[1,1,1],[1,0,0]]
	/// becomes [[1,0],[1,0],[1,1]], because new row 0 is old column 2 read from top to bottom.
	/// </summary>
	private int[,] RotateMatrixCounterClockwise(int[,] oldMatrix)
	{
		int[,] rotatedMatrix = new int[oldMatrix.GetLength(1), oldMatrix.GetLength(0)];
		int oldCol = oldMatrix.GetLength(1) - 1;
		int newRow = 0;
		while (oldCol >= 0)
		{
			int newCol = 0;
			for (int i = 0; i < oldMatrix.GetLength(0); i++)
			{
				rotatedMatrix[newRow, newCol] = oldMatrix[i, oldCol];
				newCol++;
			}
			newRow++;
			oldCol--;
		}
		return rotatedMatrix;
	}

	public void RotateMatrix()
	{
		// Steps the rotation with wrap-around (A270 + 1 = 4 % 4 = A0) and rotates the matrix, with
		// no animation or callbacks.
		this.rotation = (Block.ROTATION)(((int)this.rotation + 1) % 4);
		this.matrix = this.RotateMatrixCounterClockwise(this.matrix);
	}

	/// <summary>
	/// The matrix and rotation change at once, while the tween only plays the turn. The callback
	/// and OnRotateEvent fire after the 0.2 s tween ends, once the tiles have been turned back.
	/// </summary>
	public void Rotate(Action<Block> callback)
	{
		BMSoundHelper.Play("rotate", false, 1f);
		string tweenId = string.Format("{0}_Rot", this.transform.GetInstanceID());
		// Finishes any rotation still playing, so a quick second tap starts from its final angle
		// instead of a midway one.
		HOTween.Complete(tweenId);
		Vector3 targetAngles = new Vector3(base.transform.localEulerAngles.x, base.transform.localEulerAngles.y, base.transform.localEulerAngles.z - 90f);
		TweenParms tweenParms = new TweenParms().Id(tweenId).Prop("localEulerAngles", targetAngles).Ease(EaseType.Linear).OnComplete(delegate
		{
			this.RotateTiles();
			callback(this);
			if (Block.OnRotateEvent != null)
			{
				Block.OnRotateEvent();
			}
		});
		HOTween.To(this.transform, 0.2f, tweenParms);
		this.rotation = (Block.ROTATION)(((int)this.rotation + 1) % 4);
		this.matrix = this.RotateMatrixCounterClockwise(this.matrix);
	}

	/// <summary>
	/// The block turned -90 and each tile turns +90, so the tile sprites keep their screen
	/// orientation. The video button takes the same local angle.
	/// </summary>
	private void RotateTiles()
	{
		foreach (BlockTile tile in this.tiles)
		{
			Vector3 localEulerAngles = new Vector3(tile.transform.localEulerAngles.x, tile.transform.localEulerAngles.y, tile.transform.localEulerAngles.z + 90f);
			tile.transform.localEulerAngles = localEulerAngles;
			this.videoButton.transform.localEulerAngles = localEulerAngles;
		}
	}

	/// <summary>
	/// Removes all stars and the video button before each tile switches to its magic look. The
	/// IsMagicBlock flag and the glow are not changed here.
	/// </summary>
	public void ChangeToMagicBlock()
	{
		this.IsEnabledVideoButton = false;
		foreach (BlockTile tile in this.tiles)
		{
			if (tile.HasStar)
			{
				tile.SetStar(false);
			}
			tile.ShowMagicBlock();
		}
	}

	/// <summary>
	/// Cell counts for each type are written out by hand, not read from the shape. Any type not
	/// listed, such as R1_1, gives 0.
	/// </summary>
	private int GetTileCount()
	{
		int result = 0;
		switch (this.type)
		{
		case BJConst.BLOCK_TYPE.T1_1:
			result = 1;
			break;
		case BJConst.BLOCK_TYPE.T2_1:
		case BJConst.BLOCK_TYPE.T2_2:
			result = 2;
			break;
		case BJConst.BLOCK_TYPE.T3_1:
		case BJConst.BLOCK_TYPE.T3_2:
		case BJConst.BLOCK_TYPE.T3_3:
		case BJConst.BLOCK_TYPE.T3_4:
			result = 3;
			break;
		case BJConst.BLOCK_TYPE.T4_1:
		case BJConst.BLOCK_TYPE.T4_2:
		case BJConst.BLOCK_TYPE.T4_3:
		case BJConst.BLOCK_TYPE.T4_4:
		case BJConst.BLOCK_TYPE.T4_5:
		case BJConst.BLOCK_TYPE.T4_6:
		case BJConst.BLOCK_TYPE.T4_7:
			result = 4;
			break;
		case BJConst.BLOCK_TYPE.T5_1:
		case BJConst.BLOCK_TYPE.T5_2:
		case BJConst.BLOCK_TYPE.T5_3:
			result = 5;
			break;
		case BJConst.BLOCK_TYPE.T9_1:
			result = 9;
			break;
		}
		return result;
	}

	/// <summary>
	/// Returns null when there is no indicator. Otherwise it stops any earlier run, then builds an
	/// endlessly looping sequence that shows the indicator, spins it -360 degrees over 2 s and
	/// hides it, so each loop reappears fresh. The sequence is returned to the caller.
	/// </summary>
	public Sequence AnimateIndicator()
	{
		if (this.indicator == null)
		{
			return null;
		}
		float startTime = 0f;
		float duration = 2f;
		string idStr = string.Format("{0}indicator", base.GetInstanceID());
		this.StopAnimationIndicator();
		this.indicatorAppear.gameObject.SetActive(true);
		Sequence sequence = new Sequence(new SequenceParms().Loops(-1).Id(idStr));
		sequence.InsertCallback(startTime, delegate
		{
			this.indicator.gameObject.SetActive(true);
		});
		Vector3 spinAngles = new Vector3(0f, 0f, -360f);
		TweenParms tweenParms = new TweenParms().Prop("localEulerAngles", spinAngles).Ease(EaseType.Linear);
		sequence.Insert(startTime, HOTween.To(this.indicator.gameObject.transform, duration, tweenParms));
		sequence.InsertCallback(duration + startTime, delegate
		{
			this.indicator.gameObject.SetActive(false);
		});
		return sequence;
	}

	public void AnimateScaleVideoButton()
	{
		this.bounceAnimation = this.videoButton.gameObject.Bounce(0.5f, -1, 1.5f, null);
	}

	/// <summary>
	/// Puts the button back at the local origin before killing the stored bounce tween.
	/// </summary>
	public void StopAnimateScaleVideoButton()
	{
		this.videoButton.transform.localPosition = Vector3.zero;
		HOTween.Kill(this.bounceAnimation);
	}

	public void AnimateGlow()
	{
		this.glow.gameObject.SetActive(true);
	}

	public void StopGlow()
	{
		this.glow.gameObject.SetActive(false);
	}

	public void ShowShine(bool _active)
	{
		this.shine.SetActive(_active);
	}

	public void ShinngQuestBlock()
	{
		this.ShowShine(true);
	}

	/// <summary>
	/// Stopping first makes a ring that is already playing restart from its beginning.
	/// </summary>
	public void PlayIndicatorRing()
	{
		this.indicatorRing.Stop();
		this.indicatorRing.Play();
	}

	public void StopAnimationIndicator()
	{
		this.indicatorAppear.gameObject.SetActive(false);
		this.indicator.gameObject.transform.localEulerAngles = Vector3.zero;
		this.indicator.gameObject.SetActive(false);
		// Uses the same id format as AnimateIndicator, so it kills that looping sequence.
		HOTween.Kill(string.Format("{0}indicator", base.GetInstanceID()));
	}

	/// <summary>
	/// Unity calls this when the collider is pressed. The event fires only while the left button is
	/// down. The glow and shine are hidden either way, and a magic block gets its glow back in
	/// OnMouseUp.
	/// </summary>
	private void OnMouseDown()
	{
		if (Input.GetMouseButton(0))
		{
			if (Block.OnMouseDownEvent != null)
			{
				Block.OnMouseDownEvent(this);
			}
		}
		if (this.isMagicBlock)
		{
			this.StopGlow();
		}
		this.ShowShine(false);
	}

	private void OnMouseDrag()
	{
		if (Block.OnMouseDragEvent != null)
		{
			Block.OnMouseDragEvent();
		}
	}

	private void OnMouseUp()
	{
		// Only a left-button release raises the up event.
		if (Input.GetMouseButtonUp(0) && Block.OnMouseUpEvent != null)
		{
			Block.OnMouseUpEvent();
		}
		if (this.isMagicBlock)
		{
			this.AnimateGlow();
		}
	}

	/// <summary>
	/// Quarter turns in the order Rotate steps through them; COUNT is not an orientation and means
	/// "not given" to the Generate methods.
	/// </summary>
	public enum ROTATION
	{
		A0,
		A90,
		A180,
		A270,
		COUNT
	}
}
