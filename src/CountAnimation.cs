/*
 * Counts the integer field num from its current value to a target with HOTween, rewriting a
 * TextMeshPro label on each update. Reset sets num to 0 so the next count starts from zero.
 */
using UnityEngine;
using Holoville.HOTween;
using TMPro;

public class CountAnimation : MonoBehaviour
{
    [HideInInspector]
    public int num = 0;

    public enum numericType
    {
        INT, // 정수
        FLOAT // 실수
    }

    public numericType type;

    public TextMeshPro text;

    /// <summary>
    /// A count still running is completed first; the sequence is named by the instance id.
    /// </summary>
    public Sequence Do (int target, float durationSec)
    {
        // Completing a running sequence jumps it to its end, so its OnComplete sets num to the old
        // target and the new count continues from there.
        HOTween.Complete(gameObject.GetInstanceID() + "_COUNT_ANIMATION");

        Sequence seq = new Sequence(new SequenceParms().Id(gameObject.GetInstanceID() + "_COUNT_ANIMATION"));

        // HOTween finds the field by the name "num", so that name must match the field.
        TweenParms parms = new TweenParms().Prop("num", target)
                .OnUpdate(() => UpdateText())
                .OnComplete(() => num = target);
        seq.Insert(0, HOTween.To(this, durationSec, parms));

        seq.Play();

        return seq;
    }

    void UpdateText ()
    {
        switch (type)
        {
            case numericType.INT:
                text.text = num.ToString();
                break;
            case numericType.FLOAT:
                // num is an int, so "N1" always shows a zero decimal. For example, 1234 shows as
                // "1,234.0" under a culture that groups with commas.
                text.text = num.ToString("N1");
                break;
        }
    }

    public void Reset ()
    {
        num = 0;
    }
}
