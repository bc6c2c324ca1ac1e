// Stand-in for the local notification service (PriveLio.Alarm): keeps one registered notice a key.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriveLio
{
    public static class Alarm
    {
        public static readonly Dictionary<string, Notice> Registered = new Dictionary<string, Notice>();

        static Alarm()
        {
            EngineHost.OnReset += Registered.Clear;
        }

        public static void Init()
        {
            EngineHost.Log(string.Format("alarm: {0} notices registered", Registered.Count));
        }

        public static void Register(string key, string title, string text, DateTime time, bool repeat)
        {
            Registered[key] = new Notice { text = text, time = time };
            EngineHost.Log(string.Format("alarm: {0} at {1:yyyy-MM-dd HH:mm}: {2} - {3}", key, time, title, text));
        }

        public static void Unregister(string key)
        {
            Registered.Remove(key);
        }

        public static void AllUnregister()
        {
            Registered.Clear();
        }

        public class Notice
        {
            public string text;
            public DateTime time;
        }
    }
}
