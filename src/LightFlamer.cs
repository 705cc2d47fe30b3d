/*
 * Flamethrower. Use sets the animator fire bool and starts or stops the particle systems, the
 * flame sound, an ammo-drain coroutine and a per-frame Fire coroutine. The Fire coroutine shifts
 * the flame origin away from obstacles. When the loaded ammo reaches zero, Fire shuts the weapon
 * off and triggers a reload if one is possible. The animator's fire-state events call
 * SetShootState too, and leaving the reload state refills all ammo at once. The ammo view shows a
 * percentage instead of a bullet count.
 */
#pragma warning disable
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightFlamer : Weapon, IReloadableWeapon
{
    [SerializeField]
    private float consumptionDelayValue = 0.5f;
    /// <summary>
    /// Handle of the ammo-drain coroutine; it is kept so that repeated start calls replace it
    /// rather than stack.
    /// </summary>
    private Coroutine consumption;
    /// <summary>
    /// Handle of the obstacle-tracking loop started by Use.
    /// </summary>
    private Coroutine fire;

    #region Raycast shifting
    [SerializeField]
    private Transform startRaycastPosition;
    [SerializeField]
    private Transform endRaycastPosition;
    [SerializeField]
    private Transform flamePosition;
    [SerializeField]
    private Transform shiftedFlamePosition;
    private Vector3 initialFlamePosition;
    private Quaternion initialFlameRotation;
    #endregion
    #region Audio
    [SerializeField]
    private AudioSource flameSound;
    [SerializeField]
    private AudioSource emptySound;
    #endregion

    [SerializeField]
    List<ParticleSystem> shootingSystems;
    WaitForSeconds consumptionDelay;

    protected void Start()
    {
        // Caches the flame's local pose so UpdateFlamePosition can restore it once nothing blocks
        // the muzzle.
        initialFlamePosition = flamePosition.transform.localPosition;
        initialFlameRotation = flamePosition.transform.localRotation;
    }

    #region Initialization
    protected override void OnEnable()
    {
        // The wait object is built once per enable and reused by every drain step, so a change to
        // consumptionDelayValue applies only after the next enable.
        consumptionDelay = new WaitForSeconds(consumptionDelayValue);
        base.OnEnable();
        EventManager.Instance.OnEnterFireState += OnStartFire;
        EventManager.Instance.OnExitFireState += OnEndFire;
        EventManager.Instance.OnEnterReloadState += OnStartReload;
        EventManager.Instance.OnExitReloadState += OnExitReload;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        EventManager.Instance.OnEnterFireState -= OnStartFire;
        EventManager.Instance.OnExitFireState -= OnEndFire;

        EventManager.Instance.OnEnterReloadState -= OnStartReload;
        EventManager.Instance.OnExitReloadState -= OnExitReload;
    }
    #endregion

    private void OnStartReload(AnimatorStateInfo info)
    {
        // Stops the flame and its coroutines as soon as the reload animation begins.
        Use(false);
    }

    private void OnExitReload()
    {
        Player.Instance.FPPlayer.Reload.Active = false;
        holder.ReloadAllAmmo();
    }

    private IEnumerator Consumption()
    {
        while (true)
        {
            // The first unit is taken at once, then one per delay, and the guard keeps Ammo from
            // going negative. With 10 rounds and a 0.5 s delay, the tank is empty after about 4.5
            // s.
            if (holder.Ammo > 0)
            {
                holder.Ammo--;
            }
            yield return consumptionDelay;
        }
    }

    private void OnStartFire(AnimatorStateInfo state)
    {
        SetShootState(true);
    }

    private void OnEndFire()
    {
        SetShootState(false);
    }

    protected override void InitAudio()
    {
    }

    private void SetShootState(bool state)
    {
        for(int i = 0; i < shootingSystems.Count; i++)
        {
            if (state)
            {
                shootingSystems[i].Play();
            }
            else
            {
                shootingSystems[i].Stop();
            }
        }

        // Both Use and the fire-state event call this, so the old drain is stopped first to keep
        // only one running.
        if(consumption != null)
        {
            StopCoroutine(consumption);
        }

        if (state)
        {
            consumption = StartCoroutine(Consumption());
        }

        if (state)
        {
            flameSound.Play();
        }
        else
        {
            flameSound.Stop();
        }
    }

    public override void Use(bool enable)
    {
        // Firing needs a loaded amount above zero as well as the request.
        var isActive = holder.Ammo > 0 && enable;

        m_animator.SetBool(WeaponAnimationParameters.FireTrigger, isActive);
        isUsing = isActive;

        SetShootState(isActive);
        // The empty sound plays only when the player tries to fire with nothing loaded.
        if (enable && !isActive)
        {
            emptySound.Play();
        }

        if(fire != null)
        {
            StopCoroutine(fire);
        }
        if (isActive)
        {
            fire = StartCoroutine(Fire());
        }
    }

    private void UpdateFlamePosition()
    {
        Vector3 direction = endRaycastPosition.position - startRaycastPosition.position;
        // Casts from the start transform to the end transform against the player's hit layers,
        // ignoring triggers. A hit means something sits in front of the nozzle, so the flame moves
        // to the shifted pose in world space; otherwise it returns to the cached local pose.
        bool isHit = Physics.Raycast(
            startRaycastPosition.position,
            direction,
            direction.magnitude,
            Player.Instance.HitMaker.HitLayers.value,
            QueryTriggerInteraction.Ignore
            );
        if (isHit)
        {
            flamePosition.position = shiftedFlamePosition.position;
            flamePosition.rotation = shiftedFlamePosition.rotation;
        }
        else
        {
            flamePosition.localPosition = initialFlamePosition;
            flamePosition.localRotation = initialFlameRotation;
        }
    }

    private IEnumerator Fire()
    {
        while (holder.Ammo > 0)
        {
            UpdateFlamePosition();
            yield return null;
        }
        // Reached only after the loaded amount hits zero while the coroutine is running.
        Use(false);
        if (CanReload())
        {
            Reload();
        }
    }

    public void Reload()
    {
        m_animator.SetTrigger(WeaponAnimationParameters.Reload);
    }

    public bool CanReload()
    {
        // Returns false for a full tank. With an empty reserve, it refreshes the reserve once via
        // UpdatePlayerAmmo(false) and returns false only if the reserve is still empty.
        if (holder.Full)
        {
            return false;
        }
        if (holder.PlayerAmmo.Count == 0)
        {
            holder.UpdatePlayerAmmo(false);
            if (holder.PlayerAmmo.Count == 0)
            {
                return false;
            }
        }
        return true;
    }
    
    protected override void UpdateAmmoCountView(AmmoItem ammo)
    {
        holder.UpdatePercentageAmmo();
    }
}
