// Stand-in for the tween library's entry point (Holoville.HOTween.HOTween): starts tweens and runs them once a frame with the engine.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
    public static class HOTween
    {
        static readonly List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();

        static HOTween()
        {
            EngineHost.OnFrame += Update;
            EngineHost.OnReset += tweens.Clear;
        }

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            Tweener tweener = new Tweener(target, duration, parms);
            Add(tweener);
            tweener.Play();
            return tweener;
        }

        public static void Complete()
        {
            Each(tween => true, tween => tween.Complete());
        }

        public static void Complete(string id)
        {
            Each(tween => tween.parms.id == id, tween => tween.Complete());
        }

        public static void Complete(int intId)
        {
            Each(tween => tween.parms.intId == intId, tween => tween.Complete());
        }

        public static void Complete(object target)
        {
            Each(tween => tween.HasTarget(target), tween => tween.Complete());
        }

        public static void Kill(ABSTweenComponent tween)
        {
            if (tween != null)
            {
                tween.Kill();
            }
        }

        public static void Kill(string id)
        {
            Each(tween => tween.parms.id == id, tween => tween.Kill());
        }

        /// <summary>
        /// Runs the action on each running tween that matches, over a copy of the list, since the
        /// action and its callbacks may remove tweens.
        /// </summary>
        static void Each(Predicate<ABSTweenComponent> match, Action<ABSTweenComponent> action)
        {
            foreach (ABSTweenComponent tween in tweens.ToArray())
            {
                if (match(tween))
                {
                    action(tween);
                }
            }
        }

        internal static void Add(ABSTweenComponent tween)
        {
            tweens.Add(tween);
        }

        internal static void Remove(ABSTweenComponent tween)
        {
            tweens.Remove(tween);
        }

        static void Update()
        {
            // Tweens started by a callback during this pass wait for the next frame.
            foreach (ABSTweenComponent tween in tweens.ToArray())
            {
                if (tween.HasDeadTarget())
                {
                    tween.Kill();
                }
                else
                {
                    tween.Update(Time.deltaTime);
                }
            }
        }
    }
}
