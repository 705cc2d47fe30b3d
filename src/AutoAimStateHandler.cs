/*
 * Switches aim state on through EventManager when this state is entered and off when it is left;
 * it keeps no per-animator data.
 */
using UnityEngine;
using UnityEngine.Events;

[SharedBetweenAnimators]
public class AutoAimStateHandler : StateMachineBehaviour {

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		EventManager.Instance.ChangeAimState(true);
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		EventManager.Instance.ChangeAimState(false);
	}

}
