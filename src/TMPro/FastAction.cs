/*
 * Multicast callback lists for zero to three arguments, with all four classes built the same way.
 * A linked list keeps handlers in subscription order for Call. A dictionary from each delegate to
 * its node makes duplicate checks and removal constant-time without walking the list. Add and
 * Remove always change both structures together.
 */
using System;
using System.Collections.Generic;

namespace TMPro
{
    public class FastAction
    {
        /// <summary>
        /// AddLast puts newer handlers later, so this order is the invocation order.
        /// </summary>
        LinkedList<Action> delegates = new LinkedList<Action>();
        Dictionary<Action, LinkedListNode<Action>> lookup = new Dictionary<Action, LinkedListNode<Action>>();

        public void Add(Action rhs)
        {
            // Duplicates by delegate equality (same method and target) are ignored, so adding
            // twice still means one call, and one Remove drops it. A null handler throws from the
            // dictionary.
            if (lookup.ContainsKey(rhs))
                return;
            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action rhs)
        {
            LinkedListNode<Action> node;
            // Removing a handler that was never added does nothing.
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call()
        {
            var node = delegates.First;
            while (node != null)
            {
                // Next is read only after the handler returns. A handler added during the pass is
                // reached in the same pass. A handler that removes its own node ends the pass,
                // because a removed node's Next is null.
                node.Value();
                node = node.Next;
            }
        }
    }

    public class FastAction<A>
    {
        private LinkedList<Action<A>> delegates = new LinkedList<Action<A>>();
        private Dictionary<Action<A>, LinkedListNode<Action<A>>> lookup = new Dictionary<Action<A>, LinkedListNode<Action<A>>>();

        public void Add(Action<A> rhs)
        {
            // This follows the same rules as the parameterless version, and so do the two- and
            // three-argument classes below.
            if (lookup.ContainsKey(rhs))
                return;
            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action<A> rhs)
        {
            LinkedListNode<Action<A>> node;
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a)
        {
            var node = delegates.First;
            while (node != null)
            {
                node.Value(a);
                node = node.Next;
            }
        }
    }

    public class FastAction<A, B>
    {
        private LinkedList<Action<A, B>> delegates = new LinkedList<Action<A, B>>();
        private Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>> lookup = new Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>>();

        public void Add(Action<A, B> rhs)
        {
            if (lookup.ContainsKey(rhs))
                return;
            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action<A, B> rhs)
        {
            LinkedListNode<Action<A, B>> node;
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a, B b)
        {
            var node = delegates.First;
            while (node != null)
            {
                node.Value(a, b);
                node = node.Next;
            }
        }
    }

    public class FastAction<A, B, C>
    {
        private LinkedList<Action<A, B, C>> delegates = new LinkedList<Action<A, B, C>>();
        private Dictionary<Action<A, B, C>, LinkedListNode<Action<A, B, C>>> lookup = new Dictionary<Action<A, B, C>, LinkedListNode<Action<A, B, C>>>();

        public void Add(Action<A, B, C> rhs)
        {
            if (lookup.ContainsKey(rhs))
                return;
            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(Action<A, B, C> rhs)
        {
            LinkedListNode<Action<A, B, C>> node;
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a, B b, C c)
        {
            var node = delegates.First;
            while (node != null)
            {
                node.Value(a, b, c);
                node = node.Next;
            }
        }
    }
}
