// Stand-in for the engine's static services: Time, Debug, Application, Screen, Handheld, Input, their enums and the script attributes (namespace UnityEngine).
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        internal static int frames;

        public static float deltaTime
        {
            get { return EngineHost.FrameTime; }
        }

        public static float time
        {
            get { return (float)now; }
        }

        public static float realtimeSinceStartup
        {
            // Same clock as time in this stub, unlike Unity, where this is real time that moves
            // within a frame and ignores the time scale.
            get { return (float)now; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            EngineHost.Log(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            EngineHost.Log("Warning: " + message);
        }

        public static void LogError(object message)
        {
            EngineHost.Log("Error: " + message);
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        English,
        Korean
    }

    public static class Application
    {
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static SystemLanguage systemLanguage
        {
            // Always English in this stub, unlike Unity, which reports the device's language.
            get { return SystemLanguage.English; }
        }

        public static int targetFrameRate { get; set; } = -1;

        // Inside a frame the level is loaded once the frame is over.
        public static void LoadLevel(string name)
        {
            EngineHost.RequestLevel(name);
        }

        public static void Quit()
        {
            EngineHost.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only logs the address, unlike Unity, which opens it in the browser or a matching
            // app.
            EngineHost.Log("OpenURL: " + url);
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 720;

        public static int height { get; internal set; } = 1280;

        public static float dpi
        {
            get { return 320f; }
        }
    }

    public static class Handheld
    {
        public static void StartActivityIndicator()
        {
            EngineHost.Log("activity indicator: start");
        }

        public static void StopActivityIndicator()
        {
            EngineHost.Log("activity indicator: stop");
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        internal static bool held;
        internal static bool up;
        internal static bool escape;

        public static Vector3 mousePosition { get; internal set; }

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool anyKey
        {
            get { return held || escape; }
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && held;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && up;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return key == KeyCode.Escape && escape;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    // The engine calls such static methods on every boot (EngineHost.Boot).
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
    }
}
