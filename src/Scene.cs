using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IHandlerBase
{
    void DoDataExchange();
}

public interface IGameScene
{
    void OnEnterScene(object param);
    void OnLeaveScene();
    void OnDidEnterScene();
}

public interface IPopupWnd : IHandlerBase
{
    void OnEnterPopup(object param);
    void OnLeavePopup();
}

/// <summary>
/// Scene and popup manager. Scenes and popups are built by name from the registered layouts; open
/// popups stack in z in front of the scene, each over a curtain that takes the taps meant for
/// what lies below it.
/// </summary>
public class Scene : SingletonMonoBehaviour<Scene>
{
    // Smaller world z is nearer: the first popup sits at POPUP_Z, each next one POPUP_GAP nearer,
    // and its curtain CURTAIN_OFFSET behind it. The lock curtain is in front of everything.
    const float POPUP_Z = -100f;
    const float POPUP_GAP = 20f;
    const float CURTAIN_OFFSET = 1f;
    const float LOCK_Z = -10000f;
    const float CURTAIN_SIZE = 10000f;

    static Dictionary<string, Func<GameObject>> layouts = new Dictionary<string, Func<GameObject>>();

    static GameObject currentScene;
    static IGameScene currentHandler;
    static Dictionary<string, GameObject> popups = new Dictionary<string, GameObject>();
    static Dictionary<string, Action<object>> callbacks = new Dictionary<string, Action<object>>();
    static List<string> openPopups = new List<string>();
    static GameObject lockCurtain;

    public static float SceneChangeTime = 0.5f;
    public static bool EnableAndroidEscapeEvent = false;

    static Scene()
    {
        EngineHost.OnReset += () =>
        {
            currentScene = null;
            currentHandler = null;
            popups.Clear();
            callbacks.Clear();
            openPopups.Clear();
            lockCurtain = null;
            SceneChangeTime = 0.5f;
            EnableAndroidEscapeEvent = false;
        };
    }

    public static string CurrentSceneName
    {
        get { return currentScene == null ? null : currentScene.name; }
    }

    public static GameObject CurrentScene
    {
        get { return currentScene; }
    }

    /// <summary>
    /// Names of the open popups, the top one last.
    /// </summary>
    public static IList<string> OpenPopups
    {
        get { return openPopups.AsReadOnly(); }
    }

    public static bool IsLocked
    {
        get { return lockCurtain != null && lockCurtain.activeSelf; }
    }

    public static Camera SceneCamera
    {
        get
        {
            Camera cam = currentScene == null ? null : currentScene.GetComponentInChildren<Camera>();
            return cam != null ? cam : Camera.main;
        }
    }

    public static void RegisterLayout(string name, Func<GameObject> build)
    {
        layouts[name] = build;
    }

    void Update()
    {
        if (EnableAndroidEscapeEvent && Input.GetKeyDown(KeyCode.Escape))
        {
            GameObject target = openPopups.Count > 0 ? popups[openPopups[openPopups.Count - 1]] : currentScene;
            if (target != null)
            {
                target.SendMessage("OnEscape");
            }
        }
    }

    public static void ChangeTo(string name, object param = null)
    {
        if (currentHandler != null)
        {
            currentHandler.OnLeaveScene();
        }
        if (currentScene != null)
        {
            Destroy(currentScene);
        }

        // Popups are built again for the new scene.
        foreach (GameObject popup in popups.Values)
        {
            if (popup != null)
            {
                Destroy(popup);
            }
        }
        popups.Clear();
        callbacks.Clear();
        openPopups.Clear();

        currentScene = layouts[name]();
        currentScene.name = name;
        currentScene.SetActive(true);
        currentHandler = FindHandler<IGameScene>(currentScene);
        currentHandler.OnEnterScene(param);

        Instance.StartCoroutine(CoDidEnterScene(currentHandler));
    }

    static IEnumerator CoDidEnterScene(IGameScene handler)
    {
        // Read after OnEnterScene, so the handler may change it for this entry.
        yield return new WaitForSeconds(SceneChangeTime);

        if (handler == currentHandler)
        {
            handler.OnDidEnterScene();
        }
    }

