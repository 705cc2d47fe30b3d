/*
 * Switches the player's zoom off instantly while this state plays. If the zoom was on at entry,
 * leaving the state tries to restart it. Each change is reported through SniperZoom.
 */
using UnityEngine;

public class SniperZoomDisabler : StateMachineBehaviour {

	private bool wasActive;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		wasActive = Player.Instance.FPPlayer.Zoom.Active;
		if (wasActive) {
			Player.Instance.FPPlayer.Zoom.Stop(0f);
			EventManager.Instance.SniperZoom(false);
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (wasActive) {
			if (Player.Instance.FPPlayer.Zoom.TryStart(true)) {
				EventManager.Instance.SniperZoom(true);
			}
		}
	}

}
