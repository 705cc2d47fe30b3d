/*
 * Action that, on entering its state, hands its configured quest asset to the first
 * PlayerQuestsHolder found in the scene; if there is none, it logs an error and does nothing.
 */
using UnityEngine;
using GalteVel;

namespace QuestSystem
{
    [MenuLocation("Quest system/Start quest")]
    public class StartQuest : Action, IOnEnterHandler
    {
        [SerializeField]
        private QuestStateMachine quest;

        public void OnEnter(Transition transition)
        {
            var playerQuestsHolder = FindObjectOfType<PlayerQuestsHolder>();

            if(playerQuestsHolder == null)
            {
                Debug.LogError("No quest holder in scene");
                return;
            }

            playerQuestsHolder.StartQuest(quest);
        }
    }
}
