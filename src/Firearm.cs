/*
 * Serves as the base for guns. It turns weapon item stats into spread and fire rate, chooses
 * whether each bullet starts from the camera or the shooting point, and raises the fire event that
 * HitMaker answers. It also handles zoom, reload checks, empty clicks and shell ejection. Zoom is
 * requested through animator triggers, but the zoomed flag changes only when the animator enters
 * or leaves the zoom state and raises the matching event. Spread and fire rate come from
 * Initialize, so Initialize must run before bullets are fired.
 */
using System;
using Sensors;
using UnityEngine;

public abstract class Firearm : Weapon, IConditionalUsageWeapon, IFireEmptyHandler, IEjector, IReloadableWeapon
{
    [SerializeField] private Transform gunRaycastStart;
    [SerializeField] private Transform gunRaycastEnd;
    [SerializeField] private float cameraHitDistance = 4.5f;
    [SerializeField] protected float zoomedAccuracyScaler = 2.0f;
    [SerializeField] protected float normalAccurasyScaler = 1.0f;
    [SerializeField] protected int maxPenetrationsCount = 1;
    [SerializeField] protected float penetrationPower = 50.0f;
    [SerializeField] protected AnimationCurve penetrationPowerOverDistance = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 0.0f);
    [SerializeField] protected AnimationCurve damageModifierOverDistance = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
    [SerializeField] protected AnimationCurve forceOverDistance = AnimationCurve.Linear(0.0f, 20.0f, 1.0f, 5.0f);
    [SerializeField] protected AmmoShell ammoShell;
    [SerializeField] protected float fireRange = 100f;
    [SerializeField] private float cameraShakeFactor = 0.1f;
    [SerializeField] protected MuzzleFlash flash;
    [SerializeField] private Transform shootingPlace;
    [SerializeField, HideInInspector] protected float fireRate = 1.0f;

    protected float dispersion;

    private bool isZoomed;
    public abstract bool IsOneShoot { get; }
    public abstract void Reload();

    protected float Dispersion
    {
        get
        {
            // Zoomed weapons divide the base spread by zoomedAccuracyScaler: with defaults 2 and
            // 1, a spread of 0.02 becomes 0.01 while zoomed and stays 0.02 otherwise.
            var zoomableWeapon = this as IZoomableWeapon;
            if (zoomableWeapon == null)
            {
                return dispersion / normalAccurasyScaler;
            }
            return zoomableWeapon.IsZoomed ? dispersion / zoomedAccuracyScaler : dispersion / normalAccurasyScaler;
        }
    }

    public AmmoItem PlayerAmmo
    {
        get { return holder.PlayerAmmo; }
    }

    public bool IsZoomed
    {
        get { return isZoomed; }
        set
        {
            // Only sends the animator trigger, and isZoomed changes later when the zoom state is
            // actually entered or left.
            if (IsZoomed == value)
            {
                return;
            }
            Zoom(value);
        }
    }

    protected virtual void Start()
    {
        ammoShell.Init(transform.root.GetComponent<CharacterController>());
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        EventManager.Instance.OnEnterZoomState += OnEnterZoomState;
        EventManager.Instance.OnExitZoomState += OnExitZoomState;
        // The parameter is set only when the controller defines it, since setting a missing
        // parameter makes Unity log a warning.
        if (Array.Find(m_animator.parameters, x => x.nameHash == WeaponAnimationParameters.IsOneShotWeapon) != null)
        {
            m_animator.SetBool(WeaponAnimationParameters.IsOneShotWeapon, IsOneShoot);
        }
    }

    protected override void OnDisable()
    {
        // Leaves zoom before the weapon is disabled, so a put-away weapon does not stay zoomed.
        var zoomableWeapon = this as IZoomableWeapon;
        if (zoomableWeapon != null && zoomableWeapon.IsZoomed)
        {
            zoomableWeapon.Zoom(false);
        }
        base.OnDisable();
        EventManager.Instance.OnEnterZoomState -= OnEnterZoomState;
        EventManager.Instance.OnExitZoomState -= OnExitZoomState;
    }

    private bool ShouldShootFromCamera
    {
        get
        {
            var playerFPCamera = Singleton<Player>.Instance.FPCamera;
            // The camera is used when anything on the hit layers lies within cameraHitDistance in
            // front of it, or when something blocks the segment between the two gun raycast
            // points; otherwise bullets start at shootingPlace.
            if (Physics.Raycast(new Ray(playerFPCamera.transform.position, playerFPCamera.transform.forward),
                cameraHitDistance, Singleton<Player>.Instance.HitMaker.HitLayers.value))
            {
                return true;
            }
            var startPosToEndPos = gunRaycastEnd.position - gunRaycastStart.position;
            return Physics.Raycast(new Ray(gunRaycastStart.position, startPosToEndPos.normalized),
                startPosToEndPos.magnitude, Singleton<Player>.Instance.HitMaker.HitLayers.value);
        }
    }

    protected virtual void Use(Bullet bullet)
    {
        // With no subscriber, such as an enabled HitMaker, no bullet is fired and no shake
        // happens.
        if (EventManager.Instance.OnFireBullet != null)
        {
            bool shouldUseCamera = ShouldShootFromCamera;
            EventManager.Instance.OnFireBullet(bullet,
                shouldUseCamera ? Singleton<Player>.Instance.FPCamera.transform : shootingPlace);
            var zoomableWeapon = this as IZoomableWeapon;
            // Non-zoomable guns always shake, while zoomable ones shake only when zoomed with a
            // positive shake factor and never when hip firing.
            if (zoomableWeapon == null || (zoomableWeapon.IsZoomed && cameraShakeFactor > 0.0f))
            {
                ShakeWeapon();
            }
        }
    }

    private void ShakeWeapon()
    {
        FPCamera.AddForce2(UnityEngine.Random.insideUnitCircle*cameraShakeFactor);
    }

    private void OnEnterZoomState()
    {
        OnZoom(true);
    }

    private void OnZoom(bool state)
    {
        isZoomed = state;
        var procHandler = GetComponent<ProceduralAimHandler>();
        if (procHandler != null)
        {
            procHandler.SetAimState(state);
        }
    }

    private void OnExitZoomState()
    {
        OnZoom(false);
    }

    public virtual bool CanReload()
    {
        if (holder.Full)
        {
            return false;
        }
        // An empty reserve triggers one refresh of the player's ammo, and if it is still empty an
        // active zoom is also ended before refusing.
        if (holder.PlayerAmmo.Count == 0)
        {
            holder.UpdatePlayerAmmo(false);
            if (holder.PlayerAmmo.Count == 0)
            {
                var zoomableWeapon = this as IZoomableWeapon;
                if (zoomableWeapon != null && zoomableWeapon.IsZoomed)
                {
                    Singleton<Player>.Instance.FPPlayer.Zoom.TryStop(true);
                    m_animator.SetTrigger(WeaponAnimationParameters.ZoomOffTrigger);
                }
                return false;
            }
        }
        return true;
    }

    public bool CanBeUsed()
    {
        // Checks the weapon item's magazine, not the player's reserve.
        return holder.Weapon.Ammo.Count > 0;
    }

    public void Zoom(bool enable)
    {
        m_animator.SetTrigger(enable ? WeaponAnimationParameters.ZoomOnTrigger : WeaponAnimationParameters.ZoomOffTrigger);
    }

    public override void Retrieve()
    {
        base.Retrieve();
        m_animator.SetFloat("FireRate", fireRate);
    }

    protected void AutoReload()
    {
        // If a reload cannot start, any active zoom and attack are stopped instead.
        if (!Singleton<Player>.Instance.FPPlayer.Reload.TryStart(true))
        {
            if (Singleton<Player>.Instance.FPPlayer.Zoom.Active)
            {
                Singleton<Player>.Instance.FPPlayer.Zoom.Stop();
            }
            if (Singleton<Player>.Instance.FPPlayer.Attack.Active)
            {
                Singleton<Player>.Instance.FPPlayer.Attack.Stop();
            }
        }
    }

    public void OnEmptyFire()
    {
        // The empty click plays only when the magazine is actually empty.
        if (holder.Ammo <= 0)
        {
            SoundPlayer.PlaySound(audioHolder.empty, 0f, 1f);
        }
    }

    public override void Initialize(WeaponItem weapon, FPPlayerEventHandler fpPlayer, FPCamera fpCamera)
    {
        base.Initialize(weapon, fpPlayer, fpCamera);
        // For example, Accuracy 80 gives (100 - 80) * 0.01 = 0.2, times 0.1 = 0.02; accuracy of
        // 100 or more gives 0, and accuracy of 0 or less caps at 0.1.
        dispersion = Mathf.Clamp01((100 - weapon.Accuracy)*0.01f)*0.1f;
        if (weapon.FireRate > 0)
        {
            // A positive item FireRate of 10 gives an animator FireRate of 1, and zero or a
            // negative value keeps the serialized one.
            fireRate = weapon.FireRate * 0.1f;
        }
        m_animator.SetFloat("FireRate", fireRate);
    }

    public void Eject()
    {
        ammoShell.Eject();
    }
}
