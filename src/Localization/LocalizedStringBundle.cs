// A text in several languages; reads as the current language's text, else the default language's, else the first.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Localization
{
    [Serializable]
    public class LocalizedStringBundle
    {
        [SerializeField]
        private List<LocalizedString> strings = new List<LocalizedString>();

        /// <summary>
        /// A null list counts as empty.
        /// </summary>
        public int StringsCount
        {
            get { return strings == null ? 0 : strings.Count; }
        }

        /// <summary>
        /// The index is not checked: it must be from 0 to StringsCount - 1, or the list throws.
        /// </summary>
        public LocalizedString GetString(int index)
        {
            return strings[index];
        }

        /// <summary>
        /// Searches skip null entries, but strings[0] is taken as it is, and a null first entry
        /// gives null. For example, with German and English entries and French as the current
        /// language, the English text is returned.
        /// </summary>
        private string Localized
        {
            get
            {
                if (strings == null || strings.Count == 0)
                    return null;

                LocalizedString found = strings.Find(x => x != null && x.Language == LocalizationManager.CurrentLanguage);

                if (found == null)
                    found = strings.Find(x => x != null && x.Language == LocalizationManager.DefaultLanguage);

                if (found == null)
                    found = strings[0];

                return found == null ? null : found.Value;
            }
        }

        /// <summary>
        /// Lets a bundle stand wherever a string is expected, as InteractableObject's name does. A
        /// null bundle gives null rather than throwing.
        /// </summary>
        public static implicit operator string(LocalizedStringBundle bundle)
        {
            return bundle == null ? null : bundle.Localized;
        }

        /// <summary>
        /// Returns the same text as the conversion, which is null for an empty bundle.
        /// </summary>
        public override string ToString()
        {
            return Localized;
        }
    }
}
