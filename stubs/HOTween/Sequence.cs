// Stand-in for the tween library's sequence (Holoville.HOTween.Sequence): tweens, intervals and callbacks on one timeline.
using System;
using System.Collections.Generic;

namespace Holoville.HOTween
{
    public class Sequence : ABSTweenComponent
    {
        readonly List<Item> items = new List<Item>();
        float lastTime = -1f;

        public Sequence() : this(new SequenceParms())
        {
        }

        /// <summary>
        /// A sequence waits for Play.
        /// </summary>
        public Sequence(SequenceParms parms) : base(parms)
        {
            HOTween.Add(this);
        }

        /// <summary>
        /// Append, AppendInterval, AppendCallback and Insert return nothing in this stub, unlike
        /// HOTween, where each returns the sequence's new duration.
        /// </summary>
        public void Append(ABSTweenComponent tween)
        {
            Insert(duration, tween);
        }

        public void AppendInterval(float interval)
        {
            duration += interval;
        }

        public void AppendCallback(Action callback)
        {
            InsertCallback(duration, callback);
        }

        /// <summary>
        /// The sequence takes over the tween; a tween that loops forever lasts one loop in the sequence's
        /// length and goes on looping while the sequence runs.
        /// </summary>
        public void Insert(float time, ABSTweenComponent tween)
        {
            HOTween.Remove(tween);
            items.Add(new Item { time = time, tween = tween });
            duration = Math.Max(duration, time + tween.LoopsDuration);
        }

        public void InsertCallback(float time, Action callback)
        {
            items.Add(new Item { time = time, callback = callback });
            duration = Math.Max(duration, time);
        }

        internal override void Render(float time)
        {
            foreach (Item item in items)
            {
                if (item.callback != null)
                {
                    if (item.time > lastTime && item.time <= time)
                    {
                        item.callback();
                    }
                }
                else if (item.time <= time && !item.tween.isComplete && !item.tween.isKilled)
                {
                    item.tween.Advance(time - item.time);
                }
            }
            lastTime = time;
        }

        internal override void Restart()
        {
            lastTime = -1f;
            for (int i = items.Count - 1; i >= 0; i--)
            {
                ABSTweenComponent tween = items[i].tween;
                if (tween != null && (tween.elapsed > 0f || tween.isComplete))
                {
                    tween.Rewind();
                }
            }
        }

        internal override bool HasTarget(object target)
        {
            return items.Exists(item => item.tween != null && item.tween.HasTarget(target));
        }

        internal override bool HasDeadTarget()
        {
            return items.Exists(item => item.tween != null && item.tween.HasDeadTarget());
        }

        class Item
        {
            public float time;
            public ABSTweenComponent tween;
            public Action callback;
        }
    }
}
