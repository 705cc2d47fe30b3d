// The sounds of a machine gun.
using System;

[Serializable]
public class MachineGunAudio : WeaponAudio
{
}
