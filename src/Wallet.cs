using System;
using UnityEngine;

namespace PriveLio
{
    public class InventoryItem
    {
        public string id;

        public InventoryItem(string _id)
        {
            id = _id;
        }
    }

    /// <summary>
    /// Item counts kept in PlayerPrefs, one key an item.
    /// </summary>
    public static class Wallet
    {
        const string KEY_PREFIX = "Wallet.";

        /// <summary>
        /// Called with the item and its new count after every gain.
        /// </summary>
        public static Action<InventoryItem, int> itemChangedCallback;

        public static int GetItemCount(string id)
        {
            return PlayerPrefs.GetInt(KEY_PREFIX + id, 0);
        }

        public static void Gain(string id, int count, string reason)
        {
            int total = GetItemCount(id) + count;
            PlayerPrefs.SetInt(KEY_PREFIX + id, total);

            if (itemChangedCallback != null)
            {
                itemChangedCallback(new InventoryItem(id), total);
            }
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }
    }
}
