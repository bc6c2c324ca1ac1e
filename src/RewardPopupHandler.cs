/*
 * Offers a rewarded video. The watch button closes with true, while no-thanks and escape close
 * with false. Showing the popup logs a VideoAds Show event, and only the declining paths log Hide.
 */
using UnityEngine;

public class RewardPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;

    public RewardPopupHandler()
    {

    }

    public void DoDataExchange()
    {

    }
    
	public void OnEnterPopup (object param)
    {
        DWATTHelper.logEvent("VideoAds", "Show", "Rotate");
    }
    public void OnLeavePopup()
    {
        
    }
    
    void OnEscape()
    {
        Scene.ClosePopup("RewardPopup", false);
        DWATTHelper.logEvent("VideoAds", "Hide", "Rotate");
    }

    void OnClickWatch()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("RewardPopup", true);
    }

    void OnClickNoThanks()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("RewardPopup", false);
        DWATTHelper.logEvent("VideoAds", "Hide", "Rotate");
    }
}
