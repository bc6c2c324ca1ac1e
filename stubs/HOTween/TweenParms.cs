// Stand-in for the tween library's parameters (Holoville.HOTween.TweenParms, SequenceParms and their shared base ABSTweenParms, EaseType, LoopType, PathType, PlugVector3Path).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseOutSine,
        EaseOutQuad,
        EaseOutCubic,
        EaseOutExpo,
        EaseOutCirc,
        EaseOutElastic,
        EaseOutBack,
        EaseInOutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum PathType
    {
        Linear
    }

    /// <summary>
    /// A path from the value the tween starts at through the given points, at an even speed.
    /// </summary>
    public class PlugVector3Path
    {
        internal readonly Vector3[] points;

        public PlugVector3Path(Vector3[] path, PathType pathType)
        {
            points = path;
        }
    }

    /// <summary>
    /// What the parameters of a tween and of a sequence share, and what the tween or sequence keeps of them.
    /// </summary>
    public abstract class ABSTweenParms
    {
        internal string id;
        internal int intId = -1;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Action onUpdate;
        internal Action onComplete;
    }

    /// <summary>
    /// The shared setters; each returns the parameters it was called on, so that calls chain.
    /// </summary>
    public abstract class ABSTweenParms<T> : ABSTweenParms where T : ABSTweenParms<T>
    {
        public T Id(string tweenId)
        {
            id = tweenId;
            return (T)this;
        }

        public T IntId(int tweenIntId)
        {
            intId = tweenIntId;
            return (T)this;
        }

        public T Loops(int count, LoopType type = LoopType.Restart)
        {
            loops = count;
            loopType = type;
            return (T)this;
        }

        public T OnComplete(Action callback)
        {
            onComplete = callback;
            return (T)this;
        }
    }

    public class TweenParms : ABSTweenParms<TweenParms>
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        // A tween without Ease eases out by the square.
        internal EaseType easeType = EaseType.EaseOutQuad;

        /// <summary>
        /// The end value, or a plugin, for the field or property of that name.
        /// </summary>
        public TweenParms Prop(string propName, object endValue)
        {
            props.Add(new KeyValuePair<string, object>(propName, endValue));
            return this;
        }

        public TweenParms Ease(EaseType ease)
        {
            easeType = ease;
            return this;
        }

        public TweenParms OnUpdate(Action callback)
        {
            onUpdate = callback;
            return this;
        }
    }

    public class SequenceParms : ABSTweenParms<SequenceParms>
    {
    }
}
