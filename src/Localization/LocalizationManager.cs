// The game's language: the current one (change raises OnLanguageChanged) and key lookups in the per-language tables of Resources "Localization/<Language>" (key=value lines).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Localization
{
    public static class LocalizationManager
    {
        private static readonly UnityEvent onLanguageChanged = new UnityEvent();
        /// <summary>
        /// Tables are built lazily, one per language, and cached for the life of the program. A
        /// language with no asset is cached as an empty table, so its assets are searched only
        /// once.
        /// </summary>
        private static readonly Dictionary<SystemLanguage, Dictionary<string, string>> tables = new Dictionary<SystemLanguage, Dictionary<string, string>>();
        private static SystemLanguage currentLanguage = SystemLanguage.English;

        public static SystemLanguage DefaultLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static SystemLanguage CurrentLanguage
        {
            get { return currentLanguage; }
            // Setting the language it already has does nothing. Listeners are invoked only on an
            // actual change.
            set
            {
                if (currentLanguage == value)
                    return;

                currentLanguage = value;
                onLanguageChanged.Invoke();
            }
        }

        public static UnityEvent OnLanguageChanged
        {
            get { return onLanguageChanged; }
        }

        /// <summary>
        /// SystemLanguage.Unknown stands for the current language. The lookup tries that language's
        /// table, then the default language's table, and finally returns the key itself, so a
        /// missing entry shows its key. For example, a key missing from French but present in
        /// English returns the English text, and a null or empty key comes back as given.
        /// </summary>
        public static string GetLocalized(string key, SystemLanguage language)
        {
            if (string.IsNullOrEmpty(key))
                return key;

            if (language == SystemLanguage.Unknown)
                language = CurrentLanguage;

            string text;

            if (GetTable(language).TryGetValue(key, out text))
                return text;

            if (language != DefaultLanguage && GetTable(DefaultLanguage).TryGetValue(key, out text))
                return text;

            return key;
        }

        private static Dictionary<string, string> GetTable(SystemLanguage language)
        {
            Dictionary<string, string> table;

            if (tables.TryGetValue(language, out table))
                return table;

            table = new Dictionary<string, string>();
            tables[language] = table;

            // All text assets under Resources "Localization" are loaded for each new table and
            // filtered by the enum's name, such as "French". Several assets with that name merge,
            // with later lines overriding earlier keys.
            TextAsset[] assets = Resources.LoadAll<TextAsset>("Localization");
            string assetName = language.ToString();

            for (int i = 0; i < assets.Length; i++)
            {
                if (assets[i] == null || assets[i].name != assetName)
                    continue;

                string[] lines = assets[i].text.Split('\n');

                for (int j = 0; j < lines.Length; j++)
                {
                    string line = lines[j].TrimEnd('\r');
                    // Only the first '=' separates key from value, so a value may contain '='.
                    // Lines with no '=', or starting with one, are skipped. The key is trimmed but
                    // the value is not, so "title = A=B" gives key "title" and value " A=B".
                    int separator = line.IndexOf('=');

                    if (separator <= 0)
                        continue;

                    table[line.Substring(0, separator).Trim()] = line.Substring(separator + 1);
                }
            }

            return table;
        }
    }
}
