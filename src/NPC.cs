/*
 * An interactable character that holds items for trade and can run a dialogue before trading.
 * Using it freezes input, then either runs a clone of the configured dialogue, ticked each frame
 * in Update, or opens the shop directly. The dialogue's trading button and the conversation trade
 * event also open the shop. Closing the shop undoes the shop subscriptions and, while a dialogue
 * runs, shows its window again. On load it restores the current id, money, markup and dialogue
 * from PlayerSaveManager, and MakeSave writes them on the save event. A coroutine refreshes stock
 * whenever the TimeCounter's hours pass the next update time, waiting out any open trade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GalteVel;
using GalraVio;

public class NPC : ItemHolder, IStateMachineOwner, InteractionObject, IInteractionStartInfoProvider, IInteractionStopInfoProvider
{
	/// <summary>
	/// Candidate stock keys. Null entries are filtered out before use, and IsOwnerOf also accepts
	/// these.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	private List<IDKeyPair> alternatives;

	[SerializeField]
	private string NPCId;

	[SerializeField]
	private DialogueStateMachine dialogue;

	[SerializeField]
	protected UnityEvent onInteractionStart;

	[SerializeField]
	protected UnityEvent onInteractionFinish;

	private DialogueStateMachine runtimeDialogue;

	/// <summary>
	/// -1 means no key pair was chosen; set once in Load from the save or from a random pick.
	/// </summary>
	private int currentID = -1;

	private bool isTrading = false;

	[SerializeField]
	private bool setRandomByDefault = true;

	/// <summary>
	/// Hours on the TimeCounter clock between stock refreshes. At HoursSinceStart 3 with the
	/// default 10, the next refresh falls at hour 13.
	/// </summary>
	[SerializeField]
	private float itemsUpdateTime = 10;

	/// <summary>
	/// An absolute hour on the TimeCounter clock, saved and restored, so a pending refresh survives
	/// a reload.
	/// </summary>
	private double nextTimeToUpdate = 10;

	[SerializeField]
	LocalizedStringBundle m_name;

	[SerializeField]
	Sprite m_icon;

	[SerializeField]
	Sprite m_photo;

	[SerializeField]
	private float markup = 1.1f;

	[SerializeField]
	private float money;

	[SerializeField]
	AudioClip m_openSound;

	[SerializeField]
	AudioClip m_closeSound;

	Player m_player;

	public string CharacterId { get { return NPCId; } }


	public DialogueStateMachine Dialogue { get { return dialogue; } set { dialogue = value; } }


	public float Markup
	{
		get
		{
			return markup;
		}

		set
		{
			markup = value;
		}
	}

	public float Money
	{
		get
		{
			return money;
		}

		// Negative values clamp to 0. Window_OnShopAction writes the field directly, but only
		// after checking that the price fits.
		set
		{
			money = value;
			if (money < 0)
			{
				money = 0;
			}
		}
	}

	public Sprite GetPhoto
	{
		get
		{
			return m_photo;
		}
	}

	public Sprite GetSprite
	{
		get
		{
			return m_icon;
		}
	}

	public string GetName
	{
		get
		{
			return m_name;
		}
	}

	public StateMachine StateMachine
	{
		get
		{
			return Dialogue;
		}
	}

	public StateMachine RuntimeStateMachine
	{
		get
		{
			return runtimeDialogue;
		}
	}

	public UnityEvent OnStartInteraction
	{
		get
		{
			return onInteractionStart;
		}
	}

	public UnityEvent OnStopInteraction
	{
		get
		{
			return onInteractionFinish;
		}
	}

	#region IConversationHolder
	public void OnConversationStart (Transform actor)
	{
		// Only a Player actor subscribes to the trade event; for other actors m_player stays null,
		// so the end and cancel handlers do nothing.
		m_player = actor.GetComponent<Player>();
		if (m_player != null)
		{
			EventManager.Instance.OnConversationTrade += OnConversationAction;
		}
	}

	public void OnConversationEnd (Transform actor)
	{
		if (m_player != null)
		{
			EventManager.Instance.OnConversationTrade -= OnConversationAction;
			m_player = null;
		}
	}

	public void OnConversationCancelled (Transform actor)
	{
		if (m_player != null)
		{
			EventManager.Instance.OnConversationTrade -= OnConversationAction;
			m_player = null;
		}
	}

	public void OnConversationAction ()
	{
		if (m_player != null)
		{
            // Unlike StartTrading, this path leaves isTrading unchanged.
            EventManager.Instance.OnCloseShop += UnsubscribeFromShop;
			Window.OnShopAction += Window_OnShopAction;
			UIManager.Instance.ShowShop(this);
			AudioManager.Instance.PlaySound(m_openSound);
		}
	}
	#endregion

	/// <summary>
	/// Hands the held items over and empties m_holder, so the NPC keeps none of them.
	/// </summary>
	public List<BaseItem> GetItems()
	{
		var toReturn = new List<BaseItem>(m_holder);
		m_holder.Clear();
		return toReturn;
	}

	static Predicate<IDKeyPair> px;

	void UnsubscribeFromShop()
	{
		// Input is released here only when no dialogue is running; with a dialogue,
		// OnDialogueFinished releases it.
		isTrading = false;
		if (!runtimeDialogue)
		{
			EventManager.Instance.FreezeInput(false);
		}
		EventManager.Instance.OnCloseShop -= UnsubscribeFromShop;
		Window.OnShopAction -= Window_OnShopAction;
		AudioManager.Instance.PlaySound(m_closeSound);
	}

	void Window_OnShopAction (object sender, ShopArgs shopAction)
	{
		// Only Sell actions touch this NPC's money. Payment succeeds only in full: money 50
		// against price 60 reports false and keeps 50.
		if (shopAction.type == Window.Type.Sell)
		{
			if (money >= shopAction.price)
			{
				money -= shopAction.price;
				shopAction.success(true);
			}
			else
			{
				shopAction.success(false);
			}
		}
	}

	protected override IEnumerator Start ()
	{
		// Load restores state and starts the refresh coroutine before the first item load.
		Load();
		yield return StartCoroutine(LoadItems(false, id));
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Subscribed only while enabled; OnDisable removes it.
		EventManager.Instance.OnSaveGame += MakeSave;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		EventManager.Instance.OnSaveGame -= MakeSave;
	}

	protected virtual void MakeSave()
	{
		// The exact key strings must match Load and LoadAndStartUpdatingItems, including the
		// missing space before "items update time".
		PlayerSaveManager.AddSave(SaveKey+ " current id", currentID);
		PlayerSaveManager.AddSave(SaveKey + "items update time", nextTimeToUpdate);
		PlayerSaveManager.AddSave(SaveKey + " money", money);

		DialogueSaveData dialogueSaveData = new DialogueSaveData() { CurrentDialogue = dialogue };
		// The dialogue and markup keys use NPCId rather than SaveKey; CharacterId returns the same
		// NPCId value.
		PlayerSaveManager.AddSave(NPCId, dialogueSaveData.Serialize());
		PlayerSaveManager.AddSave(NPCId + " markup", markup);
	}

	protected virtual void Load()
	{
		string key = SaveKey + " current id";
		if (PlayerSaveManager.HasKey(key))
		{
			currentID = PlayerSaveManager.LoadSave<int>(key);
		}
		else
		{
			// Without a saved id, a random non-null alternative is used when enabled, else id. A
			// null result gives -1.
			var keyAlternatives = alternatives.FindAll(x => x != null);
			var result = id;

			if (setRandomByDefault && keyAlternatives.Count > 0)
			{
				// The int overload's upper bound is exclusive: with 3 alternatives it returns 0, 1
				// or 2.
				result = keyAlternatives[UnityEngine.Random.Range(0, keyAlternatives.Count)];
			}

			currentID = result != null ? result.Id : -1;
		}

		StartCoroutine(LoadAndStartUpdatingItems());

		string moneyKey = SaveKey + " money";
		if (PlayerSaveManager.HasKey(moneyKey))
		{
			Money = PlayerSaveManager.LoadSave<float>(moneyKey);
		}

		// Load markup
		string markupKey = CharacterId + " markup";
		if (PlayerSaveManager.HasKey(markupKey))
		{
			Markup = PlayerSaveManager.LoadSave<float>(markupKey);
		}

		// Load dialogue
		string dialog_id = NPCId;
		if (PlayerSaveManager.HasKey(dialog_id))
		{
			DialogueStateMachine savedDialogue = DialogueSaveData.Deserialize(PlayerSaveManager.LoadSave<string>(dialog_id));
			// If deserialization yields nothing, the inspector-assigned dialogue stays.
			if (savedDialogue)
			{
				dialogue = savedDialogue;
			}
		}
	}

	IEnumerator LoadAndStartUpdatingItems()
	{
		// HoursSinceStart is read below, so the coroutine waits frame by frame until the
		// TimeCounter is ready.
		while (!TimeCounter.Instance.IsReady)
		{
			yield return null;
		}
		string updateTimeKey = SaveKey + "items update time";
		if (PlayerSaveManager.HasKey(updateTimeKey))
		{
			nextTimeToUpdate = PlayerSaveManager.LoadSave<double>(updateTimeKey);
		}
		else
		{
			nextTimeToUpdate = TimeCounter.Instance.HoursSinceStart + itemsUpdateTime;
		}
		// One delay object is reused, so the clock is checked every 10 real seconds regardless of
		// time scale.
		WaitForSecondsRealtime coroutineDelay = new WaitForSecondsRealtime(10);
		yield return null;
		// A snapshot taken once; later changes to alternatives are not seen by this loop.
		var alt = alternatives.FindAll(x => x != null);
		while (true)
		{
			while (TimeCounter.Instance.HoursSinceStart < nextTimeToUpdate)
			{
				yield return coroutineDelay;
			}
			// The next time counts from now, not from the old target. If a refresh is noticed at
			// hour 14.5 with target 13, the next one is due at 24.5.
			nextTimeToUpdate = TimeCounter.Instance.HoursSinceStart + itemsUpdateTime;
			// Stock is not replaced while a shop opened through StartTrading is still open.
			while (isTrading)
			{
				yield return null;
			}
			yield return null;
			IDKeyPair key = null;
			if (alt.Count > 0)
			{
				// Each refresh picks independently, so the same key can repeat.
				key = alt[UnityEngine.Random.Range(0, alt.Count)];
			}
			else
			{
				key = id;
			}
			yield return StartCoroutine(LoadItems(true, key));
		}
	}

	public void OnUse(Player player)
	{
		// The freeze is lifted in OnDialogueFinished or, when no dialogue runs, in
		// UnsubscribeFromShop.
		EventManager.Instance.FreezeInput(true);
		if (Dialogue)
		{
			StartDialogue(player);
		}
		else
		{
			StartTrading();
		}
	}

	private void StartDialogue(Player player)
	{
		var holder = player.GetComponent<DialogueInfoHolder>();
		holder.Info.RegisterDialogue(NPCId, Dialogue.DialogueID);
		// Any previous runtime copy is deleted first, so at most one runs and Update ticks only
		// that one.
		if (runtimeDialogue)
		{
			runtimeDialogue.Delete();
			runtimeDialogue = null;
		}
		UIManager.Instance.IsVisible = false;
		// The clone is what runs; Dialogue stays the template that MakeSave stores.
		runtimeDialogue = Dialogue.Clone(gameObject) as DialogueStateMachine;
		runtimeDialogue.SelectedWindow = DialogueWindowsManager.Instance.GetDialogueWindow(typeof(MainDialogueWindow));
		runtimeDialogue.SelectedWindow.IsVisible = true;
		MainDialogueWindow dialogueWindow = runtimeDialogue.SelectedWindow as MainDialogueWindow;
		dialogueWindow.OnDialogueFinished.AddListener(OnDialogueFinished);
		StartTradingButton tradingButton = dialogueWindow.GetComponentInChildren<StartTradingButton>();
		tradingButton.AddListener(StartTrading);

		// Every language of the NPC's name becomes the statement author, and every language of the
		// player's name becomes the variant author.
		int nLanguages = m_name.StringsCount;
		for (int i = 0; i < nLanguages; ++i)
		{
			LocalizedString key = m_name.GetString(i);
			runtimeDialogue.DefaultStatementAuthor.SetLocalization(key.Value, key.Language);
		}

		int plNames = player.PlayerName.StringsCount;
		for (int i = 0; i < plNames; ++i)
		{
			LocalizedString key = player.PlayerName.GetString(i);
			runtimeDialogue.DefaultVariantAuthor.SetLocalization(key.Value, key.Language);
		}
		onInteractionStart.Invoke();
	}

	void OnDialogueFinished()
	{
		// Returns early if the runtime dialogue was already torn down.
		if (runtimeDialogue == null)
		{
			return;
		}
		MainDialogueWindow dialogueWindow = runtimeDialogue.SelectedWindow as MainDialogueWindow;
		dialogueWindow.OnDialogueFinished.RemoveListener(OnDialogueFinished);
		UIManager.Instance.IsVisible = true;
		EventManager.Instance.FreezeInput(false);
		StartTradingButton tradingButton = runtimeDialogue.SelectedWindow.GetComponentInChildren<StartTradingButton>();
		tradingButton.Clear();
		runtimeDialogue.Delete();
		runtimeDialogue = null;
		onInteractionFinish.Invoke();
	}

	public void StartTrading()
	{
		isTrading = true;
		UIManager.Instance.IsVisible = true;
		// From a dialogue, its window is hidden and OnShopClosed is added to bring it back after
		// the shop closes.
		if (runtimeDialogue)
		{
			runtimeDialogue.SelectedWindow.IsVisible = false;
			EventManager.Instance.OnCloseShop += OnShopClosed;
		}

		EventManager.Instance.OnCloseShop += UnsubscribeFromShop;
		Window.OnShopAction += Window_OnShopAction;
		UIManager.Instance.ShowShop(this);
		AudioManager.Instance.PlaySound(m_openSound);
	}

	public void OnShopClosed()
	{
		isTrading = false;
		// Without a running dialogue, only the isTrading reset applies.
		if (!runtimeDialogue)
		{
			return;
		}
		runtimeDialogue.SelectedWindow.IsVisible = true;
		UIManager.Instance.IsVisible = false;
		EventManager.Instance.OnCloseShop -= OnShopClosed;
	}

	void Update()
	{
		if (runtimeDialogue != null)
		{
			// The runtime copy is ticked by hand from this component's Update.
			runtimeDialogue.Update();
		}
	}


	public bool CanInteract(Player player)
	{
		return true;
	}

	public override bool IsOwnerOf(IDKeyPair key)
	{
		// Owning the alternatives too means items keyed by any rotated stock still belong to this
		// NPC.
		return key == id || alternatives.Contains(key);
	}
}
