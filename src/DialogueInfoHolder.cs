/*
 * Records, per NPC tag, which dialogue strings were registered, how often, and at which
 * TimeSinceStart values, and keeps the record in the player save. The outer DialogueInfo holds one
 * DialogueData per NPC. Each DialogueData holds one inner DialogueInfo per dialogue string.
 * RegisterDialogue grows this tree, while the query methods only read it. The tree is saved as
 * JSON under "Dialogue info" on the save event. It is reloaded at Start and after each level
 * reload, once the item database reports ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stores information about dialog and their choices.
/// </summary>
public class DialogueInfoHolder : MonoBehaviour 
{
    #region Inner classes.

    /// <summary>
    /// Data about dialogues.
    /// </summary>
    [Serializable]
    public class DialogueInfo
    {
        /// <summary>
        /// Data about dialogue.
        /// </summary>
        [Serializable]
        public class DialogueData
        {
            /// <summary>
            /// Data about particular dialogue with particular npc.
            /// </summary>
            [Serializable]
            public class DialogueInfo
            {
                #region Public and private fields.

                [SerializeField]
                private string dialogue;

                [SerializeField]
                private int count;

                /// <summary>
                /// These are TimeCounter.TimeSinceStart values. The constructor adds one, and
                /// RegisterDialogue appends one per call and re-sorts the list.
                /// </summary>
                [SerializeField]
                private List<double> dialogueTimeStamps = new List<double>();

                #endregion

                /// <summary>
                /// Constructor.
                /// </summary>
                public DialogueInfo(string dialogue, double timeStamp)
                {
                    this.dialogue = dialogue;

                    dialogueTimeStamps.Add(timeStamp);
                }

                #region Properties.

                public string Dialogue
                {
                    get
                    {
                        return dialogue;
                    }
                }

                public List<double> DialogueTimeStamps
                {
                    get
                    {
                        return dialogueTimeStamps;
                    }
                }

                /// <summary>
                /// A fresh entry starts at 0; RegisterDialogue increments it right after GetInfo
                /// creates it.
                /// </summary>
                public int Count { get { return count; } set { count = value; } }

                #endregion
            }

            #region Public and private fields.

            [SerializeField]
            private string npcTag = string.Empty;

            [SerializeField]
            private List<DialogueInfo> dialoguesTags = new List<DialogueInfo>();

            #endregion

            /// <summary>
            /// Constructor.
            /// </summary>
            public DialogueData(string npcTag)
            {
                this.npcTag = npcTag;
            }

            #region Properties.

            public string NpcTag
            {
                get
                {
                    return npcTag;
                }
            }

            public List<DialogueInfo> DialoguesTags
            {
                get
                {
                    return dialoguesTags;
                }
            }

            #endregion

            #region Methods.

            /// <summary>
            /// Returns info for specified dialogue. 
            /// </summary>
            public DialogueInfo GetInfo(string dialogue, bool createIfNotExist = true)
            {
                // This is a linear search by exact string match. Entries created through this
                // method are unique per dialogue string.
                DialogueInfo info = DialoguesTags.Find(x => x.Dialogue == dialogue);

                // With createIfNotExist false this is a pure lookup that returns null on a miss,
                // so the query methods never add entries.
                if (info == null && createIfNotExist)
                {
                    info = new DialogueInfo(dialogue, TimeCounter.Instance.TimeSinceStart);
                    DialoguesTags.Add(info);
                }

                return info;
            }

            #endregion
        }

        #region Public and private fields.

        [SerializeField]
        private List<DialogueData> dialogueData = new List<DialogueData>();

        #endregion

        #region Methods.

        /// <summary>
        /// Registers new dialogue.
        /// </summary>
        public void RegisterDialogue(string npc, string dialogue)
        {
            // NPC entries are created only on first registration, so an NPC with nothing recorded
            // has no entry.
            DialogueData data = GetDialoguesInfoForNPC(npc);
            if (data == null)
            {
                data = new DialogueData(npc);
                dialogueData.Add(data);
            }

            DialogueData.DialogueInfo dialogueInfo = data.GetInfo(dialogue);

            dialogueInfo.Count++;
            dialogueInfo.DialogueTimeStamps.Add(TimeCounter.Instance.TimeSinceStart);
            // Sorting keeps the stamps ascending: the first is the earliest recorded time and the
            // last is the latest.
            dialogueInfo.DialogueTimeStamps.Sort();
        }

        /// <summary>
        /// Returns count of dialogues for specified npc. If npc is empty, then
        /// result will be sum of counts of the dialogue for all npc. If dialogue is null, then
        /// result will be amount of dialogue types the npc has.
        /// </summary>
        public int GetDialoguesCount(string npc, string dialogue)
        {
            // Example: NPC A has "hello" with Count 2 and NPC B has it with Count 3. With an empty
            // npc and "hello" the result is 5; with npc "A" it is 2. With npc "A" and a null
            // dialogue it is the number of distinct dialogues A has. An unknown npc gives 0.
            if (string.IsNullOrEmpty(npc))
            {
                int result = 0;

                for (int i = 0; i < dialogueData.Count; ++i)
                {
                    DialogueData data = dialogueData[i];
                    DialogueData.DialogueInfo info = data.GetInfo(dialogue, false);

                    if (info != null)
                    {
                        result += info.Count;
                    }
                }

                return result;
            }
            else
            {
                DialogueData data = GetDialoguesInfoForNPC(npc);

                if (data == null)
                {
                    return 0;
                }

                if (dialogue == null)
                {
                    return data.DialoguesTags.Count;
                }

                DialogueData.DialogueInfo dialogueInfo = data.GetInfo(dialogue, false);
                if (dialogueInfo == null)
                {
                    return 0;
                }

                return dialogueInfo.Count;
            }
        }

        /// <summary>
        /// Returns dialogue info for specified npc.
        /// </summary>
        public DialogueData GetDialoguesInfoForNPC(string npc)
        {
            // Exact NpcTag match; returns null for an NPC that never registered a dialogue.
            return dialogueData.Find(x => x.NpcTag == npc);
        }

        /// <summary>
        /// Fills info about all npc for specified dialogue.
        /// </summary>
        public void FillInfoForDialogue(string dialogueId, List<DialogueData.DialogueInfo> data)
        {
            if (data == null)
            {
                return;
            }

            // The caller's list is emptied and then gets at most one entry per NPC, in the order
            // the NPCs were first registered. These are the stored objects themselves, so changing
            // them changes the saved data.
            data.Clear();
            for (int i = 0; i < dialogueData.Count; ++i)
            {
                DialogueData dialogueData_ = dialogueData[i];

                List<DialogueData.DialogueInfo> dialoguesData = dialogueData_.DialoguesTags;
                DialogueData.DialogueInfo dialogueData__ = dialoguesData.Find(x => x.Dialogue == dialogueId);

                if (dialogueData__ == null)
                {
                    continue;
                }

                data.Add(dialogueData__);
            }
        }
        #endregion
    }
    #endregion

    private DialogueInfo info = new DialogueInfo();

    public DialogueInfo Info
    {
        get
        {
            return info;
        }
    }

    /// <summary>
    /// Subscribing happens before the wait, so a save raised during loading writes whatever info
    /// holds at that moment.
    /// </summary>
    private IEnumerator Start()
    {
        EventManager.Instance.OnSaveGame += Save;
        EventManager.Instance.OnLevelReloadEnd += Reset;
        yield return StartCoroutine(WaitForDatabaseIsReady());
        Load();
    }

    private void OnDestroy()
    {
        EventManager.Instance.OnSaveGame -= Save;
        EventManager.Instance.OnLevelReloadEnd -= Reset;
    }

    private void Reset()
    {
        StartCoroutine(DoReset());        
    }

    private IEnumerator DoReset()
    {
        yield return StartCoroutine(WaitForDatabaseIsReady());
        Load();
    }

    protected IEnumerator WaitForDatabaseIsReady()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        // Polls at the end of each frame until ItemDatabase is Ready; Load is not reached before
        // then.
        while (!Singleton<ItemDatabase>.Instance.Ready)
        {
            yield return wait;
        }
    }

    /// <summary>
    /// Loads info about dialogues from player save file.
    /// </summary>
    private void Load()
    {
        string key = "Dialogue info";
        if (PlayerSaveManager.HasKey(key))
        {
            // The info object is replaced, not filled, so references taken earlier from Info or
            // GetDialoguesInfoForNPC still point at the old tree.
            info = JsonUtility.FromJson<DialogueInfo>(PlayerSaveManager.LoadSave<string>(key));
        }
        else
        {
            info = new DialogueInfo();
        }
    }

    /// <summary>
    /// Saves info about dialogues.
    /// </summary>
    public void Save()
    {
        // Writes pretty-printed JSON under the same key that Load reads.
        PlayerSaveManager.AddSave("Dialogue info", JsonUtility.ToJson(info, true));
    }
}
