/*
 * Saves and loads the current game as a Base64 string of its binary form in PlayerPrefs. The
 * history variant also shifts older saves back through three numbered slots, which
 * DeserializePreviousMove reads back by index. A missing key or a save that fails to load gives a
 * new InstantSave in place of the stored data.
 */
using UnityEngine;
using Data;
using System;
using System.IO;

public class SaveInstantData {

    public static void SerializeGame(Data.InstantSave data)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                data.SaveTo(bw);
            }

            ms.Flush();

            PlayerPrefs.SetString("BlockJam_Save", Convert.ToBase64String(ms.ToArray()));
        }
    }

    public static void SerializeGameForHistory(Data.InstantSave data)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                data.SaveTo(bw);
            }

            ms.Flush();

            // Slots move back oldest first, so nothing is overwritten before it is copied: slot 1
            // goes to 2, slot 0 to 1, the current save to 0, and only then is the new save
            // written.
            PlayerPrefs.SetString("BlockJam_Save_Previous_2", PlayerPrefs.GetString("BlockJam_Save_Previous_1"));
            PlayerPrefs.SetString("BlockJam_Save_Previous_1", PlayerPrefs.GetString("BlockJam_Save_Previous_0"));
            PlayerPrefs.SetString("BlockJam_Save_Previous_0", PlayerPrefs.GetString("BlockJam_Save"));
            PlayerPrefs.SetString("BlockJam_Save", Convert.ToBase64String(ms.ToArray()));
        }
    }

    public static Data.InstantSave DeserializeGame()
    {
        if (!PlayerPrefs.HasKey("BlockJam_Save"))
        {
            return new Data.InstantSave();
        }

        string base64String = PlayerPrefs.GetString("BlockJam_Save");

        using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64String)))
        {
            using (BinaryReader br = new BinaryReader(ms))
            {
                InstantSave data = new InstantSave();
                if (data.LoadFrom(br))
                {
                    return data;
                }

                // A save that fails to load is thrown away for a fresh game.
                return new InstantSave();
            }
        }
    }

    public static Data.InstantSave DeserializePreviousMove(int index)
    {
        // Indexes 0 to 2 are the ones SerializeGameForHistory fills, 0 being the newest earlier
        // save.
        string saveKey = string.Format("BlockJam_Save_Previous_{0}", index.ToString());

        if (!PlayerPrefs.HasKey(saveKey))
        {
            return new Data.InstantSave();
        }

        string base64String = PlayerPrefs.GetString(saveKey);

        using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64String)))
        {
            using (BinaryReader br = new BinaryReader(ms))
            {
                InstantSave data = new InstantSave();
                if (data.LoadFrom(br))
                {
                    return data;
                }

                return new InstantSave();
            }
        }
    }
}
