/*
 * Signals EventManager on entering a zoom-in state, and turns sniper zoom on when that state ends.
 */
using UnityEngine;
using UnityEngine.Events;

[SharedBetweenAnimators]
public class ZoomInStateHandler : StateMachineBehaviour {

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		EventManager.Instance.EnterZoomState();
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		EventManager.Instance.SniperZoom(true);
	}

}
