/*
 * Multilingual text statements grouped by the languages their group declares. Each
 * DialogueTextStatement keeps language and text pairs, resolves text for the current language with
 * a fallback to the default language, and finds its DialogueStatementsGroup by searching its
 * owner. The group holds the language list. Adding or removing a language, or creating a statement
 * through the group, makes statements drop pairs for unlisted languages, add empty pairs for
 * missing ones, and sort them.
 */
using System.Collections.Generic;
using UnityEngine;
using GalteVel;
using GalteVelReflectionUtility;
using Localization;

namespace GalraVio
{
    [System.Serializable]
    public class LanguageStringPair 
    {
        [HideName]
        [SerializeField]
        [TextArea(1,1000)]
        private string localizedString;

        [SerializeField]
        private UnityEngine.SystemLanguage language = UnityEngine.SystemLanguage.English;

        public LanguageStringPair(UnityEngine.SystemLanguage inLanguage)
        {
            language = inLanguage;
        }

        public LanguageStringPair(UnityEngine.SystemLanguage inLanguage, string content)
        {
            language = inLanguage;
            localizedString = content;
        }

        public string LocalizedString
        {
            get
            {
                return localizedString;
            }
            set
            {
                localizedString = value;
            }
        }

        public UnityEngine.SystemLanguage Language
        {
            get
            {
                return language;
            }
        }
    }

    [MenuLocation("Dialogue system/Text statement")]
    [System.Serializable]
    public class DialogueTextStatement : DialogueStatement
    {
        [SerializeField]
        private List<LanguageStringPair> pairs = new List<LanguageStringPair>();

        public DialogueStatementsGroup ParentGroup
        {
            get
            {
                // The first DialogueStatementsGroup in the owner whose Contains check accepts this
                // statement; null if there is none.
                return Owner.Find<DialogueStatementsGroup>(x => x.Contains(this, false));
            }
        }

        public string Localized
        {
            get
            {
                // Lookup order is the current language, then the default language, then null when
                // neither has a pair.
                LanguageStringPair currectPair = pairs.Find(x => x.Language == LocalizationManager.CurrentLanguage);

                if (currectPair == null)
                    currectPair = pairs.Find(x => x.Language == LocalizationManager.DefaultLanguage);

                if (currectPair == null)
                    return null;

            return currectPair.LocalizedString;
            }
        }

        public void SetLocalization(string localization, UnityEngine.SystemLanguage language)
        {
            // Updates the existing pair for the language or appends a new one; appended pairs are
            // not sorted here.
            LanguageStringPair stringPair = pairs.Find(x => x.Language == language);

            if(stringPair != null)
            {
                stringPair.LocalizedString = localization;
            }
            else
            {
                pairs.Add(new LanguageStringPair(language, localization));
            }
        }

        public override void EqualizeLocalizationsWithParentGroup()
        {
            DialogueStatementsGroup parentGroup = ParentGroup;

            if (parentGroup == null)
                return;

            // Example: with group languages {English, French} and pairs {German, English}, the
            // result is English with its text kept and French empty; German's text is discarded.
            pairs.RemoveAll(x => !parentGroup.HasLocalization(x.Language));

            for (int i = 0; i < parentGroup.LocalizationsCount; i++)
            {
                UnityEngine.SystemLanguage localization = parentGroup.GetLocalization(i);
                if (pairs.Find(x => x.Language == localization) == null)
                {
                    pairs.Add(new LanguageStringPair(localization));
                }
            }

            // Pairs are ordered by the SystemLanguage enum's integer values, not by the order of
            // the group's list.
            pairs.Sort((x, y) => (int)x.Language - (int)y.Language);
        }
    }

    [MenuLocation("Dialogue statements group")]
    public class DialogueStatementsGroup : Group
    {
        /// <summary>
        /// Starts with English; AddLanguage keeps duplicates out.
        /// </summary>
        [SerializeField]
        private List<UnityEngine.SystemLanguage> languages = new List<UnityEngine.SystemLanguage>()
        {
            UnityEngine.SystemLanguage.English
        };

        public DialogueStatementsGroup()
        {
        }

        public int LocalizationsCount { get { return languages.Count; } }

        public SystemLanguage GetLocalization(int index)
        {
            // Throws for an index outside 0 to LocalizationsCount-1, as the list indexer does.
            return languages[index];
        }

        public override bool CanBeAdded(System.Type type)
        {
            // Only DialogueTextStatement and types assignable to it can be added.
            return type == typeof(DialogueTextStatement) || typeof(DialogueTextStatement).IsAssignableFrom(type);
        }

        public void AddLanguage(UnityEngine.SystemLanguage language)
        {
            // Adding a language already listed is a no-op; otherwise every statement is
            // re-equalized.
            if (languages.Contains(language))
                return;

            languages.Add(language);
            UpdateLocalizations();
        }

        public bool HasLocalization(UnityEngine.SystemLanguage language)
        {
            return languages.Contains(language);
        }

        public void UpdateLocalizations()
        {
            // Objects in the group that are not statements are skipped.
            for (int i = 0; i < objects.Count; i++)
            {
                DialogueStatement statement = objects[i] as DialogueStatement;
                if (statement != null)
                    statement.EqualizeLocalizationsWithParentGroup();
            }
        }

        public void RemoveLanguage(UnityEngine.SystemLanguage language)
        {
            // Nothing is re-equalized when the language was not listed.
            if (!languages.Remove(language))
                return;

            UpdateLocalizations();
        }

        public override StateMachineObject CreateSubObject(System.Type type)
        {
            // The new statement is equalized right away against the group that contains it.
            DialogueStatement statement = base.CreateSubObject(type) as DialogueStatement;
            statement.EqualizeLocalizationsWithParentGroup();

            return statement;
        }
    }
}
