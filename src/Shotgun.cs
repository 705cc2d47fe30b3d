/*
 * Fires a shotgun driven by animator states. Entering the fire state spends up to bulletsPerShoot
 * rounds and launches roundsCount pellets that share the weapon's damage. It then shows the flash,
 * ejects a shell, plays the fire sound and starts an automatic reload when the magazine is empty.
 * Reloading is controlled by animator parameters. In Basic mode the ReloadBullets state behaviour
 * calls OnReload for each load step until nothing is left to load. In Clip mode the whole magazine
 * is filled when the reload state ends. The animator callbacks are subscribed in OnEnable and
 * removed in OnDisable.
 */
using UnityEngine;



[System.Serializable]
public class Shotgun: Firearm, IReloadableWeapon, IZoomableWeapon, IReloadBulletsListener
{
    /// <summary>
    /// Basic loads rounds step by step through OnReload; Clip fills the magazine all at once at the
    /// end of the reload state.
    /// </summary>
    public enum ShotgunReloadType
    {
        Basic,
        Clip
    }

    [SerializeField]
    private ShotgunReloadType reloadType;

    [SerializeField]
    private ShotgunAudio audioSound;
    
    private Coroutine checkReloadState;

    [SerializeField]
    private bool pumpAfterShoot = true;

    [SerializeField]
    protected int roundsCount = 1;

    [SerializeField]
    protected int shootsCount = 1;

    [SerializeField]
    protected int bulletsPerShoot = 1;

    protected bool ReloadCheck()
    {
        // True only when the player has spare ammo and the magazine is below the weapon's
        // capacity.
        return holder.PlayerAmmo.Count > 0 && holder.Ammo < holder.Weapon.AmmoCount;
    }

    public override bool IsOneShoot
    {
        get
        {
            return true;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        EventManager.Instance.OnEnterReloadState += OnEnterReloadState;
        EventManager.Instance.OnExitReloadState += OnExitReloadState;

        EventManager.Instance.OnEnterFireState += OnEnterFireState;
        EventManager.Instance.OnExitFireState += OnExitFireState;

        // Applied here and again in Initialize, so the animator flag is set in whichever of the
        // two runs while an animator is present.
        SetPumpAfterShot();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        EventManager.Instance.OnEnterReloadState -= OnEnterReloadState;
        EventManager.Instance.OnExitReloadState -= OnExitReloadState;

        EventManager.Instance.OnEnterFireState -= OnEnterFireState;
        EventManager.Instance.OnExitFireState -= OnExitFireState;
    }

    protected override void InitAudio()
    {
        audioHolder = audioSound;
    }

    protected virtual void OnEnterFireState(AnimatorStateInfo info)
    {
        // Firing cancels any pending reload in both the animator and the player's reload flag.
        m_animator.SetBool(WeaponAnimationParameters.ReloadTrigger, false);

        if (Singleton<Player>.Instance.FPPlayer.Reload.Active)
            Singleton<Player>.Instance.FPPlayer.Reload.Active = false;

        // With bulletsPerShoot 1, shootsCount 1 and 5 rounds loaded, amount is 1 and mod is 1.
        // Each of 9 pellets then deals Damage / 9. With an empty magazine, amount and mod are both
        // 0, so the pellets deal no damage. shootsCount must not be zero.
        int amount = Mathf.Min(holder.Ammo, bulletsPerShoot);

        float mod = (float)amount / shootsCount;

        holder.Ammo -= amount;
        
        for(int i = 0; i < roundsCount; ++i)
        {
            Use(new Bullet(
            holder.Weapon.Damage / roundsCount * mod,
            fireRange,
            Dispersion,
            damageModifierOverDistance,
            maxPenetrationsCount,
            penetrationPower,
            penetrationPowerOverDistance,
            forceOverDistance));
        }


        if (flash)
            flash.Show();

        Eject();
        
        SoundPlayer.PlaySound(audioSound.fire, 0f, 1f);

        // Checked after the shot and again when the fire state ends, so an empty magazine always
        // leads to a reload attempt.
        CheckAutoReload();

    }

    protected void OnExitFireState()
    {
        CheckAutoReload();
    }

    protected void CheckAutoReload()
    {
        if (holder.Ammo <= 0)
        {
            AutoReload();
        }
    }

    public override void Reload()
    {
        // Does nothing without spare ammo or with a full magazine, so the reload animation never starts for zero rounds.
        if (ReloadCheck())
        {
            m_animator.SetInteger(WeaponAnimationParameters.AmmoToReloadHash, holder.ReloadPossibility);
            m_animator.SetBool(WeaponAnimationParameters.ReloadTrigger, true);
        }
    }

    protected void OnEnterReloadState(AnimatorStateInfo info)
    {
    }

    protected virtual void ReloadClip()
    {
        holder.ReloadAllAmmo();

        m_animator.SetBool(WeaponAnimationParameters.ReloadTrigger, false);
    }


    protected void OnExitReloadState()
    {
        // Only Clip mode loads here; Basic mode has already loaded through OnReload.
        if (reloadType == ShotgunReloadType.Clip)
            ReloadClip();

        Singleton<Player>.Instance.FPPlayer.Reload.Active = false;

        // Hides the loaded-shell model, if the object has one, once the reload finishes.
        AmmoVisibilityListener listener = GetComponent<AmmoVisibilityListener>();

        if (listener)
            listener.HideAmmo();

        
    }

    public override void Initialize(WeaponItem weapon, FPPlayerEventHandler fpPlayer, FPCamera fpCamera)
    {
        base.Initialize(weapon, fpPlayer, fpCamera);

        SetPumpAfterShot();
    }

    private void SetPumpAfterShot()
    {
        // Writes the parameter only when the flag is true; a false flag leaves the animator's own
        // default in place.
        if (m_animator && pumpAfterShoot)
            m_animator.SetBool(WeaponAnimationParameters.PumpAfterShootHash, pumpAfterShoot);
    }

    #region IReloadBulletsListener


    /// <summary>
    /// Called by the ReloadBullets state behaviour for each load step. It adds count rounds,
    /// updates the remaining count in the animator and clears the Reload bool when no more can be
    /// loaded, which ends the reload loop.
    /// </summary>
    public void OnReload(int count)
    {
        holder.ReloadAmmo(count);

        m_animator.SetInteger(WeaponAnimationParameters.AmmoToReloadHash, holder.ReloadPossibility);

        bool isReloadEnd = holder.ReloadPossibility == 0;

        m_animator.SetBool(WeaponAnimationParameters.Reload, !isReloadEnd);
    }

    #endregion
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
