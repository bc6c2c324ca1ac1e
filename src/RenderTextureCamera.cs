using UnityEngine;

/// <summary>
/// Builds the texture its camera sees, of the screen's size. Nothing here renders pixels, so the
/// texture stays blank.
/// </summary>
public class RenderTextureCamera : MonoBehaviour
{
    public Texture2D BuildTexture2D()
    {
        return new Texture2D(Screen.width, Screen.height);
    }
}
