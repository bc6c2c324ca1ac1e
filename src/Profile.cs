/*
 * Reads two flags once from profile.json in the program's base directory. It also stores in
 * PlayerPrefs the moment InstallTime is first read, and every later read returns that stored
 * moment.
 */
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace PriveLio
{
    /// <summary>
    /// Settings from profile.json beside the program, and the time of the first run.
    /// </summary>
    public static class Profile
    {
        const string INSTALL_TIME_KEY = "Profile.InstallTime";

        /// <summary>
        /// Static initializers run in written order, so this parse happens before the two flags
        /// below read it. A missing file or malformed JSON throws when the class is first used.
        /// </summary>
        static readonly JObject settings = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "profile.json")));

        public static bool IsEnableCheat = (bool)settings["IsEnableCheat"];
        public static bool IsAdTest = (bool)settings["IsAdTest"];

        public static DateTime InstallTime
        {
            get
            {
                if (!PlayerPrefs.HasKey(INSTALL_TIME_KEY))
                {
                    // The round-trip "o" form keeps the time-zone offset, and the parse below
                    // reads it back with RoundtripKind.
                    PlayerPrefs.SetString(INSTALL_TIME_KEY, DateTime.Now.ToString("o"));
                    PlayerPrefs.Save();
                }
                return DateTime.Parse(PlayerPrefs.GetString(INSTALL_TIME_KEY), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
        }
    }
}
