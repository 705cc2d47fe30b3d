/*
 * On entering this state, asks any IOnDropBulletsHandler on the animator's object to drop bullets
 * after delay seconds.
 */
using UnityEngine;
using UnityEngine.Events;

public class DropBullets : StateMachineBehaviour {
    
    [SerializeField]
	private float delay = 0.5f;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        var handler = animator.GetComponent<IOnDropBulletsHandler>();
        if (handler != null) {
            handler.DropBullets(delay);
        }
    }

}
