/*
 * Tweens the public field num from a start angle to an end angle with HOTween, and on every tween
 * update writes num into the given renderer's material as the "_Angle" shader float. UpdateAngle
 * reads the renderer that Do stores, so Do must run before any update fires.
 */
using UnityEngine;
using Holoville.HOTween;

public class AngleAnimation : MonoBehaviour
{
    [HideInInspector]
    public float num = 0;

    private Renderer progress;

    /// <summary>
    /// A turn still running is completed first; the sequence is named by the instance id.
    /// </summary>
    public Sequence Do (Renderer _progress, float startAngle, float endAngle, float durationSec)
    {
        HOTween.Complete(gameObject.GetInstanceID() + "_COUNT_ANIMATION");
        
        this.progress = _progress;

        // Starting num at startAngle makes each run begin there, not wherever an earlier run
        // stopped.
        num = startAngle;
        Sequence seq = new Sequence(new SequenceParms().Id(gameObject.GetInstanceID() + "_COUNT_ANIMATION"));

        // HOTween finds the field by the name "num" through reflection, so renaming the field
        // breaks the tween.
        TweenParms parms = new TweenParms().Prop("num", endAngle)
                .Ease(EaseType.EaseOutSine)
                .OnUpdate(() => UpdateAngle())
                .OnComplete(() => num = endAngle);
        seq.Insert(0, HOTween.To(this, durationSec, parms));

        seq.Play();

        return seq;
    }

    void UpdateAngle ()
    {
        // Renderer.material gives this renderer its own material instance, so the angle changes
        // only this renderer.
        progress.material.SetFloat("_Angle", num);
    }

    public void Reset ()
    {
        num = 0;
    }
}
