/*
 * Condition that tests a quest's status in the scene's PlayerQuestsHolder. Each state is paired
 * with a negated one: the base check is computed from HasActiveQuest and HasCompletedQuest, and
 * the Not variants invert it.
 */
using UnityEngine;
using GalteVel;
using QuestSystem;

[MenuLocation("Quest system/Has quest")]
public class HasQuest : Condition
{
    [SerializeField]
    private QuestStateMachine quest;
    [SerializeField]
    private QuestState state;

    private PlayerQuestsHolder holder;

    /// <summary>
    /// Found in the scene on first access and cached per instance. While no holder exists it stays
    /// null and is searched for again.
    /// </summary>
    public QuestSystem.PlayerQuestsHolder Holder
    {
        get
        {
            if (holder == null)
            {
                holder = FindObjectOfType<PlayerQuestsHolder>();
            }

            return holder;
        }
    }

    public override bool IsSatisfied
    {
        get
        {
            // An unset quest is false for every state, negated ones included, and logs no error.
            if (quest == null)
            {
                return false;
            }

            if(Holder == null)
            {
                Debug.LogError("No quest holder found in the scene");
                return false;
            }

            bool res = false;
            
            switch (state)
            {
                case QuestState.Active:
                case QuestState.NotActive:
                    res = Holder.HasActiveQuest(quest);
                    break;
                case QuestState.Completed:
                case QuestState.NotCompleted:
                    res = Holder.HasCompletedQuest(quest);
                    break;
                case QuestState.Unassigned:
                case QuestState.NotUnasigned:
                    // Unassigned means the quest is neither active nor completed.
                    res = !Holder.HasActiveQuest(quest) && !Holder.HasCompletedQuest(quest);
                    break;
            }

            // The inversion follows the shared lookup. For a completed quest, NotCompleted first
            // gets true and ends up false, while NotActive depends only on whether the quest is
            // active.
            if(state == QuestState.NotActive || state == QuestState.NotCompleted || state == QuestState.NotUnasigned)
            {
                res = !res;
            }

            return res;
        }
    }

    public enum QuestState
    {
        Unassigned,
        NotUnasigned,
        Active,
        NotActive,
        Completed,
        NotCompleted,
    }
}
