/*
 * Condition that checks how long ago the player had a given dialogue with a given NPC, using
 * timestamps stored in the scene's DialogueInfoHolder. It finds the NPC's record and then the
 * entry whose dialogue ID matches. It takes that entry's first or last timestamp and compares the
 * time passed since then with a wait built from days, hours and minutes. Never is satisfied only
 * when no matching record exists.
 */
using UnityEngine;
using GalteVel;

[MenuLocation("Time/Check dialogue timestamp")]
public class CheckDialogueTimeStamp : Condition
{
    [SerializeField]
    private string npc;
    [SerializeField]
    private GalraVio.DialogueStateMachine dialogue;

    [SerializeField]
    private DialogueCompareType dialogueCompareType = DialogueCompareType.First;
    [SerializeField]
    private CompareType compareType = CompareType.Greater;

    [SerializeField]
    private float days;
    [SerializeField]
    private float hours;
    [SerializeField]
    private float minutes;

    private DialogueInfoHolder holder;

    /// <summary>
    /// Looked up in the scene on first use and cached. While no holder exists, the lookup is
    /// repeated on every call.
    /// </summary>
    private DialogueInfoHolder Holder
    {
        get
        {
            if(holder == null)
            {
                holder = FindObjectOfType<DialogueInfoHolder>();
            }

            return holder;
        }
    }

    public enum CompareType
    {
        Greater,
        Less,
        Never
    }

    public enum DialogueCompareType
    {
        First,
        Last
    }

    public override bool IsSatisfied
    {
        get
        {
            bool emptyString = string.IsNullOrEmpty(npc);
            bool emptyDialogue = dialogue == null;

            // A missing NPC name, dialogue or holder makes the condition false for every compare
            // type, Never included.
            if (emptyString || emptyDialogue || !Holder)
            {
                return false;
            }

            DialogueInfoHolder.DialogueInfo.DialogueData dialogueData = Holder.Info.GetDialoguesInfoForNPC(npc);

            if (dialogueData == null)
            {
                // No record for the NPC means the dialogue never happened, which only Never
                // accepts.
                return compareType == CompareType.Never;
            }

            var dialogueInfo = dialogueData.DialoguesTags.Find(x => x.Dialogue == dialogue.DialogueID);

            if(dialogueInfo == null)
            {
                return compareType == CompareType.Never;
            }

            double dialogueStamp = 0;

            // Assumes the entry has at least one timestamp: First reads index 0 and Last reads the
            // final one.
            switch (dialogueCompareType)
            {
                case DialogueCompareType.First:
                    dialogueStamp = dialogueInfo.DialogueTimeStamps[0];
                    break;
                case DialogueCompareType.Last:
                    dialogueStamp = dialogueInfo.DialogueTimeStamps[dialogueInfo.DialogueTimeStamps.Count - 1];
                    break;
            }

            double waitTime = days * TimeCounter.SecondsInDay + hours * TimeCounter.SecondsInHour + minutes * TimeCounter.SecondsInMinute;
            // elapsedTime is the wait still left. With a wait of 3600, a stamp of 1000 and a
            // current time of 3000, it is 3600 - 2000 = 1600, so Less holds. At a current time of
            // 5000 it is -400, so Greater holds.
            double elapsedTime = waitTime - (TimeCounter.Instance.TimeSinceStart - dialogueStamp);

            // Never has no case here, so once a record is found it yields false.
            switch (compareType)
            {
                case CompareType.Less:
                    return elapsedTime >= 0;
                case CompareType.Greater:
                    return elapsedTime < 0;

            }

            Debug.LogError("Unknown compare type");

            return false;
        }
    }
}
