/*
 * Keeps two persisted settings in PlayerPrefs: a game-specific graphics level that is broadcast to
 * every QualityChangeHandler, and Unity's quality-settings index. When a setting has never been
 * saved, its first read picks a default from system RAM, stores it and applies it. Enabling the
 * component reapplies the saved quality index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QualityManagment
{
    [ExecuteInEditMode]
    public class QualityManager : MonoBehaviour
    {
        private static readonly string graphicsQualityPrefName = "EG_UnityQualityGraphicsLevel";

        private static readonly string graphicsLevelPrefName = "EG_GraphicsQualityLevel";

        /// <summary>
        /// Each entry is an upper RAM bound in megabytes with the level used up to it; the
        /// int.MaxValue entry catches all larger sizes.
        /// </summary>
        private static readonly List<KeyValuePair<int, int>> defaultGraphicsLevelByRAM = new List<KeyValuePair<int, int>>
        {
            new KeyValuePair<int, int>(512, 0),
            new KeyValuePair<int,int>(1536, 1),
            new KeyValuePair<int, int>(2048, 2),
            new KeyValuePair<int,int>(4096, 3),
            new KeyValuePair<int, int>(int.MaxValue, 4),
        };

        private static readonly List<KeyValuePair<int, int>> defaultQualityLevelByRAM = new List<KeyValuePair<int, int>>
        {
            new KeyValuePair<int, int>(512, 0),
            new KeyValuePair<int,int>(1536, 1),
            new KeyValuePair<int, int>(2048, 2),
            new KeyValuePair<int, int>(int.MaxValue, 3),
        };

        private static int DefaultGraphics
        {
            get
            {
                // Takes the first entry whose bound is at least the RAM size: 1024 MB gives 1,
                // 3000 MB gives 3, 8192 MB gives 4.
                return defaultGraphicsLevelByRAM.Find(x => x.Key >= SystemInfo.systemMemorySize).Value;
            }
        }

        private static int DefaultQuality
        {
            get
            {
                // Same lookup with four levels, so 8192 MB gives quality 3.
                return defaultQualityLevelByRAM.Find(x => x.Key >= SystemInfo.systemMemorySize).Value;
            }
        }

        private void OnEnable()
        {
            QualitySettings.SetQualityLevel(GraphicsQuality, false);
        }

        public static int GraphicsLevel
        {
            get
            {
                if (!PlayerPrefs.HasKey(graphicsLevelPrefName))
                {
                    PlayerPrefs.SetInt(graphicsLevelPrefName, DefaultGraphics);
                    // Broadcasts the default as well, so handlers match it on the first read.
                    ChangeGraphicsLevel(DefaultGraphics);
                }

                return PlayerPrefs.GetInt(graphicsLevelPrefName);
            }
            set
            {
                // Reading GraphicsLevel here may store and broadcast the default first; an equal
                // value skips the broadcast.
                if (value == GraphicsLevel)
                    return;

                PlayerPrefs.SetInt(graphicsLevelPrefName, value);

                ChangeGraphicsLevel(value);
            }
        }

        private static void ChangeGraphicsLevel(int value)
        {
            // Only handlers that FindObjectsOfType returns, that is active ones, are updated.
            var handlers = FindObjectsOfType<QualityChangeHandler>();
            for (int i = 0; i < handlers.Length; i++)
            {
                handlers[i].ChangeQuality(value);
            }
        }

        public static int GraphicsQuality
        {
            get
            {
                if (!PlayerPrefs.HasKey(graphicsQualityPrefName))
                {
                    PlayerPrefs.SetInt(graphicsQualityPrefName, DefaultQuality);
                    QualitySettings.SetQualityLevel(DefaultQuality, false);
                }


                return PlayerPrefs.GetInt(graphicsQualityPrefName);
            }
            set
            {
                // Valid indices run from 0 to one less than the number of quality levels defined
                // in the project; anything else is logged and ignored.
                if (value < 0 || value >= QualitySettings.names.Length)
                {
                    Debug.LogError("Wrong quality index " + value);
                    return;
                }

                QualitySettings.SetQualityLevel(value, false);
                PlayerPrefs.SetInt(graphicsQualityPrefName, value);
            }
        }
    }
}
