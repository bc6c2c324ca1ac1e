/*
 * Confirms leaving the game. Quit ends the stage event with false and exits the application, while
 * play-on and escape just close the popup with false.
 */
using UnityEngine;

public class WarningPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;
    
    public WarningPopupHandler()
    {

    }

    public void DoDataExchange()
    {

    }
    
	public void OnEnterPopup (object param)
    {

    }
    public void OnLeavePopup()
    {
        
    }
    
    void OnEscape()
    {
        Scene.ClosePopup("WarningPopup", false);
    }

    void OnClickQuit() {
        BMSoundHelper.Play("button");
        DWATTHelper.endStageEvent(false);
        Application.Quit();
    }

    void OnClickPlayOn() {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("WarningPopup", false);
    }
}
