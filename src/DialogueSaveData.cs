/*
 * Saves and restores which dialogue is current by storing only its DialogueID string. JsonUtility
 * writes that single field, and loading looks the ID back up in an array of all dialogue assets,
 * loaded once from Resources/Dialogues and shared by every instance.
 */
using UnityEngine;

using GalraVio;

using System;

/// <summary>
/// Save data implementation of Dialogue System
/// </summary>
[Serializable]
public class DialogueSaveData
{
    [SerializeField]
    string currentDialogueId;

    #region Property for Dialogue asset
    static DialogueStateMachine[] dialogues;

    /// <summary>
    /// A loaded (once) array of all Dialogues in the game
    /// </summary>
    public static DialogueStateMachine[] Dialogues
    {
        get
        {
            if (dialogues == null)
            {
                GC.Collect();
                dialogues = Resources.LoadAll<DialogueStateMachine>("Dialogues");
            }
            return dialogues;
        }
    }

    /// <summary>
    /// Main dialogue property. Get or set the dialogue
    /// </summary>
    public DialogueStateMachine CurrentDialogue
    {
        get
        {
            // Returns the first asset whose DialogueID matches, or null when none does.
            return Array.Find(Dialogues, x => x.DialogueID == currentDialogueId);
        }
        set
        {
            // Assigning null clears the stored ID to an empty string.
            currentDialogueId = value != null ? value.DialogueID : string.Empty;
        }
    }
    #endregion

    /// <summary>
    /// Serialize dialogue script to JSON
    /// </summary>
    public string Serialize()
    {
        string data = JsonUtility.ToJson(this, true);
        return data;
    }

    /// <summary>
    /// Derialize Dialogue script from JSON
    /// </summary>
    public static DialogueStateMachine Deserialize(string value)
    {
        // Returns the dialogue asset itself rather than the save object, found through the
        // CurrentDialogue lookup.
        DialogueSaveData dialogue = JsonUtility.FromJson<DialogueSaveData>(value);
        if (dialogue != null)
        {
            return dialogue.CurrentDialogue;
        }
        Debug.LogError("Error while loading dialogue");
        return null;
    }
}
