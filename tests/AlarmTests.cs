/*
 * Checks that registering reminders on a fresh install gives six daily notices at set day offsets
 * in the evening, and that switching notices off in the settings removes them all.
 */
using System;
using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

public class AlarmTests
{
    [Fact]
    public void RemindersFollowTheScheduleOfAFreshInstallAndNoneWhenNoticesAreOff()
    {
        Host.Boot();
        BJAlarm.RegisterAlarm();

        // Within the first week the schedule starts after its remaining days: 7 on install day.
        int[] days = { 1, 3, 5, 7, 14, 21 };
        Assert.Equal(days.Select(d => "Daily" + d).OrderBy(k => k), Alarm.Registered.Keys.OrderBy(k => k));
        foreach (int day in days)
        {
            DateTime time = Alarm.Registered["Daily" + day].time;
            // Daily3 is due ten days from today: its 3 days plus the 7 days left on install day.
            Assert.Equal(DateTime.Now.Date.AddDays(day + 7), time.Date);
            Assert.Equal(20, time.Hour);
            // Any minute from 0 to 15 passes, both ends included.
            Assert.InRange(time.Minute, 0, 15);
        }
        Assert.Equal(3, days.Take(3).Select(d => Alarm.Registered["Daily" + d].text).Distinct().Count());
        Assert.Equal(3, days.Skip(3).Select(d => Alarm.Registered["Daily" + d].text).Distinct().Count());

        PlayerPrefs.SetInt("Setting.enableNotice", 0);
        BJAlarm.RegisterAlarm();
        Assert.Empty(Alarm.Registered);
    }
}
