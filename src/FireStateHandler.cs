/*
 * Reports entering a fire state, with its state info, and leaving it to EventManager; it keeps no
 * per-animator data.
 */
using UnityEngine;
using UnityEngine.Events;

[SharedBetweenAnimators]
public class FireStateHandler : StateMachineBehaviour {

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		EventManager.Instance.EnterFireState(stateInfo);
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		EventManager.Instance.ExitFireState();
	}

}
