/*
 * Shows a continue offer with the final score while a looping tick sound plays and the progress
 * renderer is animated through AngleAnimation.Do with 100, 0 and 10. A coroutine closes the popup
 * after 10 seconds, and leaving the popup stops the tick sound. Only the play-on button closes
 * with true; the timeout, escape and no-thanks paths all close with false.
 */
using UnityEngine;
using System.Collections;
using PriveLio;
using System.Collections.Generic;
using Data;

public class ContinuePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    #region Inspector Members
    [SerializeField] Camera cam;
    [SerializeField] GameObject curtain;
    #endregion

    public TMPro.TextMeshPro score;
    public Renderer progress;

    public ContinuePopupHandler()
    {
    }

    public void DoDataExchange()
    {
    }
    
    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("ticking_timer", true);
        
        // param must be a boxed int, or the unbox throws InvalidCastException.
        int _score = (int)param;
        score.text = string.Format("{0}", _score);
        progress.GetComponent<AngleAnimation>().Do(progress, 100, 0, 10);

        // Started by its name as a string, so renaming coClosePopup stops the timeout without a
        // compile error.
        StartCoroutine("coClosePopup");

        DWATTHelper.logEvent("VideoAds", new object[] {"Show", "Continue"});
    }
    
    public void OnLeavePopup()
    {
        BMSoundHelper.Stop("ticking_timer");
    }

    #region escape callback
    void OnEscape()
    {
        Scene.ClosePopup("ContinuePopup", false);

        DWATTHelper.logEvent("VideoAds", new object[] {"Hide", "Continue"});
    }
    #endregion

    #region coroutines

    IEnumerator coClosePopup()
    {
        yield return new WaitForSeconds(10);
        Scene.ClosePopup("ContinuePopup", false);
    }

    #endregion

    #region button callback

    void OnClickPlayOn()
    {
        BMSoundHelper.Play("button", false);

        Scene.ClosePopup("ContinuePopup", true);
    }

    void OnClickNoThanks()
    {
        BMSoundHelper.Play("button", false);

        Scene.ClosePopup("ContinuePopup", false);
        
        DWATTHelper.logEvent("VideoAds", new object[] {"Hide", "Continue"});
    }
    
    #endregion
}
