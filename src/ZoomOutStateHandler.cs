/*
 * Turns sniper zoom off on entering a zoom-out state, and tells EventManager the zoom state ended
 * on exit.
 */
using UnityEngine;
using UnityEngine.Events;

[SharedBetweenAnimators]
public class ZoomOutStateHandler : StateMachineBehaviour {

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		EventManager.Instance.SniperZoom(false);
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		EventManager.Instance.ExitZoomState();
	}

}
