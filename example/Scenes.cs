// The host's part: what each scene of the game holds, made when the game loads that scene
// (no scene files exist here). The main menu and the level the menu starts.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static class Scenes
	{
		public const string MainMenu = "MainMenu";
		public const string StartMenu = "StartScreen";
		public const string Level = "TestLevel_GlobalMap";
		public const string Location = "TestLevel_Location"; // a second level, entered at its EntryPoint tagged LocationEntry
		public const string LocationEntry = "FromGlobalMap";
		public static readonly Vector3 LocationEntryPosition = new Vector3( 20f, 1f, 30f );
		public const string NewGameButton = "New Game";
		public const string ResumeButton = "Resume";
		public const int PlayerLayer = 30; // the layer the game's triggers take for the player

		public static void Build( string scene )
		{
			if ( scene == MainMenu )
				BuildMainMenu();
			else if ( scene == StartMenu )
				BuildStartScreen( Level );
			else {
				BuildLevel();
				if ( scene == Location ) {
					var entry = Wiring.Create( "Entry " + LocationEntry, null, typeof( EntryPoint ) );
					entry.transform.position = LocationEntryPosition;
					JsonUtility.FromJsonOverwrite( "{\"tag\":\"" + LocationEntry + "\"}", entry.GetComponent<EntryPoint>() );
				}
			}
		}

		static void BuildMainMenu()
		{
			var menu = Wiring.Create( "Main Menu", null, typeof( Canvas ), typeof( MainMenuController ) );
			var controller = menu.GetComponent<MainMenuController>();
			MenuButton( menu, NewGameButton, controller.OnNewGameClick );
			MenuButton( menu, ResumeButton, controller.OnResumeGameClick );
			SlotWindow( menu );
			Wiring.WireScene();
		}

		// The main menu's save slot window: a button per slot, and the slot dialogue whose Load resumes through the menu.
		static void SlotWindow( GameObject menu )
		{
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			var window = Wiring.Create( "Save Load Window", menu.transform, typeof( RectTransform ), typeof( SaveLoadWindow ) );
			var slots = window.GetComponent<SaveLoadWindow>();
			var buttons = new System.Collections.Generic.List<Button>();
			for ( var i = 0; i < 4; i++ )
				buttons.Add( SlotButton( "Slot " + i, window.transform ) );
			var dialogue = Wiring.Create( "Save Dialogue", window.transform, typeof( RectTransform ), typeof( SaveDialogue ) ).GetComponent<SaveDialogue>();
			foreach ( var name in new[] { "Save", "Load", "Cancel" } )
				typeof( SaveDialogue ).GetField( name.ToLower(), flags ).SetValue( dialogue, SlotButton( name, dialogue.transform ) );
			JsonUtility.FromJsonOverwrite( "{\"isMainMenu\":true}", dialogue );
			dialogue.gameObject.SetActive( false );
			typeof( SaveLoadWindow ).GetField( "dialogue", flags ).SetValue( slots, dialogue );
			typeof( SaveLoadWindow ).GetField( "saveButtons", flags ).SetValue( slots, buttons );
			JsonUtility.FromJsonOverwrite( "{\"autosave\":{\"strings\":[{\"value\":\"Autosave\"}]},\"save\":{\"strings\":[{\"value\":\"Save\"}]}}", slots );
		}

		static Button SlotButton( string name, Transform parent )
		{
			var button = Wiring.Create( name, parent, typeof( RectTransform ), typeof( Image ), typeof( Button ) ).GetComponent<Button>();
			button.targetGraphic = button.GetComponent<Image>();
			Wiring.Create( "Label", button.transform, typeof( RectTransform ), typeof( Text ) );
			return button;
		}

		// The other menu variant: StartScreen wires its own buttons (newGame, resumeGame) to load the scene it names.
		public static void BuildStartScreen( string loadSceneName )
		{
			var menu = Wiring.Create( "Start Screen", null, typeof( Canvas ), typeof( StartScreen ) );
			typeof( StartScreen ).GetField( "loadSceneName", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic )
				.SetValue( menu.GetComponent<StartScreen>(), loadSceneName );
			Wiring.WireScene();
		}

		static void MenuButton( GameObject menu, string name, UnityEngine.Events.UnityAction onClick )
		{
			var button = Wiring.Create( name, menu.transform, typeof( RectTransform ), typeof( Image ), typeof( Button ) );
			button.GetComponent<Button>().onClick.AddPersistentListener( onClick );
		}

		// The level's objects the boot needs: the managers, the HUD windows the player binds, the
		// player with the first-person package's parts, then the HUD that binds the player.
		static void BuildLevel()
		{
			// The application manager is the first level's and kept across loads (a later load holds no second one),
			// with the item database under it: the slot databases are prepared once, not again while a load goes on.
			if ( UnityEngine.Object.FindObjectOfType<ApplicationManager>() == null )
				Wiring.Create( "Item Database", Wiring.Create( "Application Manager", null, typeof( ApplicationManager ) ).transform, typeof( ItemDatabase ) );
			Wiring.Create( "Audio Manager", null, typeof( AudioManager ) );
			Wiring.Create( "Time Counter", null, typeof( TimeCounter ) );
			DialogueWindows();
			Wiring.Create( "Recipes Holder", null, typeof( RecipesHolder ) );
			Wiring.Create( "Key Holder", null, typeof( KeyHolder ) ); // every SaveKey of the level registers here
			Ground();
			// The player, with the HUD under it, is kept across loads: a later load makes only the level's own objects.
			if ( UnityEngine.Object.FindObjectOfType<Player>() != null ) {
				Wiring.Create( "Script Executor", null, typeof( ScriptExecutor ) );
				new GameObject( "Entry Point" ).tag = "EntryPoint";
				Wiring.WireScene();
				return;
			}
			var hud = Wiring.Create( "HUD", null, typeof( Canvas ) );
			// The cheat console goes with the HUD, kept across loads with the player that listens to it.
			Wiring.Create( "Cheat Manager", hud.transform, typeof( CheatManager ) );
			HandFrames( Wiring.Create( "Equpment", hud.transform, typeof( RectTransform ), typeof( Equpment ) ).GetComponent<Equpment>() );
			ItemFrames( UnityEngine.Object.FindObjectOfType<Equpment>() );
			Wiring.Create( "Script Executor", null, typeof( ScriptExecutor ) );
			Wiring.Create( "Special Items", hud.transform, typeof( SpecialItemHoldersManager ) );
			Wiring.Create( "Special Item Holder", GameObject.Find( "Special Items" ).transform, typeof( SpecialItemHolder ) );
			// The drop bag as its inspector holds it: hidden until a box opens, its weight label format.
			var dropBag = Wiring.Create( "Drop Bag", hud.transform, typeof( RectTransform ), typeof( DropBag ) );
			dropBag.GetComponent<CanvasGroup>().alpha = 0f;
			JsonUtility.FromJsonOverwrite( "{\"weightString\":{\"strings\":[{\"value\":\"{0:0.00}\"}]}}", dropBag.GetComponent<DropBag>() );
			CraftPanel( hud );
			var inventory = Wiring.Create( "Inventory", hud.transform, typeof( RectTransform ), typeof( Inventory ) );
			JsonUtility.FromJsonOverwrite( "{\"bottomString\":{\"strings\":[{\"value\":\"{0:0.0}/{1}\"}]}}", inventory.GetComponent<Inventory>() );
			// The inventory's id asset, as its inspector holds it: its items are saved and reloaded under it.
			var inventoryId = ScriptableObject.CreateInstance<IDKeyPair>();
			JsonUtility.FromJsonOverwrite( "{\"key\":\"Inventory\",\"id\":1}", inventoryId );
			typeof( ItemHolder ).GetField( "id", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic ).SetValue( inventory.GetComponent<Inventory>(), inventoryId );
			var notification = Wiring.Create( "Notification", hud.transform, typeof( RectTransform ), typeof( PopUpNotification ) );
			JsonUtility.FromJsonOverwrite( "{\"notEnoughMoneyString\":{\"strings\":[{\"value\":\"Not enough money.\"}]}}", notification.GetComponent<PopUpNotification>() );
			// The HUD's palmtop button, holding the palmtop prefab it instantiates.
			typeof( PaltopButton ).GetField( "palmtopPrefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic )
				.SetValue( Wiring.Create( "Palmtop Button", hud.transform, typeof( RectTransform ), typeof( Image ), typeof( PaltopButton ) ).GetComponent<PaltopButton>(), Resources.Load<GameObject>( "UI/Palmtop" ) );
			var entry = new GameObject( "Entry Point" );
			entry.tag = "EntryPoint";
			var player = Player( new Vector3( 0f, 1f, 0f ) );
			var ui = Wiring.Create( "UI Manager", hud.transform, typeof( RectTransform ), typeof( UIManager ) ).GetComponent<UIManager>();
			Wiring.WireScene();
			// The options window as the level holds it: hidden, its sliders ranging over the settings' values.
			var options = UnityEngine.Object.FindObjectOfType<OptionsWindow>();
			options.GetComponent<CanvasGroup>().alpha = 0f;
			foreach ( var slider in options.GetComponentsInChildren<Slider>( true ) )
				slider.maxValue = 10f;
			ItemWindows( ui );
			// The shop's trader side is the window of type Buy.
			var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			typeof( Window ).GetField( "type", flags ).SetValue( typeof( UIManager ).GetField( "buyWindow", flags ).GetValue( ui ), Window.Type.Buy );
			// Where each shop list's items are: all the trader's, those picked to buy, all the player's, those picked to sell.
			Action<string, string, WearState> shopList = ( side, list, wear ) =>
				( (CellHolder)typeof( Window ).GetField( list, flags ).GetValue( typeof( UIManager ).GetField( side, flags ).GetValue( ui ) ) ).holderWear = wear;
			shopList( "buyWindow", "allItems", WearState.AllBuyItems );
			shopList( "buyWindow", "selectedItems", WearState.ItemsForBuy );
			shopList( "sellWindow", "allItems", WearState.AllSaleItems );
			shopList( "sellWindow", "selectedItems", WearState.ItemsForSale );
			JsonUtility.FromJsonOverwrite( "{\"sellText\":{\"strings\":[{\"value\":\"The trader has only {0:0.00} RU. Sell for that?\"}]}}", (PopUpSell)typeof( UIManager ).GetField( "popUpSell", flags ).GetValue( ui ) );
			hud.transform.SetParent( player.transform, false );
			HudParts( ui );
		}

		// A localized string bundle as its inspector holds it, with the English text alone, in JSON.
		static string LocalizedText( string value )
		{
			return "{\"strings\":[{\"value\":\"" + value + "\"}]}";
		}

		// The workbench's craft panel: its titles, the craft item icon prefab its two rows are made of, and the
		// warning shown for an empty bag, hidden until then and closed by its OK button.
		static void CraftPanel( GameObject hud )
		{
			var panel = Wiring.Create( "Craft Panel", hud.transform, typeof( RectTransform ), typeof( CanvasGroup ), typeof( CraftPanel ) ).GetComponent<CraftPanel>();
			var warning = Wiring.Create( "No Items", panel.transform, typeof( RectTransform ), typeof( CanvasGroup ), typeof( Panel ) );
			var group = warning.GetComponent<CanvasGroup>();
			group.alpha = 0f;
			group.interactable = group.blocksRaycasts = false;
			var ok = Wiring.Create( "No Items OK", warning.transform, typeof( RectTransform ), typeof( Image ), typeof( Button ) );
			ok.GetComponent<Button>().onClick.AddPersistentListener( warning.GetComponent<Panel>().Hide );
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			typeof( CraftPanel ).GetField( "noItemsPanel", flags ).SetValue( panel, warning.GetComponent<Panel>() );
			foreach ( var prefab in new[] { "possibleItemPrefab", "craftedItemPrefab" } )
				typeof( CraftPanel ).GetField( prefab, flags ).SetValue( panel, Resources.Load<GameObject>( "UI/CraftItemIcon" ) );
			JsonUtility.FromJsonOverwrite( "{\"assembleTitle\":" + LocalizedText( "Assembly" ) + ",\"disassembleTitle\":" + LocalizedText( "Disassembly" ) + ",\"trashTitle\":" + LocalizedText( "Trash" )
				+ ",\"probabilityText\":" + LocalizedText( "{0}%" ) + "}", panel );
		}

		// The ground the level stands on, its footstep surfaces (the ground's by id, a stone one by its texture).
		static void Ground()
		{
			var ground = Wiring.Create( "Ground", null, typeof( BoxCollider ), typeof( SurfaceIdentifier ) );
			ground.GetComponent<BoxCollider>().size = new Vector3( 1000f, 1f, 1000f );
			ground.transform.position = new Vector3( 0f, -0.5f, 0f );
			var steps = Wiring.Create( "Foot Steps", null, typeof( FootStepManager ) ).GetComponent<FootStepManager>();
			foreach ( var surface in new[] { "grass", "stone" } )
				steps.surfaceTypes.Add( new FootStepManager.SurfaceType { SurfaceName = surface, Sounds = { AudioClip.Create( surface, 44100, 1, 44100, false ) } } );
			steps.surfaceTypes[1].Textures.Add( new Texture2D( 1, 1 ) { name = "stone" } );
		}

		// The look button off until something is in view, the look area, the run button's skins.
		static void HudParts( UIManager ui )
		{
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			( (LookButton)typeof( UIManager ).GetField( "lookButton", flags ).GetValue( ui ) ).GetComponent<Button>().interactable = false;
			Wiring.Create( "Look Area", ui.transform, typeof( RectTransform ), typeof( RotationController ) ).GetComponent<RectTransform>().sizeDelta = new Vector2( 800f, 400f );
			var run = typeof( UIManager ).GetField( "moveStateButton", flags ).GetValue( ui );
			foreach ( var skin in new[] { "runSkin", "moveSkin" } )
				run.GetType().GetField( skin ).SetValue( run, Sprite.Create( new Texture2D( 1, 1 ), new Rect( 0f, 0f, 1f, 1f ), Vector2.zero ) );
		}

		// The equipment window's head, body and legs frames, its armour slots (locked until an armour opens
		// them) and two quick-select frames; the item pop-up's button labels and the properties window's lines.
		static void ItemFrames( Equpment equpment )
		{
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			var wearType = typeof( EqupmentFrame ).GetField( "wearType", flags );
			var body = (RectTransform)typeof( Equpment ).GetField( "bodyHolder", flags ).GetValue( equpment );
			foreach ( var part in new[] { WearTypes.Head, WearTypes.Body, WearTypes.Legs } )
				wearType.SetValue( Wiring.Create( part + " Frame", body, typeof( RectTransform ), typeof( EqupmentFrame ) ).GetComponent<EqupmentFrame>(), part );
			var armor = Wiring.Create( "armorItemsHolder", equpment.transform, typeof( RectTransform ), typeof( ArmorSlotsManager ) );
			typeof( Equpment ).GetField( "armorItemsHolder", flags ).SetValue( equpment, armor.GetComponent<RectTransform>() );
			for ( var i = 0; i < 2; i++ )
				wearType.SetValue( Wiring.Create( "Armor Slot " + i, armor.transform, typeof( RectTransform ), typeof( Image ), typeof( EqupmentFrame ) ).GetComponent<EqupmentFrame>(), WearTypes.ArmorSlot );
			var quick = Wiring.Create( "quickSelectHolder", equpment.transform, typeof( RectTransform ) );
			typeof( Equpment ).GetField( "quickSelectHolder", flags ).SetValue( equpment, quick.GetComponent<RectTransform>() );
			for ( var i = 0; i < 2; i++ ) {
				var frame = Wiring.Create( "Quick Slot " + i, quick.transform, typeof( RectTransform ), typeof( EqupmentFrameQuickSelect ) ).GetComponent<EqupmentFrameQuickSelect>();
				JsonUtility.FromJsonOverwrite( "{\"wearType\":64,\"m_index\":" + i + "}", frame );
			}
		}

		static void ItemWindows( UIManager ui )
		{
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			// Where each holder's items are: the inventory (hidden until opened), the bag, the worn equipment.
			var inventory = UnityEngine.Object.FindObjectOfType<Inventory>();
			inventory.GetComponent<CanvasGroup>().alpha = 0f;
			JsonUtility.FromJsonOverwrite( "{\"moneyString\":{\"strings\":[{\"value\":\"{0} RU\"}]}}", inventory );
			( (CellHolder)typeof( Inventory ).GetField( "cellHolder", flags ).GetValue( inventory ) ).holderWear = WearState.Inventory;
			( (CellHolder)typeof( DropBag ).GetField( "cellHolder", flags ).GetValue( UnityEngine.Object.FindObjectOfType<DropBag>() ) ).holderWear = WearState.Bag;
			typeof( Equpment ).GetField( "holderWear", flags ).SetValue( UnityEngine.Object.FindObjectOfType<Equpment>(), WearState.Player );
			var labels = new[] { "Wear", "Unload", "Drop", "", "Use", "", "Use", "Take off", "Move", "To the bag" };
			JsonUtility.FromJsonOverwrite( "{\"buttonDescription\":[" + string.Join( ",", Array.ConvertAll( labels, l => "{\"name\":" + LocalizedText( l ) + "}" ) ) + "]}",
				(ActionPopUp)typeof( UIManager ).GetField( "popUp", flags ).GetValue( ui ) );
			JsonUtility.FromJsonOverwrite( "{\"weightString\":" + LocalizedText( "{0:0.##} kg" ) + ",\"moneyString\":" + LocalizedText( "{0} RU" ) + ",\"questItemString\":" + LocalizedText( "Quest item" )
				+ ",\"lineDescription\":{\"description\":[" + string.Join( ",", Array.ConvertAll( ItemProperties.Description.Id.Names, n => "{\"text\":" + LocalizedText( n ) + "}" ) ) + "]}}",
				(ItemProperties)typeof( UIManager ).GetField( "propretiesWindow", flags ).GetValue( ui ) );
		}

		// The equipment window's left- and right-hand frames, where weapons are worn (in its body holder).
		static void HandFrames( Equpment equpment )
		{
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
			var field = typeof( Equpment ).GetField( "bodyHolder", flags );
			var holder = (RectTransform)field.GetValue( equpment );
			if ( holder == null )
				field.SetValue( equpment, holder = Wiring.Create( "bodyHolder", equpment.transform, typeof( RectTransform ) ).GetComponent<RectTransform>() );
			foreach ( var hand in new[] { WearTypes.LeftHand, WearTypes.RightHand } ) {
				var frame = Wiring.Create( hand + " Frame", holder, typeof( RectTransform ), typeof( EqupmentFrame ) );
				typeof( EqupmentFrame ).GetField( "wearType", flags ).SetValue( frame.GetComponent<EqupmentFrame>(), hand );
			}
		}

		// The dialogue windows' manager, holding the window prefab it instantiates at Awake.
		static void DialogueWindows()
		{
			var manager = Wiring.Create( "Dialogue Windows Manager", null, typeof( GalraVio.DialogueWindowsManager ) ).GetComponent<GalraVio.DialogueWindowsManager>();
			typeof( GalraVio.DialogueWindowsManager ).GetField( "windowsToCreate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic )
				.SetValue( manager, new System.Collections.Generic.List<GameObject> { Resources.Load<GameObject>( "UI/MainDialogueWindow" ) } );
		}

		static GameObject Player( Vector3 position )
		{
			var player = new GameObject( "Player" );
			player.tag = "Player";
			player.layer = PlayerLayer;
			player.transform.position = position;
			player.AddComponent<CharacterController>();
			player.AddComponent<FPController>();
			player.AddComponent<FPPlayerEventHandler>();
			player.AddComponent<FPPlayerDamageHandler>();
			player.AddComponent<FPInputMobile>();
			var camera = new GameObject( "FPCamera" );
			camera.tag = "MainCamera";
			camera.transform.SetParent( player.transform, false );
			camera.AddComponent<Camera>();
			camera.AddComponent<FPCamera>();
			// While the palmtop is open the camera draws the UI layer only.
			JsonUtility.FromJsonOverwrite( "{\"onPalmtopLayers\":{\"m_Mask\":32}}", camera.AddComponent<PalmtopStateCameraHandler>() );
			foreach ( var handler in new[] { typeof( RadiationHandler ), typeof( ToxicityHandler ), typeof( BleedingHandler ) } ) {
				var child = new GameObject( handler.Name );
				child.transform.SetParent( player.transform, false );
				child.AddComponent( handler );
			}
			// The radiation handler's field clips, as its inspector holds them.
			typeof( RadiationHandler ).GetField( "radiationSound", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic )
				.SetValue( player.GetComponentInChildren<RadiationHandler>(), new[] { Resources.Load<AudioClip>( "Sounds/radiation" ) } );
			player.AddComponent<DialogueInfoHolder>();
			player.AddComponent<HungryHandler>(); // runs its damage through the damage handler on its own object
			player.AddComponent<QuestSystem.PlayerQuestsHolder>();
			player.AddComponent<GamepadController>();
			// The toxicity states (safe from a tenth, hurting 3 per second from a half) and the physical wounds that bleed.
			var toxicity = player.GetComponentInChildren<ToxicityHandler>();
			var states = (System.Collections.Generic.List<ToxicityHandler.State>)typeof( ToxicityHandler ).GetField( "states", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic ).GetValue( toxicity );
			states.Add( JsonUtility.FromJson<ToxicityHandler.State>( "{\"isSafeState\":true,\"color\":{\"r\":1,\"g\":1,\"a\":1},\"minRatio\":0.1,\"onUpdateState\":{}}" ) );
			states.Add( JsonUtility.FromJson<ToxicityHandler.State>( "{\"color\":{\"r\":1,\"a\":1},\"minRatio\":0.5,\"onUpdateState\":{}}" ) );
			states[1].OnUpdateState.AddPersistentListener( toxicity.ApplyToxicDamage, 3f );
			( (System.Collections.Generic.List<BleedingHandler.BleedingData>)typeof( BleedingHandler ).GetField( "data", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic )
				.GetValue( player.GetComponentInChildren<BleedingHandler>() ) ).Add( new BleedingHandler.BleedingData { type = DamageInfo.DamageType.Physical, bleedingChanceOverDamage = AnimationCurve.Linear( 0, 1, 100, 1 ) } );
			// The inspector's masks: interaction objects and drop obstacles on any layer but the player's.
			JsonUtility.FromJsonOverwrite( "{\"itemMask\":{\"m_Mask\":" + ~( 1 << PlayerLayer | 1 << 2 ) + "},\"dropItemLayerMask\":{\"m_Mask\":"
				+ ~( 1 << PlayerLayer | 1 << 2 ) + "}}", player.AddComponent<Player>() );
			// Bullets hit every layer but the player's and Ignore Raycast.
			JsonUtility.FromJsonOverwrite( "{\"hitLayers\":{\"m_Mask\":" + ~( 1 << PlayerLayer | 1 << 2 ) + "}}", player.GetComponent<HitMaker>() );
			return player;
		}
	}
}
