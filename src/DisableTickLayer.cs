/*
 * Quest action that asks the player's quest holder to disable the tick layer of the owning state
 * machine that contains this action's parent node.
 */
using UnityEngine;
using GalteVel;
using QuestSystem;

[MenuLocation("Quest system/Disable tick layer")]
public class DisableTickLayer : Action, IOnEnterHandler
{
    /// <summary>
    /// Static, so one cached holder is shared by every instance; a failed lookup is retried on the
    /// next access.
    /// </summary>
    private static PlayerQuestsHolder questsHolder;

    private static PlayerQuestsHolder QuestsHolder
    {
        get
        {
            if (questsHolder == null)
            {
                questsHolder = FindObjectOfType<QuestSystem.PlayerQuestsHolder>();
            }

            return questsHolder;
        }
    }

    public void OnEnter(Transition transition)
    {
        // Without a holder the action does nothing and logs nothing.
        if(QuestsHolder == null)
        {
            return;
        }

        // Copied to a local, which the lambda then captures.
        Node parent = ParentNode;

        QuestsHolder.DisableTickLayer(Owner.Find<TickLayer>(x => x.ContainsNode(parent)));
    }

}
