// The sounds of a pistol.
using System;

[Serializable]
public class PistolAudio : WeaponAudio
{
}
