// Host entry for the stand-in (used by example/ and tests/, never by src/): reset the world, run player-loop frames, build scenes.
using System;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        static string s_AssetsPath;

        // Folder holding Resources/ and StreamingAssets/ (default: the repo's Assets/ found upward from the current dir).
        public static string AssetsPath
        {
            get
            {
                if (s_AssetsPath == null)
                {
                    for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
                    {
                        string candidate = Path.Combine(dir.FullName, "Assets");
                        if (Directory.Exists(candidate)) { s_AssetsPath = candidate; break; }
                    }
                    if (s_AssetsPath == null) s_AssetsPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
                }
                return s_AssetsPath;
            }
            set { s_AssetsPath = value; }
        }

        // Called with the scene name when SceneManager loads a scene, after the old scene's objects are gone.
        public static Action<string> SceneBuilder { get; set; }

        // True once the game called Application.Quit.
        public static bool QuitRequested { get { return Application.s_QuitRequested; } }

        // The last URL the game passed to Application.OpenURL.
        public static string LastOpenedURL { get { return Application.s_LastURL; } }

        public static void Reset(string persistentDataPath, string dataPath)
        {
            Engine.ResetAll();
            SceneManagement.SceneManager.ResetScenes();
            Time.Reset();
            Input.Reset();
            Application.s_QuitRequested = false;
            Application.s_LastURL = null;
            Application.persistentDataPath = persistentDataPath;
            Application.dataPath = dataPath;
        }

        public static void Frame(float deltaTime = 1f / 30f) { Engine.RunFrame(deltaTime); }

        public static void Frames(int count, float deltaTime = 1f / 30f)
        {
            for (int i = 0; i < count; i++) Engine.RunFrame(deltaTime);
        }
    }
}
