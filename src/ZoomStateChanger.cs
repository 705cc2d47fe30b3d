/*
 * Turns entering and leaving this animator state into EventManager zoom events, so Firearm's zoom
 * flag follows the animation rather than input.
 */
using UnityEngine;

public class ZoomStateChanger : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        EventManager.Instance.EnterZoomState();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        EventManager.Instance.ExitZoomState();
    }
}
