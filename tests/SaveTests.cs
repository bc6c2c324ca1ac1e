using System.IO;
using System.Linq;
using BMCommon;
using Data;
using Newtonsoft.Json;
using Xunit;

public class SaveTests
{
    static byte[] Bytes(InstantSave save)
    {
        MemoryStream ms = new MemoryStream();
        using (BinaryWriter writer = new BinaryWriter(ms))
        {
            save.SaveTo(writer);
        }
        return ms.ToArray();
    }

    static bool Load(InstantSave save, byte[] bytes)
    {
        return save.LoadFrom(new BinaryReader(new MemoryStream(bytes)));
    }

    [Fact]
    public void InstantSaveRoundTripsAndRefusesShortOrForeignStreams()
    {
        InstantSave full = new InstantSave
        {
            enableSound = true, saveCurrentScore = 1234, saveBoardSize = new[] { 8, 8 },
            saveBoardState = new[] { new[] { 1, 3, 1, 0 }, new[] { 2, 0, 0, 0 } },
            saveBlockManagerState = new[] { new[] { 5, 0 }, null, new int[0] },
            saveDrawedBlockCount = 7, savePlayedSec = 95, saveLastSeed = -99, savefirstSeed = 63999, saveMinLevelRange = 2,
            starCount = 4, setNumber = 3, occupied = 17, rotateCount = 1, placedBlockCount = 8, didContinued = true
        };
        foreach (InstantSave save in new[] { full, new InstantSave() })
        {
            InstantSave loaded = new InstantSave { saveBoardSize = new[] { 1 }, saveCurrentScore = 5 };
            Assert.True(Load(loaded, Bytes(save)));
            Assert.Equal(JsonConvert.SerializeObject(save), JsonConvert.SerializeObject(loaded));
        }

        byte[] bytes = Bytes(full);
        byte[] foreignTag = (byte[])bytes.Clone();
        foreignTag[0] ^= 1;
        byte[] otherVersion = (byte[])bytes.Clone();
        otherVersion[4] = 2;
        foreach (byte[] wrong in new[] { foreignTag, otherVersion, bytes.Take(bytes.Length - 1).ToArray(), new byte[0] })
        {
            Assert.False(Load(new InstantSave(), wrong));
        }
    }

    [Fact]
    public void SavedGameIsReadBackAndTheHistoryKeepsThePreviousThreeMoves()
    {
        Host.Boot();
        Assert.Equal(-1, SaveInstantData.DeserializeGame().saveCurrentScore);

        for (int score = 1; score <= 5; score++)
        {
            SaveInstantData.SerializeGameForHistory(new InstantSave { saveCurrentScore = score });
            if (score == 1)
            {
                // Before a second move there is no earlier one to go back to.
                Assert.Equal(-1, SaveInstantData.DeserializePreviousMove(0).saveCurrentScore);
            }
        }
        Assert.Equal(5, SaveInstantData.DeserializeGame().saveCurrentScore);
        Assert.Equal(new[] { 4, 3, 2 }, Enumerable.Range(0, 3).Select(i => SaveInstantData.DeserializePreviousMove(i).saveCurrentScore));

        SaveInstantData.SerializeGame(new InstantSave { saveCurrentScore = 6 });
        Assert.Equal(6, SaveInstantData.DeserializeGame().saveCurrentScore);
        Assert.Equal(4, SaveInstantData.DeserializePreviousMove(0).saveCurrentScore);

        // A save that ends early gives a fresh game, not the part read.
        byte[] cut = Bytes(new InstantSave { saveCurrentScore = 7 });
        UnityEngine.PlayerPrefs.SetString("BlockJam_Save", System.Convert.ToBase64String(cut, 0, cut.Length - 1));
        Assert.Equal(-1, SaveInstantData.DeserializeGame().saveCurrentScore);
    }

    [Fact]
    public void MigrationCopiesTheOldRecordOnlyOnce()
    {
        string prefs = Host.Boot();
        Data.Record record = DataContainer<Root>.Data.gameData.record;
        record.enableSound = true;
        record.saveCurrentScore = 120;
        record.saveBoardSize = new[] { 8, 8 };
        record.saveBoardState = new[] { new[] { 1, 3, 1, 0 }, new[] { 1, 0, 0, 0, 5 } };
        record.saveDrawedBlockCount = 6;
        record.savePlayedSec = 42;
        record.saveLastSeed = 7;
        record.savefirstSeed = 9;
        record.saveMinLevelRange = 2;

        DataMigration.InstantSaveMigration();

        InstantSave copy = DataContainer<Root>.Data.instantSaveData;
        Assert.NotSame(record.saveBoardState[1], copy.saveBoardState[1]);
        foreach (InstantSave save in new[] { copy, SaveInstantData.DeserializeGame() })
        {
            Assert.True(save.enableSound);
            Assert.Equal(new[] { 120, 6, 42, 7, 9, 2 }, new[] { save.saveCurrentScore, save.saveDrawedBlockCount, save.savePlayedSec, save.saveLastSeed, save.savefirstSeed, save.saveMinLevelRange });
            Assert.Equal(record.saveBoardSize, save.saveBoardSize);
            Assert.Equal(record.saveBoardState, save.saveBoardState);
            Assert.Null(save.saveBlockManagerState);
        }

        // The next start finds the marker and leaves the instant save alone.
        Host.Boot(prefs);
        DataContainer<Root>.Data.gameData.record.saveCurrentScore = 999;
        DataMigration.InstantSaveMigration();
        Assert.Equal(120, SaveInstantData.DeserializeGame().saveCurrentScore);
    }

    [Fact]
    public void RestoredSeedContinuesTheSameSequence()
    {
        BMTool.Seed = 4242;
        int[] straight = Enumerable.Range(0, 8).Select(i => BMTool.Rand(0, 18)).ToArray();
        Assert.All(straight, value => Assert.InRange(value, 0, 17));
        Assert.True(straight.Distinct().Count() > 1);

        BMTool.Seed = 4242;
        for (int i = 0; i < 4; i++)
        {
            BMTool.Rand(0, 18);
        }
        int saved = BMTool.Seed;
        BMTool.Rand(0, 18);
        BMTool.Seed = saved;
        Assert.Equal(straight.Skip(4), Enumerable.Range(0, 4).Select(i => BMTool.Rand(0, 18)));
    }
}
