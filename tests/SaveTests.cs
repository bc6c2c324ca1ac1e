/*
 * Checks that an InstantSave written through a BinaryWriter reads back into an equal object, and
 * that LoadFrom returns false for altered, truncated or empty input. Equality is judged by
 * comparing the JSON serializations of the written and the loaded objects.
 */
using System.IO;
using System.Linq;
using Data;
using Newtonsoft.Json;
using Xunit;

public class SaveTests
{
    static byte[] Bytes(InstantSave save)
    {
        MemoryStream ms = new MemoryStream();
        // Disposing the writer flushes it before ToArray, and MemoryStream.ToArray still works
        // after the stream is closed.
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
            // The target starts with non-default fields, so a load that skipped a field would
            // leave a stale value behind and fail the JSON comparison.
            InstantSave loaded = new InstantSave { saveBoardSize = new[] { 1 }, saveCurrentScore = 5 };
            Assert.True(Load(loaded, Bytes(save)));
            Assert.Equal(JsonConvert.SerializeObject(save), JsonConvert.SerializeObject(loaded));
        }

        byte[] bytes = Bytes(full);
        byte[] foreignTag = (byte[])bytes.Clone();
        // Each altered copy differs from a valid stream in one byte only, which tests that
        // LoadFrom checks those positions.
        foreignTag[0] ^= 1;
        byte[] otherVersion = (byte[])bytes.Clone();
        otherVersion[4] = 2;
        // Dropping the last byte and passing an empty array test streams that end early.
        foreach (byte[] wrong in new[] { foreignTag, otherVersion, bytes.Take(bytes.Length - 1).ToArray(), new byte[0] })
        {
            Assert.False(Load(new InstantSave(), wrong));
        }
    }
}
