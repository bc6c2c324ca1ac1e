/*
 * Asks the player to rate the game. The send button closes with "RATE" as the close result; both
 * the no-thanks button and the escape key close with "CANCEL".
 */
using UnityEngine;

public class RateUsPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;

    public static System.Action OnRestart;

    public RateUsPopupHandler()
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
        Scene.ClosePopup("RateUsPopup", "CANCEL");
    }

    void OnClickSend()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("RateUsPopup", "RATE");
    }

    void OnClickNoThanks()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("RateUsPopup", "CANCEL");
    }
}
