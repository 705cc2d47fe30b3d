/*
 * Drives the in-game HUD and overlay windows for a first-person player. It wires on-screen buttons
 * and pointer triggers to the player's FPPlayer activities (attack, jump, zoom, run, reload,
 * interact, binoculars). It shows health, energy, ammo, damage flashes and sight overlays, and it
 * opens and closes the inventory, equipment, drop bag, shop, options and death windows. Awake
 * resolves the player and hooks player callbacks, Start wires widgets and buttons, and OnEnable
 * and OnDisable attach and detach EventManager and SceneLoadManager handlers in matching pairs.
 * The nested serializable classes each own a group of inspector-assigned widgets, and the input
 * freeze set through EventManager.FreezeInput is raised and cleared by the inventory, shop,
 * options and death paths.
 */
using System;
using System.Collections.Generic;

using Object = UnityEngine.Object;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scene-wide HUD controller reached through Singleton&lt;UIManager&gt;.Instance, including from
/// its own nested trigger and weapon classes. Most fields below are inspector references, and the
/// nested classes group related widgets so that one Init call can wire them together.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    [SerializeField] ActionPopUp popUp;
    [SerializeField] LookButton lookButton;
    [SerializeField] Window buyWindow;
    [SerializeField] Window sellWindow;
    [SerializeField] OptionsWindow options;
    [SerializeField] PopUpHowMany howManyWindow;
    [SerializeField] ItemProperties propretiesWindow;
    [SerializeField] PopUpSell popUpSell;
    [SerializeField] GameUI mainUI;
    [SerializeField] Crosshair crosshair;
    [SerializeField] PlayerHp hp;
    [SerializeField] PlayerEnergy energy;
    [SerializeField] PlayerWeapon playerWeapon;
    [SerializeField] WalkRunButton moveStateButton;
    [SerializeField] InventoryButton inventoryButton;
    [SerializeField] JumpTrigger jumpTrigger;
    [SerializeField] Button flashlight;
    [SerializeField] Button binocularsButton;
    [SerializeField] Binoculars binoculars;
    [SerializeField] PopUpPlayerDie deadWindow;
    [SerializeField] FadeText fadeText;
    [SerializeField] SniperView sniperView;
    [SerializeField] ReflexSightView reflexSightView;
    [SerializeField] DamageView damageView;
    [SerializeField] Text overload;
    [SerializeField] Text inputButtonsDescription;
    [SerializeField] LevelSplashScreen lvlSplashScreen;
    /// <summary>
    /// Time scale in effect just before OpenOptions paused the game, so closing the options
    /// restores that value instead of assuming 1.
    /// </summary>
    private float timeScale;

    /// <summary>
    /// Cleared when EventManager revokes inventory access and set again after a level reload; while
    /// false, the inventory button does nothing.
    /// </summary>
    bool canInventoryBeOpened = true;

    /// <summary>
    /// If left empty in the inspector, Awake fills this with the first Player found in the scene,
    /// and every player hook depends on it.
    /// </summary>
    [SerializeField]
    Player m_player;
    
    #region Event Invokes
    /// <summary>
    /// Raised with true when the options top bar opens and false when it closes, so listeners can
    /// react to the pause.
    /// </summary>
    public event Action<bool> OnOpenOptionsMenu;
    [SerializeField] UnityEngine.Events.UnityEvent onBecomeVisible;
    [SerializeField] UnityEngine.Events.UnityEvent onBecomeInvisible;

    public UnityEngine.Events.UnityEvent OnBecomeVisible
    {
        get { return this.onBecomeVisible; }
    }

    public UnityEngine.Events.UnityEvent OnBecomeInvisible
    {
        get { return this.onBecomeInvisible; }
    }
    #endregion

    public FPPlayerEventHandler FPPlayer
    {
        get { return m_player.FPPlayer; }
    }

    public Binoculars Binoculars
    {
        get { return binoculars; }
    }
    
    /// <summary>
    /// Visibility is read from the CanvasGroup alpha, so any alpha above zero counts as visible
    /// even if it was faded by other code.
    /// </summary>
    public bool IsVisible
    {
        get { return GetComponent<CanvasGroup>().alpha > 0f; }
        set
        {
            // Returning early when nothing changes means the visible and invisible events fire
            // only on a real transition, never twice in a row.
            if (value == this.IsVisible) return;

            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            // Alpha, interactable and blocksRaycasts are switched together so a hidden HUD cannot
            // be clicked through.
            canvasGroup.alpha = value ? 1 : 0;
            canvasGroup.interactable = value;
            canvasGroup.blocksRaycasts = value;

            if (this.IsVisible)
                this.onBecomeVisible.Invoke();
            else
                this.onBecomeInvisible.Invoke();

        }
    }
    bool inputIsFreezed;

    public AudioSource AudioSource;

    public bool SimulateTouchWithMouse = true;

    /// <summary>
    /// Controls listed here are registered with InputMobile in Start, and RegisterControl and
    /// UnregisterControl keep the list in step with InputMobile afterwards.
    /// </summary>
    public List<UIControl> Controls = new List<UIControl>();

    public float DoubleTapTimeout = 0.25f;

    public Dictionary<int, List<UIControl>> FingerIDs = new Dictionary<int, List<UIControl>>();

    /// <summary>
    /// Handler for EventManager's inventory-access change. When access is revoked while the
    /// inventory is open, the inventory is closed through ChangeInventoryState, which also plays
    /// the close sound and unfreezes input.
    /// </summary>
    void OnInventoryOpenStateChanged( bool newState )
    {
        this.canInventoryBeOpened = newState;

        if ( !newState && Inventory.Instance.isActive )
            ChangeInventoryState( false );
    }

    /// <summary>
    /// After a level reload, inventory access is allowed again whatever state the previous level
    /// left behind.
    /// </summary>
    void OnLevelReloaded()
    {
        this.canInventoryBeOpened = true;
    }

    /// <summary>
    /// Every subscription here has a matching removal in OnDisable, so re-enabling the HUD never
    /// doubles a handler. The loading events go straight to the splash screen methods without a
    /// wrapper.
    /// </summary>
    void OnEnable()
    {
        EventManager.Instance.OnUseItem += ShowItemName;
        EventManager.Instance.OnSniperZoom += SniperSight;
        EventManager.Instance.OnGameSaved += ShowSaveText;
        EventManager.Instance.OnLevelReloadEnd += OnLevelReloaded;
        EventManager.Instance.OnInventoryAccessStateChanged += OnInventoryOpenStateChanged;
        // Exposes SimulateTouchWithMouse by name so other code can ask for it through
        // GlobalEventReturn without holding a reference to this manager.
        GlobalEventReturn<bool>.Register("SimulateTouchWithMouse", CheckMouseSimulationMode);
        EventManager.Instance.OnEnterToGlobalMap += OnEnterGlobalMap;
        EventManager.Instance.OnExitFromGlobalMap += OnExitGlobalMap;
        EventManager.Instance.OnSetLoadingScreen += OnSetLoadingScreen;
        SceneLoadManager.Instance.OnLevelLoading += lvlSplashScreen.SetActive;
        SceneLoadManager.Instance.OnUpdateLoadingProgress += lvlSplashScreen.UpdateProgressBar;
    }

    void OnSetLoadingScreen( Texture2D texture )
    {
        lvlSplashScreen.SetLoadingScreen( texture );
    }

    /// <summary>
    /// Runs before Start, so the player reference, the views that need the FPCamera, and the player
    /// callbacks are ready before any widget wiring happens.
    /// </summary>
    void Awake()
    {
        if ( m_player == null )
            m_player = FindObjectOfType<Player>();

        // Mouse-to-touch simulation is kept only inside the editor; builds always turn it off
        // whatever the inspector says.
        if ( !Application.isEditor )
            SimulateTouchWithMouse = false;

        damageView.Init( m_player.FPPlayer );
        sniperView.Init( m_player.FPCamera );
        reflexSightView.Init( m_player.FPCamera );

        // The health display is assigned rather than added, so it replaces any earlier
        // HUDUpdateHpPercent handler.
        m_player.FPPlayer.HUDUpdateHpPercent = hp.Update;
        m_player.FPPlayer.Dead.StartCallbacks += ShowDeadScreen;
        // Climbing start and stop lock and then unlock the weapon buttons, the jump trigger and
        // the binoculars button.
        m_player.FPPlayer.Climb.StartCallbacks += LockUI;
        m_player.FPPlayer.Climb.StopCallbacks += UnlockUI;
        // Interaction is gated by CanInteract, which refuses while the equipment frame is open.
        m_player.FPPlayer.Interact.StartConditions += CanInteract;
        m_player.OnUpdateEnergy += energy.Update;
        m_player.OnChangeState += OnChangePlayerState;
    }

    /// <summary>
    /// Start runs after every Awake in the scene, and the Init calls below look up
    /// Singleton&lt;UIManager&gt;.Instance and Singleton&lt;Player&gt;.Instance to attach their
    /// listeners.
    /// </summary>
    void Start()
    {
        playerWeapon.Init( m_player.FPPlayer );
        moveStateButton.Init( m_player.FPPlayer );

        RegisterControls();
        lookButton.AddListener( StartInteract );

        inventoryButton.button.onClick.AddListener( OnInventoryButtonClick );
        flashlight.onClick.AddListener( Singleton<Player>.Instance.FlashlightSwitch );
        binocularsButton.onClick.AddListener( OnBinocularsClick );

        mainUI.openOptions.onClick.AddListener( OpenOptions );
        mainUI.buttonsSettings.onClick.AddListener( EnableEditMode );
        jumpTrigger.Init();

        // The close button uses the same handler as the open button because OpenOptions toggles
        // based on the top bar state.
        mainUI.closeOptions.onClick.AddListener( OpenOptions );
        mainUI.totalSettings.onClick.AddListener( EnableOptions );
        mainUI.saveButtons.onClick.AddListener( DisableEditMode );

        // Exit to the main menu: the application manager and player objects are destroyed
        // explicitly before the scene load, and the time scale is reset because the options menu
        // that holds this button set it to 0.
        mainUI.exitGame.onClick.AddListener( () =>
        {
            EventManager.Instance.SendOnGameExit();
            Destroy( Singleton<ApplicationManager>.Instance.gameObject );
            Destroy( Singleton<Player>.Instance.gameObject );
            SceneManager.LoadScene( "MainMenu" );
            Time.timeScale = 1f;
        } );

        // Initial weapon button state. With a weapon whose Ammo.Count already equals its
        // AmmoCount, for example 30 and 30, reload is hidden. With no weapon at all, fire, zoom
        // and reload are all hidden.
        if ( Singleton<Player>.Instance.UsedWeapon != null )
        {
            if ( Singleton<Player>.Instance.UsedWeapon.WeaponItem.Ammo.Count
                == Singleton<Player>.Instance.UsedWeapon.WeaponItem.AmmoCount )
                playerWeapon.reload.gameObject.SetActive( false );
        }
        else
        {
            playerWeapon.fireTrigger.GameObject.SetActive( false );
            playerWeapon.zoom.gameObject.SetActive( false );
            playerWeapon.reload.gameObject.SetActive( false );
        }

        // The input help text starts hidden, and PingPongHelp toggles it.
        inputButtonsDescription.enabled = false;
    }

    void OnDisable()
    {
        EventManager.Instance.OnUseItem -= ShowItemName;
        EventManager.Instance.OnSniperZoom -= SniperSight;
        EventManager.Instance.OnGameSaved -= ShowSaveText;
        EventManager.Instance.OnInventoryAccessStateChanged -= OnInventoryOpenStateChanged;
        EventManager.Instance.OnLevelReloadEnd -= OnLevelReloaded;
        GlobalEventReturn<bool>.Unregister("SimulateTouchWithMouse", CheckMouseSimulationMode);
        SceneLoadManager.Instance.OnLevelLoading -= lvlSplashScreen.SetActive;
        SceneLoadManager.Instance.OnUpdateLoadingProgress -= lvlSplashScreen.UpdateProgressBar;
        EventManager.Instance.OnEnterToGlobalMap -= OnEnterGlobalMap;
        EventManager.Instance.OnExitFromGlobalMap -= OnExitGlobalMap;
        EventManager.Instance.OnSetLoadingScreen -= OnSetLoadingScreen;
    }

    void OnEnterGlobalMap()
    {
    }

    void OnExitGlobalMap()
    {
    }

    /// <summary>
    /// Registers every inspector-listed control with InputMobile. It then makes sure an AudioSource
    /// exists by reusing one on the player's FPPlayer object or adding a new one there. The
    /// Application.isPlaying check keeps it from adding components outside play mode.
    /// </summary>
    void RegisterControls()
    {
        foreach (UIControl c in Controls)
        {
            InputMobile.Register(c);
        }
        if (AudioSource == null && Application.isPlaying)
        {
            AudioSource = m_player.FPPlayer.gameObject.GetComponent<AudioSource>();
            if (AudioSource == null)
            {
                AudioSource = m_player.FPPlayer.gameObject.AddComponent<AudioSource>();
            }
        }
    }

    public void StartInteract()
    {
        // Bound to the look button in Start; the interact attempt is still subject to the
        // CanInteract start condition.
        m_player.FPPlayer.Interact.TryStart(true);
    }

    public void PingPongHelp()
    {
        inputButtonsDescription.enabled = !inputButtonsDescription.enabled;
    }

    /// <summary>
    /// Switches the top bar into button-layout edit mode. It does nothing if edit mode is already
    /// on, closes the options window, and locks quick select so items cannot be chosen while
    /// buttons are being moved.
    /// </summary>
    void EnableEditMode()
    {
        if ( this.mainUI.EditMode == GameUI.Mode.Edit ) return;

        this.mainUI.ChangeMode();

        if ( this.options.isActive )
            this.options.Disable();

        Singleton<Equpment>.Instance.SetQuickSelectActive( EqupmentFrameQuickSelect.STATE.Lock );

    }

    /// <summary>
    /// Bound to the save-buttons control. It toggles the mode back through ChangeMode, reopens
    /// options if they are closed, and releases quick select.
    /// </summary>
    void DisableEditMode()
    {
        this.mainUI.ChangeMode();


        if ( !this.options.isActive )
            this.options.TryEnable();

        Singleton<Equpment>.Instance.SetQuickSelectActive( EqupmentFrameQuickSelect.STATE.None );
    }

    /// <summary>
    /// Switches from the edit view to the general options view. It does nothing if options are
    /// already showing, and it leaves edit mode if that is active.
    /// </summary>
    void EnableOptions()
    {
        if ( this.options.isActive ) return;

        this.options.TryEnable();

        if ( this.mainUI.EditMode == GameUI.Mode.Edit )
            this.mainUI.ChangeMode();
    }

    /// <summary>
    /// Toggles the options menu depending on the top bar state. Opening pauses the game by setting
    /// Time.timeScale to 0 after saving the old value, and it closes the drop bag, inventory and
    /// equipment. Closing restores the saved scale, re-enables the look text and crosshair,
    /// releases quick select and ends any active zoom.
    /// </summary>
    public void OpenOptions()
    {
        if ( this.mainUI.State == GameUI.TopBarState.Default )
        {
            // Opening is refused while input is frozen, for example with the inventory or a shop
            // open, except on a global map level where the freeze does not block it.
            if ( EventManager.Instance.IsInputFreezed && !GlobalMapController.IsGlobalMapLevel ) return;
            this.mainUI.SetTopBar( GameUI.TopBarState.Options );
            this.options.TryEnable();
            lookButton.SetTextEnabled( false );
            crosshair.SetImageEnabled( false );
            // The saved scale is read before the pause, so closing returns to whatever scale was
            // running, for instance 1.
            timeScale = Time.timeScale;
            Time.timeScale = 0f;
            if ( Singleton<DropBag>.Instance.isActive )
                Singleton<DropBag>.Instance.SetActive( false );
            if ( OnOpenOptionsMenu != null ) OnOpenOptionsMenu.Invoke( true );

            if ( Inventory.Instance.isActive )
            {
                Inventory.Instance.SetActive( false );
                Singleton<AudioManager>.Instance.PlaySound( "closeInventory" );
            }
            if ( Singleton<Equpment>.Instance.isActive )
                Singleton<Equpment>.Instance.SetActive( false );
        }
        else
        {
            this.mainUI.SetTopBar( GameUI.TopBarState.Default );
            Singleton<Equpment>.Instance.SetQuickSelectActive( EqupmentFrameQuickSelect.STATE.None );
            if ( OnOpenOptionsMenu != null ) OnOpenOptionsMenu.Invoke( false );
            this.options.Disable();
            lookButton.SetTextEnabled( true );
            crosshair.SetImageEnabled( true );
            Time.timeScale = timeScale;

            // Zoom is turned off on close so the player does not come back to a zoomed view after
            // leaving the menu.
            if ( m_player.FPPlayer.Zoom.Active )
                m_player.FPPlayer.Zoom.Active = false;
        }
    }

    /// <summary>
    /// Back-button behaviour. Each open overlay found below is closed, and several can be closed in
    /// one call. Only when none were open does it show the main UI and toggle the options menu
    /// through OpenOptions. For example, with the inventory open, the first call closes it and
    /// unfreezes input, and a second call opens the options.
    /// </summary>
    public void CloseAndOpenOptions()
    {
        bool closeOptions = true;

        if ( this.propretiesWindow != null && this.propretiesWindow.isActive )
        {
            this.propretiesWindow.Close();
            closeOptions = false;
        }

        if ( this.popUp != null && this.popUp.isActive )
        {
            this.popUp.OnCloseButtonClick();
            closeOptions = false;
        }

        if ( this.howManyWindow != null && this.howManyWindow.isActive )
        {
            this.howManyWindow.Close();
            closeOptions = false;
        }

        if ( this.binoculars != null && this.binoculars.isActive )
        {
            // OnBinocularsClick toggles the binoculars activity, so calling it while they are
            // active closes them through the player's binocular logic instead of only hiding the
            // view.
            OnBinocularsClick();
            closeOptions = false;
        }

        if ( Singleton<DropBag>.Instance.isActive )
        {
            Singleton<DropBag>.Instance.SetActive( false );
            closeOptions = false;
        }

        if ( this.ShopActive )
        {
            this.HideShop();

            // A quantity-to-sell popup that belongs to the shop is closed along with it.
            if ( this.popUpSell.isActive ) this.popUpSell.Close();

            closeOptions = false;
        }

        if ( Inventory.Instance.isActive || Singleton<Equpment>.Instance.isActive )
        {
            Inventory.Instance.SetActive( false );
            Singleton<Equpment>.Instance.SetActive( false );
            closeOptions = false;
        }

        if ( closeOptions )
        {
            this.mainUI.SetActive( true );
            OpenOptions();
        }
        else
        {
            // Closing any overlay lifts the input freeze and brings the crosshair back.
            EventManager.Instance.FreezeInput( false );
            crosshair.SetImageEnabled( true );
        }
    }

    public void OnHideWeaponClick()
    {
        Singleton<Player>.Instance.SwitchWeaponHideState();
    }

    /// <summary>
    /// Pointer-down handler registered by JumpTrigger.Init. It marks the event as used and starts a
    /// jump, and OnJumpUp stops it immediately with a zero delay when the finger lifts.
    /// </summary>
    void OnJumpDown( UnityEngine.EventSystems.BaseEventData data )
    {
        if ( !data.used )
            data.Use();

        m_player.FPPlayer.Jump.TryStart(true);
    }

    void OnJumpUp( UnityEngine.EventSystems.BaseEventData data )
    {
        if ( !data.used )
            data.Use();
        m_player.FPPlayer.Jump.Stop(0f);
    }

    /// <summary>
    /// Toggles the inventory and equipment pair. It is ignored while access is revoked, while the
    /// drop bag is open or while options are open. Before toggling it closes the item popups and
    /// ends binocular and zoom views, snapping the camera zoom so the inventory opens on a normal
    /// field of view.
    /// </summary>
    public void OnInventoryButtonClick()
    {
        if ( !this.canInventoryBeOpened )
            return;

        if ( Singleton<DropBag>.Instance.isActive || this.options.isActive )
            return;

        if ( this.popUp.isActive )
            this.popUp.OnCloseButtonClick();

        if ( this.propretiesWindow.isActive )
            this.propretiesWindow.Close();

        if (m_player.FPPlayer.Binoculars.Active)
        {
            m_player.FPPlayer.Binoculars.Stop(0f);
            Singleton<Player>.Instance.FPCamera.SnapZoom();
        }

        // A sniper zoom is stopped and snapped here. The next check then catches any other zoom
        // that is still active, stopping it without a snap.
        if ( m_player.FPPlayer.IsSniper() )
        {
            m_player.FPPlayer.Zoom.Stop(0f);
            m_player.FPCamera.SnapZoom();
        }
        if (m_player.FPPlayer.Zoom.Active)
        {
            m_player.FPPlayer.Zoom.Stop(0f);
        }

        ChangeInventoryState( !Inventory.Instance.isActive );
    }

    /// <summary>
    /// Opens or closes equipment and inventory together, plays the matching sound, and freezes
    /// input while they are open so player controls do not act behind the windows.
    /// </summary>
    void ChangeInventoryState( bool state )
    {
        Singleton<Equpment>.Instance.SetActive( state );
        Inventory.Instance.SetActive( state );
        Singleton<AudioManager>.Instance.PlaySound( state ? "openInventory" : "closeInventory" );
        EventManager.Instance.FreezeInput( state );
    }

    /// <summary>
    /// Pointer-down on the fire trigger starts an attack, and OnStopFire ends it on pointer-up.
    /// Both mark the event as used.
    /// </summary>
    void OnStartFire( UnityEngine.EventSystems.BaseEventData data )
    {
        data.Use();
        m_player.FPPlayer.Attack.TryStart(true);
    }

    void OnStopFire( UnityEngine.EventSystems.BaseEventData data )
    {
        data.Use();
        m_player.FPPlayer.Attack.TryStop(true);
    }

    /// <summary>
    /// Shows the action popup for a clicked item and highlights it in the container it currently
    /// sits in. It then cross-highlights related items: a weapon lights up its ammo, and ammo
    /// lights up the weapons that use it.
    /// </summary>
    public void OnItemClick( IconItem icon )
    {
        this.popUp.ShowActions( icon );

        switch ( icon.Item.wearState )
        {
            case WearState.Player:
                // Bit-flag test: items worn by the player are highlighted in the inventory only
                // when their WearType includes QuickSelect, for example a flag value with
                // QuickSelect set among others.
                if ( (icon.Item.WearType & WearTypes.QuickSelect) == WearTypes.QuickSelect )
                    Inventory.Instance.ChangeItemBacklight( icon, true );
                break;
            case WearState.Inventory:
                Inventory.Instance.ChangeItemBacklight( icon, true );
                break;
            case WearState.Bag:
                Singleton<DropBag>.Instance.ChangeItemBacklight( icon, true );
                break;
            case WearState.AllBuyItems:
                this.buyWindow.ChangeAllItemBacklight( icon, true );
                break;
            case WearState.AllSaleItems:
                this.sellWindow.ChangeAllItemBacklight( icon, true );
                break;
            case WearState.ItemsForBuy:
                this.buyWindow.ChangeSelectedItemBacklight( icon, true );
                break;
            case WearState.ItemsForSale:
                this.sellWindow.ChangeSelectedItemBacklight( icon, true );
                break;
        }

        var weaponItem = icon.Item as WeaponItem;
        if ( weaponItem != null )
            EventManager.Instance.ItemBacklight( weaponItem.Ammo, true );

        var ammoItem = icon.Item as AmmoItem;
        if ( ammoItem != null )
            EventManager.Instance.HighllightWeaponForAmmo( ammoItem, true );
    }

    /// <summary>
    /// Clears the shop highlight on an icon according to its wear state. States outside the five
    /// listed here are left unchanged.
    /// </summary>
    public void DisableShopBacklight( IconItem icon )
    {
        if ( icon.Item.wearState == WearState.AllBuyItems )
            this.buyWindow.ChangeAllItemBacklight( icon, false );
        else if ( icon.Item.wearState == WearState.AllSaleItems )
            this.sellWindow.ChangeAllItemBacklight( icon, false );
        else if ( icon.Item.wearState == WearState.ItemsForBuy )
            this.buyWindow.ChangeSelectedItemBacklight( icon, false );
        else if ( icon.Item.wearState == WearState.ItemsForSale )
            this.sellWindow.ChangeSelectedItemBacklight( icon, false );
        else if ( icon.Item.wearState == WearState.Player )
            this.sellWindow.ChangeAllItemBacklight( icon, false );
    }

    public void OnItemInEqupmentFrameClick( IconItem icon )
    {
        this.popUp.ShowEqupmentFrameActions( icon );
        Inventory.Instance.ChangeItemBacklight( icon, true );
    }

    /// <summary>
    /// Toggles the binoculars activity on the player. The HUD changes happen in OnBinocularsOn and
    /// OnBinocularsOff, which are public and called from outside this method.
    /// </summary>
    void OnBinocularsClick()
    {
        m_player.FPPlayer.Binoculars.PingPong(true);
    }

    /// <summary>
    /// Reverses OnBinocularsOn. Whether the fire and zoom buttons come back is passed in by the
    /// caller, since that depends on the weapon currently held.
    /// </summary>
    public void OnBinocularsOff(bool fireBtn, bool zoomBtn)
    {
        binoculars.Close();
        crosshair.SetImageEnabled(true);
        playerWeapon.nextWeapon.interactable = playerWeapon.previosWeapon.interactable = true;
        playerWeapon.fireTrigger.GameObject.SetActive(fireBtn);
        playerWeapon.zoom.gameObject.SetActive(zoomBtn);
        flashlight.gameObject.SetActive(true);
        jumpTrigger.GameObject.SetActive(true);
        mainUI.SetActive(true);
    }

    /// <summary>
    /// Closes item popups, the properties window, the inventory (with its close sound) and
    /// equipment. It then opens the binocular view and hides the crosshair, weapon switching, fire,
    /// zoom, flashlight, jump and main UI so only the binocular overlay is usable.
    /// </summary>
    public void OnBinocularsOn()
    {
        if ( popUp.isActive )
            popUp.OnCloseButtonClick();

        if ( propretiesWindow.isActive )
            propretiesWindow.Close();

        if ( Inventory.Instance.isActive )
        {
            Inventory.Instance.SetActive( false );
            Singleton<AudioManager>.Instance.PlaySound( "closeInventory" );
        }

        if ( Singleton<Equpment>.Instance.isActive )
            Singleton<Equpment>.Instance.SetActive( false );

        crosshair.SetImageEnabled( false );
        binoculars.Open();
        playerWeapon.nextWeapon.interactable = playerWeapon.previosWeapon.interactable = false;
        playerWeapon.fireTrigger.GameObject.SetActive( false );
        playerWeapon.zoom.gameObject.SetActive( false );
        flashlight.gameObject.SetActive( false );
        jumpTrigger.GameObject.SetActive( false );
        mainUI.SetActive( false );
    }

    /// <summary>
    /// Exit button of the equipment frame. Inside a shop it closes the shop. Otherwise it closes
    /// inventory and equipment, closes the drop bag silently or plays the inventory close sound
    /// when no bag was open, and unfreezes input. An open properties window is closed in either
    /// case.
    /// </summary>
    public void OnEqupmentExitClick()
    {
        if ( this.ShopActive )
            this.HideShop();
        else
        {
            Inventory.Instance.SetActive( false );
            Singleton<Equpment>.Instance.SetActive( false );

            if ( Singleton<DropBag>.Instance.isActive )
                Singleton<DropBag>.Instance.SetActive( false );
            else
                Singleton<AudioManager>.Instance.PlaySound( "closeInventory" );

            EventManager.Instance.FreezeInput( false );
        }

        if ( this.propretiesWindow.isActive )
        {
            this.propretiesWindow.Close();
            EventManager.Instance.FreezeInput( false );
        }
    }

    /// <summary>
    /// Shows the icon of the newly equipped weapon. A disabled skin is re-enabled, and an enabled
    /// one tinted by OnHideWeapon is set back to white. The fire button is shown, zoom appears only
    /// for IZoomableWeapon, and reload only for an IReloadableWeapon whose CanReload returns true.
    /// </summary>
    public void UpdateWeaponSkin( Sprite skin, Weapon weapon )
    {
        if ( !playerWeapon.skin.enabled )
            playerWeapon.skin.enabled = true;
        else if ( playerWeapon.skin.color != Color.white )
            playerWeapon.skin.color = Color.white;

        if ( !playerWeapon.fireTrigger.GameObject.activeSelf )
            playerWeapon.fireTrigger.GameObject.SetActive( true );

        playerWeapon.zoom.gameObject.SetActive( weapon is IZoomableWeapon );
        playerWeapon.reload.gameObject.SetActive( weapon is IReloadableWeapon
            && ( weapon as IReloadableWeapon ).CanReload() );
        playerWeapon.skin.sprite = skin;
    }

    /// <summary>
    /// A true value means the weapon is being hidden. The icon is darkened to black and the ammo
    /// text and weapon buttons are hidden. False reverses this and uses the same zoom and reload
    /// rules as UpdateWeaponSkin.
    /// </summary>
    public void OnHideWeapon( bool enable, Weapon weapon )
    {
        if ( enable )
        {
            playerWeapon.skin.color = Color.black;
            playerWeapon.ammo.enabled = false;
            playerWeapon.fireTrigger.GameObject.SetActive( false );
            playerWeapon.zoom.gameObject.SetActive( false );
            playerWeapon.reload.gameObject.SetActive( false );
        }
        else
        {
            playerWeapon.skin.color = Color.white;
            playerWeapon.ammo.enabled = true;
            playerWeapon.fireTrigger.GameObject.SetActive( true );
            playerWeapon.zoom.gameObject.SetActive( weapon is IZoomableWeapon );
            playerWeapon.reload.gameObject.SetActive( weapon is IReloadableWeapon
                && ( weapon as IReloadableWeapon ).CanReload() );
        }
    }

    public void RemoveAmmoCount()
    {
        playerWeapon.ammo.text = string.Empty;
    }

    /// <summary>
    /// Expects a fraction, and the cast truncates rather than rounds: 0.756 becomes (int)75.6 = 75,
    /// shown as "75%".
    /// </summary>
    public void UpdatePrecentage( float amount )
    {
        playerWeapon.ammo.text = string.Format( "{0}%", (int)( amount * 100f ) );
    }

    /// <summary>
    /// Shows the current and total ammo on two lines, for example ammo 7 and totalAmmo 90 give
    /// "Ammo" then "7/90". The ammoCount argument is not displayed; it only decides reload
    /// visibility. With ammo 7 and ammoCount 10 the reload button shows, and at 10 and 10 it hides.
    /// </summary>
    public void UpdateAmmoCount( int ammo, int ammoCount, int totalAmmo )
    {
        if( !playerWeapon.ammo.enabled )
            playerWeapon.ammo.enabled = true;

        playerWeapon.ammo.text = "Ammo" + Environment.NewLine + ammo + "/" + totalAmmo;

        if (ammo < ammoCount)
        {
            if (!playerWeapon.reload.gameObject.activeSelf)
                playerWeapon.reload.gameObject.SetActive(true);
        }
        else
        {
            if (playerWeapon.reload.gameObject.activeSelf)
                playerWeapon.reload.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Removes the weapon display. The color is reset to white before disabling so a later
    /// UpdateWeaponSkin does not show a leftover black tint.
    /// </summary>
    public void HideWeaponSkin()
    {
        if ( playerWeapon.skin.enabled )
        {
            playerWeapon.skin.color = Color.white;
            playerWeapon.skin.enabled = false;
        }
        playerWeapon.ammo.enabled = false;
        playerWeapon.fireTrigger.GameObject.SetActive( false );
        playerWeapon.zoom.gameObject.SetActive( false );
        playerWeapon.reload.gameObject.SetActive( false );
    }

    public void HideAmmoCount()
    {
        if ( playerWeapon.ammo.enabled )
            playerWeapon.ammo.enabled = false;
    }

    NPC currentShopNPC;

    public NPC CurrentShopNPC
    {
        get { return currentShopNPC; }
    }

    /// <summary>
    /// The shop counts as open when either the buy or the sell window is active, and the back, exit
    /// and death paths all test this.
    /// </summary>
    public bool ShopActive
    {
        get
        {
            return sellWindow.isActive || buyWindow.isActive;
        }
    }

    /// <summary>
    /// Opens the trade screen for an NPC. The buy side shows the NPC's photo and stock, the sell
    /// side shows the player's photo and icons prepared against that NPC, and the equipment frame
    /// opens next to them.
    /// </summary>
    public void ShowShop( NPC npc )
    {
        currentShopNPC = npc;

        buyWindow.SetPhoto( npc.GetPhoto );
        buyWindow.LoadItems( npc );

        sellWindow.SetPhoto( Singleton<Player>.Instance.GetPhoto );
        sellWindow.AddIcons( npc );

        this.buyWindow.SetActive(true);
        this.sellWindow.SetActive(true);
        Singleton<Equpment>.Instance.SetActive(true);
    }

    /// <summary>
    /// Closes both trade windows through their own close methods first, then deactivates them with
    /// the equipment frame and notifies EventManager that the shop closed.
    /// </summary>
    void HideShop()
    {
        this.buyWindow.CloseBuyWindow();
        this.sellWindow.CloseSellWindow();

        this.buyWindow.SetActive( false );
        this.sellWindow.SetActive( false );
        Singleton<Equpment>.Instance.SetActive( false );

        EventManager.Instance.CloseShop();
    }

    /// <summary>
    /// Each of the four move and remove methods clears the icon's highlight before moving items, so
    /// a moved icon does not keep its selection glow.
    /// </summary>
    public void MoveForBuy( IconItem item, int count )
    {
        DisableShopBacklight( item );
        this.buyWindow.MoveItem( item, count );
    }

    public void RemoveFromBuy( IconItem item, int count )
    {
        DisableShopBacklight( item );
        this.buyWindow.RemoveItem( item, count );
    }

    public void MoveForSell( IconItem item, int count )
    {
        DisableShopBacklight( item );
        this.sellWindow.MoveItem( item, count );
    }

    public void RemoveFromSell( IconItem item, int count )
    {
        DisableShopBacklight( item );
        this.sellWindow.RemoveItem( item, count );
    }

    public void CreateSellIcon( BaseItem item )
    {
        this.sellWindow.CreateItem( item );
    }

    public void AddSellIcon( IconItem icon )
    {
        this.sellWindow.AddIcon( icon );
    }

    public void AddBuyIcon( IconItem icon )
    {
        this.buyWindow.AddIcon( icon );
    }

    public void AddForSale( IconItem item )
    {
        this.sellWindow.AddForSale( item );
    }

    /// <summary>
    /// Opens the quantity picker for an icon. The optional callback is passed through to
    /// PopUpHowMany unchanged.
    /// </summary>
    public void ShowSelectWindow( PopUpHowMany.Response action, IconItem item, int count,
        System.Action clickCallback = null )
    {
        this.howManyWindow.Open( action, item, count, clickCallback );
    }

    public void ShowPropertiesWindow( BaseItem item, System.Action clickCallback = null )
    {
        this.propretiesWindow.Show( item, clickCallback );
    }

    public void HidePropertiesWindow()
    {
        if ( this.propretiesWindow.isActive )
            this.propretiesWindow.Close();
    }

    /// <summary>
    /// Start condition for the Interact activity, hooked in Awake: interacting is refused while the
    /// equipment frame is open.
    /// </summary>
    bool CanInteract()
    {
        return !Singleton<Equpment>.Instance.isActive;
    }

    /// <summary>
    /// Called when climbing starts; UnlockUI undoes exactly these three changes when it stops.
    /// </summary>
    void LockUI()
    {
        playerWeapon.Lock();
        jumpTrigger.Enabled = false;
        binocularsButton.interactable = false;
    }

    void UnlockUI()
    {
        playerWeapon.Unlock();
        jumpTrigger.Enabled = true;
        binocularsButton.interactable = true;
    }

    /// <summary>
    /// Player death handler. It closes every window and popup, puts the HUD back from binocular
    /// mode without restoring fire or zoom, clears the input freeze and opens the death window.
    /// </summary>
    void ShowDeadScreen()
    {
        if ( Inventory.Instance.isActive )
            Inventory.Instance.SetActive( false );

        if ( Singleton<Equpment>.Instance.isActive )
            Singleton<Equpment>.Instance.SetActive( false );

        if ( Singleton<DropBag>.Instance.isActive )
            Singleton<DropBag>.Instance.SetActive( false );

        if ( ShopActive )
            HideShop();

        if ( propretiesWindow != null && propretiesWindow.isActive )
            propretiesWindow.Close();

        if ( popUp != null && popUp.isActive )
            popUp.OnCloseButtonClick();

        if ( howManyWindow != null && howManyWindow.isActive )
            howManyWindow.Close();

        if ( binoculars.isActive )
        {
            binoculars.Close();
            crosshair.SetImageEnabled(true);
            playerWeapon.nextWeapon.interactable = playerWeapon.previosWeapon.interactable = true;
            flashlight.gameObject.SetActive(true);
            jumpTrigger.GameObject.SetActive(true);
            mainUI.SetActive(true);
        }

        EventManager.Instance.FreezeInput( false );
        deadWindow.Open();
    }

    [SerializeField]
    Localization.LocalizedStringBundle usedString;

    void ShowItemName( IconItem icon )
    {
        // Builds the message from the localized prefix bundle followed by the localized item name,
        // passing SystemLanguage.Unknown as the language argument.
        fadeText.text = (string)usedString
            + Localization.LocalizationManager.GetLocalized( icon.Item.Name, SystemLanguage.Unknown );
    }

    void DisableSniperSight()
    {
        SniperSight( false );
    }

    /// <summary>
    /// Handles the sniper-zoom event. Enabling does nothing unless the used weapon has a sight;
    /// otherwise it picks the sniper or reflex overlay by sight type and hides the flashlight,
    /// binoculars, jump and main UI. Disabling closes whichever overlay is active and shows those
    /// controls again unconditionally.
    /// </summary>
    void SniperSight( bool enable )
    {
        if ( enable )
        {
            var weapon = Singleton<Player>.Instance.UsedWeapon;

            if ( weapon != null && weapon.Sight != null )
            {
                if ( weapon.Sight.Type == GunSight.TYPE.Sniper )
                {
                    sniperView.SetupSight( weapon.Sight );
                    sniperView.SetActive( true );
                }
                else if ( weapon.Sight.Type == GunSight.TYPE.ReflexSight )
                {
                    reflexSightView.SetupSight( weapon.Sight );
                    reflexSightView.SetActive( true );
                }

                flashlight.gameObject.SetActive( false );
                binocularsButton.gameObject.SetActive( false );
                jumpTrigger.GameObject.SetActive( false );
                mainUI.SetActive( false );
            }
        }
        else
        {
            if ( sniperView.isActive )
                sniperView.SetActive( false );
            if( reflexSightView.isActive )
                reflexSightView.SetActive( false );

            flashlight.gameObject.SetActive( true );
            binocularsButton.gameObject.SetActive( true );
            jumpTrigger.GameObject.SetActive( true );
            mainUI.SetActive( true );
        }
    }

    void OnChangePlayerState( WeightHandler.STATE state )
    {
        if ( state == WeightHandler.STATE.Stuck && !overload.enabled )
            overload.enabled = true;
        else if ( overload.enabled )
            overload.enabled = false;

        // The inventory button icon follows the weight state on every change.
        inventoryButton.ChangeSkin( state );
    }

    void ShowSaveText()
    {
        fadeText.text = "Game Saved";
    }

    /// <summary>
    /// Shares the fade text with ShowItemName and ShowSaveText, so each call replaces the message
    /// currently set.
    /// </summary>
    public void ShowText( string msg )
    {
        fadeText.text = msg;
    }

    protected bool CheckMouseSimulationMode()
    {
        return SimulateTouchWithMouse;
    }

    /// <summary>
    /// Registers a control at runtime. The Contains check keeps a control from being registered
    /// with InputMobile or listed twice.
    /// </summary>
    public void RegisterControl( UIControl control )
    {
        if ( !Controls.Contains( control ) )
        {
            InputMobile.Register( control );
            Controls.Add( control );
        }
    }
    /// <summary>
    /// Removes the control from InputMobile and from the list; a control that was never registered
    /// simply is not found in the list.
    /// </summary>
    public void UnregisterControl( UIControl control )
    {
        InputMobile.Unregister( control );
        Controls.Remove( control );
    }

    /// <summary>
    /// Health widgets: a percentage label plus two fill images, one on the HUD and one in the
    /// equipment frame, kept in step.
    /// </summary>
    [Serializable]
    class PlayerHp
    {
        [SerializeField]
        Text hp;
        [SerializeField]
        Image hp_slider;
        [SerializeField]
        Image hp_slider_Equpment;


        /// <summary>
        /// Takes health on a 0 to 100 scale, with negative values clamped to 0. For 73.6 the label
        /// shows "74%" and both bars fill to 0.736.
        /// </summary>
        public void Update( float hpPercent )
        {
            if ( hpPercent < 0 )
                hpPercent = 0;

            hp.text = Mathf.RoundToInt( hpPercent ) + "%";
            hp_slider_Equpment.fillAmount = hp_slider.fillAmount = hpPercent * 0.01f;
        }
    }

    [Serializable]
    class PlayerEnergy
    {
        [SerializeField]
        Text energy;
        [SerializeField]
        Image energy_slider;

        /// <summary>
        /// Same scale as health: 42.4 shows "42%" and fills the bar to 0.424. Image.fillAmount
        /// keeps the fill within 0 to 1.
        /// </summary>
        public void Update( float energyPercent )
        {
            int percent = Mathf.RoundToInt( energyPercent );
            energy.text = percent + "%";
            energy_slider.fillAmount = energyPercent * 0.01f;
        }
    }

    /// <summary>
    /// Base for on-screen buttons built on an EventTrigger. It can swap the target image to a
    /// pressed sprite on pointer-down and back on pointer-up, and subclasses add their own pointer
    /// entries after calling base Init.
    /// </summary>
    public abstract class CustomTrigger
    {
        [SerializeField]
        protected UnityEngine.EventSystems.EventTrigger eventTrigger;
        [SerializeField]
        protected Image targetGraphic;
        [SerializeField]
        protected Sprite pressedSprite;
        protected Sprite defaultSprite;

        /// <summary>
        /// Returns null instead of throwing when no EventTrigger is assigned, but callers here use
        /// the result without checking.
        /// </summary>
        public GameObject GameObject
        {
            get
            {
                if ( eventTrigger != null )
                    return eventTrigger.gameObject;

                return null;
            }
        }

        /// <summary>
        /// Disabling the EventTrigger component stops it receiving pointer events while the button
        /// stays visible, which is how LockUI blocks jumping during a climb.
        /// </summary>
        public bool Enabled
        {
            get { return this.eventTrigger.enabled; }
            set { this.eventTrigger.enabled = value; }
        }

        /// <summary>
        /// The default sprite is cached first so the pointer-up swap has something to return to.
        /// The swap entries are added only when the trigger, the image and the pressed sprite are
        /// all assigned.
        /// </summary>
        public virtual void Init()
        {
            if ( targetGraphic != null )
                defaultSprite = targetGraphic.sprite;

            if ( eventTrigger != null && targetGraphic != null && pressedSprite != null )
            {
                var pointerDown = new UnityEngine.EventSystems.EventTrigger.Entry();
                pointerDown.eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown;
                pointerDown.callback.AddListener( SetPressedSprite );
                eventTrigger.triggers.Add( pointerDown );

                var pointerUp = new UnityEngine.EventSystems.EventTrigger.Entry();
                pointerUp.eventID = UnityEngine.EventSystems.EventTriggerType.PointerUp;
                pointerUp.callback.AddListener( SetDefaultSprite );
                eventTrigger.triggers.Add( pointerUp );
            }
        }

        protected void SetDefaultSprite( UnityEngine.EventSystems.BaseEventData data )
        {
            if ( targetGraphic != null )
                targetGraphic.sprite = defaultSprite;
        }

        protected void SetPressedSprite( UnityEngine.EventSystems.BaseEventData data )
        {
            if ( targetGraphic != null )
                targetGraphic.sprite = pressedSprite;
        }
    }

    /// <summary>
    /// Fire button: pointer-down starts the player's attack and pointer-up stops it, alongside any
    /// sprite swap added by the base Init.
    /// </summary>
    [Serializable]
    public class FireTrigger : CustomTrigger
    {
        public override void Init()
        {
            base.Init();

            var pointerDown = new UnityEngine.EventSystems.EventTrigger.Entry();
            pointerDown.eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown;
            pointerDown.callback.AddListener( Singleton<UIManager>.Instance.OnStartFire );

            var pointerUp = new UnityEngine.EventSystems.EventTrigger.Entry();
            pointerUp.eventID = UnityEngine.EventSystems.EventTriggerType.PointerUp;
            pointerUp.callback.AddListener( Singleton<UIManager>.Instance.OnStopFire );

            eventTrigger.triggers.Add( pointerDown );
            eventTrigger.triggers.Add( pointerUp );
        }
    }

    /// <summary>
    /// Jump button: pointer-down and pointer-up start and stop a jump, and the button's object is
    /// shown or hidden as the player's permission to jump changes.
    /// </summary>
    [Serializable]
    public class JumpTrigger : CustomTrigger
    {
        public override void Init()
        {
            base.Init();

            var pointerDown = new UnityEngine.EventSystems.EventTrigger.Entry();
            pointerDown.eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown;
            pointerDown.callback.AddListener( Singleton<UIManager>.Instance.OnJumpDown );

            var pointerUp = new UnityEngine.EventSystems.EventTrigger.Entry();
            pointerUp.eventID = UnityEngine.EventSystems.EventTriggerType.PointerUp;
            pointerUp.callback.AddListener( Singleton<UIManager>.Instance.OnJumpUp );

            Singleton<Player>.Instance.OnCanJumpStateChanged += OnCanJumpStateChanged;

            eventTrigger.triggers.Add( pointerDown );
            eventTrigger.triggers.Add( pointerUp );

            // Applies the current permission immediately so the button is correct at start, before
            // any change event arrives.
            OnCanJumpStateChanged( Singleton<Player>.instance.IsAllowedToJump );
        }

        void OnCanJumpStateChanged( bool canJump )
        {
            if ( eventTrigger != null && eventTrigger.gameObject != null )
                eventTrigger.gameObject.SetActive( canJump );
        }
    }

    /// <summary>
    /// Weapon widgets. Init wires the hide, next, previous, reload and zoom buttons plus the fire
    /// trigger, and hides the weapon icon and ammo text until a weapon is shown.
    /// </summary>
    [Serializable]
    class PlayerWeapon
    {
        public FireTrigger fireTrigger;
        public Button hideWeapon;
        public Button nextWeapon;
        public Button previosWeapon;
        public Button reload;
        public Button zoom;
        public Image skin;
        public Text ammo;

        private FPPlayerEventHandler m_player;

        public void Init(FPPlayerEventHandler player)
        {
            m_player = player;
            hideWeapon.onClick.AddListener( Singleton<UIManager>.Instance.OnHideWeaponClick );
            nextWeapon.onClick.AddListener( Singleton<Player>.Instance.NextWeapon );
            previosWeapon.onClick.AddListener( Singleton<Player>.Instance.PreviosWeapon );
            reload.onClick.AddListener( Reload );
            zoom.onClick.AddListener( ChangeZoom );
            fireTrigger.Init();

            if ( skin.enabled )
                skin.enabled = false;

            if ( ammo.enabled )
                ammo.enabled = false;
        }

        /// <summary>
        /// Only weapon switching and hiding are locked; fire, reload and zoom stay as they were.
        /// </summary>
        public void Lock()
        {
            hideWeapon.interactable = nextWeapon.interactable = previosWeapon.interactable
                = false;
        }

        public void Unlock()
        {
            hideWeapon.interactable = nextWeapon.interactable = previosWeapon.interactable
                = true;
        }

        void Reload()
        {
            m_player.Reload.TryStart(true);
        }

        /// <summary>
        /// Toggles zoom: an active zoom is asked to stop, otherwise a start is attempted.
        /// </summary>
        void ChangeZoom()
        {
            if (m_player.Zoom.Active)
            {
                m_player.Zoom.TryStop(true);
            }
            else
            {
                m_player.Zoom.TryStart(true);
            }
        }

    }

    /// <summary>
    /// Walk/run toggle. The icon follows the Run activity's start and stop callbacks rather than
    /// the click, so it also changes when running starts or ends for any other reason.
    /// </summary>
    [Serializable]
    class WalkRunButton
    {
        public Button button;
        public Image icon;
        public Sprite runSkin;
        public Sprite moveSkin;

        private FPPlayerEventHandler m_player;

        public void Init(FPPlayerEventHandler player)
        {
            m_player = player;
            this.icon.sprite = moveSkin;
            button.onClick.AddListener( Run );
            Singleton<Player>.Instance.OnCanRunStateChanged += OnCanRunStateChanged;

            m_player.Run.StartCallbacks += SetRunSkin;
            m_player.Run.StopCallbacks += SetWalkSkin;

            // Applies the current run permission immediately so the button is shown or hidden
            // correctly from the start.
            OnCanRunStateChanged( Singleton<Player>.Instance.IsAllowedToRun );
        }

        void OnCanRunStateChanged( bool state )
        {
            if ( button != null && button.gameObject != null )
                button.gameObject.SetActive( state );
        }

        void SetRunSkin()
        {
            this.icon.sprite = runSkin;
        }

        void SetWalkSkin()
        {
            this.icon.sprite = moveSkin;
        }

        /// <summary>
        /// An active run is stopped at once with no delay; otherwise a start is attempted and may
        /// be refused.
        /// </summary>
        public void Run()
        {
            if (m_player.Run.Active)
            {
                m_player.Run.Stop(0f);
            }
            else
            {
                m_player.Run.TryStart(true);
            }
        }

        public void Lock()
        {
            button.interactable = false;
        }

        public void Unlock()
        {
            button.interactable = true;
        }

    }

    [Serializable]
    class InventoryButton
    {
        public Button button;
        public Image skin;
        public Sprite startSkin;
        public Sprite overLoadSkin;
        public Sprite stuckSkin;

        /// <summary>
        /// Picks the button sprite for the weight state; any value outside these three leaves the
        /// sprite unchanged.
        /// </summary>
        public void ChangeSkin( WeightHandler.STATE state )
        {
            switch ( state )
            {
                case WeightHandler.STATE.None:
                    skin.sprite = startSkin;
                    break;
                case WeightHandler.STATE.Overload:
                    skin.sprite = overLoadSkin;
                    break;
                case WeightHandler.STATE.Stuck:
                    skin.sprite = stuckSkin;
                    break;
            }
        }
    }

    /// <summary>
    /// Scope overlay for sniper sights. It has up to three zoom-step buttons, and the camera
    /// ZoomOffset is set to the sight's StartZoom times the chosen step.
    /// </summary>
    [Serializable]
    class SniperView
    {
        [SerializeField]
        Image scope;
        [SerializeField]
        Button zoomX1;
        [SerializeField]
        Button zoomX2;
        [SerializeField]
        Button zoomX3;

        GunSight m_sight;
        private FPCamera m_camera;

        /// <summary>
        /// Current zoom step, from 1 to 3. It returns to 1 whenever the view is disabled.
        /// </summary>
        int currentZoom = 1;

        /// <summary>
        /// Counts as active while the scope image or any zoom button is visible.
        /// </summary>
        public bool isActive
        {
            get
            {
                return scope.enabled == true || zoomX1.gameObject.activeSelf
                    || zoomX2.gameObject.activeSelf || zoomX3.gameObject.activeSelf;
            }
        }

        /// <summary>
        /// Stores the sight, sets and snaps the camera to its starting zoom, and shows its scope
        /// image. It is called before SetActive(true) so the button count below can read the sight.
        /// </summary>
        public void SetupSight( GunSight gunSight )
        {
            m_sight = gunSight;
            m_camera.ZoomOffset = gunSight.StartZoom;
            m_camera.SnapZoom();
            scope.sprite = gunSight.ScopeView;
        }

        /// <summary>
        /// Enabling subscribes to EventManager zoom steps; disabling unsubscribes and resets the
        /// camera offset and the step to 1. Zoom buttons follow the sight's step count: 2 shows X1
        /// and X2, 3 shows all three, and 1 shows none. With no sight, any visible buttons are
        /// hidden.
        /// </summary>
        public void SetActive( bool enable )
        {
            if ( enable )
                EventManager.Instance.OnUpdateZoom += UpdateZoom;
            else
            {
                EventManager.Instance.OnUpdateZoom -= UpdateZoom;
                m_camera.ZoomOffset = 0;
                currentZoom = 1;
            }

            scope.enabled = enable;

            if ( m_sight != null )
            {
                if ( m_sight.ZoomStepCount > 1 )
                {
                    zoomX1.gameObject.SetActive( enable );
                    zoomX2.gameObject.SetActive( enable );
                }
                if ( m_sight.ZoomStepCount > 2 )
                {
                    zoomX3.gameObject.SetActive( enable );
                }
            }
            else
            {
                if ( zoomX1.gameObject.activeSelf )
                    zoomX1.gameObject.SetActive( false );
                if ( zoomX2.gameObject.activeSelf )
                    zoomX2.gameObject.SetActive( false );
                if ( zoomX3.gameObject.activeSelf )
                    zoomX3.gameObject.SetActive( false );
            }
        }

        /// <summary>
        /// Stores the camera and binds each button to its zoom step. The buttons are activated
        /// first, and the final SetActive(false) with no sight set hides all of them, so the view
        /// starts closed.
        /// </summary>
        public void Init(FPCamera camera)
        {
            m_camera = camera;
            if ( !zoomX1.gameObject.activeSelf )
                zoomX1.gameObject.SetActive( true );
            if ( !zoomX2.gameObject.activeSelf )
                zoomX2.gameObject.SetActive( true );
            if ( !zoomX3.gameObject.activeSelf )
                zoomX3.gameObject.SetActive( true );

            zoomX1.onClick.AddListener( () => { SetZoom( 1 ); } );
            zoomX2.onClick.AddListener( () => { SetZoom( 2 ); } );
            zoomX3.onClick.AddListener( () => { SetZoom( 3 ); } );

            SetActive( false );
        }

        /// <summary>
        /// Sets the camera offset to StartZoom times the step; with StartZoom 10, step 3 gives 30.
        /// The change snaps at once and plays the zoom sound. Asking for the current step does
        /// nothing.
        /// </summary>
        void SetZoom( int xZoom )
        {
            if ( currentZoom != xZoom )
            {
                m_camera.ZoomOffset = m_sight.StartZoom * xZoom;
                m_camera.SnapZoom();
                Singleton<AudioManager>.Instance.PlaySound( Singleton<Player>.Instance.transform, "zoom" );
                currentZoom = xZoom;
            }
        }

        /// <summary>
        /// Applies a relative zoom step from the EventManager event. The result is clamped to 1 to
        /// 3 and is ignored if it exceeds the sight's step count. For example, from step 2 a +1
        /// gives 3, which a two-step sight refuses, and -5 clamps to 1.
        /// </summary>
        public void UpdateZoom( int step )
        {
            if ( !isActive )
                return;

            int newZoom = currentZoom + step;
            newZoom = Mathf.Clamp( newZoom, 1, 3 );

            if ( newZoom != currentZoom )
            {
                if ( m_sight != null )
                {
                    if ( newZoom <= m_sight.ZoomStepCount )
                        SetZoom( newZoom );
                }
                else
                    SetZoom( newZoom );
            }
        }
    }

    /// <summary>
    /// Overlay for reflex sights, with a single fixed zoom taken from the sight and no step
    /// buttons.
    /// </summary>
    [Serializable]
    class ReflexSightView
    {
        [SerializeField]
        Image scope;
        FPCamera m_camera;

        public void Init(FPCamera fpCamera)
        {
            m_camera = fpCamera;
        }

        public void SetupSight( GunSight gunSight )
        {
            m_camera.ZoomOffset = gunSight.StartZoom;
            m_camera.SnapZoom();
            scope.sprite = gunSight.ScopeView;
        }

        public bool isActive
        {
            get
            {
                return scope.enabled;
            }
        }

        /// <summary>
        /// Turning the view off resets the camera zoom offset to 0, like the sniper view does.
        /// </summary>
        public void SetActive( bool enable )
        {
            if ( !enable )
                m_camera.ZoomOffset = 0;

            scope.enabled = enable;
        }
    }

    /// <summary>
    /// Damage feedback: a full-screen red flash whose strength depends on remaining health, a death
    /// splash, and an arrow pointing toward the source of the hit.
    /// </summary>
    [Serializable]
    class DamageView
    {
        [SerializeField]
        List<DamageInfo.DamageType> damageToDisplay;
        [SerializeField]
        Image fullScreenSplash;
        [SerializeField]
        float fullScreenSplashDelay;
        [SerializeField]
        float minDamageDisplaydelay;
        float lastDamageDisplayTime;
        [SerializeField]
        Image splashImage;
        [SerializeField]
        Image arrowImage;
        [SerializeField]
        Transform arrow;

        private FPPlayerEventHandler m_player;

        /// <summary>
        /// Default values for a newly created instance: every listed damage type is shown and
        /// flashes are at least 0.5 seconds apart. Values saved in the inspector replace these when
        /// Unity deserializes the component.
        /// </summary>
        public DamageView()
        {
            List<DamageInfo.DamageType> types = new List<DamageInfo.DamageType>();

            types.Add( DamageInfo.DamageType.Unknown );
            types.Add( DamageInfo.DamageType.KillZone );
            types.Add( DamageInfo.DamageType.Fall );
            types.Add( DamageInfo.DamageType.Impact );
            types.Add( DamageInfo.DamageType.Bullet );
            types.Add( DamageInfo.DamageType.Explosion );
            types.Add( DamageInfo.DamageType.Physical );
            types.Add( DamageInfo.DamageType.Radiation );
            types.Add( DamageInfo.DamageType.Chemical );
            types.Add( DamageInfo.DamageType.Heat );
            types.Add( DamageInfo.DamageType.Psycho );
            types.Add( DamageInfo.DamageType.Hungry );
            types.Add( DamageInfo.DamageType.Thirsty );

            damageToDisplay = types;

            minDamageDisplaydelay = 0.5f;
        }

        /// <summary>
        /// Replaces the player's HUDFlashDamage handler with ShowDamage and makes all three images
        /// fully transparent at once, since a zero-duration CrossFadeAlpha applies instantly.
        /// </summary>
        public void Init(FPPlayerEventHandler player)
        {
            m_player = player;
            m_player.HUDFlashDamage = ShowDamage;

            fullScreenSplash.CrossFadeAlpha( 0, 0, true );
            splashImage.CrossFadeAlpha( 0, 0, true );
            arrowImage.CrossFadeAlpha( 0, 0, true );
        }

        /// <summary>
        /// Ignores damage types not in the list. The direction arrow is updated for every hit that
        /// has a source, even inside the throttle window. The flash itself shows at most once per
        /// minDamageDisplaydelay seconds.
        /// </summary>
        public void ShowDamage( DamageInfo info )
        {
            if ( !damageToDisplay.Contains( info.Type ) )
                return;

            if ( info.Source != null )
                ShowArrow( info );

            if ( Time.time - lastDamageDisplayTime < minDamageDisplaydelay )
                return;

            lastDamageDisplayTime = Time.time;

            float hp = m_player.GetPlayerHpPercent();


            // Lower health gives a stronger flash. For example, hp 65 snaps the flash to 0.6 alpha
            // and fades it to 0 over fullScreenSplashDelay seconds. Below 1 the flash and the
            // splash image both go fully opaque and fade over 2 seconds.
            if ( hp >= 80 )
            {
                fullScreenSplash.CrossFadeAlpha( 0.4f, 0, true );
                fullScreenSplash.CrossFadeAlpha( 0f, fullScreenSplashDelay, true );
            }
            else if ( hp >= 50 )
            {
                fullScreenSplash.CrossFadeAlpha( 0.6f, 0, true );
                fullScreenSplash.CrossFadeAlpha( 0f, fullScreenSplashDelay, true );
            }
            else if ( hp >= 20 )
            {
                fullScreenSplash.CrossFadeAlpha( 0.7f, 0, true );
                fullScreenSplash.CrossFadeAlpha( 0f, fullScreenSplashDelay, true );
            }
            else if ( hp >= 1 )
            {
                fullScreenSplash.CrossFadeAlpha( 0.8f, 0, true );
                fullScreenSplash.CrossFadeAlpha( 0f, fullScreenSplashDelay, true );
            }
            else
            {
                fullScreenSplash.CrossFadeAlpha( 1, 0, true );
                fullScreenSplash.CrossFadeAlpha( 0f, 2f, true );
                splashImage.CrossFadeAlpha( 1, 0, true );
                splashImage.CrossFadeAlpha( 0f, 2f, true );
            }
        }

        /// <summary>
        /// Rotates the arrow by the unsigned angle between the player's forward and the flattened
        /// direction to the source. The sign of atan2 on the source's local x and z picks the
        /// rotation axis, so sources to the left and right turn the arrow in opposite directions. A
        /// source straight behind gives 180 degrees.
        /// </summary>
        void ShowArrow( DamageInfo info )
        {
            Vector3 direction = info.Source.position - m_player.transform.position;
            direction.y = 0;
            float angle = Vector3.Angle( m_player.transform.TransformDirection( Vector3.forward ), direction );
            Vector3 relativePos = m_player.transform.InverseTransformPoint( info.Source.position );
            arrow.transform.rotation
                = Quaternion.AngleAxis( angle, Mathf.Sign( Mathf.Atan2( relativePos.x, relativePos.z ) ) * -Vector3.forward );
            arrowImage.CrossFadeAlpha( 1, 0, true );
            arrowImage.CrossFadeAlpha( 0, 3f, true );
        }
    }
    /// <summary>
    /// Loading screen driven by SceneLoadManager: a root object, a progress fill and an optional
    /// background texture.
    /// </summary>
    [Serializable]
    class LevelSplashScreen
    {
        [SerializeField]
        RectTransform root;
        [SerializeField]
        Image progressbar;
        [SerializeField]
        RawImage image;

        public RawImage Image { get { return image; } }

        /// <summary>
        /// Shows the background image and assigns its texture; the root stays as it is.
        /// </summary>
        public void SetLoadingScreen( Texture2D texture )
        {
            image.gameObject.SetActive( true );
            image.texture = texture;
        }

        /// <summary>
        /// The XOR calls SetActive on the root only when its state differs from the request. Hiding
        /// resets the progress fill to 0 so the next load starts empty. The state change is always
        /// reported to EventManager when both references are set, even if the root did not change.
        /// </summary>
        public void SetActive( bool enable )
        {
            if ( root != null && progressbar != null )
            {
                if ( root.gameObject.activeSelf ^ enable )
                    root.gameObject.SetActive( enable );

                if ( !enable && progressbar.fillAmount > 0f )
                    progressbar.fillAmount = 0f;

                EventManager.Instance.SendLevelSplashScreenStateChanged( enable );
            }
        }

        /// <summary>
        /// Sets the fill directly from the loader's progress; Image.fillAmount keeps it within 0 to
        /// 1.
        /// </summary>
        public void UpdateProgressBar( float progress )
        {
            if ( progressbar != null )
            {
                progressbar.fillAmount = progress;
            }
        }
    }

    public static Camera GetUICamera()
    {
        return UICamera;
    }

    static Camera UICamera = null;
}
