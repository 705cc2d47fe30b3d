/*
 * Tells any IMeleeAttackListener on the animator's object to perform attackName once in total for
 * a non-looping state, or once per cycle for a looping one. The whole part of normalizedTime
 * counts the cycles.
 */
using UnityEngine;

public class MeleeAttack : StateMachineBehaviour {

	[SerializeField]
	private string attackName;

	private int lastPlayed = -1;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		lastPlayed = -1;
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		var currentTime = (int)stateInfo.normalizedTime;

		if (currentTime == lastPlayed)
			return;

		if (!stateInfo.loop && lastPlayed != -1)
			return;

		lastPlayed = currentTime;
		var listener = animator.GetComponent<IMeleeAttackListener>();
		if (listener != null)
			listener.Attack(attackName);
	}

}
