/*
 * Tests for the global map, the clock and sky, and terrain streaming, each building the scene
 * objects it needs from bare GameObjects after Game.NewGame. GlobalMap makes a clock, an event
 * system, a walking map character and a ground box; EntryPoint adds a trigger leading to the
 * village scene, and Dialogue adds the pop-up that asks before travelling. The village path joined
 * with the gate name is the save key under which an entry point's open and visibility states are
 * kept. Fields are filled through UiScene.Set and JsonUtility, and engine frames are advanced by
 * hand so each step's result can be checked.
 */
using System.Collections.Generic;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class MapTests
	{
		internal const string VillagePath = "Assets/Scenes/" + Scenes.Location + ".unity";
		/// <summary>
		/// The transfer built by EntryPoint targets this gate in the village scene.
		/// </summary>
		internal const string Gate = Scenes.LocationEntry;

		// The global map's objects: the clock, an event system, the map character (agent, animator, night light)
		// and the ground it walks on (layer 8).
		static GlobalMapCharacter GlobalMap()
		{
			UiScene.Clock();
			new GameObject( "EventSystem" ).AddComponent<EventSystem>();
			var character = UiScene.Add<GlobalMapCharacter>( null, "Map Character", typeof( NavMeshAgent ), typeof( CapsuleCollider ) );
			// Layer 8 as a mask is 1 << 8 = 256, matching only the layer the ground is put on
			// below.
			UiScene.Set( character, "mask", (LayerMask)( 1 << 8 ) );
			Wiring.Create( "Model", character.transform, typeof( Animator ) );
			Wiring.Create( "Lantern", character.transform, typeof( Light ) );
			var ground = Wiring.Create( "Ground", null, typeof( BoxCollider ) );
			ground.layer = 8;
			// With Unity's default unit box the ground spans z 19.5 to 20.5; the click test
			// expects the destination at its near face, z 19.5.
			ground.transform.position = new Vector3( 0f, 1f, 20f );
			// The controller is added after the character and the ground, and two frames then pass
			// before the character is returned.
			new GameObject( "Global Map Controller" ).AddComponent<GlobalMapController>();
			EngineHost.Frames( 2 );
			return character;
		}

		internal static GlobalMapEntryPoint EntryPoint( Vector3 position, bool openByDefault = true )
		{
			var entry = new GameObject( "Village Entry" );
			entry.transform.position = position;
			// A trigger collider, so the map character entering it raises OnTriggerEnter.
			entry.AddComponent<BoxCollider>().isTrigger = true;
			var teleport = entry.AddComponent<Teleport>();
			UiScene.Set( teleport, "transfer", new Transfer( new SceneReference( VillagePath ), Gate ) );
			var point = entry.AddComponent<GlobalMapEntryPoint>();
			UiScene.Set( point, "description", UiScene.Text( "An old village" ) );
			UiScene.Set( point, "pointName", UiScene.Text( "Village" ) );
			// The default counts only while nothing is saved: the cancel test closes a point built
			// with true through a saved false.
			UiScene.Set( point, "isOpenByDefault", openByDefault );
			return point;
		}

		static GlobalMapTransferDialogue Dialogue()
		{
			// The dialogue hangs under the UI manager, and its CanvasGroup alpha shows whether it
			// is up.
			return UiScene.Add<GlobalMapTransferDialogue>( UIManager.Instance.transform, "Transfer Dialogue", typeof( CanvasGroup ) );
		}

		[Fact]
		public void EnteringAndLeavingTheGlobalMapSwitchesItsObjects()
		{
			Game.NewGame();
			var lamp = new GameObject( "Lamp" ).AddComponent<Light>();
			UiScene.Add<GlobalMapBehaviourDisabler>( null, "Behaviour Disabler" ).GetType();
			UiScene.Set( Object.FindObjectOfType<GlobalMapBehaviourDisabler>(), "behaviours", new List<Behaviour> { lamp } );
			var hudOnly = UiScene.Add<GlobalMapGameObjectDisabler>( null, "Hud Only" ).gameObject;
			int enters = 0, exits = 0;
			EventManager.Instance.OnEnterToGlobalMap += () => enters++;
			EventManager.Instance.OnExitFromGlobalMap += () => exits++;

			var controller = new GameObject( "Global Map Controller" ).AddComponent<GlobalMapController>();
			var gps = UiScene.Add<GPSPalmtopButton>( null, "GPS", typeof( Button ) );
			// One frame after the controller appears it has entered the map: one enter event, the
			// lamp off, the HUD-only object hidden and the GPS button not interactable.
			EngineHost.Frame();

			Assert.True( GlobalMapController.IsGlobalMapLevel );
			Assert.Equal( 1, enters );
			Assert.False( lamp.enabled );
			Assert.False( hudOnly.activeSelf );
			Assert.False( gps.GetComponent<Button>().interactable );

			// Disabling the controller leaves the map at once, firing one exit and restoring the
			// lamp and the object.
			controller.enabled = false;
			Assert.Equal( 1, exits );
			Assert.True( lamp.enabled );
			Assert.True( hudOnly.activeSelf );
		}

		[Fact]
		public void TheCharacterWalksWhereTheMapIsClickedAndItsLightsFollowTheNight()
		{
			Game.NewGame();
			var character = GlobalMap();
			var agent = character.GetComponent<NavMeshAgent>();
			var lantern = character.GetComponentInChildren<Light>();
			// During the day the lantern is off.
			Assert.False( lantern.enabled );

			// A click at the screen centre gives the agent a path to the ground's near face on the
			// centre line, x 0 and z 19.5.
			Input.HostMouseDown( 0, new Vector3( Screen.width / 2f, Screen.height / 2f, 0f ) );
			EngineHost.Frame();

			Assert.True( agent.hasPath );
			Assert.Equal( 19.5f, agent.destination.z, 2 );
			Assert.Equal( 0f, agent.destination.x, 2 );

			// Twelve hours move the 9.5-hour start to 21.5, night, and the lantern comes on.
			TimeCounter.Instance.AddTimeAmount( 12 * 3600 );
			EngineHost.Frame();
			Assert.True( lantern.enabled );
		}

		[Fact]
		public void AClickOnTheUiDoesNotMoveTheCharacter()
		{
			Game.NewGame();
			var character = GlobalMap();
			// Making the UI manager a raycast target puts the centre click on the UI, so the
			// character gets no path.
			EventSystem.current.RaycastTargets.Add( UIManager.Instance.gameObject );

			Input.HostMouseDown( 0, new Vector3( Screen.width / 2f, Screen.height / 2f, 0f ) );
			EngineHost.Frame();

			Assert.False( character.GetComponent<NavMeshAgent>().hasPath );
		}

		[Fact]
		public void ReachingAnOpenEntryPointAsksAndGoTravelsToTheLocation()
		{
			Game.NewGame();
			var character = GlobalMap();
			var dialogue = Dialogue();
			var entry = EntryPoint( new Vector3( 0f, 1f, 30f ) );
			EngineHost.Frames( 2 );
			Assert.True( entry.IsOpen );

			// Entering the trigger shows the dialogue, fills in the point's description and stops
			// the agent.
			entry.SendMessage( "OnTriggerEnter", character.GetComponent<Collider>() );

			Assert.Equal( 1f, dialogue.GetComponent<CanvasGroup>().alpha );
			Assert.Equal( "An old village", ( (Text)UiScene.Get( dialogue, "descriptionText" ) ).text );
			Assert.True( character.GetComponent<NavMeshAgent>().isStopped );

			// Go hides the dialogue; ninety frames let the village scene load and the player stand
			// at the entry position.
			Host.Click( "goButton" );
			Assert.Equal( 0f, dialogue.GetComponent<CanvasGroup>().alpha );
			EngineHost.Frames( 90 );

			Assert.Equal( Scenes.Location, SceneManager.GetActiveScene().name );
			Assert.Equal( Scenes.LocationEntryPosition, Player.Instance.transform.position );
		}

		[Fact]
		public void CancelResumesTheWalkAndAClosedEntryPointAsksNothing()
		{
			Game.NewGame();
			var character = GlobalMap();
			var dialogue = Dialogue();
			var entry = EntryPoint( new Vector3( 0f, 1f, 30f ) );
			EngineHost.Frames( 2 );
			entry.SendMessage( "OnTriggerEnter", character.GetComponent<Collider>() );

			// Cancel hides the dialogue and lets the agent move again without leaving the map
			// scene.
			Host.Click( "cancelButton" );
			Assert.Equal( 0f, dialogue.GetComponent<CanvasGroup>().alpha );
			Assert.False( character.GetComponent<NavMeshAgent>().isStopped );
			Assert.Equal( "TestLevel_GlobalMap", SceneManager.GetActiveScene().name );

			// A saved false under the village path and gate closes a point even when it is open by
			// default, and a closed point shows no dialogue.
			PlayerSaveManager.AddSave( VillagePath + Gate, false );
			var closed = EntryPoint( new Vector3( 0f, 1f, 40f ) );
			EngineHost.Frames( 2 );
			Assert.False( closed.IsOpen );
			closed.SendMessage( "OnTriggerEnter", character.GetComponent<Collider>() );
			Assert.Equal( 0f, dialogue.GetComponent<CanvasGroup>().alpha );
		}

		[Fact]
		public void AnOpenedLocationGetsAFastTravelButtonAndStaysVisibleAfterASave()
		{
			Game.NewGame();
			var character = GlobalMap();
			// The panel's buttons come from the FastLocationButton resource and are laid out in
			// its content panel.
			var panel = UiScene.Add<FastLocationButtonsPanel>( UIManager.Instance.transform, "Fast Travel", typeof( CanvasGroup ) );
			var content = (RectTransform)UiScene.Get( panel, "contentPanel" );
			content.gameObject.AddComponent<VerticalLayoutGroup>();
			UiScene.Set( panel, "buttonPrefab", Resources.Load<GameObject>( "UI/FastLocationButton" ) );
			var entry = EntryPoint( new Vector3( 0f, 1f, 30f ) );
			EngineHost.Frames( 2 );
			// An open point is not yet visible and has no button.
			Assert.False( entry.IsVisible );
			Assert.Equal( 0, content.childCount );

			// OpenLocation adds a button named after the point; clicking it sends the character to
			// the point at z 30.
			entry.OpenLocation();

			Assert.Equal( 1, content.childCount );
			Assert.Equal( "Village", content.GetComponentInChildren<Text>().text );
			content.GetComponentInChildren<Button>().onClick.Invoke();
			Assert.Equal( 30f, character.GetComponent<NavMeshAgent>().destination.z, 3 );

			// Saving stores the visibility as true under the save key with " visibility state"
			// appended.
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 30 );
			Assert.True( PlayerSaveManager.HasKey( VillagePath + Gate + " visibility state" ) );
			Assert.True( PlayerSaveManager.LoadSave<bool>( VillagePath + Gate + " visibility state" ) );
		}

		[Fact]
		public void TheClockAdvancesAndIsSavedAndRestored()
		{
			Game.NewGame();
			var clock = UiScene.Clock();
			EngineHost.Frames( 2 );
			// A fresh clock reads 9.5 hours, daytime.
			Assert.Equal( 9.5, clock.HoursSinceStart, 1 );
			Assert.False( clock.IsNight );

			// Thirty-six frames at 1f move it one hour, to 10.5.
			EngineHost.Frames( 36, 1f );
			Assert.Equal( 10.5, clock.HoursSinceStart, 1 );

			// Twelve hours and then five seconds back reach night; AddTimeAmount accepts a
			// negative amount.
			clock.AddTimeAmount( 12 * 3600 );
			clock.AddTimeAmount( -5 );
			Assert.True( clock.IsNight );
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 10 );
			var saved = clock.TimeSinceStart;

			// The range allows for the clock running on for up to 300 seconds during the sixty
			// restart frames.
			EventManager.Instance.RestartGame();
			EngineHost.Frames( 60 );
			Assert.InRange( TimeCounter.Instance.TimeSinceStart, saved, saved + 300 );
		}

		[Fact]
		public void TheSkyFollowsTheTimeOfDay()
		{
			Game.NewGame();
			var sky = new GameObject( "Sky" );
			var sun = Wiring.Create( "Sun", Wiring.Create( "Sun Pivot", sky.transform ).transform, typeof( Light ), typeof( LensFlare ) ).GetComponent<Light>();
			var clock = Wiring.Create( "Time Controller", null, typeof( TimeController ) ).GetComponent<TimeController>();
			// Each curve is a list of keys by hour: ambient, fog density and sun intensity have
			// keys at 0 and 12, the other curves a single key each.
			JsonUtility.FromJsonOverwrite( @"{
				""ambientColors"": { ""colors"": [ { ""time"": 0, ""color"": { ""r"": 0, ""g"": 0, ""b"": 0.2, ""a"": 1 } }, { ""time"": 12, ""color"": { ""r"": 1, ""g"": 1, ""b"": 1, ""a"": 1 } } ] },
				""fogColor"": { ""colors"": [ { ""time"": 0, ""color"": { ""r"": 0, ""g"": 0, ""b"": 0, ""a"": 1 } } ] },
				""fogDensity"": { ""values"": [ { ""time"": 12, ""value"": 0.01 }, { ""time"": 0, ""value"": 0.05 } ] },
				""fogStart"": { ""values"": [ { ""time"": 0, ""value"": 10 } ] },
				""fogEnd"": { ""values"": [ { ""time"": 0, ""value"": 300 } ] },
				""sunParameters"": {
					""sourceColor"": { ""colors"": [ { ""time"": 0, ""color"": { ""r"": 1, ""g"": 0.5, ""b"": 0, ""a"": 1 } } ] },
					""intensityOverTime"": { ""values"": [ { ""time"": 0, ""value"": 0 }, { ""time"": 12, ""value"": 1 } ] },
					""exposureOverTime"": { ""values"": [ { ""time"": 0, ""value"": 1 } ] } } }", clock );
			UiScene.Set( UiScene.Get( clock, "sunParameters" ), "sun", sun );
			// With timeSpeed 0 time changes only through AddTimeAmount, so each check sees a known
			// hour.
			UiScene.Set( clock, "timeSpeed", 0f );
			EngineHost.Frames( 2 );
			// After 2.5 hours the sun, ambient and fog match the 12-hour keys: full intensity,
			// white ambient, density 0.01; fog end is its single key, 300.
			clock.AddTimeAmount( 2.5 * 3600 );
			EngineHost.Frame();

			Assert.Equal( 1f, sun.intensity, 3 );
			Assert.True( sun.GetComponent<LensFlare>().enabled );
			Assert.Equal( new Color( 1f, 1f, 1f, 1f ), RenderSettings.ambientLight );
			Assert.Equal( 0.01f, RenderSettings.fogDensity, 4 );
			Assert.Equal( 300f, RenderSettings.fogEndDistance );

			var moon = Wiring.Create( "Moon", sky.transform, typeof( MeshRenderer ), typeof( MoonPhaseChanger ) );
			moon.transform.rotation = Quaternion.LookRotation( Vector3.down, Vector3.forward );
			// Three 1x1 textures serve as the moon's phases.
			var phases = new List<Texture2D> { new Texture2D( 1, 1 ), new Texture2D( 1, 1 ), new Texture2D( 1, 1 ) };
			UiScene.Set( moon.GetComponent<MoonPhaseChanger>(), "phases", phases );
			// Twelve more hours bring the 0-hour keys: no sun intensity, no flare, ambient blue
			// 0.2, sun size 0 on the skybox, and the first phase.
			clock.AddTimeAmount( 12 * 3600 );
			EngineHost.Frame();
			Assert.Same( phases[0], moon.GetComponent<MeshRenderer>().material.mainTexture );
			Assert.Equal( 0f, sun.intensity, 3 );
			Assert.False( sun.GetComponent<LensFlare>().enabled );
			Assert.Equal( 0.2f, RenderSettings.ambientLight.b, 3 );
			Assert.Equal( 0f, RenderSettings.skybox.GetFloat( "_SunSize" ) );

			// Fifteen days later the moon shows the second phase.
			clock.AddTimeAmount( 15 * 24 * 3600 );
			EngineHost.Frame();
			Assert.Same( phases[1], moon.GetComponent<MeshRenderer>().material.mainTexture );
		}
			[Fact]
		public void LeavingATerrainsBorderStreamsInItsNeighbour()
		{
			Game.NewGame();
			var tiles = new GameObject[2];
			for ( int i = 0; i < 2; i++ ) {
				// Two tile prefabs with indexes 0 and 1 form a world 2 wide and 1 high.
				tiles[i] = UiScene.Prefab( "Tile " + i, typeof( Terrain ), typeof( BoxCollider ), typeof( TerrainControllerData ) );
				UiScene.Set( tiles[i].GetComponent<TerrainControllerData>(), "index", i );
			}
			var rig = UiScene.Prefab( "Direction Rig", typeof( DirectionController ) );
			// The border names are the DirectionController's member names, each set to its border
			// object, and each border's controller gets the matching direction.
			var borders = new[] { "left", "rigt", "forward", "back", "leftSmall", "rightSmall", "forwardSmall", "backSmall" };
			var directions = new[] { DirectionEnter.Left, DirectionEnter.Right, DirectionEnter.Forward, DirectionEnter.Back,
				DirectionEnter.LeftSmall, DirectionEnter.RightSmall, DirectionEnter.ForwardSmall, DirectionEnter.BackSmall };
			for ( int i = 0; i < borders.Length; i++ ) {
				var border = Wiring.Create( borders[i], rig.transform, typeof( BoxCollider ), typeof( FPSCollisionController ) );
				border.GetComponent<BoxCollider>().isTrigger = true;
				UiScene.Set( border.GetComponent<FPSCollisionController>(), "direction", directions[i] );
				UiScene.Set( rig.GetComponent<DirectionController>(), borders[i], border );
			}
			var manager = new GameObject( "Terrain Manager" );
			// The manager stays inactive while its data and references are set, since Unity runs a
			// component's Awake and OnEnable only once its object is active.
			manager.SetActive( false );
			var terrains = manager.AddComponent<TerrainManager>();
			JsonUtility.FromJsonOverwrite( "{\"worldData\":{\"width\":2,\"height\":1},\"sectorData\":{\"size\":100,\"distance\":20,\"disableDistance\":10}}", terrains );
			UiScene.Set( terrains, "terrains", tiles );
			terrains.DirectionController = rig;
			manager.SetActive( true );
			EngineHost.Frame();

			// After one frame only one tile exists, with the direction rig's borders among its
			// children.
			var first = System.Linq.Enumerable.Single( Object.FindObjectsOfType<TerrainControllerData>() );
			var rightSmall = first.GetComponentInChildren<DirectionController>().transform.Find( "rightSmall" );
			Assert.Equal( 70f, rightSmall.localPosition.z );

			// The player is placed at (50, 1, 80) and leaves the rightSmall border, which sits at
			// z 70 in the tile.
			Player.Instance.transform.position = new Vector3( 50f, 1f, 80f );
			rightSmall.SendMessage( "OnTriggerExit", (Collider)Player.Instance.GetComponent<CharacterController>() );
			rightSmall.SendMessage( "OnTriggerExit", (Collider)Player.Instance.GetComponent<CharacterController>() );

			// Afterwards both tiles exist, and tile 1 has a direction rig of its own.
			var loaded = Object.FindObjectsOfType<TerrainControllerData>();
			Assert.Equal( 2, loaded.Length );
			Assert.Contains( loaded, t => t.GetIndex() == 1 && t.GetComponentInChildren<DirectionController>() != null );
		}
	}
}
