// Stand-in for the tween library's tween (Holoville.HOTween.Tweener): moves fields or properties of a target by name.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween
{
    public class Tweener : ABSTweenComponent
    {
        readonly object target;
        readonly EaseType easeType;
        readonly List<TweenProp> props = new List<TweenProp>();
        bool started;

        internal Tweener(object tweenTarget, float tweenDuration, TweenParms parms) : base(parms)
        {
            target = tweenTarget;
            duration = tweenDuration;
            easeType = parms.easeType;
            foreach (KeyValuePair<string, object> prop in parms.props)
            {
                props.Add(new TweenProp(tweenTarget, prop.Key, prop.Value));
            }
        }

        /// <summary>
        /// The start values are read when the tween first runs, so a tween placed later in a sequence
        /// starts from where the ones before it left the target.
        /// </summary>
        internal override void Render(float time)
        {
            if (!started)
            {
                started = true;
                foreach (TweenProp prop in props)
                {
                    prop.Begin();
                }
            }
            float t = duration > 0f ? time / duration : 1f;
            foreach (TweenProp prop in props)
            {
                prop.Apply(Ease(prop.plugEase ?? easeType, t));
            }
        }

        internal override void Restart()
        {
            if (started)
            {
                Render(0f);
            }
        }

        internal override bool HasTarget(object other)
        {
            return target == other;
        }

        internal override bool HasDeadTarget()
        {
            UnityEngine.Object obj = target as UnityEngine.Object;
            return !ReferenceEquals(obj, null) && obj == null;
        }

        static float Ease(EaseType ease, float t)
        {
            const float back = 1.70158f;
            switch (ease)
            {
                case EaseType.EaseOutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case EaseType.EaseOutQuad:
                    return 1f - (1f - t) * (1f - t);
                case EaseType.EaseOutCubic:
                    return 1f - (1f - t) * (1f - t) * (1f - t);
                case EaseType.EaseOutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case EaseType.EaseOutCirc:
                    return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
                case EaseType.EaseOutElastic:
                    if (t <= 0f || t >= 1f)
                    {
                        return t <= 0f ? 0f : 1f;
                    }
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075f) * 2 * Math.PI / 0.3f)) + 1f;
                case EaseType.EaseOutBack:
                    return (t - 1f) * (t - 1f) * ((back + 1f) * (t - 1f) + back) + 1f;
                case EaseType.EaseInOutBack:
                    float s = back * 1.525f;
                    float u = t * 2f;
                    if (u < 1f)
                    {
                        return 0.5f * (u * u * ((s + 1f) * u - s));
                    }
                    u -= 2f;
                    return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
                default:
                    return t;
            }
        }

        /// <summary>
        /// One field or property of the target with its way from the start value to the end value.
        /// </summary>
        class TweenProp
        {
            readonly object target;
            readonly PropertyInfo property;
            readonly FieldInfo fieldInfo;
            readonly object endValue;
            internal readonly EaseType? plugEase;
            object from;
            object to;
            Vector3[] path;
            bool rotation;

            internal TweenProp(object tweenTarget, string name, object value)
            {
                target = tweenTarget;
                property = tweenTarget.GetType().GetProperty(name);
                if (property == null)
                {
                    fieldInfo = tweenTarget.GetType().GetField(name);
                }
                endValue = value;
                PlugQuaternion plug = value as PlugQuaternion;
                if (plug != null)
                {
                    plugEase = plug.easeType;
                }
            }

            object Value
            {
                get { return property != null ? property.GetValue(target) : fieldInfo.GetValue(target); }
                set
                {
                    if (property != null)
                    {
                        property.SetValue(target, value);
                    }
                    else
                    {
                        fieldInfo.SetValue(target, value);
                    }
                }
            }

            internal void Begin()
            {
                object current = Value;
                PlugVector3Path pathPlug = endValue as PlugVector3Path;
                PlugQuaternion turnPlug = endValue as PlugQuaternion;
                if (pathPlug != null)
                {
                    path = new Vector3[pathPlug.points.Length + 1];
                    path[0] = (Vector3)current;
                    Array.Copy(pathPlug.points, 0, path, 1, pathPlug.points.Length);
                }
                else if (current is Quaternion)
                {
                    // Rotations run on euler angles, so a turn can go past a half or a whole circle.
                    Vector3 start = ((Quaternion)current).eulerAngles;
                    Vector3 end;
                    bool shortest = true;
                    if (turnPlug != null)
                    {
                        end = turnPlug.isRelative ? start + turnPlug.angles : turnPlug.angles;
                        shortest = !turnPlug.beyond360 && !turnPlug.isRelative;
                    }
                    else
                    {
                        end = endValue is Quaternion ? ((Quaternion)endValue).eulerAngles : (Vector3)endValue;
                    }
                    if (shortest)
                    {
                        end = new Vector3(start.x + DeltaAngle(start.x, end.x), start.y + DeltaAngle(start.y, end.y), start.z + DeltaAngle(start.z, end.z));
                    }
                    from = start;
                    to = end;
                    rotation = true;
                }
                else
                {
                    from = current;
                    to = current is float ? Convert.ToSingle(endValue) : current is int ? Convert.ToInt32(endValue) : endValue;
                }
            }

            internal void Apply(float t)
            {
                if (path != null)
                {
                    Value = PointOnPath(Math.Max(0f, Math.Min(1f, t)));
                }
                else if (from is float)
                {
                    Value = Lerp((float)from, (float)to, t);
                }
                else if (from is int)
                {
                    Value = (int)Math.Round(Lerp((int)from, (int)to, t));
                }
                else if (from is Color)
                {
                    Color a = (Color)from;
                    Color b = (Color)to;
                    Value = new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
                }
                else
                {
                    // Values that are not float, int, Color or a rotation are cast to Vector3 in
                    // this stub, unlike HOTween, which also tweens types such as Vector2, Rect and
                    // string.
                    Vector3 a = (Vector3)from;
                    Vector3 v = a + ((Vector3)to - a) * t;
                    Value = rotation ? (object)Quaternion.Euler(v) : v;
                }
            }

            Vector3 PointOnPath(float t)
            {
                float total = 0f;
                for (int i = 1; i < path.Length; i++)
                {
                    total += Vector3.Distance(path[i - 1], path[i]);
                }
                float left = t * total;
                for (int i = 1; i < path.Length; i++)
                {
                    float length = Vector3.Distance(path[i - 1], path[i]);
                    if (left <= length && length > 0f)
                    {
                        return path[i - 1] + (path[i] - path[i - 1]) * (left / length);
                    }
                    left -= length;
                }
                return path[path.Length - 1];
            }

            static float Lerp(float a, float b, float t)
            {
                return a + (b - a) * t;
            }

            static float DeltaAngle(float a, float b)
            {
                float d = (b - a) % 360f;
                if (d > 180f)
                {
                    d -= 360f;
                }
                else if (d < -180f)
                {
                    d += 360f;
                }
                return d;
            }
        }
    }
}
