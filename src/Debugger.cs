/*
 * Logs an error through Unity's Debug.LogError when the condition is false; nothing is thrown and
 * execution carries on.
 */
using UnityEngine;

namespace PriveLio.Diagnostics
{
    public static class Debugger
    {
        public static void Assert(bool condition)
        {
            Assert(condition, "Assertion failed");
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                Debug.LogError(message);
            }
        }
    }
}
