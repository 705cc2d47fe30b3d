// Shows a LocalizedStringBundle in the Text on its object, refreshed when the language changes.
using UnityEngine;
using UnityEngine.UI;

namespace Localization
{
    /// <summary>
    /// Found on first Refresh with GetComponent, so the Text must sit on this same object; with
    /// none, Refresh writes nothing.
    /// </summary>
    public class TextLocalizator : MonoBehaviour
    {
        [SerializeField]
        private LocalizedStringBundle localizedString;

        private Text text;

        public LocalizedStringBundle LocalizedString
        {
            get { return localizedString; }
            set
            {
                localizedString = value;
                Refresh();
            }
        }

        private void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable keeps a disabled object off the
            // static event, and the immediate Refresh picks up a language change made while it was
            // disabled.
            LocalizationManager.OnLanguageChanged.AddListener(Refresh);
            Refresh();
        }

        private void OnDisable()
        {
            LocalizationManager.OnLanguageChanged.RemoveListener(Refresh);
        }

        private void Refresh()
        {
            if (text == null)
                text = GetComponent<Text>();

            // The bundle is assigned straight to a string through its conversion; while either is
            // null, the old text stays.
            if (text != null && localizedString != null)
                text.text = localizedString;
        }
    }
}
