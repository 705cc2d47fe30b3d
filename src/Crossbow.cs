/*
 * Crossbow that builds on the bow with reload and zoom. Whenever the holder's ammo changes or the
 * weapon is unloaded, it shows or hides the arrow and sets the animator's HasArrow flag from the
 * loaded count. When a fire state ends, it triggers a reload if the crossbow is empty and reserve
 * ammo exists; otherwise it clears any pending reload trigger. Entering the reload state marks the
 * player's reload as active, and leaving that state clears it.
 */
using UnityEngine;

public class Crossbow : Bow, IReloadableWeapon, IZoomableWeapon
{
    /// <summary>
    /// Weapon item stored by Initialize so OnEnable and OnDisable can hook and unhook its OnUnload
    /// event.
    /// </summary>
    private WeaponItem weapon;
    private bool isZoomed;
    public bool IsZoomed
    {
        get
        {
            return isZoomed;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        UpdateArrow();
        if (holder != null)
        {
            holder.OnAmmoAmountChanged += OnAmmoAmountChanged;
        }
        if(weapon != null)
        {
            // Removing the handler before adding it keeps a single subscription when both
            // Initialize and OnEnable hook the same item.
            weapon.OnUnload -= OnUnloadWeapon;
            weapon.OnUnload += OnUnloadWeapon;
        }
        EventManager.Instance.OnEnterReloadState += OnEnterReloadState;
        EventManager.Instance.OnExitReloadState += OnExitReloadState;
        EventManager.Instance.OnExitFireState += OnExitFireState;
    }

    protected override void OnEnterReloadState(AnimatorStateInfo info)
    {
        base.OnEnterReloadState(info);
        Player.Instance.FPPlayer.Reload.Active = true;
    }

    private void OnExitReloadState()
    {
        Player.Instance.FPPlayer.Reload.Active = false;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (holder != null)
        {
            holder.OnAmmoAmountChanged -= OnAmmoAmountChanged;
        }

        if (weapon != null)
        { 
            weapon.OnUnload -= OnUnloadWeapon;
        }
        EventManager.Instance.OnEnterReloadState -= OnEnterReloadState;
        EventManager.Instance.OnExitReloadState -= OnExitReloadState;
        EventManager.Instance.OnExitFireState -= OnExitFireState;
    }

    protected override void UpdateArrow()
    {
        if (arrow == null || holder == null)
        {
            return;
        }
        // Unlike the bow, visibility follows the loaded round rather than reserve ammo.
        arrow.gameObject.SetActive(holder.Ammo > 0);
        m_animator.SetBool(WeaponAnimationParameters.HasArrow, holder.Ammo != 0);
    }

    public bool CanReload()
    {
        // A reload is allowed only with an empty crossbow and reserve left. For example, with Ammo
        // 0 and 3 reserve items it returns true; with Ammo 1 it returns false.
        return holder.PlayerAmmo.Count > 0 && holder.Ammo == 0;
    }

    public void Reload()
    {
        if (CanReload())
        {
            m_animator.SetTrigger(WeaponAnimationParameters.ReloadTrigger);
        }
    }

    protected override void OnEnterFireState(AnimatorStateInfo info)
    {
        base.OnEnterFireState(info);
        // Clears a queued reload trigger so it cannot fire the reload animation during the shot.
        m_animator.ResetTrigger(WeaponAnimationParameters.ReloadTrigger);
    }

    protected virtual void OnExitFireState()
    {
        if (CanReload())
        {
            Reload();
        }
        else
        {
            m_animator.ResetTrigger(WeaponAnimationParameters.ReloadTrigger);
        }
    }

    protected override void DoReload()
    {
        holder.ReloadAmmo(1);
    }

    public override void Initialize(WeaponItem weapon, FPPlayerEventHandler fpPlayer, FPCamera fpCamera)
    {
        this.weapon = weapon;
        base.Initialize(weapon, fpPlayer, fpCamera);

        UpdateArrow();
        holder.OnAmmoAmountChanged += OnAmmoAmountChanged;
        if (weapon != null)
        {
            weapon.OnUnload -= OnUnloadWeapon;
            weapon.OnUnload += OnUnloadWeapon;
        }
    }

    private void OnAmmoAmountChanged(int oldValue, int newValue)
    {
        UpdateArrow();
    }

    private void OnUnloadWeapon(AmmoItem item)
    {
        // After an unload the loaded count may be zero, so a pending reload trigger is dropped and
        // the arrow is refreshed.
        m_animator.ResetTrigger(WeaponAnimationParameters.ReloadTrigger);
        UpdateArrow();
    }

    public void Zoom(bool state)
    {
        // Expects a ProceduralAimHandler on the same GameObject; GetComponent is not null-checked
        // here.
        GetComponent<ProceduralAimHandler>().SetAimState(state);
        isZoomed = state;
        m_animator.SetTrigger(state ? WeaponAnimationParameters.ZoomOnTrigger : WeaponAnimationParameters.ZoomOffTrigger);
    }
}
