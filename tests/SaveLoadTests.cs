// Save, load, save slots and travel between levels: each job started where the player or the engine starts it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Tests.Inspector;

namespace Tests
{
	public class SaveLoadTests
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		// An object placed in the scene: its serialized fields are set before it wakes.
		static GameObject Make( string name, params System.Type[] components )
		{
			var go = new GameObject( name );
			go.SetActive( false );
			foreach ( var type in components )
				go.AddComponent( type );
			Wiring.Wire( go );
			go.SetActive( true );
			return go;
		}

		static Button MakeButton( string name, Transform parent )
		{
			var button = Wiring.Create( name, parent, typeof( Image ), typeof( Button ) ).GetComponent<Button>();
			button.targetGraphic = button.GetComponent<Image>();
			Wiring.Create( "Label", button.transform, typeof( Text ) );
			return button;
		}

		static BaseItem Catalogue( string name )
		{
			return SQLite.Instance.GetAllItems( true ).First( i => i.Name == name );
		}

		static Box MakeBox( int id )
		{
			var box = Make( "Box " + id, typeof( BoxCollider ), typeof( Box ) ).GetComponent<Box>();
			var key = ScriptableObject.CreateInstance<IDKeyPair>();
			key.Id = id;
			key.Key = "box";
			Set( box, "id", key );
			return box;
		}

		static Localization.LocalizedStringBundle Text( string english )
		{
			var bundle = new Localization.LocalizedStringBundle();
			Set( bundle, "strings", new List<Localization.LocalizedString> { new Localization.LocalizedString( english, SystemLanguage.English ) } );
			return bundle;
		}

		static string Toast
		{
			get { return Object.FindObjectOfType<FadeText>().text; }
		}

		// The save slot window, opened from the HUD's palmtop (in the main menu it stands open).
		static List<Button> Slots( bool inGame = true )
		{
			if ( inGame ) {
				Host.Click( "Palmtop Button" );
				EngineHost.Frames( 2 );
				Host.Click( "Saves Button" );
			}
			EngineHost.Frame();
			return Enumerable.Range( 0, 4 ).Select( i => GameObject.Find( "Slot " + i ).GetComponent<Button>() ).ToList();
		}

		static Button DialogueButton( string name )
		{
			return GameObject.Find( name ).GetComponent<Button>();
		}

		// The save point saves boxes, pick-ups, the player's place and every listener's data.
		[Fact]
		public void SavePointSavesTheWorldAndShowsGameSaved()
		{
			Game.NewGame();
			var box = MakeBox( 900 );
			var pick = PickUpManager.Instance.GetPickUp( Catalogue( "food_bread" ) );
			pick.transform.position = new Vector3( 3f, 0f, 4f );
			EngineHost.Frames( 3 );
			box.AddItem( Catalogue( "drug_medkit" ) );
			Player.Instance.transform.position = new Vector3( 5f, 1f, 7f );
			var saved = 0;
			EventManager.Instance.OnGameSaved += () => saved++;

			var savePoint = Make( "Save Point", typeof( BoxCollider ), typeof( SaveButton ) ).GetComponent<SaveButton>();
			savePoint.OnUse( Player.Instance );
			savePoint.OnUse( Player.Instance );
			EngineHost.Frames( 2 );

			Assert.Equal( 1, saved );
			Assert.Equal( "Game Saved", Toast );
			Assert.True( PlayerSaveManager.HasSave( SaveInfo.DefaultName ) );
			PlayerSaveManager.Reload();
			var place = PlayerSaveManager.LoadSave<Transfer>( "playerLocation" );
			Assert.Equal( Scenes.Level, place.Scene.SceneName );
			Assert.Equal( new Vector3( 5f, 1f, 7f ), place.Position );
			Assert.Equal( new[] { "drug_medkit" }, SQLite.Instance.GetItems( 900 ).Select( i => i.Name ) );
			var pickUps = SQLite.Instance.GetPickUp( Scenes.Level );
			Assert.Equal( "food_bread", Assert.Single( pickUps ).Item.Name );
			Assert.Equal( new Vector3( 3f, 0f, 4f ), pickUps[0].Position );

			savePoint.OnUse( Player.Instance );
			EngineHost.Frames( 2 );
			Assert.Equal( 2, saved );
		}

