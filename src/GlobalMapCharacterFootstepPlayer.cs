/*
 * Plays a footstep sound when an animation event calls OnPlayFootstep. The pitch is random within
 * its range, and the volume scales with the animator's movement-speed parameter.
 */
using UnityEngine;

public class GlobalMapCharacterFootstepPlayer : MonoBehaviour 
{

    private AudioSource footstepSource;

    private static readonly int MovementSpeedHash = Animator.StringToHash("Movement speed");

    private Animator animator;

    [SerializeField]
    private float minPitch = .2f;

    [SerializeField]
    private float maxPitch = .8f;

    [SerializeField]
    private float minVolume = .2f;

    [SerializeField]
    private float maxVolume = .6f;

    void Start () 
    {
        footstepSource = GetComponentInChildren<AudioSource>();
        // The Animator is expected on this same object, while the AudioSource may sit on a child.
        animator = GetComponent<Animator>();
    }

    public void OnPlayFootstep(AnimationEvent info)
    {
        if(footstepSource)
        {
            footstepSource.pitch = Random.Range(minPitch, maxPitch);
            // For example, a speed parameter of 2 and a random factor of 0.4 give 0.8; AudioSource
            // keeps its volume within 0 to 1.
            footstepSource.volume = animator.GetFloat(MovementSpeedHash) * Random.Range(minVolume, maxVolume);
            footstepSource.Play();
        }
    }
}
