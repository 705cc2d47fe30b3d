/*
 * Actions layer that runs its base update only while the scene's PlayerQuestsHolder marks the
 * owning quest state machine for ticking. The holder is cached in a static field shared by every
 * TickLayer.
 */
using QuestSystem;
using UnityEngine;
using GalteVel;

public class TickLayer : ActionsLayer
{
	static PlayerQuestsHolder questsHolder;

	static PlayerQuestsHolder QuestsHolder
	{
		get
		{
			if (questsHolder == null)
			{
				questsHolder = FindObjectOfType<PlayerQuestsHolder>();
			}

			return questsHolder;
		}
	}

	public override void UpdateLayer()
	{
		if (QuestsHolder == null)
		{
			return;
		}

		// An owner that is not a QuestStateMachine is passed on as null by the cast.
		if (!QuestsHolder.IsTickQuestStateMachine(Owner as QuestStateMachine))
		{
			return;
		}

		base.UpdateLayer();
	}
}
