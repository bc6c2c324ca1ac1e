// Stand-in for the 2-D toolkit's camera, mask and scroll area (tk2dCamera, tk2dUIMask, tk2dUIScrollableArea).
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
}

public class tk2dUIMask : MonoBehaviour
{
}

/// <summary>
/// Keeps the scroll and the lengths the game sets; the content is never moved, since the game only
/// scrolls back to the top.
/// </summary>
public class tk2dUIScrollableArea : MonoBehaviour
{
    public GameObject contentContainer;
    public float Value;
    public float ContentLength;
    public float VisibleAreaLength;
}
