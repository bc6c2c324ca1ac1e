using UnityEngine;

/// <summary>
/// Moves its object down from where it was placed by the height of the ad banner at the top of
/// the screen.
/// </summary>
public class BannerAnchor : MonoBehaviour
{
    Vector3 placedPosition;

    void Awake()
    {
        placedPosition = transform.localPosition;
    }

    public void UpdatePosition()
    {
        Camera cam = Scene.FindCameraForObject(gameObject);
        float bannerHeight = BMCommon.BMTool.ConvertPixelToWorldLength(cam, AdManagerV3.GetBannerHeightInPixel());

        transform.localPosition = new Vector3(placedPosition.x, placedPosition.y - bannerHeight, placedPosition.z);
    }
}
