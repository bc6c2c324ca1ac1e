/*
 * Keeps one timestamp per caller key in PlayerPrefs, stored as local-time text in the "yyyy/MM/dd
 * HH:mm:ss" format so that timers survive restarts. Add stamps the current time. The two
 * second-counting getters create a stamp themselves on first read. AddDays and AddSeconds move an
 * existing stamp forward or back. Every write calls PlayerPrefs.Save at once.
 */
using UnityEngine;
using System;

public static class BMRegenTimer
{
    private static string TIMER_KEY = "BM_TIMER_";

    public static void Add(string key)
    {
        string timerKey = GetTimerKeyString(key);
        // Only whole seconds are stored, so the sub-second part of the current time is dropped.
        string currentTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
        PlayerPrefs.SetString(timerKey, currentTime);
        PlayerPrefs.Save();
    }

    public static void Remove(string key)
    {
        string timerKey = GetTimerKeyString(key);
        PlayerPrefs.DeleteKey(timerKey);
        PlayerPrefs.Save();
    }

    public static int GetPassedSeconds(string key)
    {
        string timerKey = GetTimerKeyString(key);
        string savedTime = PlayerPrefs.GetString(timerKey);
        // A missing stamp is created on the spot, so the first call for a key returns 0 rather
        // than failing to parse.
        if (string.IsNullOrEmpty(savedTime))
        {
            Add(key);
            savedTime = PlayerPrefs.GetString(timerKey);
        }

        DateTime savedDateTime = DateTime.Parse(savedTime);
        TimeSpan timeSpan = new TimeSpan(DateTime.Now.Ticks - savedDateTime.Ticks);
        // The cast truncates toward zero, so a stamp 90.7 s old yields 90.
        int passedTime = (int)timeSpan.TotalSeconds;
        return passedTime;
    }

    public static int GetRemainSeconds(string key)
    {
        string timerKey = GetTimerKeyString(key);
        string savedTime = PlayerPrefs.GetString(timerKey);
        if (string.IsNullOrEmpty(savedTime))
        {
            Add(key);
            savedTime = PlayerPrefs.GetString(timerKey);
        }

        var savedTimeDate = DateTime.Parse(savedTime);
        DateTime current = DateTime.Now;

        // This is the stamp minus now, so it is positive only while the stamp lies in the future.
        // For example, Add followed by AddSeconds(key, 300) starts near 300 and counts down, going
        // negative once that time has passed.
        TimeSpan tt = new TimeSpan(savedTimeDate.Ticks - current.Ticks);

        return (int)tt.TotalSeconds;
    }

    public static DateTime GetDateTime(string key)
    {
        string timerKey = GetTimerKeyString(key);
        // Unlike the two getters above, no stamp is created here, so the key must already hold one
        // for Parse to succeed.
        string savedTime = PlayerPrefs.GetString(timerKey);

        return DateTime.Parse(savedTime);
    }

    public static void AddDays(string key, int day)
    {
        string timerKey = GetTimerKeyString(key);
        string savedTime = PlayerPrefs.GetString(timerKey);

        // This has the same precondition as GetDateTime. A negative day count moves the stamp
        // back.
        DateTime beforeSavedTime = DateTime.Parse(savedTime);
        DateTime modifiedDate = beforeSavedTime.AddDays(day);
        string newSavedTime = modifiedDate.ToString("yyyy/MM/dd HH:mm:ss");

        PlayerPrefs.SetString(timerKey, newSavedTime);
        PlayerPrefs.Save();
    }

    public static void AddSeconds(string key, int sec)
    {
        string timerKey = GetTimerKeyString(key);
        string savedTime = PlayerPrefs.GetString(timerKey);

        DateTime beforeSavedTime = DateTime.Parse(savedTime);
        DateTime modifiedDate = beforeSavedTime.AddSeconds(sec);
        string newSavedTime = modifiedDate.ToString("yyyy/MM/dd HH:mm:ss");

        PlayerPrefs.SetString(timerKey, newSavedTime);
        PlayerPrefs.Save();
    }

    public static bool HasKey(string key)
    {
        string timerKey = GetTimerKeyString(key);
        string savedTime = PlayerPrefs.GetString(timerKey);

        // GetString returns an empty string for an absent key, and that is what this compares
        // against.
        return savedTime != string.Empty;
    }

    /// <summary>
    /// The prefix is joined directly to the key, so "heart" is stored under "BM_TIMER_heart".
    /// </summary>
    private static string GetTimerKeyString(string key)
    {
        return string.Format("{0}{1}", TIMER_KEY, key);
    }
}
