using System;
using UnityEngine;
using Holoville.HOTween;

namespace BMCommon
{
    public static class BMExtension
    {
        /// <summary>
        /// Pulses the scale from one to the given scale and back, loops times (-1: forever).
        /// </summary>
        public static Tweener Bounce(this GameObject go, float duration, int loops, float scale, Action onComplete = null)
        {
            go.transform.localScale = Vector3.one;
            TweenParms parms = new TweenParms()
                .Prop("localScale", Vector3.one * scale)
                .Ease(EaseType.EaseOutQuad)
                .Loops(loops < 0 ? -1 : loops * 2, LoopType.Yoyo);
            if (onComplete != null)
            {
                parms.OnComplete(onComplete);
            }
            return HOTween.To(go.transform, duration * 0.5f, parms);
        }

        /// <summary>
        /// Shakes the local position by up to strength, fading, and puts it back where it was; a
        /// shake still running is finished first so the rest position holds.
        /// </summary>
        public static void Shake(this GameObject go, float duration, Vector2 strength)
        {
            const int count = 8;
            string id = string.Format("{0}_Shake", go.GetInstanceID());
            HOTween.Complete(id);

            Vector3 origin = go.transform.localPosition;
            float step = duration / (count + 1);
            Sequence seq = new Sequence(new SequenceParms().Id(id));
            for (int i = 0; i < count; i++)
            {
                float fade = 1f - (float)i / count;
                Vector3 offset = new Vector3(UnityEngine.Random.Range(-strength.x, strength.x) * fade, UnityEngine.Random.Range(-strength.y, strength.y) * fade, 0f);
                seq.Append(HOTween.To(go.transform, step, new TweenParms().Prop("localPosition", origin + offset).Ease(EaseType.Linear)));
            }
            seq.Append(HOTween.To(go.transform, step, new TweenParms().Prop("localPosition", origin).Ease(EaseType.Linear)));
            seq.Play();
        }

        public static void SetLocalPositionY(this Transform transform, float y)
        {
            Vector3 position = transform.localPosition;
            position.y = y;
            transform.localPosition = position;
        }
    }
}
