using System.Reflection;
using UnityEngine;

/// <summary>
/// The builders the layouts share. A layout is made of plain objects, the components its handlers
/// look up, and buttons and toggles that send a method by name; every sprite is blank.
/// </summary>
public static class Layout
{
    const float BUTTON_WIDTH = 2.4f;
    const float BUTTON_HEIGHT = 1f;

    /// <summary>
    /// Built inactive, so that Awake and OnEnable run only once the fields are set.
    /// </summary>
    public static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    public static GameObject Child(GameObject parent, string name, float x = 0f, float y = 0f, float z = 0f)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// A child holding one component: a sprite, a label (TextMesh or TextMeshPro), a particle system.
    /// </summary>
    public static T Child<T>(GameObject parent, string name, float x = 0f, float y = 0f, float z = 0f) where T : Component
    {
        return Child(parent, name, x, y, z).AddComponent<T>();
    }

    /// <summary>
    /// A child that starts hidden.
    /// </summary>
    public static T Hidden<T>(GameObject parent, string name, float x = 0f, float y = 0f, float z = 0f) where T : Component
    {
        T component = Child<T>(parent, name, x, y, z);
        component.gameObject.SetActive(false);
        return component;
    }

    public static GameObject Hidden(GameObject parent, string name, float x = 0f, float y = 0f, float z = 0f)
    {
        GameObject go = Child(parent, name, x, y, z);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// A tap on its box sends the method to the target. It is named after the method (Resume for
    /// OnClickResume) unless a name is given.
    /// </summary>
    public static GameObject Button(GameObject parent, GameObject target, string method, float x, float y, string name = null, float width = BUTTON_WIDTH)
    {
        tk2dUIItem item = Item<tk2dUIItem>(parent, target, name ?? method.Replace("OnClick", string.Empty), x, y, width);
        item.SendMessageOnClickMethodName = method;
        return item.gameObject;
    }

    /// <summary>
    /// A tap flips it and sends the method to the target; named after the method (BGM for OnToggleBGM).
    /// </summary>
    public static tk2dUIToggleButton Toggle(GameObject parent, GameObject target, string method, float x, float y)
    {
        tk2dUIToggleButton toggle = Item<tk2dUIToggleButton>(parent, target, method.Replace("OnToggle", string.Empty), x, y, BUTTON_WIDTH);
        toggle.SendMessageOnToggleMethodName = method;
        return toggle;
    }

    static T Item<T>(GameObject parent, GameObject target, string name, float x, float y, float width) where T : tk2dUIItem
    {
        GameObject go = Child(parent, name, x, y, -0.5f);
        go.AddComponent<BoxCollider>().size = new Vector3(width, BUTTON_HEIGHT, 0.1f);
        T item = go.AddComponent<T>();
        item.sendMessageTarget = target;
        return item;
    }

    /// <summary>
    /// Sets an inspector field by name, private ones too.
    /// </summary>
    public static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// A popup's or the play scene's root with its handler, the scene camera and its own curtain object.
    /// </summary>
    public static T Popup<T>(string name) where T : MonoBehaviour
    {
        GameObject root = Root(name);
        T handler = root.AddComponent<T>();
        Set(handler, "cam", Camera.main);
        Set(handler, "curtain", Child(root, "dim", 0f, 0f, 0.5f));
        return handler;
    }

    /// <summary>
    /// The quest banner button of the pause and result popups, its collider off until it has slid in.
    /// </summary>
    public static QuestBannerButton QuestBanner(GameObject parent, GameObject target)
    {
        GameObject go = Button(parent, target, "OnClickQuestBanner", 0f, 0f, null, 6f);
        QuestBannerButton banner = go.AddComponent<QuestBannerButton>();
        Set(banner, "newBadge", Child<tk2dSprite>(go, "newBadge", 2.6f, 0.3f, -0.3f));
        Set(banner, "newMark", Child<tk2dSprite>(go, "newMark", -1.4f, 0.6f, -0.3f));
        return banner;
    }
}
