// Stand-in for the store and billing services (PriveLio.Store.UncleBill, PriveLio.Context.UncleBill, ShopItem, PlatformContext): nothing is paid, so nothing is bought or restored.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriveLio.Store
{
    public static class UncleBill
    {
        /// <summary>
        /// No purchase ever goes through, so the player never owns the ad-free item.
        /// </summary>
        public static bool IsRich
        {
            get { return false; }
        }

        public static void AskForBuy(string priceId, bool consumable, Action<bool> callback)
        {
            EngineHost.Log("store: " + priceId + " not bought, no payment");
            callback(false);
        }

        public static void RestoreAllPurchases(Action<List<string>> callback)
        {
            EngineHost.Log("store: no purchases to restore");
            callback(null);
        }

        public static void OpenStore(string appId, bool review)
        {
            EngineHost.Log(string.Format("store: open {0} page of {1}", review ? "review" : "store", appId ?? PriveLio.Context.BMPlatform.appID));
        }
    }
}

namespace PriveLio.Context
{
    public static class UncleBill
    {
        public static PlatformContext.StoreType storeType = PlatformContext.StoreType.GoogleStore;

        static readonly List<ShopItem> items = new List<ShopItem>
        {
            new ShopItem("adfree", false, new ShopItem.Package("adfree", 1))
        };

        public static ShopItem GetShopItemByID(string id)
        {
            return items.Find(item => item.id == id);
        }
    }
}

public static class PlatformContext
{
    public enum StoreType
    {
        GoogleStore
    }
}

public class ShopItem
{
    public string id;
    public bool consumable;
    public List<Package> rewards;

    public ShopItem(string itemId, bool isConsumable, params Package[] itemRewards)
    {
        id = itemId;
        consumable = isConsumable;
        rewards = new List<Package>(itemRewards);
    }

    /// <summary>
    /// The store sells each item under its own id.
    /// </summary>
    public string GetPriceID()
    {
        return id;
    }

    public class Package
    {
        public string itemId;
        public int count;

        public Package(string id, int itemCount)
        {
            itemId = id;
            count = itemCount;
        }
    }
}
