/*
 * Quest condition that compares how many dialogues have been held with an NPC against a fixed
 * count. It reads the number from the scene's DialogueInfoHolder, which is found once and cached.
 * IsSatisfied is false whenever no holder exists.
 */
using UnityEngine;
using GalteVel;
using System;

[MenuLocation("Quest system/Dialogues/Check dialogue state")]
public class CheckDialogueState : Condition
{
    public enum Type
    {
        Less,
        More,
        Equal,
    }

    [SerializeField]
    private string npc;
    [SerializeField]
    private Type compareType;
    [SerializeField]
    private int count;
    [SerializeField]
    private GalraVio.DialogueStateMachine dialogue;

    private DialogueInfoHolder holder;
    /// <summary>
    /// The scene is searched only while the cached reference is null, so a destroyed holder, which
    /// Unity reports as null, triggers a fresh search.
    /// </summary>
    private DialogueInfoHolder Holder
    {
        get
        {
            if (holder == null)
            {
                holder = FindObjectOfType<DialogueInfoHolder>();
            }

            return holder;
        }
    }

    public override bool IsSatisfied
    {
        get
        {
            if (!Holder)
            {
                return false;
            }

            // With no dialogue asset assigned, null is passed as the dialogue id.
            var dialoguesCount = Holder.Info.GetDialoguesCount(npc, dialogue == null ? null 
                : dialogue.DialogueID);

            // All comparisons are strict: with count 2, Less holds for 0 or 1, More holds for 3 or
            // more, and Equal holds only for 2.
            if (compareType == Type.Less)
            {
                return dialoguesCount < count;
            }

            if (compareType == Type.Equal)
            {
                return dialoguesCount == count;
            }

            if (compareType == Type.More)
            {
                return dialoguesCount > count;
            }

            Debug.LogError("Unknown compare type");
            return false;
        }
    }
}
