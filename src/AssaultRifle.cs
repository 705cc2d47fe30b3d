/*
 * Makes an automatic weapon that never fires single shots, uses its rifle sounds, and exposes
 * Firearm's animator-driven zoom through IZoomableWeapon.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class AssaultRifle : AutomaticWeapon, IZoomableWeapon
{
    [SerializeField] private RifleAudio audioSound;

    public override bool IsOneShoot
    {
        get { return false; }
    }

    protected override void InitAudio()
    {
        audioHolder = audioSound;
    }

    void IZoomableWeapon.Zoom(bool state)
    {
        Zoom(state);
    }

    bool IZoomableWeapon.IsZoomed
    {
        get { return IsZoomed; }
    }
}
