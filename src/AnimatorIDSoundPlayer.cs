/*
 * Animator state behaviour that asks an IIDSoundPlayer on the animator's object to play a sound by
 * id. It plays once per loop of a looping state, and once in total for a state that does not loop,
 * as soon as the loop passes the normalizedDelay fraction.
 */
using UnityEngine;

public class AnimatorIDSoundPlayer : StateMachineBehaviour 
{
	[SerializeField]
	private string id;

	[SerializeField]
	private float delay;

	[Range(0, 1)]
	[SerializeField]
	private float normalizedDelay = 0.1f;

	[Range(0, 1)]
	[SerializeField]
	private float volume = 1;

	/// <summary>
	/// Index of the loop already handled; -1 means no sound yet in this state visit.
	/// </summary>
	private int lastPlayed = -1;

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		lastPlayed = -1;		
	}

	public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		int currentPlayed = (int)stateInfo.normalizedTime;
		
		if (currentPlayed == lastPlayed)
			return;

		// The fraction within the current loop. For example, normalizedTime 2.3 gives loop 2 and
		// fraction 0.3, which passes a 0.1 delay.
		float nt = stateInfo.normalizedTime - currentPlayed;

		if (nt < normalizedDelay)
			return;

		// A state that does not loop plays only its first sound.
		if (!stateInfo.loop && lastPlayed != -1)
			return;

		lastPlayed = currentPlayed;
		
		IIDSoundPlayer soundPlayer = animator.GetComponent<IIDSoundPlayer>();

		if (soundPlayer == null)
			return;

		soundPlayer.PlaySound(id, delay, volume);
	}
}
