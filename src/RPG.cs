/*
 * Rocket launcher that shows a child RPGRocket model while a round is loaded. Entering the fire
 * state removes the round and calls rocket.Shoot; Shoot launches a copy of the model and hides the
 * held one. The animator later calls Activate to show the model again after a delay. Reload loads
 * one round immediately. CanReload refreshes the reserve when it looks empty, and leaves zoom if
 * there is still nothing to load.
 */
using System.Collections;
using UnityEngine;

public class RPG : Weapon, IReloadableWeapon, IZoomableWeapon, IOnActivateBulletHandler
{
    [SerializeField]
    private Transform raycastStart;
    [SerializeField]
    private Transform raycastEnd;
    [SerializeField]
    private Transform failExplosionPosition;

    private RPGRocket rocket;
    private bool isZoomed;
    public bool IsZoomed
    {
        get
        {
            return isZoomed;
        }
    }

    /// <summary>
    /// True when a hit-layer collider lies between raycastStart and raycastEnd. The rocket then
    /// explodes at failExplosionPosition instead of flying.
    /// </summary>
    private bool IsPenetrated
    {
        get {
            var direction = raycastEnd.position - raycastStart.position;
            return Physics.Raycast(
                new Ray(raycastStart.position, direction.normalized),
                direction.magnitude,
                Player.Instance.HitMaker.HitLayers.value
                );
        }
    }

    public void Zoom(bool state)
    {
        m_animator.SetTrigger(state ? WeaponAnimationParameters.ZoomOnTrigger : WeaponAnimationParameters.ZoomOffTrigger);
        var handler = GetComponent<ProceduralAimHandler>();
        if (handler)
        {
            handler.SetAimState(state);
        }
        isZoomed = state;
    }

    protected override void InitAudio()
    { }

    public void Reload()
    {
        // The reload flag is set and cleared within this single call, with the round added at once
        // rather than at the end of the animation.
        Player.Instance.FPPlayer.Reload.Active = true;
        m_animator.SetTrigger(WeaponAnimationParameters.Reload);
        holder.ReloadAmmo(1);
        Player.Instance.FPPlayer.Reload.Active = false;
    }

    public bool CanReload()
    {
        if (holder.Full)
        {
            return false;
        }
        if (holder.PlayerAmmo.Count == 0)
        {
            holder.UpdatePlayerAmmo(false);
            if (holder.PlayerAmmo.Count == 0)
            {
                var zoomable = this as IZoomableWeapon;
                // When nothing can be loaded, the zoom is stopped and the animator is told to zoom
                // out.
                if (zoomable != null && zoomable.IsZoomed)
                {
                    Player.Instance.FPPlayer.Zoom.TryStop(true);
                    m_animator.SetTrigger(WeaponAnimationParameters.ZoomOffTrigger);
                }
                return false;
            }
        }
        return true;
    }

    public override void Initialize(WeaponItem weapon, FPPlayerEventHandler fpPlayer, FPCamera fpCamera)
    {
        base.Initialize(weapon, fpPlayer, fpCamera);
        rocket = GetComponentInChildren<RPGRocket>();
        if (rocket)
        {
            // The held rocket is visible only while a round is loaded.
            rocket.gameObject.SetActive(holder.Ammo > 0);
        }
    }

    #region Animator
    public void Activate(int index, float delay)
    {
        StartCoroutine(DoActivateBullet(index, delay));
    }

    private IEnumerator DoActivateBullet(int index, float delay)
    {
        // Shows the held rocket again once the delay passes; the index argument is not used here.
        yield return new WaitForSeconds(delay);
        if(rocket != null)
        {
            rocket.gameObject.SetActive(true);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        EventManager.Instance.OnEnterFireState += OnEnterFireState;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        EventManager.Instance.OnEnterFireState -= OnEnterFireState;
    }

    protected void OnEnterFireState(AnimatorStateInfo info)
    {
        if (rocket)
        {
            // Ammo is taken only when a rocket model was found at Initialize.
            holder.Ammo--;
            rocket.Shoot(IsPenetrated, failExplosionPosition.position);
        }
    }
    #endregion
}
