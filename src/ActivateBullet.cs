/*
 * When the animator enters this state, asks any IOnActivateBulletHandler on the animator's object
 * to activate bullet index after delay.
 */
using UnityEngine;
using UnityEngine.Events;

public class ActivateBullet : StateMachineBehaviour {

	[SerializeField]
	private int index;
	[SerializeField]
	private float delay = 0.2f;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		var handler = animator.GetComponent<IOnActivateBulletHandler>();
		if (handler != null) {
			handler.Activate(index, delay);
		}
	}

}
