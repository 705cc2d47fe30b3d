/*
 * Action that, on state entry, finds a loaded NPC whose CharacterId equals the given id and calls
 * its OnUse with the scene's Player. This starts the interaction as if the player used that NPC. A
 * missing id, NPC or player logs an error and stops.
 */
using GalteVel;
using UnityEngine;
using System;

[MenuLocation("Dialogue system/Start dialogue")]
public class StartDialogue : GalteVel.Action, IOnEnterHandler
{
    [SerializeField]
    private StringVariable npcID;

    public void OnEnter(Transition transition)
    {
        if (npcID == null || string.IsNullOrEmpty(npcID.Value))
        {
            Debug.LogError("No NPC id provided");
            return;
        }

        var characters = FindObjectsOfType<NPC>();
        // When several NPCs share the id, the first one in the search result is used.
        var character = Array.Find(characters, x => x.CharacterId == npcID.Value);

        if (character == null)
        {
            Debug.LogError("No NPC with id found " + npcID.Value);
            return;
        }

        var player = FindObjectOfType<Player>();
        if (player == null)
        {
            Debug.LogError("No player found");
            return;
        }

        character.OnUse(player);
    }
}
