// Stand-in for Unity's Time, Debug and Application (simulated time, console logging, settable paths).
using System;
using System.IO;

namespace UnityEngine
{
    public class Time
    {
        internal static double s_Time, s_Unscaled, s_FixedTime;
        static float s_TimeScale = 1f;

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get { return (float)s_Unscaled; } }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Returns the raw scaled delta of the current frame, unlike Unity, which smooths it over
        /// recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get { return (float)s_FixedTime; } }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        /// <summary>
        /// Equals the summed unscaled frame deltas, so it is simulated time, not Unity's wall-clock
        /// time since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
        public static int frameCount { get; private set; }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Math.Max(0f, value); } }
        internal static double s_LevelLoadTime;

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            s_Unscaled += dt;
            deltaTime = dt * s_TimeScale;
            s_Time += deltaTime;
        }

        internal static void Reset()
        {
            s_Time = s_Unscaled = s_FixedTime = s_LevelLoadTime = 0;
            s_TimeScale = 1f;
            deltaTime = unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    public class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
        static void Write(string kind, string text) { Console.WriteLine("[" + kind + "] " + text); }

        public static void Log(object message) { Write("Log", Text(message)); }
        /// <summary>
        /// The context object is ignored and every message goes to standard output with a bracketed
        /// kind prefix.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write("Warning", Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write("Error", Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Write("Error", exception == null ? "Null" : exception.ToString()); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError(message); }

        /// <summary>
        /// The DrawRay and DrawLine overloads and Break do nothing here; in the Unity editor they
        /// draw debug lines or pause play.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void Break() { }
    }

    public class Application
    {
        static string s_Persistent, s_Data, s_Streaming;
        internal static bool s_QuitRequested;
        internal static string s_LastURL;

        public static string persistentDataPath
        {
            get { return s_Persistent ?? (s_Persistent = Path.Combine(Path.GetTempPath(), "engine-persistent")); }
            set { s_Persistent = value; }
        }
        public static string dataPath { get { return s_Data ?? EngineHost.AssetsPath; } set { s_Data = value; } }
        public static string streamingAssetsPath { get { return s_Streaming ?? Path.Combine(EngineHost.AssetsPath, "StreamingAssets"); } set { s_Streaming = value; } }
        public static string temporaryCachePath { get { return Path.GetTempPath(); } }

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string version { get; set; } = "1.0";
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>
        /// Only records the URL, where Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { s_LastURL = url; }

        public static void Quit()
        {
            s_QuitRequested = true;
            if (Engine.s_InFrame) Engine.s_QuitPending = true;
            else Engine.SendQuit();
        }
    }
}
