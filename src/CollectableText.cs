// The texts of a collectible note per language, read from JSON; Strings gives the current language's list, else the default language's, else the first.
using System;
using System.Collections.Generic;
using Localization;
using UnityEngine;

[Serializable]
public class CollectableText
{
    [Serializable]
    public class LanguageTexts
    {
        public SystemLanguage language;
        public List<string> strings;
    }

    public List<LanguageTexts> texts;

    public List<string> Strings
    {
        get
        {
            if (texts == null || texts.Count == 0)
                return new List<string>();

            LanguageTexts found = texts.Find(x => x.language == LocalizationManager.CurrentLanguage);

            if (found == null)
                found = texts.Find(x => x.language == LocalizationManager.DefaultLanguage);

            if (found == null)
                found = texts[0];

            return found.strings ?? new List<string>();
        }
    }
}
