// Stand-in for the 2-D toolkit's camera, mask and scroll area (tk2dCamera, tk2dUIMask, tk2dUIScrollableArea).
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
}

public class tk2dUIMask : MonoBehaviour
{
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    public GameObject contentContainer;
    float scrollValue;
    float contentLength;
    float visibleAreaLength;

    public float Value
    {
        get { return scrollValue; }
        set
        {
            scrollValue = Mathf.Clamp01(value);
            Scroll();
        }
    }

    public float ContentLength
    {
        get { return contentLength; }
        set
        {
            contentLength = value;
            Scroll();
        }
    }

    public float VisibleAreaLength
    {
        get { return visibleAreaLength; }
        set
        {
            visibleAreaLength = value;
            Scroll();
        }
    }

    /// <summary>
    /// Moves the content container up by Value times the length of content that does not fit.
    /// </summary>
    void Scroll()
    {
        if (contentContainer != null)
        {
            Vector3 position = contentContainer.transform.localPosition;
            position.y = scrollValue * Mathf.Max(0f, contentLength - visibleAreaLength);
            contentContainer.transform.localPosition = position;
        }
    }
}
