// One text in one language, an entry of a LocalizedStringBundle.
using System;
using UnityEngine;

namespace Localization
{
    /// <summary>
    /// Both fields can only be set through the constructor or serialization. The parameterless
    /// constructor leaves the value null and the language at the enum's zero value.
    /// </summary>
    [Serializable]
    public class LocalizedString
    {
        [SerializeField]
        private string value;
        [SerializeField]
        private SystemLanguage language;

        public LocalizedString()
        {
        }

        public LocalizedString(string value, SystemLanguage language)
        {
            this.value = value;
            this.language = language;
        }

        public string Value
        {
            get { return value; }
        }

        public SystemLanguage Language
        {
            get { return language; }
        }
    }
}
