/*
 * Dialogue node exits that hold back their transitions until an optional DialogueExitAction is
 * ready. A DialogueNodeExit owns one action and forwards enter, update and exit events to
 * whichever handler interfaces that action implements. It reports no transition while the action
 * is not ready. DialogueNodeExitBehaviour asks its dialogue exits in index order and takes the
 * first transition found.
 */
using UnityEngine;
using GalteVel;

namespace GalraVio
{
    public abstract class DialogueExitAction : StateMachineObject
    {
        /// <summary>
        /// While false, the exit holding this action yields no transition.
        /// </summary>
        public abstract bool IsReady
        {
            get;
        }

        protected DialogueExitAction()
        {
        }
    }

    public class DialogueNodeExit : MultiTransitionsNodeExit
    {
        [SerializeField]
        private DialogueExitAction action;

        public DialogueNodeExit()
        {
        }

        public DialogueExitAction Action
        {
            get
            {
                return action;
            }
        }

        public virtual bool CanActionBeAssigned(System.Type type)
        {
            // Accepts DialogueExitAction itself or any type derived from it.
            return type == typeof(DialogueExitAction) || type.IsSubclassOf(typeof(DialogueExitAction));
        }

        public DialogueExitAction CreateAction(System.Type type)
        {
            if (!CanActionBeAssigned(type))
            {
                Debug.LogError("Can't add action to dialogue exit");
                return null;
            }

            // The owner creates the object, and the result replaces the stored action.
            DialogueExitAction action = Owner.CreateStateMachineObject(type) as DialogueExitAction;
            this.action = action;

            return this.action;
        }

        public void RemoveAction()
        {
            // The action object is deleted before the reference is cleared.
            if(action)
                action.Delete();

            action = null;
        }

        public T CreateAction<T>() where T : DialogueExitAction
        {
            return CreateAction(typeof(T)) as T;
        }

        public override Transition GetSatisfiedTransition()
        {
            // An action that is not ready blocks every transition of this exit; with no action,
            // the base rule alone decides.
            if (action && !action.IsReady)
                return null;

            return base.GetSatisfiedTransition();
        }

        public override void OnEnter(Transition transition)
        {
            // Base handling runs before the action's handler, here and in Update and OnExit.
            base.OnEnter(transition);

            IOnEnterHandler handler = action as IOnEnterHandler;
            if (handler != null)
                handler.OnEnter(transition);
        }

        public override void Update()
        {
            base.Update();

            IOnUpdateHandler handler = action as IOnUpdateHandler;
            if (handler != null)
                handler.Update();
        }

        public override void OnExit(Transition transition)
        {
            base.OnExit(transition);

            IOnExitHandler handler = action as IOnExitHandler;
            if (handler != null)
                handler.OnExit(transition);
        }
    }

    public class DialogueNodeExitBehaviour : MultiNodeExitBehaviour
    {
        public DialogueNodeExitBehaviour()
        {
        }

        public override bool CanBeAdded(System.Type type)
        {
            return type == typeof(DialogueNodeExit) || type.IsSubclassOf(typeof(DialogueNodeExit));
        }

        public override Transition GetSatisfiedTransition()
        {
            // Exits that are not DialogueNodeExit are skipped, the earliest exit with a satisfied
            // transition wins, and null means none is ready.
            for (int i = 0; i < NodeExitsCount; i++)
            {
                DialogueNodeExit dialogueNodeExit = GetNodeExit(i) as DialogueNodeExit;
                if (dialogueNodeExit == null)
                    continue;

                Transition transition = dialogueNodeExit.GetSatisfiedTransition();

                if (transition != null)
                    return transition;
            }

            return null;
        }
    }
}
