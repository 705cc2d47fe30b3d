/*
 * Dialogue action that assigns a new dialogue to a character. The character ID comes from a string
 * variable or, failing that, from the NPC component on the state machine's owner. If an NPC with
 * that ID is in the scene, its dialogue is set at once. Otherwise a one-shot DialogueChanger
 * writes the change into the save data at the next save, and it is dropped if a level reload
 * starts first.
 */
using UnityEngine;
using GalteVel;

namespace TheSunGalteVel
{
    [MenuLocation("Dialogue system/Change dialogue")]
    public class ChangeDialogue : Action, IOnEnterHandler
    {
        [SerializeField]
        private StringVariable charactedId;
        [SerializeField]
        private GalraVio.DialogueStateMachine dialogue;

        public void OnEnter(Transition transition)
        {
            // id is null when the variable is unset or holds null; both cases fall back to the
            // owner's NPC component.
            string id = charactedId != null ? charactedId.Value : null;
            if(charactedId != null)
            {
                Debug.Log(charactedId.Value);
            }

            if(id == null)
            {
                NPC owner = Owner.StateMachineOwner.GameObject.GetComponent<NPC>();

                if (owner == null)
                {
                    Debug.LogError("Can't get NPC component of " + charactedId);
                    return;
                }
                id = owner.CharacterId;
            }

            // Searches every NPC in the scene and takes the first whose character ID matches.
            NPC npc = System.Array.Find(FindObjectsOfType<NPC>(), (x) => x.CharacterId == id);

            if (npc == null)
            {
                // Each deferred change gets its own changer, so several entries before a save
                // register several writes for the same ID.
                var saver = new DialogueChanger();

                saver.dialogue = this.dialogue;
                saver.charactedId = id;

                EventManager.Instance.OnSaveGame += saver.Save;
                EventManager.Instance.OnLevelReloadStart += saver.Unsubscribe;
            }
            else
            {
                npc.Dialogue = this.dialogue;
            }
        }

        /// <summary>
        /// Holds its own copies of the dialogue and character ID for the pending write.
        /// </summary>
        private class DialogueChanger
        {
            public GalraVio.DialogueStateMachine dialogue;
            public string charactedId;
            public void Unsubscribe()
            {
                EventManager.Instance.OnSaveGame -= Save;
                EventManager.Instance.OnLevelReloadStart -= Unsubscribe;
            }

            public void Save()
            {
                Debug.Log("Dialogue change saved for " + charactedId + ". The new dialogue is " + dialogue.DialogueID);
                var data = new DialogueSaveData();
                data.CurrentDialogue = dialogue;

                // Stored under the bare character ID as serialized DialogueSaveData, then
                // unsubscribed so it writes at most once.
                PlayerSaveManager.AddSave(charactedId, data.Serialize());
                Unsubscribe();
            }

        }
    }



}
