/*
 * Schedules local notifications through PriveLio.Alarm, choosing a plan from the days elapsed
 * since install. RegisterAlarm calls Register1 and then Register2 in the first days, or Register2
 * alone after that. Each Register method first clears all registered alarms, and returns early
 * when the "Setting.enableNotice" preference is 0. Every alarm fires on a chosen day at 20:00
 * device-local time plus a random 0 to 15 minutes, with a text drawn from a list without repeats.
 */
using UnityEngine;
using System.Collections.Generic;

public class BJAlarm:MonoBehaviour
{
    private const int DAILY_ALARM_HOUR = 20;
    /// <summary>
    /// This static field is computed once, when the class is first initialized, so it does not
    /// advance while the app keeps running. It compares UTC now with the install time converted to
    /// UTC.
    /// </summary>
    static System.TimeSpan elapsedFromInstall = System.DateTime.UtcNow - PriveLio.Profile.InstallTime.ToUniversalTime();

    public static void RegisterAlarm()        
    {
        Debug.Log("installTime : " + PriveLio.Profile.InstallTime.ToUniversalTime());
        // Days counts whole days, so anything under six full days since install takes this branch.
        if (elapsedFromInstall.Days <= 5)
        {
            Register1();
            Register2();
            return;
        }        
        else
        { 
            Register2();   
        }
    }

    public static void Register1()
    {
        AllUnRegister();
        int enableNotice = PlayerPrefs.GetInt("Setting.enableNotice", 1);
        if (enableNotice == 0) return;

        string title = "BLOCK PUZZLE STAR";
        List<string> texts = new List<string>()
        {
            "Hurry back! It's time to score high!",
            "Come back and catch the stars! ⭐⭐⭐",
            "Play now! ⭐Stars⭐ await you!",
            "What's your best score? Let's beat now!",
            "Ready to score high? Play N-O-W! ✨"
        };

        List<int> days = new List<int> { 1, 2, 3, 4, 5 };

        // Registers 5 minus the elapsed days alarms. For example, on day 2 it registers three:
        // Daily1 to Daily3, due one, two and three days from now. Removing each picked text keeps
        // texts from repeating.
        for (int i = 0; i < 5 - elapsedFromInstall.Days; i++)
        {
            int index = UnityEngine.Random.Range(0, texts.Count);
            PriveLio.Alarm.Register(string.Format("Daily{0}", days[i]), title, texts[index], GetFireTickAfterDays(days[i]), false);
            texts.RemoveAt(index);
        }
    }

    public static void Register2()
    {
        AllUnRegister();
        int enableNotice = PlayerPrefs.GetInt("Setting.enableNotice", 1);
        if (enableNotice == 0) return;

        string title = "BLOCK PUZZLE STAR";
        List<string> firstTexts = new List<string>()
        {
            "Time to catch the stars! ⭐",
            "Don't forget to catch the stars for today! ⭐",            
            "Let's crush blocks! ✨",
            "Anytime is the right time to make the best record!",
            "Do you want to beat the best score?"
        };
        List<string> secondTexts = new List<string>()
        {
            "Come back again! ⭐Stars⭐ await you!",
            "You don't want to renew the high score? :-(",
            "Stars are missing you! Come back and score high with the stars! ⭐"        
        };
        // Shifts the alarms so they count from day seven after install. For example, at 3 elapsed
        // days the offset is 4, so Daily1 fires in 5 days and Daily21 in 25. After seven days the
        // offset stays 0.
        int firstInstallDay = 0;
        if (elapsedFromInstall.Days <= 7)
        {
            firstInstallDay = 7 - elapsedFromInstall.Days;
        }


        List<int> firstDays = new List<int> { 1, 3, 5 };
        List<int> secondDays = new List<int> { 7, 14, 21 };

        for (int i = 0; i < firstDays.Count; i++)
        {
            int index = UnityEngine.Random.Range(0, firstTexts.Count);
            // The keys are Daily1, Daily3 and Daily5 here and Daily7, Daily14 and Daily21 below,
            // so all six alarms have distinct keys.
            string key = string.Format("Daily{0}", firstDays[i]);
            PriveLio.Alarm.Register(key, title, firstTexts[index], GetFireTickAfterDays(firstDays[i] + firstInstallDay), false);
            firstTexts.RemoveAt(index);
        }

        for (int i = 0; i < secondDays.Count; i++)
        {
            int index = UnityEngine.Random.Range(0, secondTexts.Count);
            string key = string.Format("Daily{0}", secondDays[i]);
            PriveLio.Alarm.Register(key, title, secondTexts[index], GetFireTickAfterDays(secondDays[i] + firstInstallDay), false);
            secondTexts.RemoveAt(index);
        }
    }

    static System.DateTime GetFireTickAfterDays(int days)
    {
        // Uses local time, so the day and the 20:00 hour follow the device clock.
        System.DateTime dt = System.DateTime.Now;
        dt = dt.AddDays(days);
        // The integer Range excludes its upper bound, so the minute is 0 to 15.
        int rndMinute = UnityEngine.Random.Range(0, 16);
        Debug.Log(new System.DateTime(dt.Year, dt.Month, dt.Day, DAILY_ALARM_HOUR, rndMinute, 0));
        return new System.DateTime(dt.Year, dt.Month, dt.Day, DAILY_ALARM_HOUR, rndMinute, 0);
    }

    public static void AllUnRegister() { PriveLio.Alarm.AllUnregister(); }

    /// <summary>
    /// Removes only the alarm keyed "BJAlarm" and empties the saved "ALARM_FIRE_DATE"; the Daily
    /// alarms are left in place.
    /// </summary>
    public static void Unregister()
    {
        PriveLio.Alarm.Unregister("BJAlarm");
        PlayerPrefs.SetString("ALARM_FIRE_DATE", string.Empty);
        PlayerPrefs.Save();
    }
}
