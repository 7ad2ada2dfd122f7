// Stand-in for the Unity engine (plain replacement so the game's scripts run without Unity).
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>Simulated clock advanced by EngineLoop.Step; time and deltaTime are scaled by timeScale.</summary>
    public static class Time
    {
        internal static double now, real;

        public static float time { get { return (float)now; } }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get { return (float)real; } }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            now = real = 0;
            deltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    /// <summary>Prints to the console: "log: ", "warning: ", "error: ".</summary>
    public static class Debug
    {
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Console.Out.WriteLine("log: " + Text(message)); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("warning: " + Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Out.WriteLine("error: " + Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { LogError(exception); }
    }

    public static class Application
    {
        public static bool isPlaying { get { return true; } }
        public static string loadedLevelName { get; internal set; } = "";

        /// <summary>The level is loaded at the end of the current frame.</summary>
        public static void LoadLevel(string name) { EngineLoop.pendingLevel = name; }
        internal static bool quitPending;

        /// <summary>Raised at the end of the frame that called Quit; the host ends the program on it.</summary>
        public static event Action quitting;

        public static void Quit() { Console.Out.WriteLine("quit"); quitPending = true; }

        internal static void EndFrame()
        {
            if (!quitPending) return;
            quitPending = false;
            quitting?.Invoke();
        }
        public static void OpenURL(string url) { Console.Out.WriteLine("url: " + url); }
    }

    /// <summary>A portrait phone screen of 480 x 800 pixels.</summary>
    public static class Screen
    {
        public static int width { get { return 480; } }
        public static int height { get { return 800; } }
    }

    public static class SystemInfo
    {
        static string deviceId;

        /// <summary>From GAME_DEVICE_ID, else a stable id made from the machine name; settable.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId == null)
                {
                    deviceId = Environment.GetEnvironmentVariable("GAME_DEVICE_ID");
                    if (string.IsNullOrEmpty(deviceId))
                        deviceId = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
                }
                return deviceId;
            }
            set { deviceId = value; }
        }
    }
}
