// The sounds of a weapon: taking it out, putting it away, an empty click and a shot.
using System;
using UnityEngine;

[Serializable]
public class WeaponAudio
{
    public AudioClip retrieve;
    public AudioClip putaway;
    public AudioClip empty;
    public AudioClip fire;
}
