// The sounds of an assault rifle.
using System;

[Serializable]
public class RifleAudio : WeaponAudio
{
}
