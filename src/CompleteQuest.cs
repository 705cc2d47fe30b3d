/*
 * Quest action that marks a quest completed in the scene's PlayerQuestsHolder, which is searched
 * for again on each entry.
 */
using UnityEngine;
using GalteVel;
using QuestSystem;

[MenuLocation("Quest system/Complete quest")]
public class CompleteQuest : Action, IOnEnterHandler
{
    [SerializeField]
    private QuestStateMachine questToBeDone;

    public void OnEnter(Transition transition)
    {
        PlayerQuestsHolder holder = FindObjectOfType<PlayerQuestsHolder>();
       
        if(holder == null)
        {
            Debug.LogError("No quest holder to complete quest");
            return;
        }

        QuestStateMachine quest = Owner as QuestStateMachine;

        // An explicitly set questToBeDone always wins. The owning quest machine is used only when
        // that field is empty, and if neither exists an error is logged and nothing is completed.
        if (quest == null || questToBeDone != null)
        {
            if(questToBeDone == null)
            {
                Debug.LogError("No quest to complete");
                return;
            }

            quest = questToBeDone;
        }

        holder.CompleteQuest(quest);
    }

}
