/*
 * Acts as a process-wide message hub that gameplay, UI and save code go through without
 * referencing each other. There is one instance, created by a static field initializer. It holds
 * delegates that listeners attach to, and methods that raise them. A listener must be attached
 * before the matching method is called, or it misses that call. Most methods only null-check and
 * forward their arguments. FreezeInput also records state, and SaveGame and RestartGame go on into
 * the save and level-loading managers.
 */
using UnityEngine;

public class EventManager
{
	/// <summary>
	/// Static readonly initialization gives exactly one instance without locking, because the
	/// runtime runs the type initializer only once.
	/// </summary>
	private static readonly EventManager instance = new EventManager();

	public static EventManager Instance
	{
		get { return instance; }
	}
	
	/// <summary>
	/// This is a query, not a notification. Invoking it returns the value of the last attached
	/// function, and invoking it while nothing is attached throws NullReferenceException, so
	/// callers must check it for null.
	/// </summary>
	public System.Func<InteractionObject> GetLookItem;

	#region Tracking
	
	// use event arg instead of sender to simplify code and increase readability
	public System.Action<Collider, Collider>	OnViewFieldEnter;
	public System.Action<Collider, Collider>	OnViewFieldExit;

	// item (real world, not item holder) is scrollup enough to get in inventory
	public System.Action<InteractionObject>		OnGetInteractionObject;
	public System.Action<InteractionObject>		OnDestroyPickUpItem;
	
	#endregion

	#region User Interface
	
	/// <summary>
	/// Plain public delegate fields like this one, unlike members declared with event, can be
	/// invoked by any class. Any class can also reassign them with =, which drops every other
	/// subscriber.
	/// </summary>
	public System.Action<bool> OnPropertiesPopupStateChanged;
	
	// player cannot use inventory
	public System.Action<bool> OnInventoryAccessStateChanged;

	// event is trigger and need a one parametr - BaseItem
	// for update info about it or smth else
	public delegate void ItemAction(BaseItem item);
	/// <summary>
	/// Declared with event, so outside code can only add or remove handlers; raising it goes
	/// through PickUp.
	/// </summary>
	public event ItemAction OnPickUpItem;
	public event ItemAction OnDropItem;
	
	public delegate void ItemActionBool(BaseItem item, bool enable);
	public event ItemActionBool OnItemBacklight;
	/// <summary>
	/// HighllightWeaponForAmmo raises this with an AmmoItem, which passes as the BaseItem argument.
	/// </summary>
	public event ItemActionBool OnHighlightWeaponItemForAmmo;
	
	public delegate ItemHolder GetItemHolder();	
	/// <summary>
	/// Returns whatever holder the assigned function supplies, under the same null and
	/// last-subscriber rules as GetLookItem.
	/// </summary>
	public GetItemHolder GetBox;

	// current state of palmtop (on/off)
	public event System.Action<bool> OnPalmtopStateChanged;
	
	/// <summary>
	/// SendOnAmmoChanged passes both integers through unchanged; their meaning is set by whoever
	/// calls it.
	/// </summary>
	public System.Action<int, int> OnAmmoChanged;

	public System.Action<bool> OnTopPanelStateChanged;
	
	public System.Action<bool> OnZoomAllowmentStateChanged;
	
	#endregion
	
	public event System.Action 	OnReborn;
	public event System.Action	OnCloseShop;
	public System.Action	OnEnterToGlobalMap;
	public System.Action	OnExitFromGlobalMap;
	
	public event System.Action	OnHideWeapon;
	
	public event System.Action<Player> OnPlayerDie;
	
	// Player will can't use keyboard & mouse if is there
	private bool isInputFreezed = false;

	public event System.Action<bool> OnFreezeInput;
	
	public event System.Action<bool> OnWeaponZoom;
	
	public System.Action OnConversationTrade;
	
	public event System.Action<float> OnUpdatePlayerItemsWeight;
	
	public event System.Action<CrosshairSetup> OnUpdateCrosshair;
	
	public event System.Action OnGameSaved;
	
	public event System.Action<bool> OnLevelSplashScreenStateChanged;
	
	public event System.Action 		OnSaveGame;
	public event System.Action 		onPlayerMovedToStartPlace;
	public event System.Action<Transfer> 	OnSceneChanged;
	
	public event System.Action				OnLevelReloadStart;
	public event System.Action<Texture2D>	OnSetLoadingScreen;
	public event System.Action				OnLevelReloadEnd;
	
	public event System.Action<int> OnUpdateZoom;
	
	public event System.Action<int> OnUseSlot;
	
	public delegate void IconAction(IconItem item);
	public event IconAction OnUseItem;

	public event System.Action<bool> OnAimStateChanged;
	public event System.Action<AnimatorStateInfo>OnEnterFireState;
	public event System.Action OnExitFireState;
	public event System.Action<AnimatorStateInfo>OnEnterReloadState;
	public event System.Action OnExitReloadState;
	public event System.Action OnEnterZoomState;
	public event System.Action<bool> OnSniperZoom;
	public event System.Action OnExitZoomState;
	public event System.Action OnExitPutAwayState;
	