		// A scene whose pick-ups were all taken is saved empty, so its default items don't come back.
		[Fact]
		public void ASceneSavedEmptyKeepsItsDefaultPickUpsAway()
		{
			Game.NewGame();
			Assert.Single( SQLite.Instance.GetPickUp( Scenes.Location ) );
			PickUpManager.Instance.SavePickUpItems( Scenes.Location );
			Assert.Empty( SQLite.Instance.GetPickUp( Scenes.Location ) );
		}

		// Save slots: the window shows each slot's state; saving into slot 1 through the dialogue fills it.
		[Fact]
		public void SlotWindowSavesIntoTheChosenSlot()
		{
			Game.NewGame();
			var buttons = Slots();
			var dialogue = Object.FindObjectOfType<Palmtop>().GetComponentInChildren<SaveDialogue>( true );
			Assert.Equal( new[] { "Autosave", "Save 1", "Save 2", "Save 3" }, buttons.Select( b => b.GetComponentInChildren<Text>().text ) );
			Assert.All( buttons, b => Assert.Equal( Color.red, b.image.color ) );

			buttons[0].onClick.Invoke();
			Assert.True( dialogue.gameObject.activeSelf );
			Assert.False( DialogueButton( "Save" ).interactable );
			Assert.False( DialogueButton( "Load" ).interactable );

			buttons[1].onClick.Invoke();
			Assert.True( DialogueButton( "Save" ).interactable );
			DialogueButton( "Save" ).onClick.Invoke();
			EngineHost.Frames( 2 );

			Assert.False( dialogue.gameObject.activeSelf );
			Assert.Equal( 1, ApplicationManager.CurrentSaveIndex );
			Assert.True( PlayerSaveManager.HasSave( "save_1" ) );
			Assert.Equal( Color.green, buttons[1].image.color );
			Assert.Equal( PlayerSaveManager.GetSaveDateTime( "save_1" ).ToString(), buttons[1].GetComponentInChildren<Text>().text );
			Assert.Equal( Color.red, buttons[2].image.color );
			buttons[1].onClick.Invoke();
			Assert.True( DialogueButton( "Load" ).interactable );
		}

		// LoadWindow names its buttons after the slots.
		[Fact]
		public void LoadWindowNamesItsButtonsAfterTheSlots()
		{
			Game.NewGame();
			var window = Wiring.Create( "Load Window", null, typeof( RectTransform ) );
			for ( int i = 0; i < 3; i++ )
				MakeButton( "Slot " + i, window.transform );
			window.AddComponent<LoadWindow>();
			EngineHost.Frame();
			Assert.Equal( new[] { "autosave", "save_1", "save_2" }, window.GetComponentsInChildren<Text>().Select( t => t.text ) );
		}

		// Through the slot dialogue: loading slot 1 brings back its level, place and inventory (not the autosave's), and listeners reload.
		[Fact]
		public void LoadingASlotRestoresItsPlaceAndReloadsListeners()
		{
			Game.NewGame();
			ItemsTests.PickUp( "water_bottle" );
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 2 );
			ItemsTests.PickUp( "food_bread" );
			Player.Instance.transform.position = new Vector3( 5f, 1f, 7f );
			var buttons = Slots();
			buttons[1].onClick.Invoke();
			DialogueButton( "Save" ).onClick.Invoke();
			EngineHost.Frames( 2 );
			Player.Instance.transform.position = new Vector3( 50f, 1f, 70f );
			var reloaded = 0;
			EventManager.Instance.OnLevelReloadEnd += () => reloaded++;

			buttons[1].onClick.Invoke();
			DialogueButton( "Load" ).onClick.Invoke();
			EngineHost.Frames( 30 );

