/*
 * Sends a zoom allowed or disallowed flag through EventManager, either when this state is entered
 * or when it is left. newZoomState picks both the moment and the flag, so exactly one of the two
 * callbacks acts.
 */
using UnityEngine;

public class ChangeZoomState : StateMachineBehaviour {

	public enum ZoomState {
		AllowedOnEnter,
		DisallowedOnEnter,
		AllowedOnExit,
		DisallowedOnExit
	}

	[SerializeField]
	private ZoomState newZoomState = ZoomState.DisallowedOnEnter;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (newZoomState == ZoomState.AllowedOnEnter || newZoomState == ZoomState.DisallowedOnEnter) {
			EventManager.Instance.SendZoomAllowmentStateChanged(newZoomState == ZoomState.AllowedOnEnter);
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (newZoomState == ZoomState.AllowedOnExit || newZoomState == ZoomState.DisallowedOnExit) {
			EventManager.Instance.SendZoomAllowmentStateChanged(newZoomState == ZoomState.AllowedOnExit);
		}
	}

}
