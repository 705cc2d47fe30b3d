/*
 * Contract for playing an AudioClip with a delay and volume.
 */
using UnityEngine;

public interface ISoundPlayer
{
	void PlaySound(AudioClip clip, float delay, float volume);
}
