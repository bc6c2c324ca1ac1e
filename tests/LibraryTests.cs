/*
 * Tests two shared helpers: a named regen timer whose stored time survives a reboot on the same
 * PlayerPrefs file, and the FastAction handler lists that take zero to three arguments.
 */
using System;
using System.Collections.Generic;
using TMPro;
using Xunit;

public class LibraryTests
{
    [Fact]
    public void RegenTimerCountsFromItsStoredTimeAndIsKeptAcrossStarts()
    {
        string prefs = Host.Boot();
        Assert.False(BMRegenTimer.HasKey("heart"));
        Assert.Equal(0, BMRegenTimer.GetPassedSeconds("heart"));
        // Reading an unknown key stores one, so the timer counts from now and HasKey turns true.
        Assert.True(BMRegenTimer.HasKey("heart"));

        BMRegenTimer.AddSeconds("heart", -90);
        // The reboot on the returned prefs file keeps the stored time, now 90 s back; remain is
        // stored time minus now, so it is negative.
        Host.Boot(prefs);
        Assert.InRange(BMRegenTimer.GetPassedSeconds("heart"), 90, 91);
        Assert.InRange(BMRegenTimer.GetRemainSeconds("heart"), -91, -90);

        BMRegenTimer.AddDays("heart", 1);
        // One day forward from 90 s ago leaves 86400 - 90 = 86310 s, less up to a second of run
        // time.
        Assert.InRange(BMRegenTimer.GetRemainSeconds("heart"), 86309, 86310);
        Assert.InRange((BMRegenTimer.GetDateTime("heart") - DateTime.Now).TotalSeconds, 86308, 86311);

        BMRegenTimer.Remove("heart");
        Assert.False(BMRegenTimer.HasKey("heart"));
        // After removal the remain reads about zero.
        Assert.InRange(BMRegenTimer.GetRemainSeconds("heart"), -1, 0);
    }

    [Fact]
    public void FastActionCallsEachHandlerOnceInOrderUntilRemoved()
    {
        List<string> calls = new List<string>();
        Action a = () => calls.Add("a");
        Action b = () => calls.Add("b");
        FastAction action = new FastAction();
        action.Add(b);
        action.Add(a);
        action.Add(b);
        // Removing a handler that was never added changes nothing.
        action.Remove(() => calls.Add("never added"));
        action.Call();
        action.Remove(b);
        action.Call();
        // The second Add of b is dropped, so the first call runs b then a; once b is removed, only
        // a runs.
        Assert.Equal(new[] { "b", "a", "a" }, calls);

        calls.Clear();
        Action<int> one = n => calls.Add("one" + n);
        FastAction<int> withOne = new FastAction<int>();
        withOne.Add(one);
        withOne.Add(n => calls.Add("last" + n));
        withOne.Add(one);
        withOne.Call(1);
        withOne.Remove(one);
        withOne.Call(2);

        Action<int, string> two = (n, s) => calls.Add(s + n);
        FastAction<int, string> withTwo = new FastAction<int, string>();
        withTwo.Add(two);
        withTwo.Add(two);
        withTwo.Call(3, "two");
        withTwo.Remove(two);
        withTwo.Call(4, "gone");

        Action<int, string, bool> three = (n, s, f) => calls.Add(s + n + f);
        FastAction<int, string, bool> withThree = new FastAction<int, string, bool>();
        withThree.Add(three);
        withThree.Add(three);
        withThree.Call(5, "three", true);
        withThree.Remove(three);
        withThree.Call(6, "gone", false);

        // Each duplicate Add is dropped, so each handler runs once per call; after Remove, the two
        // and three lists run nothing.
        Assert.Equal(new[] { "one1", "last1", "last2", "two3", "three5True" }, calls);
    }
}