	public event System.Action<string> OnMessage;
	
	public event System.Action<System.Action, float> OnTryForceSell;
	
	public System.Action<Weapon> onWeaponWeared;
	
	public System.Action<Weapon> onWeaponTakeOff;
	
	public System.Action OnStartConversation;
	public System.Action OnStopConversation;
	
	public event System.Action OnGameExit;
	/// <summary>
	/// Every raising method tests for null first, because invoking a delegate with no handlers
	/// throws NullReferenceException; with no handlers the call does nothing.
	/// </summary>
	public void SendOnGameExit()
	{
		if (OnGameExit != null)
		{
			OnGameExit();
		}
	}

	public void SendOnPalmtopStateChanged(bool state)
	{
		if (OnPalmtopStateChanged != null)
		{
			OnPalmtopStateChanged(state);
		}
	}

	#region gameController events
	
	public event System.Action OnSleepStart;
	public void SendStartSleep()
	{
		if (OnSleepStart != null)
		{
			OnSleepStart();
		}
	}
	
	public event System.Action OnSleepEnd;
	public void SendEndSleep()
	{
		if (OnSleepEnd != null)
		{
			OnSleepEnd();
		}
	}
	
	public void SendInventoryAccessStateChanged(bool newState)
	{
		if (OnInventoryAccessStateChanged != null)
		{
			OnInventoryAccessStateChanged(newState);
		}
	}
	
	public void SendOnAmmoChanged(int current, int newValue)
	{
		if (OnAmmoChanged != null)
		{
			OnAmmoChanged(current, newValue);
		}
	}
	
	public void SendTopPanelStateChanged(bool state)
	{
		if (OnTopPanelStateChanged != null)
		{
			OnTopPanelStateChanged(state);
		}
	}
	
	public void SendZoomAllowmentStateChanged(bool newState)
	{
		if (OnZoomAllowmentStateChanged != null)
		{
			OnZoomAllowmentStateChanged(newState);
		}
	}
	
	public void SendEnterToGlobalMap()
	{
		if (OnEnterToGlobalMap != null)
		{
			OnEnterToGlobalMap();
		}
	}
	
	public void SendExitFromGlobalMap()
	{
		if (OnExitFromGlobalMap != null)
		{
			OnExitFromGlobalMap();
		}
	}
	
	public void ConversationTrade()
	{
		if (OnConversationTrade != null)
		{
			OnConversationTrade();
		}
	}
	
	public void SendOnWeaponWeared(Weapon weapon)
	{
		if (onWeaponWeared != null)
		{
			onWeaponWeared(weapon);
		}
	}
	
	public void SendWeaponTakeOff(Weapon weapon)
	{
		if (onWeaponTakeOff != null)
		{
			onWeaponTakeOff(weapon);
		}
	}
	
	public void SendOnPropertiesPopupStateChanged(bool state)
	{
		if (OnPropertiesPopupStateChanged != null)
		{
			OnPropertiesPopupStateChanged(state);
		}
	}
	
	public void SendStartConversation()
	{
		if (OnStartConversation != null)
		{
			OnStartConversation();
		}
	}
	
	public void SendStopConversation()
	{
		if (OnStopConversation != null)
		{
			OnStopConversation();
		}
	}
	
	public void SendOnReborn()
	{
		if (OnReborn != null)
		{
			OnReborn();
		}
	}
	
	public void CloseShop()
	{
		if (OnCloseShop != null)
		{
			OnCloseShop();
		}
	}

	public void HideWeapon()
	{
		if (OnHideWeapon != null)
		{
			OnHideWeapon();
		}
	}
	
	public void PlayerDie(Player player)
	{
		if (OnPlayerDie != null)
		{
			OnPlayerDie(player);
		}
	}
	
	public bool IsInputFreezed
	{
		get { return isInputFreezed; }
	}
	
	/// <summary>
	/// The flag is written before the event fires, so a handler that reads IsInputFreezed already
	/// sees the new value. Calling twice with the same value raises the event twice.
	/// </summary>
	public void FreezeInput(bool enable)
	{
		isInputFreezed = enable;
		
		if (OnFreezeInput != null)
		{
			OnFreezeInput(enable);
		}
	}
	
	public void WeaponZoom(bool enable)
	{
		if (OnWeaponZoom != null)
		{
			OnWeaponZoom(enable);
		}
	}
	
	public void UpdatePlayerItemsWeight(float n_weight)
	{
		if (OnUpdatePlayerItemsWeight != null)
		{
			OnUpdatePlayerItemsWeight(n_weight);
		}
	}
	
	public void UpdateCrosshair(CrosshairSetup view)
	{
		if (OnUpdateCrosshair != null)
		{
			OnUpdateCrosshair(view);
		}
	}
	
	public void GameSaved()
	{
		if (OnGameSaved != null)
		{
			OnGameSaved();
		}
	}
	
