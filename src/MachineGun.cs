/*
 * Automatic weapon that reports IsOneShoot as false and uses its MachineGunAudio as the audio
 * holder.
 */
using UnityEngine;

public class MachineGun : AutomaticWeapon
{
    [SerializeField]
    private MachineGunAudio audioSound;
    public override bool IsOneShoot
    {
        get
        {
            return false;
        }
    }
    protected override void InitAudio()
    {
        audioHolder = audioSound;
    }
}
