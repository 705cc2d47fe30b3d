/*
 * Quest asset state machine carrying an ID plus a localized name and description. On creation it
 * takes the first "Quest N" ID not used by any asset under Resources "Quests"; for example, it
 * picks "Quest 1" when "Quest 0" and "Quest 2" exist. Clone copies the ID, name and description
 * onto the copy, so a running quest still reports the asset's QuestId.
 */
using Localization;
using System;
using UnityEngine;
using GalteVel;

namespace QuestSystem
{
    public class QuestStateMachine : StateMachine
    {
        [SerializeField]
        private string questId;
        public string QuestId { get { return questId; } }

        [SerializeField]
        private LocalizedStringBundle questName;
        public LocalizedStringBundle QuestName { get { return questName; } }

        [SerializeField]
        private LocalizedStringBundle questDescription;
        public LocalizedStringBundle QuestDescription { get { return questDescription; } }

        protected override void Initialize()
        {
            base.Initialize();

            GC.Collect();

            var objectsOfSameType = Resources.LoadAll<QuestStateMachine>("Quests");

            for (int i = 0; ; i++)
            {
                var dialogueIdToBeSet = "Quest " + i;

                if (Array.Find(objectsOfSameType, x => x.questId == dialogueIdToBeSet) != null)
                {
                    continue;
                }
                else
                {
                    questId = dialogueIdToBeSet;
                    break;
                }
            }
        }

        public override StateMachine Clone(GameObject owner)
        {
            var clone = base.Clone(owner) as QuestStateMachine;

            clone.questName = questName;
            clone.questId = questId;
            clone.questDescription = questDescription;

            return clone;
        }
    }
}