    public static void ShowPopup(string name, object param = null, Action<object> callback = null)
    {
        if (openPopups.Contains(name))
        {
            return;
        }

        GameObject popup;
        if (!popups.TryGetValue(name, out popup) || popup == null)
        {
            popup = layouts[name]();
            popup.name = name;

            GameObject curtain = MakeCurtain("Curtain");
            curtain.transform.SetParent(popup.transform, false);
            curtain.transform.localPosition = new Vector3(0f, 0f, CURTAIN_OFFSET);

            popups[name] = popup;
        }

        float z = POPUP_Z;
        if (openPopups.Count > 0)
        {
            z = popups[openPopups[openPopups.Count - 1]].transform.position.z - POPUP_GAP;
        }
        Vector3 pos = popup.transform.position;
        popup.transform.position = new Vector3(pos.x, pos.y, z);

        openPopups.Add(name);
        callbacks[name] = callback;

        popup.SetActive(true);
        FindHandler<IPopupWnd>(popup).OnEnterPopup(param);
    }

    public static void ClosePopup(string name, object result = null)
    {
        if (!openPopups.Contains(name))
        {
            return;
        }

        GameObject popup = popups[name];
        Action<object> callback = callbacks[name];
        openPopups.Remove(name);
        callbacks.Remove(name);

        FindHandler<IPopupWnd>(popup).OnLeavePopup();
        popup.SetActive(false);

        if (callback != null)
        {
            callback(result);
        }
    }

    public static bool IsPopupOpen()
    {
        return openPopups.Count > 0;
    }

    public static void Lock()
    {
        Lock(false, string.Empty);
    }

    public static void Lock(string text)
    {
        Lock(true, text);
    }

    /// <summary>
    /// Locks are not counted: one Unlock lifts any number of Lock calls.
    /// </summary>
    public static void Lock(bool showText, string text)
    {
        if (lockCurtain == null)
        {
            lockCurtain = MakeCurtain("Lock");
            lockCurtain.transform.position = new Vector3(0f, 0f, LOCK_Z);
            lockCurtain.AddComponent<TextMesh>();
        }

        lockCurtain.GetComponent<TextMesh>().text = showText ? text : string.Empty;
        lockCurtain.SetActive(true);
    }

    public static void Unlock()
    {
        if (lockCurtain != null)
        {
            lockCurtain.SetActive(false);
        }
    }

    /// <summary>
    /// Sends the message to the live T's object.
    /// </summary>
    public static void SendMessage<T>(string method, object arg) where T : MonoBehaviour
    {
        T target = FindObjectOfType<T>();
        if (target != null)
        {
            target.gameObject.SendMessage(method, arg);
        }
    }

    public static Bounds GetBound(GameObject go)
    {
        return GetRenderBound(go);
    }

    /// <summary>
    /// The bounds of the renderers of the object and its children; an empty box at the object's
    /// position when there is none.
    /// </summary>
    public static Bounds GetRenderBound(GameObject go)
    {
        Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0)
        {
            return new Bounds(go.transform.position, Vector3.zero);
        }

        Bounds bounds = renderers[0].bounds;
        for (int i = 1; i < renderers.Length; i++)
        {
            bounds.Encapsulate(renderers[i].bounds);
        }
        return bounds;
    }

    /// <summary>
    /// The camera inside the object's root, else the main camera.
    /// </summary>
    public static Camera FindCameraForObject(GameObject go)
    {
        Camera cam = go.transform.root.GetComponentInChildren<Camera>();
        return cam != null ? cam : Camera.main;
    }

    static GameObject MakeCurtain(string name)
    {
        GameObject curtain = new GameObject(name);
        BoxCollider box = curtain.AddComponent<BoxCollider>();
        box.size = new Vector3(CURTAIN_SIZE, CURTAIN_SIZE, 0.1f);
        return curtain;
    }

    static T FindHandler<T>(GameObject root) where T : class
    {
        foreach (MonoBehaviour behaviour in root.GetComponents<MonoBehaviour>())
        {
            T handler = behaviour as T;
            if (handler != null)
            {
                return handler;
            }
        }
        return null;
    }
}
