/*
 * Single-shot sniper rifle that reuses semi-automatic firing and supplies its own sound set.
 * FireNow is true from entering the fire state until leaving it, so other code can tell when a
 * shot is in progress. Zooming is exposed through the zoom interface by forwarding to the base
 * class.
 */
using UnityEngine;



[System.Serializable]
[RequireComponent(typeof(GunSight))]
public sealed class SniperRifle: SemiAutomaticWeapon, IZoomableWeapon
{
    [SerializeField]
    private SniperAudio audioSound;

    public override bool IsOneShoot
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Set only by the fire-state callbacks; it is true between entering and leaving the fire
    /// state.
    /// </summary>
    public bool FireNow { get; private set; }

    protected override void OnEnterFireState(AnimatorStateInfo info)
    {
        base.OnEnterFireState(info);

        FireNow = true;
    }

    protected override void OnExitFireState()
    {
        base.OnExitFireState();

        FireNow = false;
    }

    protected override void InitAudio()
    {
        audioHolder = audioSound;
    }

    #region IZoomableWeapon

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

    #endregion
}
