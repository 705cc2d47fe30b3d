/*
 * Shared base for player weapons and its helpers: Bullet bundles per-shot ballistics, AmmoHolder
 * tracks the rounds loaded in a WeaponItem against the matching reserve in the inventory and
 * pushes counts to the UI, and WeaponAnimationParameters caches Animator parameter hashes. Weapon
 * drives its Animator and sounds; put-away completion arrives as an EventManager animation-state
 * event, and wear and take-off notices are sent on enable and disable. Initialize must run before
 * use, since it creates the AmmoHolder that Use, Retrieve and the ammo checks read.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public struct Bullet
{
    ///<summary>Урон от попадания</summary>
    public float damage;
    ///<summary>Дальность полета пули</summary>
    public float fireRange;
    ///<summary>Разброс на самом близком расстоянии от выстрела</summary>
    public float dispersion;
    ///<summary> График затухания урона от расстояния </summary>
    public AnimationCurve damageFalloff;
    ///<summary>Колличество объектов, сквозь которые пробивает пуля</summary>
    public int penetrationsCount;
    ///<summary>Сила пробития</summary>
    public float penetrationPower;
    ///<summary>График ослабления силы пробития объектов</summary>
    public AnimationCurve penetrationPowerOverDistance;
    ///<summary>График силы толчка</summary>
    public AnimationCurve forceOverDistance;
    /// <summary>
    /// Field-by-field copy; the curves are classes, so they are stored by reference.
    /// </summary>
    public Bullet(float damage, float fireRange, float dispersion, AnimationCurve damageFalloff, int penetrationsCount, float penetrationPower,
    AnimationCurve penetrationPowerOverDistance,AnimationCurve forceOverDistance) {
        this.damage = damage;
        this.fireRange =fireRange;
        this.dispersion = dispersion;
        this.damageFalloff = damageFalloff;
        this.penetrationsCount = penetrationsCount;
        this.penetrationPower = penetrationPower;
        this.penetrationPowerOverDistance = penetrationPowerOverDistance;
        this.forceOverDistance = forceOverDistance;
    }
}

/// <summary>
/// Ammo is what is loaded in the weapon, PlayerAmmo the reserve stack found in the inventory for
/// it; views are callbacks assigned by Weapon.Initialize.
/// </summary>
public class AmmoHolder
{
    public delegate void OnAmmoAmountChangedHandler(int oldAmount, int newAmount);    
    public event OnAmmoAmountChangedHandler OnAmmoAmountChanged;

    /// <summary>
    /// Receives loaded count, magazine capacity and reserve count, in that order.
    /// </summary>
    public Action<int, int, int> OnUpdateAmmo;
    public Action<float> OnUpdatePercentageAmmo;
    public Action RemoveBulletsViewAction;
    public WeaponItem Weapon { get; private set; }
    public Weapon WeaponObject { get; private set; }

    private IconItem playerAmmoIcon;

    public AmmoItem PlayerAmmo { get; private set; }

    public int Ammo 
    {
        get { return Weapon.Ammo.Count; }
        // Routes to the percentage view for IPercentageWeapon weapons and to the count view
        // otherwise, then reports old and new counts to OnAmmoAmountChanged.
        set 
        {
            int oldAmount = Weapon.Ammo.Count;
            Weapon.Ammo.Count = value;
            if (WeaponObject is IPercentageWeapon)
            {
                UpdatePercentageAmmo();
            }
            else
            {
                UpdateAmmoCountView();
            }

            if (OnAmmoAmountChanged != null)
            {
                OnAmmoAmountChanged.Invoke(oldAmount, Weapon.Ammo.Count);
            }
        }
    }

    public bool Full { get { return Weapon.Ammo.Count == Weapon.AmmoCount; } }

    public AmmoHolder(WeaponItem weapon, Weapon weaponObject)
    {
        Weapon = weapon;
        WeaponObject = weaponObject;
        // Reads the inventory immediately, so it must be available when a weapon is initialised.
        UpdatePlayerAmmo(false);

        OnAmmoAmountChanged += HandleAmmoAmountChanged;
    }

    private void HandleAmmoAmountChanged(int previous, int current)
    {
        EventManager.Instance.SendOnAmmoChanged(previous, current);
    }

    /// <summary>
    /// Refreshes only when the given item is the reserve stack in use.
    /// </summary>
    public void UpdatePlayerAmmo(BaseItem item)
    {
        if (PlayerAmmo.Equals(item))
        {
            UpdatePlayerAmmo(false);
        }
    }

    public void UpdatePlayerAmmo(bool persentage = false)
    {
        // Without a matching inventory stack, a copy of the weapon's ammo item with count 0 is
        // used, so PlayerAmmo is non-null afterwards and reloads move nothing.
        playerAmmoIcon = Inventory.Instance.GetAmmoIcon(Weapon);
        if (playerAmmoIcon != null)
        {
            PlayerAmmo = (AmmoItem)playerAmmoIcon.Item;
        }
        else
        {
            PlayerAmmo = (AmmoItem)Weapon.Ammo.Copy(0);
        }

        if (persentage)
        {
            UpdatePercentageAmmo();
        }
        else
        {
            UpdateAmmoCountView();
        }
    }

    public void UnloadAmmo()
    {
        Weapon.Unload();
    }

    public int ReloadAllAmmo()
    {
        int countToReload = ReloadPossibility;
        countToReload = Mathf.Min(countToReload, PlayerAmmo.Count);

        return ReloadAmmo(countToReload);
    }

    public int ReloadPossibility
    {
        get
        {
            // Capacity 30 with 25 loaded and 3 in reserve gives min(5, 3) = 3; an overfull
            // magazine makes howMuch negative and Max returns 0.
            int howMuch = Weapon.AmmoCount - Weapon.Ammo.Count;
            return Mathf.Max(0,Mathf.Min(howMuch, PlayerAmmo.Count));
        }
    }

    public int ReloadAmmo(int count)
    {
        // With the numbers above, ReloadAmmo(10) moves 3 rounds: magazine 28, reserve 0, and the
        // emptied stack is removed from the inventory. Returns the rounds moved.
        int countToReload = Mathf.Min(count, ReloadPossibility);

        if (countToReload != 0)
        {
            Weapon.Ammo.Count += countToReload;
            PlayerAmmo.Count -= countToReload;
            if (PlayerAmmo.Count == 0)
            {
                Inventory.Instance.DestroyEmptyAmmo(playerAmmoIcon);
            }
            UpdateAmmoCountView();
        }

        return countToReload;
    }

    public void UpdatePercentageAmmo()
    {
        if (OnUpdatePercentageAmmo != null)
        {
            // The float cast avoids integer division: 15 of 30 gives 0.5.
            OnUpdatePercentageAmmo((float)Weapon.Ammo.Count / Weapon.AmmoCount);
        }
    }

    public void RemoveBulletsView()
    {
        if (RemoveBulletsViewAction != null)
        {
            RemoveBulletsViewAction();
        }
    }

    private void UpdateAmmoCountView()
    {
        if (OnUpdateAmmo != null)
        {
            if (WeaponObject is IPercentageWeapon)
            {
                OnUpdatePercentageAmmo(((float)Weapon.Ammo.Count / Weapon.AmmoCount));
            }
            else
            {
                OnUpdateAmmo(Weapon.Ammo.Count, Weapon.AmmoCount, PlayerAmmo.Count);
            }
        }
    }

    public void UpdateAmmoCountView(AmmoItem unloadedAmmo)
    {
        if (OnUpdateAmmo != null)
        {
            // Adds unloadedAmmo.Count to the reserve figure shown without changing PlayerAmmo.
            OnUpdateAmmo(Weapon.Ammo.Count, Weapon.AmmoCount, PlayerAmmo.Count + unloadedAmmo.Count);
        }
    }
}

/// <summary>
/// Names must match the Animator controller's parameters; the hashes are computed once by
/// Animator.StringToHash so calls avoid string lookups.
/// </summary>
public static class WeaponAnimationParameters
{
    public const string Fire = "Fire";
    public const string Empty = "Empty";
    public const string Reload = "Reload";
    public const string ZoomOn = "ZoomOn";
    public const string ZoomOff = "ZoomOff";
    public const string PutAway = "PutAway";
    public const string Retrive = "Retrive";
    public const string Move = "MoveSpeed";
    public const string Run = "Run";

    public const string IsOneShot = "Is one shot weapon";
    public const string AmmoToReload = "Ammo to reload";
    public const string RandomPosition = "Random position";
    public const string RandomAttack = "Random attack";
    public const string HasArrow = "Has arrow";

    public const string PumpAfterShoot = "Pump after shoot";

    public readonly static int FireTrigger = Animator.StringToHash(Fire);
    public readonly static int ReloadTrigger = Animator.StringToHash(Reload);
    public readonly static int ZoomOnTrigger = Animator.StringToHash(ZoomOn);
    public readonly static int ZoomOffTrigger = Animator.StringToHash(ZoomOff);
    public readonly static int PutAwayTrigger = Animator.StringToHash(PutAway);
    public readonly static int RetriveTrigger = Animator.StringToHash(Retrive);
    public readonly static int MoveTrigger = Animator.StringToHash(Move);
    public readonly static int RunTrigger = Animator.StringToHash(Run);

    public readonly static int IsOneShotWeapon = Animator.StringToHash(IsOneShot);
    public readonly static int AmmoToReloadHash = Animator.StringToHash(AmmoToReload);
    public readonly static int RandomPositionHash = Animator.StringToHash(RandomPosition);
    public readonly static int RandomAttackHash = Animator.StringToHash(RandomAttack);
    public readonly static int HasArrowHash = Animator.StringToHash(HasArrow);
    public readonly static int PumpAfterShootHash = Animator.StringToHash(PumpAfterShoot);
}

[RequireComponent(typeof(Animator),typeof(Animator))]
public abstract class Weapon : MonoBehaviour 
{
    private IIDSoundPlayer soundPlayer;
    /// <summary>
    /// Resolved through GetComponent on first use and cached.
    /// </summary>
    protected IIDSoundPlayer SoundPlayer 
    {
        get 
        {
            if (soundPlayer == null) soundPlayer = GetComponent<IIDSoundPlayer>();
            return soundPlayer;
        }
    }
    [SerializeField]
    protected CrosshairSetup crosshairView;
    [SerializeField]
    private bool canRun = true;
    [SerializeField]
    private bool canJump = true;
    #region Weapon properties
    protected FPCamera FPCamera;
    /// <summary>
    /// An inactive weapon never blocks running or jumping; the serialized flags apply only while it
    /// is out.
    /// </summary>
    public bool CanRun { get { return canRun || !gameObject.activeSelf; } }
    public bool CanJump { get { return canJump || !gameObject.activeSelf; } }
    public bool InHideState { get; set; }

    protected AmmoHolder holder;
    #endregion

    #region Sounds
    protected WeaponAudio audioHolder;
    #endregion
   
    #region Animation
    protected Animator m_animator;
    /// <summary>
    /// Both read the base layer (0) only.
    /// </summary>
    protected int State { get { return m_animator.GetCurrentAnimatorStateInfo(0).shortNameHash; } }
    protected int Tag { get { return m_animator.GetCurrentAnimatorStateInfo(0).tagHash; } }
    protected abstract void InitAudio();
    private bool putAwayDone;
    #endregion
    /// <summary>
    /// Его стреляют?
    /// </summary>
    protected bool isUsing;
    /// <summary>
    /// Как визировать?
    /// </summary>
    public GunSight Sight { get; private set; }
    public WeaponItem WeaponItem { get { return holder.Weapon; } }
    /// <summary>
    /// Overrides must call base.Awake so m_animator and Sight are set before use.
    /// </summary>
    protected virtual void Awake()
    {
        Sight = GetComponent<GunSight>();
        m_animator = GetComponent<Animator>();
        InitAudio();
    }

    #region MonoBehaviour
    protected virtual void OnEnable()
    {
        EventManager.Instance.OnExitPutAwayState += OnExitPutAwayState;
        EventManager.Instance.OnDropItem += CheckAmmo;
        EventManager.Instance.OnCloseShop += CheckAmmo;
        if (audioHolder != null && audioHolder.retrieve != null)
        {
            SoundPlayer.PlaySound(audioHolder.retrieve, 0f, 1f);
        }

        // The wear notice is sent one frame later through SendWasWeared, while the take-off notice
        // in OnDisable is immediate.
        StartCoroutine(SendWasWeared());
    }

    private IEnumerator SendWasWeared()
    {
        yield return null;
        EventManager.Instance.SendOnWeaponWeared(this);
    }

    protected virtual void OnDisable()
    {
        EventManager.Instance.OnExitPutAwayState -= OnExitPutAwayState;
        EventManager.Instance.OnDropItem -= CheckAmmo;
        EventManager.Instance.OnCloseShop -= CheckAmmo;
        EventManager.Instance.SendWeaponTakeOff(this);
    }

    #endregion
    #region Sound Events
    /// <summary>
    /// Plays the clip at the weapon's position after delay seconds; the coroutine belongs to this
    /// object and stops if it is deactivated first.
    /// </summary>
    public void PlaySound(AudioClip clip, float delay) 
    {
        StartCoroutine(DoPlaySound(clip, delay));
    }

    protected IEnumerator DoPlaySound(AudioClip clip, float delay) 
    {
        yield return new WaitForSeconds(delay);
        AudioSource.PlayClipAtPoint(clip, transform.position);
    }
    #endregion
    #region Animation Events
    public virtual void Use(bool enable)
    {
        // The Fire bool is true only with rounds loaded, but isUsing keeps the requested state so
        // an emptied weapon can resume after reloading.
        m_animator.SetBool(WeaponAnimationParameters.FireTrigger, (holder.Ammo > 0) && enable);
        isUsing = enable;
    }

    public void Move(float speed)
    {
        m_animator.SetFloat(WeaponAnimationParameters.MoveTrigger, speed);
    }

    public void Run(bool enable)
    {
        // XOR is true only when the requested state differs from the current one, so the parameter
        // is written only on a change.
        if (enable ^ m_animator.GetBool(WeaponAnimationParameters.RunTrigger))
        {
            m_animator.SetBool(WeaponAnimationParameters.RunTrigger, enable);
        }
    }

    private bool PutAwayIsDone
    {
        get
        {
            IZoomableWeapon zoomable = this as IZoomableWeapon;
            return zoomable == null || !zoomable.IsZoomed;
        }
    }

    /// <summary>
    /// Finishes only after OnExitPutAwayState sets putAwayDone, which needs EventManager to raise
    /// that event while this weapon is enabled; callers yield on it before deactivating the object.
    /// </summary>
    public IEnumerator PutAway()
    {
        putAwayDone = false;
        m_animator.SetTrigger(WeaponAnimationParameters.PutAwayTrigger);
        EventManager.Instance.ExitZoomState();

        while (!putAwayDone)
        {
            yield return null;
        }
    }

    protected virtual void UpdateAmmo()
    {
        holder.UpdatePlayerAmmo(false);
    }

    /// <summary>
    /// Callers activate the object first so the Animator trigger takes effect; also refreshes the
    /// reserve and sets this weapon's crosshair.
    /// </summary>
    public virtual void Retrieve()
    {
        Singleton<UIManager>.Instance.OnHideWeapon(false, this);
        UpdateAmmo();
        m_animator.SetTrigger(WeaponAnimationParameters.RetriveTrigger);
        if (audioHolder != null && audioHolder.retrieve != null)
        {
            SoundPlayer.PlaySound(audioHolder.retrieve, 0f, 1f);
        }
        EventManager.Instance.UpdateCrosshair(crosshairView);
    }

    /// <summary>
    /// Equip and remove sounds go through the global AudioManager rather than this weapon's
    /// SoundPlayer.
    /// </summary>
    public void OnEquip()
    {
        if (audioHolder != null && audioHolder.retrieve != null)
        {
            Singleton<AudioManager>.Instance.PlaySound(audioHolder.retrieve);
        }
    }

    public void OnRemove()
    {
        if (audioHolder != null && audioHolder.putaway != null)
        {
            Singleton<AudioManager>.Instance.PlaySound(audioHolder.putaway);
        }
    }


    private void OnExitPutAwayState()
    {
        EventManager.Instance.UpdateCrosshair(null);
        putAwayDone = true;
    }

    private void CheckAmmo()
    {
        // Hooked to item-drop and shop-close events; holder is null until Initialize runs, hence
        // the check.
        if (holder != null)
        {
            holder.UpdatePlayerAmmo(false);
        }
    }

    public void CheckAmmo(BaseItem item)
    {
        if (!InHideState)
        {
            holder.UpdatePlayerAmmo(item);
        }
    }

    public virtual void Initialize(WeaponItem weapon, FPPlayerEventHandler fpPlayer, FPCamera fpCamera)
    {
        FPCamera = fpCamera;
        // Unloading the item then refreshes this weapon's count view, unless it is hidden.
        weapon.OnUnload = UpdateAmmoCountView;
        holder = new AmmoHolder(weapon, this);
        holder.OnUpdateAmmo = Singleton<UIManager>.Instance.UpdateAmmoCount;
        holder.OnUpdatePercentageAmmo += Singleton<UIManager>.Instance.UpdatePrecentage;
        holder.RemoveBulletsViewAction += Singleton<UIManager>.Instance.RemoveAmmoCount;
    }

    protected virtual void UpdateAmmoCountView(AmmoItem ammo)
    {
        if (!InHideState)
        {
            holder.UpdateAmmoCountView(ammo);
        }
    }
    #endregion
}
