/*
 * Supplies an audio clip that MelleWeapon.Hit plays instead of its default hit sound.
 */
using UnityEngine;

public class HitSoundOverrider : MonoBehaviour
{
    [SerializeField]
    private WeaponType type;
    [SerializeField]
    private AudioClip clip;

    public AudioClip Clip
    {
        get
        {
            return clip;
        }
    }
}
