using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using BMCommon;
using PriveLio.Quest;

/// <summary>
/// The tray of three slots. Blocks holds one block a slot; a placed block stays in the list, back
/// in the pool, until the next set is dealt.
/// </summary>
public class BlockManager : MonoBehaviour
{
    private const int SLOT_COUNT = 3;
    private const float DEAL_DISTANCE = 10f;

    // The tutorial steps' blocks: one tile, a vertical two, a horizontal three, and a cell with the
    // cell to its right and the cell above it.
    private static readonly BJConst.BLOCK_TYPE[] TUTORIAL_BLOCKS =
    {
        BJConst.BLOCK_TYPE.T1_1,
        BJConst.BLOCK_TYPE.T2_2,
        BJConst.BLOCK_TYPE.T3_1,
        BJConst.BLOCK_TYPE.T3_3
    };

    public static Action OnRotateMode;

    // The three tray positions.
    public Transform[] slots;

    private List<Block> blocks = new List<Block>();
    private bool isRotateMode;
    private bool isMagicBlockMode;

    // Each slot's turn and tile colour when rotate mode went on.
    private Block.ROTATION[] rotationsAtRotateMode = new Block.ROTATION[SLOT_COUNT];
    private Color[] colorsAtRotateMode = new Color[SLOT_COUNT];

    public List<Block> Blocks
    {
        get { return blocks; }
    }

    public bool IsRotateMode
    {
        get { return isRotateMode; }
        set { isRotateMode = value; }
    }

    public bool IsMagicBlockMode
    {
        get { return isMagicBlockMode; }
        set { isMagicBlockMode = value; }
    }

    public void TurnOn()
    {
        isRotateMode = false;
        isMagicBlockMode = false;
        UpdateList(null);
    }

    /// <summary>
    /// Each entry is a saved {type, rotation}; type NONE (37) is a slot already placed.
    /// </summary>
    public void TurnOnForSave(int[][] state)
    {
        isRotateMode = false;
        isMagicBlockMode = false;
        AbandonBlocks();

        for (int i = 0; i < state.Length; i++)
        {
            Block block = BMPool.GetItem<Block>("block", transform);
            block.Index = i;
            blocks.Add(block);

            if (state[i][0] != (int)BJConst.BLOCK_TYPE.NONE)
            {
                block.GenerateBlockFromData(BJHelper.CurrentMode, (BJConst.BLOCK_TYPE)state[i][0], (Block.ROTATION)state[i][1]);
                PutOnSlot(block, i);
            }
        }

        // Placed slots go back to the pool only now, so that no two slots share a block.
        foreach (Block block in blocks)
        {
            if (state[block.Index][0] == (int)BJConst.BLOCK_TYPE.NONE)
            {
                BMPool.Abandon(block.gameObject);
            }
        }
    }

    public void TurnOnForTutorial(int step)
    {
        isRotateMode = false;
        isMagicBlockMode = false;
        AbandonBlocks();

        int slot = SLOT_COUNT / 2;
        Block block = BMPool.GetItem<Block>("block", transform);
        block.Index = slot;
        block.GenerateBlock(BJHelper.CurrentMode, TUTORIAL_BLOCKS[step]);
        PutOnSlot(block, slot);
        blocks.Add(block);
    }

