/*
 * Sends a top-panel allowed or disallowed flag through EventManager, either when this state is
 * entered or when it is left. newState picks both the moment and the flag. The exit handler also
 * logs newState every time it runs.
 */
using UnityEngine;

public class ChangeTopPanelState : StateMachineBehaviour {

	public enum ZoomState {
		AllowedOnEnter,
		DisallowedOnEnter,
		AllowedOnExit,
		DisallowedOnExit
	}

	[SerializeField]
	private ZoomState newState = ZoomState.DisallowedOnEnter;


	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (newState == ZoomState.AllowedOnEnter || newState == ZoomState.DisallowedOnEnter) {
			EventManager.Instance.SendTopPanelStateChanged(newState == ZoomState.AllowedOnEnter);
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        Debug.Log("LOL "+newState);

		if (newState == ZoomState.AllowedOnExit || newState == ZoomState.DisallowedOnExit) {
			EventManager.Instance.SendTopPanelStateChanged(newState == ZoomState.AllowedOnExit);
		}
	}

}
