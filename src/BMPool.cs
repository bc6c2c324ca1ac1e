using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of objects built by name from the prefab builders the layouts register. An abandoned
/// item is kept, inactive, and handed out again for the same name.
/// </summary>
public static class BMPool
{
    private static Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
    private static Dictionary<string, List<GameObject>> abandoned = new Dictionary<string, List<GameObject>>();
    private static Dictionary<GameObject, string> itemNames = new Dictionary<GameObject, string>();

    static BMPool()
    {
        // Boot destroys every object, so nothing kept here survives it.
        EngineHost.OnReset += Reset;
    }

    public static void RegisterPrefab(string name, Func<GameObject> build)
    {
        prefabs[name] = build;
    }

    public static T GetItem<T>(string name, Transform parent = null) where T : Component
    {
        return GetItem(name, parent).GetComponent<T>();
    }

    public static GameObject GetItem(string name, Transform parent)
    {
        GameObject item = null;
        List<GameObject> list;
        if (abandoned.TryGetValue(name, out list))
        {
            // Items destroyed with their parent since they were abandoned are dropped.
            while (item == null && list.Count > 0)
            {
                item = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
            }
        }

        if (item == null)
        {
            item = prefabs[name]();
            itemNames[item] = name;
        }

        item.transform.SetParent(parent, false);

        BMRecycler recycler = item.GetComponent<BMRecycler>();
        if (recycler != null)
        {
            recycler.State = RECYCLE_STATE.OCCUPIED;
        }
        item.SetActive(true);
        return item;
    }

    public static void Abandon(GameObject item)
    {
        BMRecycler recycler = item.GetComponent<BMRecycler>();
        if (recycler != null)
        {
            recycler.State = RECYCLE_STATE.ABANDONED;
        }
        item.SetActive(false);

        string name;
        if (!itemNames.TryGetValue(item, out name))
        {
            return;
        }
        List<GameObject> list;
        if (!abandoned.TryGetValue(name, out list))
        {
            list = new List<GameObject>();
            abandoned[name] = list;
        }
        // A second Abandon of the same item (two closing tweens) must not hand it out twice.
        if (!list.Contains(item))
        {
            list.Add(item);
        }
    }

    private static void Reset()
    {
        abandoned.Clear();
        itemNames.Clear();
    }
}
