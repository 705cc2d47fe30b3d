/*
 * Runs continuous fire from animator events. Entering the fire state starts a loop that fires one
 * bullet per state length until the magazine is empty, and leaving that state stops the loop or
 * starts a reload when the magazine is empty. Reload only starts the animation, and the magazine
 * is refilled when the reload state exits.
 */
using System.Collections;
using UnityEngine;

public abstract class AutomaticWeapon : Firearm, IReloadableWeapon
{
    private Coroutine fireCoroutine;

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

    public override void Reload()
    {
        m_animator.SetTrigger(WeaponAnimationParameters.ReloadTrigger);
        Singleton<Player>.Instance.FPPlayer.Reload.Active = true;
    }

    private void OnExitReloadState()
    {
        this.holder.ReloadAllAmmo();
        Singleton<Player>.Instance.FPPlayer.Reload.Active = false;
        if (this.isUsing)
        {
            // If the weapon is still in use when the reload ends, firing resumes through Use.
            this.Use(true);
        }
    }

    private void OnEnterFireState(AnimatorStateInfo info)
    {
        // The fire state's length in seconds becomes the delay between shots.
        this.fireCoroutine = StartCoroutine(BeginFire(info.length));
    }

    private IEnumerator BeginFire(float rate)
    {
        var delay = new WaitForSeconds(rate);
        while (holder.Ammo > 0)
        {
            Use(new Bullet(holder.Weapon.Damage, fireRange, Dispersion, damageModifierOverDistance,
                maxPenetrationsCount, penetrationPower, penetrationPowerOverDistance, forceOverDistance));
            if (flash)
            {
                flash.Show();
            }
            Eject();
            SoundPlayer.PlaySound(audioHolder.fire, 0, 1f);
            holder.Ammo--;
            yield return delay;
        }
        // Clears the animator's fire flag once the magazine runs dry.
        m_animator.SetBool(WeaponAnimationParameters.FireTrigger, false);
    }

    private void OnExitFireState()
    {
        // With an empty magazine the coroutine has already finished, so it goes to auto reload,
        // and the loop is stopped only when ammo remains.
        if (holder.Ammo == 0)
        {
            AutoReload();
        }
        else if (this.fireCoroutine != null)
        {
            StopCoroutine(this.fireCoroutine);
        }
    }
}
