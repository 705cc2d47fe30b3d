// The sounds of a shotgun.
using System;

[Serializable]
public class ShotgunAudio : WeaponAudio
{
}
