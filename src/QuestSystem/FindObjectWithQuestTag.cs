/*
 * Action that, on entering its state, writes the first live object registered under the tag string
 * into the target variable, or null when no object has that tag.
 */
using UnityEngine;
using GalteVel;

namespace QuestSystem
{
    [MenuLocation("Quest system/Find object with quest tag")]
    public class FindObjectWithQuestTag : Action, IOnEnterHandler, IInitializableStateMachineObject
    {
        [SerializeField]
        private StringVariable tag;

        /// <summary>
        /// Initialize does not create this, so OnEnter does nothing until a variable is assigned.
        /// </summary>
        [SerializeField]
        private GameObjectVariable target;

        public void Initialize()
        {
            tag = Owner.CreateStateMachineObject<StringVariable>();
        }

        public void OnEnter(Transition transition)
        {
            if(tag == null || target == null)
            {
                return;
            }

            target.GameObject = Tag.GetObjectByTag(tag.Value);
        }
    }
}