    /// <summary>
    /// Deals a new set: with no list, three T types at random; else one entry of the list, three
    /// types one a slot. The returned sequence brings the blocks in from the right.
    /// </summary>
    public Sequence UpdateList(byte[][] list)
    {
        AbandonBlocks();

        BJConst.BLOCK_TYPE[] types = new BJConst.BLOCK_TYPE[SLOT_COUNT];
        if (list == null)
        {
            for (int i = 0; i < SLOT_COUNT; i++)
            {
                types[i] = (BJConst.BLOCK_TYPE)BMTool.Rand(0, (int)BJConst.BLOCK_TYPE.R1_1);
            }
        }
        else
        {
            byte[] entry = list[BMTool.Rand(0, list.Length)];
            for (int i = 0; i < SLOT_COUNT; i++)
            {
                types[i] = (BJConst.BLOCK_TYPE)entry[i];
            }
        }

        int rewardSlot = AddRewardBlock(types);

        Sequence seq = new Sequence();
        for (int i = 0; i < SLOT_COUNT; i++)
        {
            Block block = BMPool.GetItem<Block>("block", transform);
            block.Index = i;
            block.GenerateBlock(BJHelper.CurrentMode, types[i]);
            if (i == rewardSlot)
            {
                block.ShinngQuestBlock();
            }
            PutOnSlot(block, i);
            blocks.Add(block);

            Vector3 slotPosition = block.transform.position;
            block.transform.position = slotPosition + Vector3.right * DEAL_DISTANCE;
            TweenParms parms = new TweenParms()
                .Prop("position", slotPosition)
                .Ease(EaseType.EaseOutCubic);
            seq.Insert(i * 0.05f, HOTween.To(block.transform, 0.3f, parms));
        }
        seq.Play();

        return seq;
    }

    public void StartIndicator()
    {
        foreach (Block block in Occupied())
        {
            block.AnimateIndicator();
        }
    }

    public void StopIndicator()
    {
        foreach (Block block in Occupied())
        {
            block.StopAnimationIndicator();
        }
    }

    public void StartIndicatorRing()
    {
        foreach (Block block in Occupied())
        {
            block.PlayIndicatorRing();
        }
    }

    public void DisableVideoButton()
    {
        foreach (Block block in blocks)
        {
            block.IsEnabledVideoButton = false;
        }
    }

    /// <summary>
    /// The rotate toggle's message: on starts rotate mode, off ends it and turns back the blocks
    /// turned since, so that only a placement in rotate mode uses a turn.
    /// </summary>
    private void OnToggleRotate(tk2dUIToggleButton button)
    {
        if (button.IsOn)
        {
            isRotateMode = true;
            foreach (Block block in Occupied())
            {
                rotationsAtRotateMode[block.Index] = block.Rotation;
                colorsAtRotateMode[block.Index] = block.Tiles[0].sprite.color;
            }
            StartIndicator();
            StartIndicatorRing();
            if (OnRotateMode != null)
            {
                OnRotateMode();
            }
        }
        else
        {
            isRotateMode = false;
            foreach (Block block in Occupied())
            {
                while (block.Rotation != rotationsAtRotateMode[block.Index])
                {
                    block.Rotate(b => { });
                }
                block.SetTilesColor(colorsAtRotateMode[block.Index]);
            }
            // After the turns: finishing a tap's turn early restarts the indicator.
            StopIndicator();
        }
    }

    /// <summary>
    /// While a quest reward is switched on, one set in four carries one of those reward blocks in
    /// a random slot. Returns that slot, or -1.
    /// </summary>
    private int AddRewardBlock(BJConst.BLOCK_TYPE[] types)
    {
        List<BJConst.BLOCK_TYPE> rewards = new List<BJConst.BLOCK_TYPE>();
        foreach (Quest quest in QuestManager.Quests)
        {
            BJQuest bjQuest = (BJQuest)quest;
            if (bjQuest.IsOnReward)
            {
                rewards.Add(bjQuest.RewardBlockType);
            }
        }

        if (rewards.Count == 0 || BMTool.Rand(0, 4) != 0)
        {
            return -1;
        }

        int slot = BMTool.Rand(0, SLOT_COUNT);
        types[slot] = rewards[BMTool.Rand(0, rewards.Count)];
        return slot;
    }

    private void PutOnSlot(Block block, int slot)
    {
        block.transform.position = slots[slot].position;
        block.transform.localRotation = Quaternion.identity;
        block.transform.localScale = BJConst.BLOCK_GEN_SIZE;
        block.SetEnableCollider(true);
    }

    /// <summary>
    /// Blocks still in the tray go back to the pool with their tiles; placed ones are there already.
    /// </summary>
    private void AbandonBlocks()
    {
        foreach (Block block in Occupied())
        {
            block.Abandon();
        }
        blocks.Clear();
    }

    private IEnumerable<Block> Occupied()
    {
        return blocks.FindAll(b => b.State == RECYCLE_STATE.OCCUPIED);
    }
}