	public void SendLevelSplashScreenStateChanged(bool state)
	{
		if (OnLevelSplashScreenStateChanged != null)
		{
			OnLevelSplashScreenStateChanged(state);
		}
	}
	
	/// <summary>
	/// OnSaveGame fires first so each listener can hand its data to PlayerSaveManager.AddSave, as
	/// FlashLight.MakeSave does. WriteSave runs after all of them, so swapping the two steps would
	/// write a save without that data. WriteSave runs even when nothing is subscribed.
	/// </summary>
	public void SaveGame()
	{
		if (OnSaveGame != null)
		{
			OnSaveGame();
		}
		PlayerSaveManager.WriteSave();
	}
	
	public void SendOnPlayerMovedToStartPlace()
	{
		if (onPlayerMovedToStartPlace != null)
		{
			onPlayerMovedToStartPlace();
		}
	}
	
	public void SceneChanged(Transfer point)
	{
		if (OnSceneChanged != null)
		{
			OnSceneChanged(point);
		}
	}
	
	/// <summary>
	/// Sound is muted before OnLevelReloadStart fires and before the saved level is loaded. The
	/// matching OnLevelReloadEnd is not raised here but by a separate LevelReloadEnd call.
	/// </summary>
	public void RestartGame()
	{
		Singleton<AudioManager>.Instance.MuteSound(true);
		
		if (OnLevelReloadStart != null)
		{
			OnLevelReloadStart();
		}
		
		Singleton<ApplicationManager>.Instance.LoadSaveLevel();
	}
	
	public void SendOnSetLoadingScreen(Texture2D texture)
	{
		if (OnSetLoadingScreen != null)
		{
			OnSetLoadingScreen(texture);
		}
	}
	
	
	public void LevelReloadEnd()
	{
		if (OnLevelReloadEnd != null)
		{
			OnLevelReloadEnd();
		}
	}
	
	#endregion
	
	public void UpdateZoom(int step)
	{
		if (OnUpdateZoom != null)
		{
			OnUpdateZoom(step);
		}
	}
	
	public void UseSlot(int index)
	{
		if (OnUseSlot != null)
		{
			OnUseSlot(index);
		}
	}
	
	public void PickUp(BaseItem item)
	{
		if (OnPickUpItem != null)
		{
			OnPickUpItem(item);
		}
	}
	
	public void DropItem(BaseItem item)
	{
		if (OnDropItem != null)
		{
			OnDropItem(item);
		}
	}
	
	public void ItemBacklight(BaseItem item, bool enable)
	{
		if (OnItemBacklight != null)
		{
			OnItemBacklight(item, enable);
		}
	}
	
	public void HighllightWeaponForAmmo(AmmoItem item, bool state)
	{
		if (OnHighlightWeaponItemForAmmo != null)
		{
			OnHighlightWeaponItemForAmmo(item, state);
		}
	}
	
	public void UseItem(IconItem icon)
	{
		if (OnUseItem != null)
		{
			OnUseItem(icon);
		}
	}
	
	public void ChangeAimState(bool state)
	{
		if (OnAimStateChanged != null)
		{
			OnAimStateChanged(state);
		}
	}
	
	/// <summary>
	/// No method in this class raises it, so any code that invokes it must test for null itself.
	/// </summary>
	public System.Action<Bullet, Transform> OnFireBullet;

	//FIRE
	public void EnterFireState(AnimatorStateInfo state)
	{
		if (OnEnterFireState != null)
		{
			OnEnterFireState(state);
		}
	}
	
	public void ExitFireState()
	{
		if (OnExitFireState != null)
		{
			OnExitFireState();
		}
	}
	
	//RELOAD
	public void EnterReloadState(AnimatorStateInfo info)
	{
		if (OnEnterReloadState != null)
		{
			OnEnterReloadState(info);
		}
	}
	
	public void ExitReloadState()
	{
		if (OnExitReloadState != null)
		{
			OnExitReloadState();
		}
	}
	
	//ZOOM
	public void EnterZoomState()
	{
		if (OnEnterZoomState != null)
		{
			OnEnterZoomState();
		}
	}
	
	public void SniperZoom(bool enable)
	{
		if (OnSniperZoom != null)
		{
			OnSniperZoom(enable);
		}
	}
	
	public void ExitZoomState()
	{
		if (OnExitZoomState != null)
		{
			OnExitZoomState();
		}
	}
	
	//PUT AWAY
	public void ExitPutAwayState()
	{
		if (OnExitPutAwayState != null)
		{
			OnExitPutAwayState();
		}
	}
	
	/// <summary>
	/// With no subscriber the message is dropped silently.
	/// </summary>
	public void PostMessage(string msg)
	{
		if (OnMessage != null)
		{
			OnMessage(msg);
		}
	}
	
	/// <summary>
	/// The callback and amount go to subscribers unchanged, and whether the callback ever runs is
	/// up to them. With no subscriber it is never called.
	/// </summary>
	public void TryForceSell(System.Action callback, float money)
	{
		if (OnTryForceSell != null)
		{
			OnTryForceSell(callback, money);
		}
	}
}
