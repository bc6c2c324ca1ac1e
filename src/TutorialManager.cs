using System;
using UnityEngine;

/// <summary>
/// The four guided steps. CurrentStep goes up by one each time BlockJam raises
/// OnGetRemoveableLines, right before it starts the next step.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public static Action OnTutorialSkip;

    // One object a step, shown while that step is played.
    public GameObject[] steps;
    // Covers the board while the next step's board is made.
    public GameObject boardMask;
    // Its tk2dUIItem sends "OnClickSkip" here.
    public GameObject skipButton;

    private int currentStep;

    public int CurrentStep
    {
        get { return currentStep; }
        set { currentStep = value; }
    }

    void OnDestroy()
    {
        BlockJam.OnGetRemoveableLines -= OnGetRemoveableLines;
    }

    public void Setup()
    {
        currentStep = 0;
        BlockJam.OnGetRemoveableLines -= OnGetRemoveableLines;
        BlockJam.OnGetRemoveableLines += OnGetRemoveableLines;
    }

    /// <summary>
    /// Only the current step's object shows, and the skip button while a step is left; none from
    /// the last step on. The board mask goes.
    /// </summary>
    public void SetActiveStep()
    {
        for (int i = 0; i < steps.Length; i++)
        {
            steps[i].SetActive(i == currentStep);
        }
        skipButton.SetActive(currentStep < steps.Length);
        boardMask.SetActive(false);
    }

    public void SetActiveBoardMask()
    {
        boardMask.SetActive(true);
    }

    private void OnGetRemoveableLines()
    {
        currentStep++;
    }

    private void OnClickSkip()
    {
        BMSoundHelper.Play("button");
        if (OnTutorialSkip != null)
        {
            OnTutorialSkip();
        }
    }
}
