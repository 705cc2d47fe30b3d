// Stand-in for Unity's global render/device settings (RenderSettings, QualitySettings, Screen, Resolution, SystemInfo, Cursor): values kept, nothing applied.
using System;

namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Material skybox { get; set; } = new Material();
    }

    public static class QualitySettings
    {
        static int level = 5;

        public static string[] names { get; } = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            level = Math.Min(Math.Max(index, 0), names.Length - 1);
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    // currentResolution (the display's mode) may be set by the host.
    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution { get; set; } = new Resolution { width = 1280, height = 720, refreshRate = 60 };

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
            // This overwrites currentResolution with the window size, unlike Unity, where in
            // windowed mode it stays the display's own resolution.
            currentResolution = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : currentResolution.refreshRate };
        }
    }

    // Settable so the host can stand in for another device.
    public static class SystemInfo
    {
        public static int systemMemorySize { get; set; } = 4096;
        public static int graphicsShaderLevel { get; set; } = 50;
        public static bool supportsGyroscope { get; set; }
        public static string deviceModel { get; set; } = "PC";
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }
}
