/*
 * Copies saved game state from gameData's record into a new InstantSave object once, then
 * serializes it through SaveInstantData. The "InstantSaveMigration" preference is the one-time
 * guard: once it exists, later calls do nothing. Arrays are copied element by element, so the new
 * save holds its own arrays, and null arrays stay null.
 */
using UnityEngine;

public static class DataMigration
{
    public static void InstantSaveMigration()
    {
        // The flag is written before the copy runs, so the copy is attempted at most once even if
        // it fails.
        if(!PlayerPrefs.HasKey("InstantSaveMigration"))
        {
            PlayerPrefs.SetString("InstantSaveMigration", "true");
            SetInstantSave();
        }
    }

    private static void SetInstantSave()
    {
        // Replaces any existing instantSaveData on the root with a new object before filling it.
        DataContainer<Data.Root>.Data.instantSaveData = new Data.InstantSave();
        var data = DataContainer<Data.Root>.Data.gameData.record;
        DataContainer<Data.Root>.Data.instantSaveData.enableSound = data.enableSound;
        DataContainer<Data.Root>.Data.instantSaveData.saveCurrentScore = data.saveCurrentScore;
        if (data.saveBoardSize == null)
            DataContainer<Data.Root>.Data.instantSaveData.saveBoardSize = null;
        else
        {
            var boardSize = new int[data.saveBoardSize.Length];
            for (var i = 0; i < data.saveBoardSize.Length; i++)
                boardSize[i] = data.saveBoardSize[i];
            DataContainer<Data.Root>.Data.instantSaveData.saveBoardSize = boardSize;
        }
        if (data.saveBoardState == null)
            DataContainer<Data.Root>.Data.instantSaveData.saveBoardState = null;
        else
        {
            // For a jagged array, GetLength(0) equals Length. Each row is allocated at its own
            // length, so rows of 8 and 3 stay 8 and 3 in the copy.
            var boardState = new int[data.saveBoardState.GetLength(0)][];
            for (var i = 0; i < data.saveBoardState.GetLength(0); i++)
            {
                boardState[i] = new int[data.saveBoardState[i].Length];
                for (var j = 0; j < data.saveBoardState[i].Length; j++)
                    boardState[i][j] = data.saveBoardState[i][j];
            }
            DataContainer<Data.Root>.Data.instantSaveData.saveBoardState = boardState;
        }
        if (data.saveBlockManagerState == null)
            DataContainer<Data.Root>.Data.instantSaveData.saveBlockManagerState = null;
        else
        {
            var blockManagerState = new int[data.saveBlockManagerState.GetLength(0)][];
            for (var i = 0; i < data.saveBlockManagerState.GetLength(0); i++)
            {
                blockManagerState[i] = new int[data.saveBlockManagerState[i].Length];
                for (var j = 0; j < data.saveBlockManagerState[i].Length; j++)
                    blockManagerState[i][j] = data.saveBlockManagerState[i][j];
            }
            DataContainer<Data.Root>.Data.instantSaveData.saveBlockManagerState = blockManagerState;
        }
        DataContainer<Data.Root>.Data.instantSaveData.saveDrawedBlockCount = data.saveDrawedBlockCount;
        DataContainer<Data.Root>.Data.instantSaveData.savePlayedSec = data.savePlayedSec;
        DataContainer<Data.Root>.Data.instantSaveData.saveLastSeed = data.saveLastSeed;
        DataContainer<Data.Root>.Data.instantSaveData.savefirstSeed = data.savefirstSeed;
        DataContainer<Data.Root>.Data.instantSaveData.saveMinLevelRange = data.saveMinLevelRange;

        // Writes out the filled object; the source record is not changed.
        SaveInstantData.SerializeGame(DataContainer<Data.Root>.Data.instantSaveData);
    }    
}
