using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The praise word for several lines cleared at once, or for an emptied board. It pops in, stays
/// for the given time, fades and goes back to the pool, as ScoreFeedback does.
/// </summary>
public class WordEffect : BMRecycler
{
    private const float ANIMATION_SEC = 0.3f;
    private const float FADE_SEC = 0.4f;

    // Index = lines cleared at once; five or more use the last word.
    private static readonly string[] WORDS = { "", "", "Good!", "Great!", "Excellent!", "Amazing!" };

    public TMPro.TextMeshPro label;

    public void Show(int _lineCount, float _duration)
    {
        label.text = WORDS[Mathf.Min(_lineCount, WORDS.Length - 1)];
        Animate(_duration);
    }

    public void ShowPerfect(float _duration)
    {
        label.text = "Perfect!";
        Animate(_duration);
    }

    void Animate(float _duration)
    {
        label.color = Color.white;
        transform.localScale = Vector3.zero;

        Sequence seq = new Sequence();
        TweenParms pam;

        pam = new TweenParms()
            .Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack);
        seq.Insert(0.0f, HOTween.To(transform, ANIMATION_SEC, pam));

        pam = new TweenParms()
            .Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.Linear)
            .OnComplete(() =>
            {
                BMPool.Abandon(gameObject);
            });
        seq.Insert(_duration, HOTween.To(label, FADE_SEC, pam));

        seq.Play();
    }
}
