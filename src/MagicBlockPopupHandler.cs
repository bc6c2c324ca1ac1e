/*
 * Offers a magic block with one of two layouts chosen by an int param: 0 shows the try UI, and any
 * other value shows the watch UI. The watch button closes with true; no-thanks and escape close
 * with false.
 */
using UnityEngine;
using PriveLio;
using Data;

public class MagicBlockPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    #region Inspector Members
    [SerializeField] Camera cam;
    [SerializeField] GameObject curtain;

    [SerializeField] GameObject tryUI;
    [SerializeField] GameObject watchUI;
    #endregion

    public MagicBlockPopupHandler()
    {

    }

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        // param must be a boxed int, or the unbox throws InvalidCastException.
        int showFourthMagicBlockPopup = (int)param;

        if (showFourthMagicBlockPopup == 0)
        {
            tryUI.SetActive(true);
            watchUI.SetActive(false);
        }
        else
        {
            tryUI.SetActive(false);
            watchUI.SetActive(true);
        }
    }

    public void OnLeavePopup()
    {
    }

    #region escape callback
    void OnEscape()
    {
        Scene.ClosePopup("MagicBlockPopup", false);
    }
    #endregion

    #region button callback
    void OnClickWatch()
    {
        BMSoundHelper.Play("button", false);

        Scene.ClosePopup("MagicBlockPopup", true);
    }

    void OnClickNoThanks()
    {
        BMSoundHelper.Play("button", false);

        Scene.ClosePopup("MagicBlockPopup", false);
    }
    #endregion
}
