// The sounds of a sniper rifle.
using System;

[Serializable]
public class SniperAudio : WeaponAudio
{
}
