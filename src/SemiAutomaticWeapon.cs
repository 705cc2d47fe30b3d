/*
 * Fires one bullet per fire-animation cycle: entering the fire state, reported through
 * EventManager, spawns a Bullet, shows the flash, ejects a case, plays the sound and spends one
 * round. An empty magazine schedules AutoReload after autoReloadDelay seconds, and leaving the
 * reload state refills from the player's reserve and resumes firing if the trigger is still held.
 */
using UnityEngine;

public abstract class SemiAutomaticWeapon : Firearm, IReloadableWeapon
{
    [SerializeField]
    private float autoReloadDelay = 0.8f;

    protected override void OnEnable()
    {
        base.OnEnable();
        EventManager.Instance.OnEnterFireState += OnEnterFireState;
        EventManager.Instance.OnExitFireState += OnExitFireState;
        EventManager.Instance.OnExitReloadState += OnExitReloadState;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        EventManager.Instance.OnEnterFireState -= OnEnterFireState;
        EventManager.Instance.OnExitFireState -= OnExitFireState;
        EventManager.Instance.OnExitReloadState -= OnExitReloadState;
    }

    protected virtual void OnEnterFireState(AnimatorStateInfo info)
    {
        if (holder.Ammo > 0)
        {
            Use(new Bullet(holder.Weapon.Damage, fireRange, Dispersion, damageModifierOverDistance, maxPenetrationsCount, penetrationPower,
                penetrationPowerOverDistance, forceOverDistance));
            if (flash)
            {
                flash.Show();
            }
            Eject();
            SoundPlayer.PlaySound(audioHolder.fire, 0f, 1f);
            holder.Ammo--;
        }

        // Skipped while the player's reload is already active, so no second reload is queued.
        if (holder.Ammo == 0 && !Singleton<Player>.Instance.FPPlayer.Reload.Active)
        {
            Invoke("AutoReload", autoReloadDelay);
        }
    }

    protected virtual void OnExitFireState()
    {
        if (m_animator.GetBool(WeaponAnimationParameters.FireTrigger))
        {
            // Keeps the fire loop going only while rounds remain.
            m_animator.SetBool(WeaponAnimationParameters.FireTrigger, holder.Ammo != 0);
        }
        if (holder.Ammo == 0)
        {
            Invoke("AutoReload", autoReloadDelay);
        }
    }

    public override void Reload()
    {
        m_animator.SetTrigger(WeaponAnimationParameters.ReloadTrigger);
        Singleton<Player>.Instance.FPPlayer.Reload.Active = true;
    }

    protected virtual void OnExitReloadState()
    {
        holder.ReloadAllAmmo();
        Singleton<Player>.Instance.FPPlayer.Reload.Active = false;
        if (isUsing)
        {
            // isUsing still holds the trigger state from Use, so held fire continues after the
            // refill.
            Use(true);
        }
    }
}
