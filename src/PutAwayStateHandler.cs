/*
 * Tells EventManager when the animator leaves a put-away state; it keeps no per-animator data.
 */
using UnityEngine;
using UnityEngine.Events;

[SharedBetweenAnimators]
public class PutAwayStateHandler : StateMachineBehaviour {

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		EventManager.Instance.ExitPutAwayState();
	}

}
