// Stand-in for the engine's coroutine types: Coroutine, WaitForSeconds, WaitUntil (namespace UnityEngine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        int waitFrame = -1;
        float waitTime;
        Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            this.owner = owner;
            this.root = root;
            this.methodName = methodName;
            stack.Push(root);
        }

        bool Ready
        {
            get { return Time.frames > waitFrame && Time.time + 1e-4f >= waitTime && (waitFor == null || waitFor.done); }
        }

        // Runs the routine until it yields something that is not yet over, or ends.
        internal void Advance()
        {
            while (!done && Ready)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    EngineHost.LogException(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    done = done || stack.Count == 0;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                // Any other yielded value, whether null or an instruction this stub does not know,
                // waits just one frame. Unity gives its own instructions, such as
                // WaitForEndOfFrame or WaitForFixedUpdate, their own timing.
                waitFrame = Time.frames;
                waitFor = current as Coroutine;
                waitTime = current is WaitForSeconds w ? Time.time + w.seconds : 0f;
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Waits while the predicate is false.
    public sealed class WaitUntil : IEnumerator
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return !predicate();
        }

        public void Reset()
        {
        }
    }
}
