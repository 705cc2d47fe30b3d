/*
 * Action that, on entering its state, stores in the target integer how many live Tag components
 * carry the tag string, or 0 for an unknown tag.
 */
using UnityEngine;
using GalteVel;

namespace QuestSystem
{
    [MenuLocation("Quest system/Get objects with quest tag count")]
    public class GetObjectsWithQuestTagCount : Action, GalteVel.IOnEnterHandler, GalteVel.IInitializableStateMachineObject
    {
        [SerializeField]
        private StringVariable tag;

        /// <summary>
        /// Initialize creates only the tag, so this must be assigned before OnEnter has any effect.
        /// </summary>
        [SerializeField]
        private IntegerVariable target;

        public void Initialize()
        {
            tag = Owner.CreateStateMachineObject<StringVariable>();
        }

        public void OnEnter(Transition transition)
        {
            if(target == null || tag == null)
            {
                return;
            }

            target.IntegerValue = Tag.GetObjectsWithTagCount(tag.Value);
        }
    }
}
