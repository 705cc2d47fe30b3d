/*
 * Asks any ISoundPlayer on the animator's object to play the clip once per state cycle, after
 * normalizedDelay of that cycle. It plays only once for a non-looping state, or when
 * forceSingleTime is set.
 */
using System;
using UnityEngine;

public class PlayWeaponSound : StateMachineBehaviour {

	[SerializeField]
	private AudioClip soundToPlay;

	[SerializeField]
	private float delay;

	[SerializeField][Range(0f, 1f)]
	private float normalizedDelay;

	[SerializeField]
	private bool forceSingleTime;

	[SerializeField]
	private float volume = 1f;

	private int lastPlayed = -1;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		lastPlayed = -1;
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		var currentTime = (int)stateInfo.normalizedTime;
		if (currentTime >= 1 && forceSingleTime)
			return;

		if (currentTime == lastPlayed)
			return;

		// Example: normalizedTime 2.6 with normalizedDelay 0.5 is cycle 2 at 0.6, so the clip
		// plays if cycle 2 has not played yet.
		var animTime = stateInfo.normalizedTime - currentTime;
		if (animTime < normalizedDelay)
			return;

		if (!stateInfo.loop && lastPlayed != -1)
			return;

		lastPlayed = currentTime;
		var soundPlayer = animator.GetComponent<ISoundPlayer>();
		if (soundPlayer == null)
			return;
		soundPlayer.PlaySound(soundToPlay, delay, volume);
	}

}
