// Stand-in for the tween library's common tween part (Holoville.HOTween.ABSTweenComponent): time, loops, ids and callbacks.
using System;
using UnityEngine;

namespace Holoville.HOTween
{
    public abstract class ABSTweenComponent
    {
        // Ids, loops and callbacks, as the parameters set them.
        internal readonly ABSTweenParms parms;
        internal float duration;
        internal float elapsed;
        internal bool isPaused = true;
        internal bool isKilled;

        public bool isComplete { get; private set; }

        internal ABSTweenComponent(ABSTweenParms tweenParms)
        {
            parms = tweenParms;
        }

        /// <summary>
        /// The time of one loop; a tween that loops forever counts one loop where a sequence holds it.
        /// </summary>
        internal float LoopsDuration
        {
            get { return parms.loops < 0 ? duration : duration * parms.loops; }
        }

        public void Play()
        {
            isPaused = false;
        }

        public void Kill()
        {
            isKilled = true;
            HOTween.Remove(this);
        }

        /// <summary>
        /// Goes to the end and calls back; a tween that loops forever cannot be completed.
        /// </summary>
        public void Complete()
        {
            if (parms.loops >= 0 && !isComplete && !isKilled)
            {
                Advance(duration * parms.loops);
            }
        }

        public WaitUntil WaitForCompletion()
        {
            return new WaitUntil(() => isComplete || isKilled);
        }

        internal void Update(float deltaTime)
        {
            if (!isPaused && !isComplete && !isKilled)
            {
                Advance(elapsed + deltaTime);
            }
        }

        /// <summary>
        /// Moves the tween to a time counted over all its loops: the loop left behind is finished first.
        /// </summary>
        internal void Advance(float time)
        {
            bool done = parms.loops >= 0 && time >= duration * parms.loops - 0.0001f;
            if (done)
            {
                time = duration * parms.loops;
            }
            int oldLoop = LoopOf(elapsed);
            int newLoop = LoopOf(time);
            if (newLoop != oldLoop)
            {
                Render(LoopTime(oldLoop, duration));
                Restart();
            }
            elapsed = time;
            Render(LoopTime(newLoop, time - newLoop * duration));
            if (parms.onUpdate != null)
            {
                parms.onUpdate();
            }
            if (done)
            {
                isComplete = true;
                HOTween.Remove(this);
                if (parms.onComplete != null)
                {
                    parms.onComplete();
                }
            }
        }

        /// <summary>
        /// Back to the start of the first loop, as a sequence does with its tweens when it loops.
        /// </summary>
        internal void Rewind()
        {
            elapsed = 0f;
            isComplete = false;
            Restart();
        }

        int LoopOf(float time)
        {
            if (duration <= 0f)
            {
                return 0;
            }
            int loop = (int)(time / duration);
            return parms.loops > 0 ? Math.Min(loop, parms.loops - 1) : loop;
        }

        float LoopTime(int loop, float time)
        {
            return parms.loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - time : time;
        }

        internal abstract void Render(float time);

        internal abstract void Restart();

        internal abstract bool HasTarget(object target);

        internal abstract bool HasDeadTarget();
    }
}
