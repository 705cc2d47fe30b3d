/*
 * Sound player that can also play a sound by string id.
 */
using UnityEngine;

public interface IIDSoundPlayer : ISoundPlayer
{
	void PlaySound(string id, float delay, float volume);
}