			Assert.Equal( 1, reloaded );
			Assert.False( SceneLoadManager.Instance.LevelLoading );
			Assert.Equal( Scenes.Level, SceneManager.GetActiveScene().name );
			Assert.Equal( new Vector3( 5f, 1f, 7f ), Player.Instance.transform.position );
			Assert.Equal( new[] { "food_bread", "water_bottle" }, Inventory.Instance.Items.Select( i => i.Name ).OrderBy( n => n ) );
			Assert.Single( Object.FindObjectsOfType<ApplicationManager>() );
		}

		// Exit to the main menu, then load the slot from the menu's slot window.
		static void LoadFromTheMainMenu( int slot )
		{
			Host.Click( "exitGame" );
			EngineHost.Frames( 5 );
			Slots( false )[slot].onClick.Invoke();
			DialogueButton( "Load" ).onClick.Invoke();
			EngineHost.Frames( 60 );
		}

		// From the main menu: loading slot 2 resumes the game at slot 2's place, not the autosave's, and leaves the autosave as it was.
		[Fact]
		public void LoadingASlotFromTheMainMenuResumesAtItsPlace()
		{
			Game.NewGame();
			ApplicationManager.CurrentSaveIndex = 2;
			Player.Instance.transform.position = new Vector3( 5f, 1f, 7f );
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 2 );
			ApplicationManager.CurrentSaveIndex = 0;
			Player.Instance.transform.position = new Vector3( 50f, 1f, 70f );
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 2 );

			LoadFromTheMainMenu( 2 );

			Assert.Equal( Scenes.Level, SceneManager.GetActiveScene().name );
			Assert.Equal( 2, ApplicationManager.CurrentSaveIndex );
			Assert.Equal( new Vector3( 5f, 1f, 7f ), Player.Instance.transform.position );
			ApplicationManager.CurrentSaveIndex = 0;
			PlayerSaveManager.Reload();
			Assert.Equal( new Vector3( 50f, 1f, 70f ), PlayerSaveManager.LoadSave<Transfer>( "playerLocation" ).Position );
		}

		// The player dies and presses Restart on the death screen.
		static void DieAndRestart()
		{
			Player.Instance.GetComponent<FPPlayerDamageHandler>().Damage( new DamageInfo( 1000f, null, DamageInfo.DamageType.Fall ) );
			EngineHost.Frame();
			var popUp = Object.FindObjectOfType<PopUpPlayerDie>();
			((Button)typeof( PopUpPlayerDie ).GetField( "restart", Fields ).GetValue( popUp )).onClick.Invoke();
			EngineHost.Frames( 30 );
		}

		// From the death screen: restart brings the player back to the last save, reborn.
		[Fact]
		public void DeathScreenRestartRebornsThePlayerAtTheLastSave()
		{
			Game.NewGame();
			Player.Instance.transform.position = new Vector3( 5f, 1f, 7f );
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 2 );
			Player.Instance.transform.position = new Vector3( 50f, 1f, 70f );

			DieAndRestart();

			Assert.Equal( new Vector3( 5f, 1f, 7f ), Player.Instance.transform.position );
			Assert.Equal( 100f, Player.Instance.GetComponent<FPPlayerDamageHandler>().CurrentHealth );
		}

		// From slot 2 at 10 fps: the teleport takes the player to the other level's tagged entry point, with its pick-ups,
		// and autosaves the place and the inventory; dying there restarts from that autosave.
		[Fact]
		public void TeleportTravelsToTheTaggedEntryPointAndAutosaves()
		{
			Game.NewGame();
			ApplicationManager.CurrentSaveIndex = 2;
			var teleport = Make( "Teleport", typeof( BoxCollider ), typeof( Teleport ) ).GetComponent<Teleport>();
			Set( teleport, "transfer", new Transfer( new SceneReference( "Assets/Scenes/" + Scenes.Location + ".unity" ), Scenes.LocationEntry ) );
			ItemsTests.PickUp( "water_bottle" );

			teleport.OnUse( Player.Instance );
			teleport.OnUse( Player.Instance );
			EngineHost.Frames( 40, 0.1f );

			Assert.Equal( Scenes.Location, SceneManager.GetActiveScene().name );
			Assert.False( SceneLoadManager.Instance.LevelLoading );
			Assert.Equal( Scenes.LocationEntryPosition, Player.Instance.transform.position );
			Assert.Equal( "food_bread", Assert.Single( Object.FindObjectsOfType<PickUpItem>() ).Item.Name );
			Assert.Equal( "Game Saved", Toast );
			Assert.Equal( 0, ApplicationManager.CurrentSaveIndex );
			PlayerSaveManager.Reload();
			var place = PlayerSaveManager.LoadSave<Transfer>( "playerLocation" );
			Assert.Equal( Scenes.Location, place.Scene.SceneName );
			Assert.Equal( Scenes.LocationEntryPosition, place.Position );

			Player.Instance.transform.position = new Vector3( 50f, 1f, 70f );
			DieAndRestart();
			Assert.Equal( Scenes.LocationEntryPosition, Player.Instance.transform.position );
			Assert.Equal( "water_bottle", Assert.Single( Inventory.Instance.Items ).Name );
		}

		// The global-map walker reaches an open entry point, Go in the transfer dialogue uses its teleport.
		[Fact]
		public void GlobalMapEntryPointGoTravelsThroughItsTeleport()
		{
			Game.NewGame();
			var dialogue = Make( "Transfer Dialogue", typeof( RectTransform ), typeof( CanvasGroup ), typeof( GlobalMapTransferDialogue ) ).GetComponent<GlobalMapTransferDialogue>();
			var point = Make( "Location Entry", typeof( BoxCollider ), typeof( Teleport ), typeof( GlobalMapEntryPoint ) );
			Set( point.GetComponent<Teleport>(), "transfer", new Transfer( new SceneReference( "Assets/Scenes/" + Scenes.Location + ".unity" ), Scenes.LocationEntry ) );
			var walker = Make( "Walker", typeof( CapsuleCollider ), typeof( NavMeshAgent ), typeof( Animator ), typeof( GlobalMapCharacter ) );
			EngineHost.Frames( 2 );

			point.SendMessage( "OnTriggerEnter", walker.GetComponent<Collider>() );
			Assert.Equal( 1f, dialogue.CanvasGroup.alpha );
			((Button)typeof( GlobalMapTransferDialogue ).GetField( "goButton", Fields ).GetValue( dialogue )).onClick.Invoke();
			EngineHost.Frames( 40, 1f / 60f );

			Assert.Equal( Scenes.Location, SceneManager.GetActiveScene().name );
			Assert.Equal( Scenes.LocationEntryPosition, Player.Instance.transform.position );
		}

		// While playing slot 2: the level is reloaded from its default transfer, its pick-ups recreated from slot 2, listeners reloaded.
		[Fact]
		public void ReloadLevelRecreatesTheSceneAndItsPickUps()
		{
			Game.NewGame();
			ApplicationManager.CurrentSaveIndex = 2;
			var pick = PickUpManager.Instance.GetPickUp( Catalogue( "food_bread" ) );
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 2 );
			Object.Destroy( pick.gameObject );
			var reloaded = 0;
			EventManager.Instance.OnLevelReloadEnd += () => reloaded++;

			ApplicationManager.Instance.ReloadLevel();
			EngineHost.Frames( 10 );

			Assert.Equal( 1, reloaded );
			Assert.Equal( Scenes.Level, SceneManager.GetActiveScene().name );
			Assert.Equal( "food_bread", Assert.Single( Object.FindObjectsOfType<PickUpItem>() ).Item.Name );
		}

		// The objects a level holds with per-object saves: a crate keeping its place and states, a box counting its opens.
		static GameObject MakeSavedObjects( List<string> loaded )
		{
			var crate = Make( "Crate", typeof( SaveKey ), typeof( PositionSaver ), typeof( StateSaver ) );
			var events = new List<StateSaverLoadingEvent>();
			foreach ( var state in new[] { "open", "lit" } ) {
				var e = new StateSaverLoadingEvent();
				Set( e, "stateName", state );
				Set( e, "onStateLoaded", new UnityEngine.Events.UnityEvent() );
				e.OnStateLoaded.AddListener( () => loaded.Add( state ) );
				events.Add( e );
			}
			Set( crate.GetComponent<StateSaver>(), "events", events );
			var well = new GameObject( "Well" );
			well.SetActive( false );
			well.AddComponent<BoxCollider>();
			Set( well.AddComponent<Box>(), "m_name", Text( "Well" ) );
			Set( well.AddComponent<InteractionSaver>(), "id", "well" );
			well.SetActive( true );
			return crate;
		}

		// Per-object saves: place, states and interaction counts are saved with the game and come back with the level.
		[Fact]
		public void PerObjectSavesComeBackWithTheLevel()
		{
			Game.NewGame();
			var loaded = new List<string>();
			var crate = MakeSavedObjects( loaded );
			EngineHost.Frames( 3 );
			crate.transform.position = new Vector3( 1f, 2f, 3f );
			var states = crate.GetComponent<StateSaver>();
			states.AddState( "open" );
			states.AddState( "open" );
			states.AddState( "lit" );
			states.RemoveState( "lit" );
			var well = Object.FindObjectOfType<Box>();
			well.OnStartInteraction.Invoke();
			well.OnStartInteraction.Invoke();
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 2 );
			crate.transform.position = Vector3.zero;
			well.OnStartInteraction.Invoke();

			EventManager.Instance.RestartGame();
			EngineHost.Frames( 20 );
			Assert.Equal( 2, InteractionSaver.GetInteractionsCount( "well" ) );
			crate = MakeSavedObjects( loaded );
			EngineHost.Frames( 3 );

			Assert.Equal( new Vector3( 1f, 2f, 3f ), crate.transform.position );
			Assert.Equal( new[] { "open" }, loaded );
			Assert.Equal( 2, InteractionSaver.GetInteractionsCount( "well" ) );
			var check = ScriptableObject.CreateInstance<CheckInteraction>();
			Set( check, "interactionKey", "well" );
			Set( check, "count", 2 );
			Set( check, "compareType", CheckInteraction.CompareType.Equal );
			Assert.True( check.IsSatisfied );
			Set( check, "compareType", CheckInteraction.CompareType.Greater );
			Assert.False( check.IsSatisfied );
		}

		// The time of day is saved with the game and restored when the resume button reloads the level.
		[Fact]
		public void TimeOfDayIsSavedAndRestored()
		{
			Game.NewGame();
			var clock = TimeCounter.Instance;
			Assert.InRange( clock.HoursSinceStart, 9.5, 10.0 );
			clock.AddTimeAmount( 10 * TimeCounter.SecondsInHour );
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 2 );
			clock.AddTimeAmount( 24 * TimeCounter.SecondsInHour );

			Make( "Resume Game", typeof( Image ), typeof( Button ), typeof( ResumeGameButton ) ).GetComponent<Button>().onClick.Invoke();
			EngineHost.Frames( 20 );

			Assert.InRange( TimeCounter.Instance.HoursSinceStart, 19.5, 20.5 );
		}

		// The item database at the next level boot: a new bundle replaces data.db and updates every slot's catalogue rows
		// (slot 2 here), keeping its saved boxes.
		[Fact]
		public void ANewBundleUpdatesTheSlotCatalogueAndKeepsItsSaves()
		{
			var root = Game.NewGame();
			ApplicationManager.CurrentSaveIndex = 2;
			var box = MakeBox( 900 );
			EngineHost.Frames( 3 );
			box.AddItem( Catalogue( "drug_medkit" ) );
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 2 );
			var sql = Path.Combine( root, "Data.sql" );
			File.WriteAllText( sql, File.ReadAllText( Path.Combine( Host.AssetsPath, "StreamingAssets", "Data.sql" ) )
				.Replace( "'drug_medkit', 'drug_medkit_desc', 0.2, 80,", "'drug_medkit', 'drug_medkit_desc', 0.2, 95," ) );
			DatabaseBundle.Build( sql, Path.Combine( root, "app", "assets", "Data.db" ) );

			LoadFromTheMainMenu( 2 );

			Assert.True( ItemDatabase.Instance.Ready );
			Assert.Equal( 95f, Catalogue( "drug_medkit" ).Price );
			var kept = Assert.Single( SQLite.Instance.GetItems( 900 ) );
			Assert.Equal( "drug_medkit", kept.Name );
			Assert.Equal( 95f, kept.Price );
		}

		// Without a bundled database the slots stay unmade, but the database still reports ready.
		[Fact]
		public void WithoutABundleTheDatabaseStillGetsReady()
		{
			var root = Game.Start();
			File.Delete( Path.Combine( root, "app", "assets", "Data.db" ) );
			Host.Click( Scenes.NewGameButton );
			EngineHost.Frames( 30 );
			Assert.True( ItemDatabase.Instance.Ready );
			Assert.False( File.Exists( Path.Combine( root, "persistent", "autosave", "autosave.db" ) ) );
		}

		// DataPrefs writes Unity vectors and rotations through its surrogates and reads them back; no file reads as default.
		[Fact]
		public void DataPrefsRoundTripsUnityValues()
		{
			var root = Game.Start();
			var path = Path.Combine( root, "pose.dat" );
			DataPrefs.SaveWithUnityData( path, new object[] { new Vector2( 1f, 2f ), new Vector3( 3f, 4f, 5f ), new Quaternion( 0f, 0.6f, 0f, 0.8f ) } );
			var back = DataPrefs.LoadWithUnityData<object[]>( path );
			Assert.Equal( new Vector2( 1f, 2f ), back[0] );
			Assert.Equal( new Vector3( 3f, 4f, 5f ), back[1] );
			Assert.Equal( new Quaternion( 0f, 0.6f, 0f, 0.8f ), back[2] );
			Assert.Null( DataPrefs.LoadWithUnityData<object[]>( path + ".none" ) );
		}
	}
}
