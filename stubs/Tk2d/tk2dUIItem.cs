// Stand-in for the 2-D toolkit's touch items (tk2dUIItem, tk2dUIToggleButton, tk2dUIManager): a tap sends a method by name to a target.
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName = string.Empty;

    // The engine sends it only to the active object the press began on.
    void OnMouseUp()
    {
        if (tk2dUIManager.TakesTaps(gameObject))
        {
            Click();
        }
    }

    internal virtual void Click()
    {
        tk2dUIManager.Send(sendMessageTarget, SendMessageOnClickMethodName, this);
    }
}

/// <summary>
/// A tap flips IsOn, then sends the toggle method to the target.
/// </summary>
public class tk2dUIToggleButton : tk2dUIItem
{
    public bool IsOn;
    public string SendMessageOnToggleMethodName = string.Empty;

    internal override void Click()
    {
        IsOn = !IsOn;
        tk2dUIManager.Send(sendMessageTarget, SendMessageOnToggleMethodName, this);
    }
}

public class tk2dUIManager
{
    public static readonly tk2dUIManager Instance = new tk2dUIManager();

    /// <summary>
    /// The nearest item whose enabled collider holds the point, by the engine's own mouse hit rule.
    /// </summary>
    public tk2dUIItem RaycastForUIItem(Vector2 screenPos)
    {
        GameObject hit = EngineHost.HitTest(screenPos, go => go.GetComponent<tk2dUIItem>() != null);
        return hit != null ? hit.GetComponent<tk2dUIItem>() : null;
    }

    internal static bool TakesTaps(GameObject go)
    {
        BoxCollider box = go.GetComponent<BoxCollider>();
        return box != null && box.enabled;
    }

    /// <summary>
    /// Sends the method to the target's behaviours, with the sender where the method takes one argument.
    /// </summary>
    internal static void Send(GameObject target, string methodName, object sender)
    {
        if (target != null && !string.IsNullOrEmpty(methodName))
        {
            target.SendMessage(methodName, sender);
        }
    }
}
