using System.IO;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;

namespace Data
{
    public class Root
    {
        public GameData gameData;
        public InstantSave instantSaveData = new InstantSave();
    }

    public class GameData
    {
        /// <summary>
        /// One entry a tile, row by row from the bottom, as Board.GenerateBoardFromData reads it.
        /// </summary>
        public string[] board;

        // An entry is three block types, dealt as one set.
        public byte[][] difficulty_easy;
        public byte[][] difficulty_normal;
        public byte[][] difficulty_hard;
        public byte[][] difficulty_special;

        public Record record = new Record();

        // An older version kept the record in PlayerPrefs; without that key it stays the empty one.
        [OnDeserialized]
        void ReadRecord(StreamingContext context)
        {
            if (PlayerPrefs.HasKey("Data.Record"))
            {
                record = JsonConvert.DeserializeObject<Record>(PlayerPrefs.GetString("Data.Record"));
            }
        }
    }

    /// <summary>
    /// The old save that DataMigration copies into the instant save; a new one holds no game.
    /// </summary>
    public class Record
    {
        public bool enableSound;
        public int saveCurrentScore = -1;
        public int[] saveBoardSize;
        public int[][] saveBoardState;
        public int[][] saveBlockManagerState;
        public int saveDrawedBlockCount = -1;
        public int savePlayedSec = -1;
        public int saveLastSeed;
        public int savefirstSeed;
        public int saveMinLevelRange;
    }

    /// <summary>
    /// The running game's save: the record's fields and the play counters. A new one means "no saved
    /// game": the -1 values and null arrays are what PlaySceneHandler.HasSavedGame reads.
    /// </summary>
    public class InstantSave : Record
    {
        const int TAG = 0x53494A42;
        const int VERSION = 1;

        public int starCount;
        public int setNumber;
        public int occupied;
        public int rotateCount;
        public int placedBlockCount;
        public bool didContinued;

        public void SaveTo(BinaryWriter writer)
        {
            writer.Write(TAG);
            writer.Write(VERSION);

            writer.Write(enableSound);
            writer.Write(saveCurrentScore);
            WriteArray(writer, saveBoardSize);
            WriteArrays(writer, saveBoardState);
            WriteArrays(writer, saveBlockManagerState);
            writer.Write(saveDrawedBlockCount);
            writer.Write(savePlayedSec);
            writer.Write(saveLastSeed);
            writer.Write(savefirstSeed);
            writer.Write(saveMinLevelRange);

            writer.Write(starCount);
            writer.Write(setNumber);
            writer.Write(occupied);
            writer.Write(rotateCount);
            writer.Write(placedBlockCount);
            writer.Write(didContinued);
        }

        /// <summary>
        /// False for a stream that is not a save of this version or ends early; the fields read
        /// before the end keep their values.
        /// </summary>
        public bool LoadFrom(BinaryReader reader)
        {
            try
            {
                if (reader.ReadInt32() != TAG || reader.ReadInt32() != VERSION)
                {
                    return false;
                }

                enableSound = reader.ReadBoolean();
                saveCurrentScore = reader.ReadInt32();
                saveBoardSize = ReadArray(reader);
                saveBoardState = ReadArrays(reader);
                saveBlockManagerState = ReadArrays(reader);
                saveDrawedBlockCount = reader.ReadInt32();
                savePlayedSec = reader.ReadInt32();
                saveLastSeed = reader.ReadInt32();
                savefirstSeed = reader.ReadInt32();
                saveMinLevelRange = reader.ReadInt32();

                starCount = reader.ReadInt32();
                setNumber = reader.ReadInt32();
                occupied = reader.ReadInt32();
                rotateCount = reader.ReadInt32();
                placedBlockCount = reader.ReadInt32();
                didContinued = reader.ReadBoolean();
            }
            catch (EndOfStreamException)
            {
                return false;
            }
            return true;
        }

        // A null array is written as the length -1.
        static void WriteArray(BinaryWriter writer, int[] values)
        {
            if (values == null)
            {
                writer.Write(-1);
                return;
            }

            writer.Write(values.Length);
            foreach (int value in values)
            {
                writer.Write(value);
            }
        }

        static void WriteArrays(BinaryWriter writer, int[][] rows)
        {
            if (rows == null)
            {
                writer.Write(-1);
                return;
            }

            writer.Write(rows.Length);
            foreach (int[] row in rows)
            {
                WriteArray(writer, row);
            }
        }

        static int[] ReadArray(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            if (length < 0)
            {
                return null;
            }

            int[] values = new int[length];
            for (int i = 0; i < length; i++)
            {
                values[i] = reader.ReadInt32();
            }
            return values;
        }

        static int[][] ReadArrays(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            if (length < 0)
            {
                return null;
            }

            int[][] rows = new int[length][];
            for (int i = 0; i < length; i++)
            {
                rows[i] = ReadArray(reader);
            }
            return rows;
        }
    }
}
