/*
 * Gates loading on GDPR consent. EU users who haven't agreed see the dialog, and the Play level
 * loads from its callback whatever the result. Everyone else loads at once. Both paths log the
 * load time and start the spinner that Director.Start stops.
 */
using UnityEngine;

public class EmptyScene : MonoBehaviour
{
    public tk2dCamera cam;

    void Start()
    {
        if (BMGDPR.IsEU() == true && PriveLio.Platform.IsGDPRAgreed == false)
        {
            BMGDPR.ShowGDPR(null,
                result =>
                {
                    DWATTLight.logEvent("LoadCompleteTime", Time.realtimeSinceStartup.ToString(), "IN");
                    Application.LoadLevel("Play");
                    Handheld.StartActivityIndicator();
                });
        }
        else
        {
            DWATTLight.logEvent("LoadCompleteTime", Time.realtimeSinceStartup.ToString(), "IN");
            Application.LoadLevel("Play");
            Handheld.StartActivityIndicator();
        }
    }
}
