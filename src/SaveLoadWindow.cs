/*
 * Shows one button per save slot, labeled with the save's timestamp when data exists and otherwise
 * with the localized autosave or save text, and colored green or red to match. Clicking a slot
 * opens the SaveDialogue for it, and the labels refresh whenever EventManager reports a finished
 * save.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Localization;

public class SaveLoadWindow : MonoBehaviour
{
    [SerializeField]
    private SaveDialogue dialogue;

    [SerializeField]
    private List<Button> saveButtons;

    [SerializeField]
    private LocalizedStringBundle autosave;

    [SerializeField]
    private LocalizedStringBundle save;

    private void UpdateButtons()
    {
        for(int i = 0; i < saveButtons.Count; i++)
        {
            var key = ApplicationManager.GetSaveName(i);
            var button = saveButtons[i];
            bool exists = PlayerSaveManager.HasSave(key);

            // An empty slot 0 shows the autosave text; an empty slot 3 shows the save text
            // followed by " 3".
            button.GetComponentInChildren<Text>().text = exists ? PlayerSaveManager.GetSaveDateTime(key).ToString() : i == 0 ? (string)autosave : (string)save + " " + i;

            if (exists)
                button.image.color = Color.green;
            else
                button.image.color = Color.red;
        }
    }

    private void Start()
    {
        EventManager.Instance.OnGameSaved += UpdateButtons;
        for(int i = 0; i < saveButtons.Count; i++)
        {
            var button = saveButtons[i];
            int index = i;
            string buttonSaveName = ApplicationManager.GetSaveName(index);
            button.onClick.AddListener(() =>
            {
                dialogue.Show(index, buttonSaveName);
            });
        }
        UpdateButtons();
    }

    private void OnDestroy()
    {
        // Unsubscribes so the event keeps no reference to a destroyed window.
        EventManager.Instance.OnGameSaved -= UpdateButtons;
    }
}
