/*
 * Animator state behaviour that turns inventory access on or off through the event manager. Mode
 * chooses whether the message is sent on entering or on leaving the state, and whether it allows
 * or blocks access. Each mode reacts to only one of the two callbacks.
 */
using UnityEngine;

public class InventoryAccessStateChanger : StateMachineBehaviour 
{
    [SerializeField]
    private Mode mode;

    public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (mode == Mode.AllowOnEnter)
            EventManager.Instance.SendInventoryAccessStateChanged(true);
        else if (mode == Mode.DisallowOnEnter)
            EventManager.Instance.SendInventoryAccessStateChanged(false);
    }

    public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (mode == Mode.AllowOnExit)
            EventManager.Instance.SendInventoryAccessStateChanged(true);
        else if (mode == Mode.DisallowOnExit)
            EventManager.Instance.SendInventoryAccessStateChanged(false);
    }

    public enum Mode
    {
        AllowOnEnter,
        DisallowOnEnter,
        AllowOnExit,
        DisallowOnExit
    }

}
