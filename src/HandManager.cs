/*
 * Drives a looping hand gesture animation. StartAnimation tweens a hand from a start position to
 * an end position and back with HOTween. The hand image hides while any Block is pressed and shows
 * again on release, through static Block events subscribed while the object is enabled. The
 * setters place the background, the DashBound outline and the mask.
 */
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using UnityEngine;

public class HandManager : BMRecycler
{
    [SerializeField]
    private GameObject hand;
    [SerializeField]
    private tk2dSprite handImage;
    [SerializeField]
    private tk2dSlicedSprite bg;
    [SerializeField]
    private DashBound dashBound;
    [SerializeField]
    private tk2dUIMask mask;

    private Sequence seq;

    /// <summary>
    /// Subscribing in OnEnable and unsubscribing in OnDisable keeps the static events from calling
    /// this manager while it is disabled or destroyed.
    /// </summary>
    private void OnEnable()
    {
        Block.OnMouseDownEvent += OnMouseDownEvent;
        Block.OnMouseUpEvent += OnMouseUpEvent;
    }

    private void OnDisable()
    {
        Block.OnMouseDownEvent -= OnMouseDownEvent;
        Block.OnMouseUpEvent -= OnMouseUpEvent;
    }

    public void SetPositionBG(Vector3 _position)
    {
        bg.transform.position = _position;
    }
    public void SetPositionDashBound(Vector3 _position)
    {
        dashBound.transform.position = _position;
    }
    public void SetPositionMask(Vector3 _position)
    {
        mask.transform.position = _position;
    }

    public void StartAnimation(Vector3 startPos, Vector3 endPos)
    {
        // Killing the old sequence keeps two loops from animating the same transforms at once.
        if (seq != null) seq.Kill();

        // Both ends of the path are offset 10 units toward negative Z.
        hand.transform.position = startPos + Vector3.back * 10;
        hand.transform.localScale = Vector3.one;
        // The image starts offset down-right and one unit toward negative Z; the first tween
        // slides it to the hand's center.
        handImage.transform.localPosition = new Vector3(0.5f, -0.5f, -1f);

        // Loops(-1) repeats the sequence until StopAnimation or another StartAnimation kills it.
        seq = new Sequence(new SequenceParms().Loops(-1));

        TweenParms parms;

        // One loop runs as follows. From 0 to 0.3s the image slides in. From 0.3 to 0.5s the hand
        // shrinks to 0.85. From 0.6 to 1.4s it moves to endPos. From 1.42 to 1.62s it grows back.
        // From 1.65s the image slides out while the hand returns to startPos, arriving by 2.15s.
        parms = new TweenParms()
            .Prop("localPosition", Vector3.zero)
            .Ease(EaseType.Linear);
        seq.Insert(0, HOTween.To(handImage.transform, 0.3f, parms));

        parms = new TweenParms()
            .Prop("localScale", Vector3.one * 0.85f)
            .Ease(EaseType.EaseOutCirc);
        seq.Insert(0.3f, HOTween.To(hand.transform, 0.2f, parms));

        parms = new TweenParms()
            .Prop("position", endPos + Vector3.back * 10)
            .Ease(EaseType.Linear);
        seq.Insert(0.6f, HOTween.To(hand.transform, 0.8f, parms));

        parms = new TweenParms()
            .Prop("localScale", Vector3.one)
            .Ease(EaseType.Linear);
        seq.Insert(1.42f, HOTween.To(hand.transform, 0.2f, parms));

        parms = new TweenParms()
            .Prop("localPosition", new Vector3(0.5f, -0.5f, 0f))
            .Ease(EaseType.Linear);
        seq.Insert(1.65f, HOTween.To(handImage.transform, 0.3f, parms));

        parms = new TweenParms()
            .Prop("position", startPos + Vector3.back * 10)
            .Ease(EaseType.EaseOutCirc);
        seq.Insert(1.65f, HOTween.To(hand.transform, 0.5f, parms));

        seq.Play();
    }

    public void StopAnimation()
    {
        if (seq != null) seq.Kill();
    }

    /// <summary>
    /// The pressed Block is not used; a press on any block hides the image.
    /// </summary>
    private void OnMouseDownEvent(Block b)
    {
        handImage.gameObject.SetActive(false);
    }

    private void OnMouseUpEvent()
    {
        handImage.gameObject.SetActive(true);
    }
}
