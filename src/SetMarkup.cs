/*
 * Action that sets an NPC's trade markup on state entry. The target id comes from the string
 * variable, or from the NPC component on the state machine's owner when that value is null. A
 * matching NPC in the scene gets the markup at once. Otherwise a MarkupChanger waits for the next
 * save, stores the value under the id followed by " markup", and detaches itself. It also detaches
 * without saving when a level reload starts.
 */
using GalteVel;
using UnityEngine;
using System;

[MenuLocation("Quest system/NPC/Set markup")]
public class SetMarkup : GalteVel.Action, IOnEnterHandler
{
    [SerializeField]
    private StringVariable charactedId;

    [SerializeField]
    private FloatVariable markup;

    public void OnEnter(Transition transition)
    {
        if (markup == null)
        {
            Debug.LogError("Markup can't be null");
            return;
        }

        // Only null falls back to the owner's NPC, so an empty string is used as an id.
        var srcId = charactedId != null ? charactedId.Value : null;
        if (srcId == null)
        {
            var npc = Owner.StateMachineOwner.GameObject.GetComponent<NPC>();
            if (npc == null)
            {
                Debug.LogError("Can't get NPC component of " + charactedId);
                return;
            }

            srcId = npc.CharacterId;
        }

        var characters = FindObjectsOfType<NPC>();
        var character = Array.Find(characters, x => x.CharacterId == srcId);

        if (character == null)
        {
            // The changer object stays reachable only through its two event subscriptions.
            var changer = new MarkupChanger();
            changer.markup = markup.FloatValue;
            changer.charactedId = srcId;
            EventManager.Instance.OnSaveGame += changer.Save;
            EventManager.Instance.OnLevelReloadStart += changer.Unsubscribe;
        }
        else
        {
            character.Markup = markup.FloatValue;
        }
    }

    private class MarkupChanger
    {
        public float markup;
        public String charactedId;

        public void Unsubscribe()
        {
            // Removing both handlers ensures that whichever event fires first, the changer acts at
            // most once.
            EventManager.Instance.OnSaveGame -= Save;
            EventManager.Instance.OnLevelReloadStart -= Unsubscribe;
        }

        public void Save()
        {
            Debug.Log("Markup change saved for " + charactedId + ". New markup is " + markup);
            PlayerSaveManager.AddSave(charactedId + " markup", markup);
            Unsubscribe();
        }
    }
}
