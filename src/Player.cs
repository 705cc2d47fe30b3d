/*
 * Runs the first-person player as a single persistent object. It hooks its own checks and
 * reactions into the FPPlayer activities (run, jump, climb, zoom, binoculars, reload, attack,
 * interact, weapon change and death) and into inventory, equipment, shop and save events, then
 * passes the results on to the weapon holder, camera, controller and status handlers. Awake sets
 * up the handlers and activity hooks once, OnEnable and OnDisable add and remove the global event
 * subscriptions in matching pairs, and Start loads saved stats. Each frame, horizontal speed
 * drives weapon sway and energy drain. Climbing and binoculars share the unhideWeapon flag, so a
 * weapon is shown again only if one of them hid it.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using System;
using Localization;

/// <summary>
/// HitMaker and AudioSource are required because the HitMaker getter and the footstep code fetch
/// them from this same object with GetComponent.
/// </summary>
[RequireComponent(typeof(HitMaker), typeof(AudioSource))]
public class Player : Singleton<Player> {

    [SerializeField]
    private LocalizedStringBundle playerName; 
    
    [SerializeField]
    private Sprite photo;

    /// <summary>
    /// Every weapon action below is handed to this holder. It must be set in the Inspector, because
    /// Awake calls Init on it straight away.
    /// </summary>
    [SerializeField]
    private PlayerWeapon weaponHolder;

    /// <summary>
    /// Current money. The shop, the money cheat and Load change it, and its Inspector value becomes
    /// the fallback that Load uses when no save exists.
    /// </summary>
    [SerializeField]
    private float money;

    /// <summary>
    /// Copied from money on each OnEnable. Load uses it when the save has no "playermoney" key.
    /// OnEnable runs before Start, so the first copy is the Inspector value.
    /// </summary>
    private float defaultMoneyAmount;

    [SerializeField]
    private FlashLight flashLight;

    /// <summary>
    /// Set by the zoom-allowed event and forced back to true by Reborn. CanZoomOn refuses to zoom
    /// while it is false.
    /// </summary>
    bool canZoom = true;

    [SerializeField]
    WeightHandler weightHandler;

    [SerializeField]
    private EnergyHandler energyHandler;

    [SerializeField]
    private float canRunDelay = 0.2f;

    public event Action<bool> OnCanRunStateChanged;

    public event Action<bool> OnCanJumpStateChanged;

    /// <summary>
    /// This mask and itemBlockingMask are passed to PlayerEyes in Awake to find and block
    /// interaction targets.
    /// </summary>
    [SerializeField]
    private LayerMask itemMask;

    [SerializeField]
    private LayerMask itemBlockingMask;

    /// <summary>
    /// How far PlayerEyes looks for items. It is read only once, in Awake, so later changes do not
    /// reach the eyes.
    /// </summary>
    [Range(0.1f, 5f)]
    [SerializeField]
    [Space(5f)]
    private float itemLookDistance = 2f;

    /// <summary>
    /// Radius of the sphere cast in TryDropItem. It also sets how far the cast origin is pulled
    /// back and the rejection distance, which is three times this value.
    /// </summary>
    [SerializeField]
    private float itemRadius = 1f;

    /// <summary>
    /// Layers that the drop sphere cast treats as obstacles.
    /// </summary>
    [SerializeField]
    private LayerMask dropItemLayerMask;

    /// <summary>
    /// Running is allowed when there is no weapon or the weapon object is inactive; otherwise the
    /// weapon's CanRun decides. For example, a weapon with CanRun false blocks running only while
    /// it is active, so after DisableWeapon on death it no longer does.
    /// </summary>
    public bool IsAllowedToRun {

        get {

            Weapon usedWeapon = weaponHolder.UsedWeapon;
            
            if (usedWeapon == null) {

                return true;
            }

            return usedWeapon.CanRun || !usedWeapon.gameObject.activeSelf;
        }
    }

    /// <summary>
    /// Same rule as IsAllowedToRun, but using the weapon's CanJump.
    /// </summary>
    public bool IsAllowedToJump {

        get {

            Weapon usedWeapon = weaponHolder.UsedWeapon;

            if (usedWeapon == null) {

                return true;
            }

            return usedWeapon.CanJump || !usedWeapon.gameObject.activeSelf;
        }
    }

    public LocalizedStringBundle PlayerName {

        get {

            return playerName;
        }
    }

    public EnergyHandler EnergyHandler {

        get {

            return energyHandler;
        }
    }

    /// <summary>
    /// Base look sensitivity while zoomed. It is always applied scaled by 0.2, so (1,1) becomes
    /// (0.2,0.2). The ZoomSensivity property keeps both axes equal.
    /// </summary>
    [SerializeField]
    private Vector2 zoomSensivity = Vector2.one;

    /// <summary>
    /// Created only in the branch of Awake that keeps this instance, so it stays null on a copy
    /// that Awake destroys. That is why OnEnable and OnDisable check it.
    /// </summary>
    PlayerEyes eyes = null;

    /// <summary>
    /// The first instance wins: any later copy destroys its own game object, and the survivor
    /// persists across scene loads. energyHandler is set up before weightHandler because
    /// weightHandler's Init receives it.
    /// </summary>
    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            energyHandler.Init(this);
            weightHandler.Init(this, energyHandler);
            weaponHolder.Init(this);
            // Layer indices used by HideSniper to move a sniper weapon onto a layer hidden from
            // the camera and back. NameToLayer returns -1 when a layer name does not exist.
            hideWeaponMask = LayerMask.NameToLayer("CameraHide");
            showWeaponMask = LayerMask.NameToLayer("Weapon");

            m_input = GetComponent<FPInputMobile>();
            // Saves the input's starting sensitivity as the normal look sensitivity, which
            // SetupMouseLook and PlayerFreeze restore later.
            m_sensivity = m_input.MouseLookSensitivity;

            // Each time the input returns to its default state, the normal sensitivity is written
            // back, replacing the reduced value that ZoomOn sets.
            m_input.OnDefaultState = SetupMouseLook;

            RadiationHandler = GetComponentInChildren<RadiationHandler>();
            ToxicityHandler = GetComponentInChildren<ToxicityHandler>();
            HungryHandler = GetComponentInChildren<HungryHandler>();
            BleedingHandler = GetComponentInChildren<BleedingHandler>();

            eyes = new PlayerEyes(this, itemLookDistance, itemBlockingMask, itemMask);
            // Other code gets its look target through EventManager from the same PlayerEyes that
            // OnInteract uses, so both see one target.
            EventManager.Instance.GetLookItem = eyes.GetLookItem;

            // For every activity, StartConditions decide whether it may begin and the callbacks
            // react. Running also switches the weapon's run pose on and off.
            FPPlayer.Run.StartCallbacks += OnStartRun;
            FPPlayer.Run.StopCallbacks += OnStopRun;
            FPPlayer.Run.StartConditions += CanStartRun;

            // Climbing is refused while zooming, using binoculars or reloading. The weapon is
            // hidden when a climb starts and shown again when it stops, but only if the climb was
            // what hid it.
            FPPlayer.Climb.StartConditions += CanClimb;
            FPPlayer.Climb.StartCallbacks += HideWeapon;
            FPPlayer.Climb.StopCallbacks += UnHideWeapon;


            FPPlayer.Reload.StartConditions += CanReload;
            FPPlayer.Reload.StartCallbacks += ReloadWeapon;
            // When a reload cannot start, the same FireEmpty reaction as a failed attack runs.
            FPPlayer.Reload.FailStartCallbacks += FireEmpty;

            FPPlayer.Zoom.StartConditions += CanZoomOn;
            FPPlayer.Zoom.StopConditions += CanZoomOff;
            FPPlayer.Zoom.StartCallbacks += ZoomOn;
            FPPlayer.Zoom.StopCallbacks += ZoomOff;

            FPPlayer.Binoculars.StartConditions += CanUseBinoculars;
            // One check guards both raising and lowering the binoculars.
            FPPlayer.Binoculars.StopConditions += CanUseBinoculars;
            FPPlayer.Binoculars.StartCallbacks += OnBinocularsOn;
            FPPlayer.Binoculars.StopCallbacks += OnBinocularsOff;

            FPPlayer.Jump.StartConditions += CanJump;
            FPPlayer.Jump.StartCallbacks += OnJump;

            FPPlayer.Interact.StartConditions += CanInteract;
            FPPlayer.Interact.StartCallbacks += OnInteract;


            FPPlayer.Attack.StartConditions += CanAttack;
            FPPlayer.Attack.StartCallbacks += FireOn;
            FPPlayer.Attack.StopCallbacks += FireOff;
            FPPlayer.Attack.FailStartCallbacks += FireEmpty;

            // Both the condition and the callback receive the slot index of the requested weapon.
            FPPlayer.WearWeapon.StartConditions += CanSetWeapon;
            FPPlayer.WearWeapon.StartCallbacks += WearWeapon;

            // Assigned with = rather than added, so it replaces any earlier IsSniper delegate.
            FPPlayer.IsSniper = IsSniper;

            FPPlayer.Dead.StartCallbacks += OnDead;
        }
    }

    /// <summary>
    /// The getter returns only x, and the setter writes the same value to both axes (2 becomes
    /// (2,2)). It changes only the stored value; the input picks it up at the next SetupMouseLook
    /// or PlayerFreeze.
    /// </summary>
    public float MouseLookSensivity
    {
        get {

            return m_sensivity.x;
        }
        set {

            m_sensivity.x = m_sensivity.y = value;
        }
    }

    /// <summary>
    /// Acceleration and GyroscopeSensivity are only stored and loaded in this class; nothing else
    /// here reads them.
    /// </summary>
    public float Acceleration {

        get {

            return acceleration;
        }
        set { 

            acceleration = value;
        }
    }

    public float GyroscopeSensivity{

        get {

            return gyroscopeSensivity;
        }
        set {
            
            gyroscopeSensivity = value;
        }
    }

    public float ZoomSensivity {

        get {

            return zoomSensivity.x;
        }
        set {

            zoomSensivity.x = zoomSensivity.y = value;
        }
    }

    void OnDestroy()
    {
        // Counterpart to weightHandler.Init in Awake.
        weightHandler.DeInit();
    }

    /// <summary>
    /// Caches the audio source, loads saved state, and listens to every CheatManager that exists at
    /// this moment; CheatManagers created later are not hooked. It then sends the current weapon's
    /// run and jump limits so listeners start in step.
    /// </summary>
    void Start()
    {
        m_AudioSource = GetComponent<AudioSource>();
        Load();
        CheatManager[] cheats = FindObjectsOfType<CheatManager>();
        foreach (CheatManager cheat in cheats) {

            cheat.OnCheatEntered.AddListener(OnCheat);
        }
        if (weaponHolder.UsedWeapon != null) {

            SendRunAndWalkState(weaponHolder.UsedWeapon.CanRun, weaponHolder.UsedWeapon.CanJump);
        }
    }

    /// <summary>
    /// Sleeping is allowed only when all four status handlers report safe.
    /// </summary>
    public bool CanSleepDueToStatus() {

        return RadiationHandler.IsSafeDose && 
                HungryHandler.IsSafe &&
                ToxicityHandler.IsSafe &&
                BleedingHandler.IsSafe;
    }

    void OnZoomAllowmentStateChanged(bool state) {

        canZoom = state;
    }

    public bool CanZoom {

        get {

            return canZoom;
        }
    }

    /// <summary>
    /// Needs exactly two parameters: a cheat name and a number. A wrong count, an unknown name or a
    /// number that fails to parse is ignored, and onResult is not called. For example,
    /// {EnergyCheat, "0.5"} sets the energy drain speed to 0.5.
    /// </summary>
    private void OnCheat(string[] parameters, Action<string> onResult) {

        if (parameters.Length != 2) {

            return;
        }
        if (parameters[0] == Cheats.EnergyCheat) {

            float reduceEnergySpeed = 0f;

            if (float.TryParse(parameters[1], out reduceEnergySpeed)) {

                OnEnergyCheat(reduceEnergySpeed, onResult);
            }
        } else if (parameters[0] == Cheats.MoneyCheat) {

            int value = 0;

            if (int.TryParse(parameters[1], out value)) {

                OnMoneyCheat(value, onResult);
            }
        }
    }

    private void OnEnergyCheat(float value, Action<string> onResult) {

        energyHandler.ReduceEnergySpeed = value;
        if (onResult != null) {

            onResult("Energy reduce was set to " + value);
        }
    }

    /// <summary>
    /// Replaces money with the parsed integer; it does not add to it.
    /// </summary>
    private void OnMoneyCheat(int amount, Action<string> onResult) {

        money = amount;
        if (onResult != null) {

            onResult("Set " + amount + " money amount");
        }
    }

    /// <summary>
    /// Acts only when the event's weapon is the one in use, so equipping into another slot leaves
    /// the run and jump limits as they are.
    /// </summary>
    private void OnWeaponWeared(Weapon weapon) {

        bool wearedWeapon = weapon == weaponHolder.UsedWeapon;

        if (!wearedWeapon) {

            return;
        }

        SendRunAndWalkState(weapon.CanRun, weapon.CanJump);
    }

    /// <summary>
    /// An active run is stopped first if the new limits forbid running. Then listeners receive both
    /// flags.
    /// </summary>
    private void SendRunAndWalkState(bool canRun, bool canJump) {

        if (!canRun && FPPlayer.Run.Active) {

            FPPlayer.Run.Stop();
        }

        if (OnCanRunStateChanged != null) { 

            OnCanRunStateChanged(canRun);
        }

        if (OnCanJumpStateChanged != null) {

            OnCanJumpStateChanged(canJump);
        }
    }

    /// <summary>
    /// Taking off the weapon in use lifts both limits.
    /// </summary>
    private void OnWeaponTakeOff(Weapon weapon) {

        bool takedOffWeapon = weapon == weaponHolder.UsedWeapon;

        if (!takedOffWeapon) {

            return;
        }

        SendRunAndWalkState(true, true);
    }

    /// <summary>
    /// Every subscription here is removed in the matching line of OnDisable. Inventory and Window
    /// events are static and FPCamera's is read through the FPCamera property; the others go
    /// through singleton instances.
    /// </summary>
    void OnEnable() {

        defaultMoneyAmount = money;

        if (eyes != null) {

            EventManager.Instance.OnViewFieldEnter += eyes.AddInteractionObject;
            EventManager.Instance.OnViewFieldExit += eyes.RemoveInteractionObject;
            EventManager.Instance.OnDestroyPickUpItem += eyes.UpdateLookItem;
        }

        EventManager.Instance.OnZoomAllowmentStateChanged += OnZoomAllowmentStateChanged;
        EventManager.Instance.onWeaponWeared += OnWeaponWeared;
        EventManager.Instance.onWeaponTakeOff += OnWeaponTakeOff;
    
        EventManager.Instance.OnFreezeInput += PlayerFreeze;

        EventManager.Instance.OnUseItem += UseItem;

        Equpment.Instance.OnWearItem += Equpment_OnWearItem;
        Equpment.Instance.OnCreateItem += Equpment_OnCreateItem;
        Equpment.Instance.OnTakeOffItem += Equpment_OnRemoveItem;
        Equpment.Instance.OnDropItem += Equpment_OnDropItem;

        Inventory.OnAddItem += Inventory_OnAddItem;
        Inventory.OnDropItem += Inventory_OnDropItem;
        Inventory.OnItemLoaded += Inventory_OnAddItem;

        DropBag.Instance.OnGetItem += DropBag_OnGetItem;

        Window.OnShopAction += Window_OnShopAction;

        FPCamera.BobStepCallback += PlayFootStepSound;

        EventManager.Instance.OnSniperZoom += HideSniper;

        // A scene change moves the player to the transfer point, the end of a level reload runs
        // Reborn, and a save request writes the player's stats.
        EventManager.Instance.OnSceneChanged += UpdateTransform;
        EventManager.Instance.OnLevelReloadEnd += this.Reborn;
        EventManager.Instance.OnSaveGame += Save;
    }

    void OnDisable() {
        
        if (eyes != null) {

            EventManager.Instance.OnViewFieldEnter -= eyes.AddInteractionObject;
            EventManager.Instance.OnViewFieldExit -= eyes.RemoveInteractionObject;
            EventManager.Instance.OnDestroyPickUpItem -= eyes.UpdateLookItem;
        }

        EventManager.Instance.OnZoomAllowmentStateChanged -= OnZoomAllowmentStateChanged;
        EventManager.Instance.onWeaponWeared -= OnWeaponWeared;
        EventManager.Instance.onWeaponTakeOff -= OnWeaponTakeOff;
        
        EventManager.Instance.OnFreezeInput -= PlayerFreeze;

        EventManager.Instance.OnUseItem -= UseItem;

        Equpment.Instance.OnWearItem -= Equpment_OnWearItem;
        Equpment.Instance.OnCreateItem -= Equpment_OnCreateItem;
        Equpment.Instance.OnTakeOffItem -= Equpment_OnRemoveItem;
        Equpment.Instance.OnDropItem -= Equpment_OnDropItem;

        Inventory.OnAddItem -= Inventory_OnAddItem;
        Inventory.OnDropItem -= Inventory_OnDropItem;
        Inventory.OnItemLoaded -= Inventory_OnAddItem;

        DropBag.Instance.OnGetItem -= DropBag_OnGetItem;

        Window.OnShopAction -= Window_OnShopAction;

        FPCamera.BobStepCallback -= PlayFootStepSound;

        EventManager.Instance.OnSniperZoom -= HideSniper;

        EventManager.Instance.OnSceneChanged -= UpdateTransform;
        EventManager.Instance.OnLevelReloadEnd -= this.Reborn;
        EventManager.Instance.OnSaveGame -= Save;
    }

    Vector2 m_sensivity;
    float gyroscopeSensivity;
    float acceleration;

    /// <summary>
    /// The vertical part is removed, so jumping and falling do not count. For example, a velocity
    /// of (3,-9,4) gives a speed of 5, which drives both weapon sway and energy drain.
    /// </summary>
    void Update()
    {
        flatVelocity = FPController.Velocity;
        flatVelocity.y = 0f;
        float speed = flatVelocity.magnitude;
        MoveWeapon(speed);
        energyHandler.ReduceEnergy(speed);
    }

    Vector3 flatVelocity;

    /// <summary>
    /// The run pose is only played on a weapon whose object is active.
    /// </summary>
    void OnStartRun() {

        Weapon weapon = weaponHolder.UsedWeapon;
        if (weapon != null && weapon.gameObject.activeSelf) {

            weapon.Run(true);
        }
    }

    void OnStopRun() {

        Weapon weapon = weaponHolder.UsedWeapon;
        if (weapon != null && weapon.gameObject.activeSelf)
        {
            weapon.Run(false);
        }
    }

    /// <summary>
    /// Refused while binoculars are up, then the holder checks the slot.
    /// </summary>
    bool CanSetWeapon(int cellIndex) {

        if (FPPlayer.Binoculars.Active) {

            return false;
        }

        if (!weaponHolder.CanSetWeapon(cellIndex)) {

            return false;
        }

        return true;
    }

    /// <summary>
    /// Reload and zoom are stopped before the change begins, so neither carries on with the
    /// outgoing weapon. The WearWeapon activity is then ended at once, so it can start again for
    /// the next request.
    /// </summary>
    void WearWeapon(int cellIndex) {

        if (FPPlayer.Reload.Active) {

            FPPlayer.Reload.Stop();
        }
        ResetZoom();
        StartCoroutine(weaponHolder.Change(PlayerWeapon.UpdateType.Set, cellIndex));
        FPPlayer.WearWeapon.TryStop(cellIndex);
    }

    /// <summary>
    /// A weapon counts as a sniper when it has a Sight. With no weapon, the result is false.
    /// </summary>
    bool IsSniper() {

        if (weaponHolder.UsedWeapon != null) {

            return weaponHolder.UsedWeapon.Sight != null;
        }

        return false;
    }

    bool CanClimb() {
        return !FPPlayer.Zoom.Active && !FPPlayer.Binoculars.Active && !FPPlayer.Reload.Active;
    }

    /// <summary>
    /// Clears the dead state, zeroes the player rotation and sets the camera to its current angles,
    /// and resets health spawn and energy. It then stops movement and turns input and the weapon
    /// back on. Load comes after the resets, so saved health and energy replace them when those
    /// keys exist. Listeners are told last.
    /// </summary>
    void Reborn()
    {
        canZoom = true;
        FPPlayer.SetState("Dead", false, true, false);
        FPPlayer.Rotation.Set(Vector2.zero);
        this.FPCamera.SetRotation(new Vector2(this.FPCamera.Transform.eulerAngles.x, this.FPCamera.Transform.eulerAngles.y));
        FPCamera.ResetState();
        DamageHandler.NewSpawn();
        energyHandler.ResetEnergy();
        FPPlayer.Stop.Send();
        m_input.AllowGameplayInput = true;
        EnableWeapon();
        weaponHolder.Retrive();
        flashLight.Reset();
        Load();
        EventManager.Instance.SendOnReborn();
    }

    /// <summary>
    /// Zoom ends before the weapon is hidden. StopAllCoroutines cancels hide, change and binocular
    /// coroutines started on this component, but not an energy kit's Invoke, which still fires
    /// later.
    /// </summary>
    void OnDead() {
        if (FPPlayer.Zoom.Active)
            FPPlayer.Zoom.Stop();
        EventManager.Instance.PlayerDie(this);
        DisableWeapon();
        StopAllCoroutines();
    }

    /// <summary>
    /// Moves and turns the player to the transfer point, then announces the move.
    /// </summary>
    void UpdateTransform(Transfer point) {

        FPController.SetPosition(point.Position);
        FPCamera.SetRotation(point.Rotation.eulerAngles);
        EventManager.Instance.SendOnPlayerMovedToStartPlace();
    }

    void SetupMouseLook() {

        m_input.MouseLookSensitivity = m_sensivity;
    }

    /// <summary>
    /// WearType is a set of flags. Any hand bit sends the item to the weapon holder; head, body,
    /// legs or armor-slot bits add it to the equipment list and recompute armor; anything else only
    /// plays a generic sound. This differs from Equpment_OnWearItem only in calling CreateWeapon
    /// instead of EquipWeapon.
    /// </summary>
    void Equpment_OnCreateItem(IconItem icon) {

        if ((icon.Item.WearType & (WearTypes.LeftHand | WearTypes.RightHand)) != 0) {

            weaponHolder.CreateWeapon(icon);
        } else {

            if ((icon.Item.WearType & (WearTypes.Head | WearTypes.Body | WearTypes.Legs | WearTypes.ArmorSlot)) != 0) {

                equipment.Add(icon.Item);
                UpdateEqupmentArmor();

                PlayArmorSound(icon.Item.WearType, true);

            } else {

                Singleton<AudioManager>.Instance.PlaySound("wearItem");
            }
        }
    }

    void Equpment_OnWearItem(IconItem icon) {        

        if ((icon.Item.WearType & (WearTypes.LeftHand | WearTypes.RightHand)) != 0) {

            weaponHolder.EquipWeapon(icon);
        } else {

            if ((icon.Item.WearType & (WearTypes.Head | WearTypes.Body | WearTypes.Legs | WearTypes.ArmorSlot)) != 0) {

                equipment.Add(icon.Item);
                UpdateEqupmentArmor();
                PlayArmorSound(icon.Item.WearType, true);

            } else {

                Singleton<AudioManager>.Instance.PlaySound("wearItem");
            }
        }
    }

    /// <summary>
    /// Mirror of the wear handlers: the weapon is removed from the holder, or the item leaves the
    /// equipment list and armor is recomputed.
    /// </summary>
    void Equpment_OnRemoveItem(IconItem icon) {

        if ((icon.Item.WearType & (WearTypes.LeftHand | WearTypes.RightHand)) != 0) {

            weaponHolder.RemoveWeapon(icon);
        } else {

            if ((icon.Item.WearType & (WearTypes.Head | WearTypes.Body | WearTypes.Legs | WearTypes.ArmorSlot)) != 0) {

                equipment.Remove(icon.Item);
                UpdateEqupmentArmor();
                PlayArmorSound(icon.Item.WearType, false);

            } else {

                Singleton<AudioManager>.Instance.PlaySound("removeItem");
            }
        }

    }

    /// <summary>
    /// The switch matches exact values, so a WearType that combines several flags matches no case
    /// and plays nothing. ArmorSlot reuses the body armor clips.
    /// </summary>
    void PlayArmorSound(WearTypes wearType, bool wear) {

        switch (wearType) {

            case WearTypes.Head:

                if(wear) {

                    Singleton<AudioManager>.Instance.PlaySound("onWearHelmet");
                } else {

                    Singleton<AudioManager>.Instance.PlaySound("onRemoveHelmet");
                }

                break;

            case WearTypes.Body:

                if (wear) {

                    Singleton<AudioManager>.Instance.PlaySound("onWearBodyArmor");
                } else {

                    Singleton<AudioManager>.Instance.PlaySound("onRemoveBodyArmor");
                }
                break;

            case WearTypes.Legs:

                if (wear) {

                    Singleton<AudioManager>.Instance.PlaySound("onWearBoots");
                } else {

                    Singleton<AudioManager>.Instance.PlaySound("onRemoveBoots");
                }
                break;
            case WearTypes.ArmorSlot:

                if (wear) {

                    Singleton<AudioManager>.instance.PlaySound("onWearBodyArmor");
                } else {
                    
                    Singleton<AudioManager>.instance.PlaySound("onRemoveBodyArmor");
                }
                break;
        }
    }

    /// <summary>
    /// Rebuilt from scratch on every call. It sums Strength over every ArmorItem in equipment and
    /// gathers their features; for example, a helmet of 10 and a vest of 25 give 35. Entries that
    /// are not ArmorItem are skipped. The capacity of two per item only presizes the list.
    /// </summary>
    void UpdateEqupmentArmor() {

        int count = 0;
        List<ArmorFeature> features = new List<ArmorFeature>(equipment.Count * 2);
        ArmorItem ai = null;
        foreach (BaseItem item in equipment) {

            ai = item as ArmorItem;
            if (ai != null) {

                count += ai.Strength;
                if (ai.Features != null) {

                    features.AddRange(ai.Features);
                }
            }
        }

        Equpment.Instance.UpdateArmor(count);
        Equpment.Instance.UpdateArmorFeatureView(features);
    }

    /// <summary>
    /// For a weapon, zoom is stopped before the holder drops it. Armor goes through
    /// Equpment_OnRemoveItem so the armor total and sound update. For every item type, a pickup is
    /// then spawned in the world and the icon is destroyed.
    /// </summary>
    void Equpment_OnDropItem(IconItem icon) {

        if (icon.Item is WeaponItem) {

            FPPlayer.Zoom.Stop();

            weaponHolder.DropWeapon(icon);
        } else {

            if (icon.Item is ArmorItem) {

                Equpment_OnRemoveItem(icon);
            }
        }

        DropItem(icon.Item);
        Destroy(icon.gameObject);
    }

    /// <summary>
    /// Also subscribed to Inventory.OnItemLoaded, so loading ammo re-checks the current weapon's
    /// ammo the same way as picking it up.
    /// </summary>
    void Inventory_OnAddItem(BaseItem item) {

        AmmoItem ai = item as AmmoItem;

        if (ai != null) {

            UpdateAmmoCount(ai);
        }
    }

    /// <summary>
    /// The ammo recount comes before the pickup is spawned in the world.
    /// </summary>
    void Inventory_OnDropItem(BaseItem item) {

        AmmoItem ai = item as AmmoItem;

        if (ai != null) {

            UpdateAmmoCount(ai);
        }

        DropItem(item);
    }

    void DropBag_OnGetItem(BaseItem item) {

        AmmoItem ai = item as AmmoItem;

        if (ai != null) {

            UpdateAmmoCount(ai);
        }
    }

    /// <summary>
    /// A drug runs its script by name, if a ScriptExecutor exists. An energy kit adds 2 to the
    /// energy growth speed for energyItem.Energy seconds, only when energy is under 100. A battery
    /// recharges the flashlight by 200. The sound is keyed on the item's type name and skipped if
    /// that clip is already playing. Two kits in a row add 4, and each delayed call removes 2.
    /// </summary>
    void UseItem(IconItem icon) {


        DrugItem drugItem = icon.Item as DrugItem;

        if (drugItem != null) {

            if(Executor) {
                
                Executor.ExecuteScript(drugItem.ScriptName);
            }

        } else {

            EnergyItem energyItem = icon.Item as EnergyItem;

            if (energyItem != null) {

                if (energyHandler.Energy < 100) {

                    energyHandler.GrowthSpeed += 2f;
                    
                    Invoke("DisableEnergyKit", energyItem.Energy);
                }
            } else {

                BatteryItem batteryItem = icon.Item as BatteryItem;

                if (batteryItem != null) {

                    flashLight.Recharge(200);
                }
            }
        }
        string clipName = Singleton<AudioManager>.Instance.GetClipName(icon.Item.GetType().Name);

        if (!Singleton<AudioManager>.Instance.isPlaying(clipName)) {

            Singleton<AudioManager>.Instance.PlaySound(transform, icon.Item.GetType().Name);
        }
    }

    /// <summary>
    /// Called through Invoke by its name as a string, so renaming this method would stop the energy
    /// boost from ending.
    /// </summary>
    void DisableEnergyKit() {
        energyHandler.GrowthSpeed -= 2f;
    }

    /// <summary>
    /// Ammo is checked only when a weapon is in use.
    /// </summary>
    void UpdateAmmoCount(AmmoItem ammo) {
        if (weaponHolder.UsedWeapon != null) {
            weaponHolder.UsedWeapon.CheckAmmo(ammo);
        }
    }

    /// <summary>
    /// Jumping is refused while the controller is in the Freeze, Crouch or Stuck state.
    /// </summary>
    bool CanJump() {

        if (FPController.StateEnabled("Freeze")) {

            return false;
        }

        if (FPController.StateEnabled("Crouch")) {

            return false;
        }

        if (FPController.StateEnabled("Stuck")) {

            return false;
        }

        return true;
    }

    /// <summary>
    /// Running is refused during an attack, at energy below 20, or when the full velocity, vertical
    /// part included, is under 0.2.
    /// </summary>
    bool CanStartRun() {

        if (FPPlayer.Attack.Active) {

            return false;
        }

        if (energyHandler.Energy < 20) {

            return false;
        }

        if (FPController.Velocity.magnitude < 0.2f) {

            return false;
        }

        return true;
    }

    /// <summary>
    /// Because this also guards the stop, the binoculars cannot be lowered while zoom is active or
    /// while weaponHolder.HideWeaponNow is true.
    /// </summary>
    bool CanUseBinoculars() {

        if (FPPlayer.Zoom.Active) {

            Debug.Log("[Binoculars] Can't use Zoom Active");

            return false;
        }

        if (weaponHolder.HideWeaponNow) {

            Debug.Log("[Binoculars] Can't use HideWeaponNow");

            return false;
        }

        return true;
    }

    /// <summary>
    /// With no weapon, or a weapon already hidden, binocular view starts at once and unhideWeapon
    /// is cleared, so lowering the binoculars leaves the weapon as the player left it. A visible
    /// weapon is flagged to be shown again, and the view starts only after the hide coroutine ends.
    /// In every branch, a frozen camera is released by unfreezing input.
    /// </summary>
    void OnBinocularsOn() {

        if(weaponHolder.UsedWeapon != null) {

            if (weaponHolder.UsedWeapon.InHideState) {

                unhideWeapon = false;

                UIManager.Instance.OnBinocularsOn();

                if (FPCamera.StateEnabled("Freeze")) {

                    EventManager.Instance.FreezeInput(false);
                }

                FPCamera.SetState("Binocular", true, false, false);
                FPController.SetState("Zoom", true, false, false);

            } else {

                unhideWeapon = true;
                StartCoroutine(EnableBinoculars());
            }
        } else {

            unhideWeapon = false;

            UIManager.Instance.OnBinocularsOn();

            if (FPCamera.StateEnabled("Freeze")) {

                EventManager.Instance.FreezeInput(false);
            }

            FPCamera.SetState("Binocular", true, false, false);
            FPController.SetState("Zoom", true, false, false);
        }
    }

    void OnBinocularsOff() {

        // Copied before UnHideWeapon clears the flag; the copy decides whether the UI shows the
        // weapon buttons again.
        bool showWeaponButtons = unhideWeapon;

        if (unhideWeapon) {

            UnHideWeapon();
        }

        FPCamera.SetState("Binocular", false, false, false);
        FPController.SetState("Zoom", false, false, false);
        
        UIManager.Instance.OnBinocularsOff(showWeaponButtons, showWeaponButtons);
    }

    /// <summary>
    /// Waits for the holder's Hide coroutine to finish, so the view changes only once the weapon is
    /// lowered.
    /// </summary>
    IEnumerator EnableBinoculars() {

        yield return StartCoroutine(weaponHolder.Hide());

        UIManager.Instance.OnBinocularsOn();

        if (FPCamera.StateEnabled("Freeze")) {

            EventManager.Instance.FreezeInput(false);
        }

        FPCamera.SetState("Binocular", true, false, false);
        FPController.SetState("Zoom", true, false, false);
    }

    /// <summary>
    /// Only Buy is handled; other action types get no success callback. Money equal to the price is
    /// enough: 100 at a price of 100 succeeds and leaves 0, while 99 fails and keeps 99.
    /// </summary>
    void Window_OnShopAction(object sender, ShopArgs shopAction) {

        if (shopAction.type == Window.Type.Buy) {

            if (money >= shopAction.price) {

                money -= shopAction.price;
                shopAction.success(true);
            } else {

                shopAction.success(false);
            }
        }
    }

    /// <summary>
    /// True blocks gameplay input, and both true and false stop the controller. When input is
    /// restored, sensitivity matches the zoom state: the reduced zoom value if the input's Zoom
    /// state is on, otherwise the normal one.
    /// </summary>
    void PlayerFreeze(bool enable) {

        m_input.AllowGameplayInput = !enable;
        FPController.Stop();

        if (!enable) {

            if (m_input.StateEnabled("Zoom")) {

                m_input.MouseLookSensitivity = zoomSensivity * 0.2f;
            } else {

                m_input.MouseLookSensitivity = m_sensivity;
            }
        }
    }

    void EnableDamage() {
        DamageHandler.enabled = true;
    }

    /// <summary>
    /// Skipped when dead or in the air. A ray is cast straight down. A SurfaceIdentifier id is used
    /// first; without one, the renderer's main texture; without a renderer, the terrain splat
    /// texture at the player's position when its index is in range. An id of -1 and a null texture
    /// mean the surface was not identified. FootStepManager picks the clip and pitch from these and
    /// the move speed, and a null clip stays silent.
    /// </summary>
    void PlayFootStepSound()
    {
        if(FPPlayer.Dead.Active)
        {
            return;
        }

        if (!FPController.Grounded)
            return;
        RaycastHit hit;
        Ray ray = new Ray(transform.position, Vector3.down);
        if(Physics.Raycast(ray, out hit))
        {
            Texture texture = null;
            int footStepId = -1;

            SurfaceIdentifier surfaceIdentifier = hit.transform.gameObject.GetComponent<SurfaceIdentifier>();

            if (surfaceIdentifier != null) {

                footStepId = surfaceIdentifier.Id;
            } else {

                Renderer r = hit.transform.gameObject.GetComponent<Renderer>();
                
                if(r != null) {

                    texture = r.material.mainTexture;
                } else {
                    
                    if (FPController.Terrain != null) {
                        
                        int terrainTextureId = FootStepManager.GetTerrainTextureId(transform.position, FPController.Terrain);

                        if (terrainTextureId >= 0 && terrainTextureId < FPController.Terrain.terrainData.splatPrototypes.Length) {
                            
                            texture = FPController.Terrain.terrainData.splatPrototypes[terrainTextureId].texture;
                        }
                    }
                }
            }

            float pitch = 1f;

            m_AudioSource.clip = FootStepManager.Instance.GetClip(footStepId, texture, fpController.MoveDirection.magnitude, out pitch);

            if (m_AudioSource.clip != null)
            {
                m_AudioSource.pitch = pitch;
                m_AudioSource.Play();
            }
        }
        else
        {
            Debug.Log("Err");
        }
    }

    void MoveWeapon(float speed) {
        
        if (weaponHolder.UsedWeapon != null) {

            weaponHolder.Move(speed);
        }
    }

    void EnableWeapon() {

        if (weaponHolder.UsedWeapon != null) {

            weaponHolder.UsedWeapon.gameObject.SetActive(true);
        }
    }

    void DisableWeapon() {

        if (weaponHolder.UsedWeapon != null) {

            weaponHolder.UsedWeapon.gameObject.SetActive(false);
        }
    }

    int hideWeaponMask;
    int showWeaponMask;

    /// <summary>
    /// GetComponentsInChildren includes the weapon root itself, so the whole weapon hierarchy moves
    /// to the hidden layer when enable is true and back to the Weapon layer when it is false.
    /// Non-sniper weapons are left alone.
    /// </summary>
    void HideSniper(bool enable) {

        if (IsSniper()) {

            List<Transform> ts = new List<Transform>();
            Weapon w = weaponHolder.UsedWeapon;
            w.gameObject.GetComponentsInChildren<Transform>(ts);

            if (enable) {

                foreach (Transform t in ts) {

                    t.gameObject.layer = hideWeaponMask;
                }
            } else {


                foreach (Transform t in ts) {

                    t.gameObject.layer = showWeaponMask;
                }
            }
        }
    }

    /// <summary>
    /// Writes only health, energy, energy ratio and money. The sensitivity settings are read by
    /// Load but not written here.
    /// </summary>
    void Save() {

        PlayerSaveManager.AddSave("hp", DamageHandler.CurrentHealth);
        PlayerSaveManager.AddSave("energy", energyHandler.Energy);
        PlayerSaveManager.AddSave("energyratio", energyHandler.ConsumingRatio);
        PlayerSaveManager.AddSave("playermoney", money);
    }


    /// <summary>
    /// Each value is applied only when its key exists. Otherwise the current value stays, except
    /// that gyroscope sensitivity defaults to 1 and money falls back to defaultMoneyAmount. A saved
    /// sensitivity goes to both the stored value and the input. Zoom sensitivity goes through the
    /// property, so both axes get the value.
    /// </summary>
    void Load() {

        if (PlayerSaveManager.HasKey("hp") && DamageHandler != null) {

            DamageHandler.SetCurrentHealth(PlayerSaveManager.LoadSave<float>("hp"));
        }

        if (PlayerSaveManager.HasKey("energy") && energyHandler != null) {

            energyHandler.Energy = PlayerSaveManager.LoadSave<float>("energy");
        }

        if (PlayerSaveManager.HasKey("energyratio")) {

            energyHandler.ConsumingRatio = PlayerSaveManager.LoadSave<float>("energyratio");
        }

        if (PlayerSaveManager.HasSettings("sensivity")) {

            m_sensivity = m_input.MouseLookSensitivity = PlayerSaveManager.GetSettings<Vector2>("sensivity");
        }

        if (PlayerSaveManager.HasSettings("gyroscopesensivity")) {

            gyroscopeSensivity = PlayerSaveManager.GetSettings<float>("gyroscopesensivity");
        } else {

            gyroscopeSensivity = 1f;
        }

        if (PlayerSaveManager.HasSettings("zoomsensivity")) {

            ZoomSensivity = PlayerSaveManager.GetSettings<float>("zoomsensivity");
        }

        if (PlayerSaveManager.HasSettings("acceleration")) {

            acceleration = PlayerSaveManager.GetSettings<float>("acceleration");
        }

        if (PlayerSaveManager.HasKey("playermoney")) {

            money = PlayerSaveManager.LoadSave<float>("playermoney");
        } else {

            money = defaultMoneyAmount;
        }
    }

    /// <summary>
    /// Needs a weapon in use. A weapon implementing IConditionalUsageWeapon may refuse through
    /// CanBeUsed, and the Freeze state also blocks.
    /// </summary>
    bool CanAttack() {

        if (weaponHolder.UsedWeapon == null) {

            return false;
        }

        IConditionalUsageWeapon weapon = weaponHolder.UsedWeapon as IConditionalUsageWeapon;

        if (weapon != null && !weapon.CanBeUsed()) {

            return false;
        }
        if (FPController.StateEnabled("Freeze")) {

            return false;
        }

        return true;
    }

    /// <summary>
    /// Running is stopped before firing starts, and the camera snaps its zoom.
    /// </summary>
    void FireOn() {

        FPPlayer.Run.TryStop(true);
        weaponHolder.FireWeapon(true);
        FPCamera.SnapZoom();
    }

    void FireOff() {

        weaponHolder.FireWeapon(false);
    }

    /// <summary>
    /// Reacts only for a weapon that implements IFireEmptyHandler and whose object is active.
    /// </summary>
    void FireEmpty()
    {
        IFireEmptyHandler handler = weaponHolder.UsedWeapon as IFireEmptyHandler;

        if (handler != null && weaponHolder.UsedWeapon.gameObject.activeSelf)
        {
            handler.OnEmptyFire();
        }
    }

    /// <summary>
    /// Only a reloadable weapon that is not hidden and whose own CanReload agrees may reload.
    /// </summary>
    bool CanReload() {

        IReloadableWeapon reloadableWeapon = weaponHolder.UsedWeapon as IReloadableWeapon;

        if (reloadableWeapon == null) {

            return false;
        }

        if (weaponHolder.UsedWeapon.InHideState) {

            return false;
        }

        if (!reloadableWeapon.CanReload()) {

            return false;
        }

        return true;
    }

    /// <summary>
    /// CanReload is checked again here, then zoom ends before the holder reloads.
    /// </summary>
    void ReloadWeapon()
    {
        if (!CanReload())
            return;

        FPPlayer.Zoom.Stop();
        weaponHolder.Reload();
    }


    /// <summary>
    /// Toggles the weapon between hidden and shown. It is ignored while binoculars are up, while a
    /// hide is in progress, with no weapon, or while climbing. Hiding ends zoom first. unhideWeapon
    /// is not changed here, so a weapon hidden this way is not shown again when a climb ends or the
    /// binoculars are lowered.
    /// </summary>
    public void SwitchWeaponHideState() {

        if (FPPlayer.Binoculars.Active) {

            return;
        }

        if (weaponHolder.HideWeaponNow) {

            return;
        }

        if (weaponHolder.UsedWeapon == null) {

            return;
        }

        if (FPPlayer.Climb.Active) {

            return;
        }

        if (weaponHolder.UsedWeapon.InHideState) {

            weaponHolder.Unhide();
        } else {
            
            ResetZoom();
            StartCoroutine(weaponHolder.Hide());
        }
    }

    /// <summary>
    /// Start of a climb. unhideWeapon is set only when this call hides a visible weapon, so the end
    /// of the climb does not reveal a weapon the player hid.
    /// </summary>
    void HideWeapon() {

        if (weaponHolder.UsedWeapon == null) {

            return;
        }

        if (weaponHolder.UsedWeapon.InHideState) {

            unhideWeapon = false;

        } else {

            unhideWeapon = true;
            ResetZoom();
            StartCoroutine(weaponHolder.Hide());
        }
    }

    /// <summary>
    /// True only after HideWeapon or OnBinocularsOn hid a visible weapon. UnHideWeapon uses it and
    /// clears it.
    /// </summary>
    bool unhideWeapon = false;

    /// <summary>
    /// Refuses while climbing, and shows the weapon only when this class hid it.
    /// </summary>
    void UnHideWeapon() {

        if (weaponHolder.UsedWeapon == null) {

            return;
        }

        if (FPPlayer.Climb.Active) {

            return;
        }

        if (unhideWeapon) {

            weaponHolder.Unhide();
            unhideWeapon = false;
        }
    }

    /// <summary>
    /// Ignored while a change is running or binoculars are up. Reload and zoom end before the
    /// change starts. The step is +1 here and -1 in PreviosWeapon.
    /// </summary>
    public void NextWeapon() {

        if (weaponHolder.ChangeWeaponNow) {

            return;
        }

        if (FPPlayer.Binoculars.Active) {

            return;
        }

        if (FPPlayer.Reload.Active) {

            FPPlayer.Reload.Stop();
        }
        ResetZoom();
        StartCoroutine(weaponHolder.Change(PlayerWeapon.UpdateType.Next, 1));
    }

    public void PreviosWeapon() {

        if (weaponHolder.ChangeWeaponNow) {

            return;
        }

        if (FPPlayer.Binoculars.Active) {

            return;
        }

        if (FPPlayer.Reload.Active) {

            FPPlayer.Reload.Stop();
        }
        ResetZoom();

        StartCoroutine(weaponHolder.Change(PlayerWeapon.UpdateType.Next, -1));
    }

    void ResetZoom()
    {
        FPPlayer.Zoom.Stop();
    }

    /// <summary>
    /// Tries eight directions of length 2 in turn (front, front-right, front-left, back,
    /// back-right, back-left, right, left) and keeps the first one that passes. If none passes, it
    /// forces a drop to the front. On the global map, or when no pickup exists for the item, only
    /// the sound plays.
    /// </summary>
    private void DropItem(BaseItem item) {

        PickUpItem pickUpItem = PickUpManager.Instance.GetPickUp(item);

        if (!GlobalMapController.IsGlobalMapLevel && pickUpItem != null) {

            float defaultForwardLength = 2;

            Vector3[] dropDirections = new Vector3[] {

                transform.forward,

                transform.forward + transform.right,
                transform.forward - transform.right,

                -transform.forward,

                -transform.forward + transform.right,
                -transform.forward - transform.right,

                transform.right,
                -transform.right
            };

            bool hasDrop = false;

            for (int i = 0; i < dropDirections.Length; i++) {

                if(TryDropItem(pickUpItem, dropDirections[i] * defaultForwardLength, item)) {

                    hasDrop = true;
                    break;
                }
            }

            if(!hasDrop) {

                TryDropItem(pickUpItem, transform.forward * defaultForwardLength, item, true);
            }
        }
        
        Singleton<AudioManager>.Instance.PlaySound("dropItem");
    }

    /// <summary>
    /// The cast starts at the camera, moved back by itemRadius against the direction and 1 unit
    /// down, and sweeps a sphere of itemRadius up to 2 units. A non-forced drop is refused when the
    /// hit is closer than 3 × itemRadius; with the default radius of 1, any hit refuses it.
    /// Otherwise the direction is shortened to the hit distance. The pickup is placed 0.5 units
    /// from the camera and 1 below, and pushed along the direction, so a shortened direction gives
    /// a weaker throw. The spin has a random sign and an integer size of 10 to 99.
    /// </summary>
    private bool TryDropItem(PickUpItem pickUpItem, Vector3 direction, BaseItem item, bool forcedToDrop = false) {

        RaycastHit res;

        float yDropOffset = 1f;

        Vector3 forwardOffset = fpCamera.transform.position - direction.normalized * itemRadius + Vector3.down * yDropOffset;

        if (Physics.SphereCast(new Ray(forwardOffset, direction.normalized), 
            itemRadius, out res, 2f, dropItemLayerMask.value)) {

            if(!forcedToDrop && res.distance < itemRadius * 3) {

                return false;
            }

            direction = direction.normalized * res.distance;
        }

        pickUpItem.transform.position = fpCamera.transform.position + Vector3.down * yDropOffset + direction.normalized * 0.5f;
        
        pickUpItem.Body.AddForce(direction * UnityEngine.Random.Range(1, 1), ForceMode.Impulse);

        int dir = UnityEngine.Random.value > 0.5 ? 1 : -1;

        pickUpItem.Body.AddRelativeTorque(dir * Vector3.up * UnityEngine.Random.Range(10, 100), ForceMode.Impulse);

        EventManager.Instance.DropItem(item);

        return true;
    }

    /// <summary>
    /// Leaving zoom is refused when the weapon is not zoomable, while a sniper rifle is firing, or
    /// in the Freeze state.
    /// </summary>
    private bool CanZoomOff() {

        if (!(weaponHolder.UsedWeapon is IZoomableWeapon)) {

            return false;
        }

        if (weaponHolder.UsedWeapon != null) {

            SniperRifle rifle = weaponHolder.UsedWeapon as SniperRifle;

            if (rifle != null && rifle.FireNow) {

                return false;
            }
        }

        if (FPController.StateEnabled("Freeze")) {

            return false;
        }

        return true;
    }

    /// <summary>
    /// Zoom needs zoom to be allowed, a zoomable weapon that is not hidden, no reload in progress,
    /// and no Freeze state.
    /// </summary>
    private bool CanZoomOn() {

        if (!canZoom) {

            return false;
        }

        if (!(weaponHolder.UsedWeapon is IZoomableWeapon)) {

            return false;
        }

        if (weaponHolder.UsedWeapon == null) {

            return false;
        }

        if (weaponHolder.UsedWeapon.InHideState) {

            return false;
        }

        if (FPPlayer.Reload.Active) {

            return false;
        }

        if (FPController.StateEnabled("Freeze")) {

            return false;
        }

        return true;
    }

    /// <summary>
    /// The holder decides whether zoom actually happened. Only then are listeners told and the
    /// reduced sensitivity applied.
    /// </summary>
    private void ZoomOn() {

        if (weaponHolder.Zoom(true)) {

            EventManager.Instance.WeaponZoom(true);
            m_input.MouseLookSensitivity = zoomSensivity * 0.2f;
        }
    }

    /// <summary>
    /// For sniper weapons, zooming out also sends SniperZoom(false), which moves the weapon back
    /// onto its visible layer.
    /// </summary>
    void ZoomOff() {

        if (weaponHolder.Zoom(false)) {

            EventManager.Instance.WeaponZoom(false);

            if (IsSniper()) {

                EventManager.Instance.SniperZoom(false);
            }
        }
    }

    void OnJump() {

        Singleton<AudioManager>.Instance.PlaySound(transform, "jump");
    }

    bool CanInteract() {

        if (FPPlayer.Zoom.Active)
            return false;
       
        return true;
    }

    /// <summary>
    /// Uses the current look target, if there is one, then stops the activity, so each press gives
    /// one use.
    /// </summary>
    void OnInteract() {

        InteractionObject look = eyes.GetLookItem();

        if (look != null) {

            look.OnUse(this);
		}
        FPPlayer.Interact.Stop();
    }

    public void FlashlightSwitch()
    {
        // Blink counts as on, so switching from Blink turns the light off.
        if(flashLight.State == FlashLight.STATE.On || flashLight.State == FlashLight.STATE.Blink)
            flashLight.SetState(FlashLight.STATE.Off);
        else
            flashLight.SetState(FlashLight.STATE.On);
        Singleton<AudioManager>.Instance.PlaySound(transform, "flashLightSwitch");
    }

    /// <summary>
    /// Worn non-weapon items kept up to date by the equipment handlers. Equipment returns this same
    /// list, so changes made through it are not reflected in armor until the next
    /// UpdateEqupmentArmor.
    /// </summary>
    private List<BaseItem> equipment = new List<BaseItem>();

    public List<BaseItem> Equipment
    {
        get {

            return equipment;
        }
    }

    public AudioSource AudioSource
    {
        get
        {
            if (m_AudioSource != null) {

                return m_AudioSource;
            }

            return m_AudioSource = GetComponent<AudioSource>();
        }
    }

    public Sprite GetPhoto
    {
        get {

            return photo; 
        }
    }

    private FPPlayerEventHandler fpPlayer;

    /// <summary>
    /// These component getters keep the result once it is found; a null result is looked up again
    /// on the next call.
    /// </summary>
    public FPPlayerEventHandler FPPlayer
    {
        get
        {
            if (fpPlayer != null) {

                return fpPlayer;
            }

            return fpPlayer = GetComponent<FPPlayerEventHandler>();
        }
    }

    private FPPlayerDamageHandler fpPlayerDamageHandler;

    public FPPlayerDamageHandler DamageHandler
    {
        get
        {
            if (fpPlayerDamageHandler != null) {

                return fpPlayerDamageHandler;
            }

            return fpPlayerDamageHandler = GetComponent<FPPlayerDamageHandler>();
        }
    }

    private FPController fpController;

    public FPController FPController
    {

        get
        {
            if (fpController != null) {

                return fpController;
            }

            return fpController = GetComponent<FPController>();
        }
    }

    private FPCamera fpCamera;

    public FPCamera FPCamera
    {
        get
        {
            if (fpCamera != null) {

                return fpCamera;
            }

            // Unlike the other getters, this one searches child objects.
            return fpCamera = GetComponentInChildren<FPCamera>();
        }
    }

    private HitMaker hitMaker;

    public HitMaker HitMaker {

        get {

            if(hitMaker == null) {

                hitMaker = GetComponent<HitMaker>();
            }

            return hitMaker;
        }
    }

    private FPInputMobile m_input;

    private AudioSource m_AudioSource;

    private ScriptExecutor executor;

    public Action<float> OnUpdateEnergy;

    public RadiationHandler RadiationHandler { get; private set; }

    public ToxicityHandler ToxicityHandler { get; private set; }

    public HungryHandler HungryHandler { get; private set; }

    public BleedingHandler BleedingHandler { get; private set; }

    public float Money {

        get {

            return money;
        }
        set {

            money = value;
        }
    }

    /// <summary>
    /// FindObjectOfType searches the whole scene. The result is kept once found, and the search
    /// repeats while no ScriptExecutor exists.
    /// </summary>
    ScriptExecutor Executor
    {
        get
        {
            if (executor == null)
            {
                executor = FindObjectOfType<ScriptExecutor>();
            }
            return executor;
        }
    }

    public int WeaponCount
    {
        get { return weaponHolder.WeaponCount; }
    }

    public Weapon UsedWeapon
    {
        get { return weaponHolder.UsedWeapon; }
    }

    public WeightHandler.ChangeState OnChangeState;

    public void RebuildWeaponIndex()
    {
        weaponHolder.CreateWeaponIndex();
    }
}
