/*
 * Semi-automatic pistol that reports IsOneShoot as true, uses its PistolAudio, and supports zoom
 * by passing IZoomableWeapon calls to the inherited Zoom and IsZoomed.
 */
using UnityEngine;

[System.Serializable]
public class Pistol : SemiAutomaticWeapon, IZoomableWeapon
{
    [SerializeField]
    private PistolAudio audioSound;
    public override bool IsOneShoot
    {
        get
        {
            return true;
        }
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
        get
        {
            return IsZoomed;
        }
    }
}
