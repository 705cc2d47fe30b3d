using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Collectibles;
using Decorations;
using Interactables;
using MiniGames;
using Sensors;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;
using static Tests.Inspector;

namespace Tests
{
	// World objects, sounds and the scene's small helpers: made as the scene holds them, started where the
	// player or the engine starts them.
	public class WorldTests
	{
		static T Make<T>( string name, Transform parent = null, params System.Type[] before ) where T : Component
		{
			var go = new GameObject( name );
			if ( parent != null )
				go.transform.SetParent( parent, false );
			foreach ( var type in before )
				go.AddComponent( type );
			return go.AddComponent<T>();
		}

		// The developer controller: Space frees the mouse, then a click on an interactable object starts its interaction.
		[Fact]
		public void TheDeveloperControllerClicksAnInteractableOnlyOnceSpaceFreesTheMouse()
		{
			Game.Start();
			var character = Make<Character>( "Character", null, typeof( CharacterController ) );
			var view = Make<Camera>( "View", character.transform );
			view.gameObject.tag = "MainCamera";
			Set( character, "viewCamera", view );
			var note = Make<Interactables.InteractableObject>( "Note", null, typeof( BoxCollider ) );
			note.transform.position = new Vector3( 0f, 0f, 5f );
			note.transform.localScale = new Vector3( 50f, 500f, 1f );
			int used = 0;
			note.OnInteraction.AddListener( () => used++ );
			var centre = new Vector3( Screen.width / 2f, Screen.height / 2f, 0f );

			Input.HostMouseDown( 0, centre );
			EngineHost.Frames( 2 );
			Assert.Equal( 0, used );

			Input.HostKeyDown( KeyCode.Space );
			EngineHost.Frame();
			Input.HostMouseDown( 0, centre );
			EngineHost.Frames( 2 );
			Assert.Equal( 1, used );
		}

		static AudioClip Clip( string name, float seconds = 0.5f )
		{
			return AudioClip.Create( name, (int)( seconds * 8000 ), 1, 8000, false );
		}

		static int Playing( Component root )
		{
			return root.GetComponentsInChildren<AudioSource>().Count( s => s.isPlaying );
		}

		[Fact]
		public void ADoorSwingsAboutItsPivotWithASoundAndRefusesUseWhileMoving()
		{
			Game.Start();
			var door = Make<Door>( "Door" );
			door.pivot = new Vector3( 1f, 0f, 0f );
			Set( door, "moveSpeed", 90f );
			Set( door, "sound", new[] { Clip( "creak" ) } );
			Set( door, "state", 1 );
			EngineHost.Frame();

			door.OnUse( null );
			EngineHost.Frames( 15 );
			Assert.True( door.AudioSource.isPlaying );
			Assert.False( door.CanInteract( null ) );
			door.OnUse( null );
			EngineHost.Frames( 30 );
			Assert.True( door.CanInteract( null ) );
			Assert.Equal( 90f, door.transform.eulerAngles.y, 2 );
			Assert.Equal( 1f, door.transform.position.x, 3 );
			Assert.Equal( 1f, door.transform.position.z, 3 );

			door.OnUse( null );
			EngineHost.Frames( 45 );
			Assert.True( door.transform.position.magnitude < 1e-3f );
		}

		// A note read through an interaction: the language's texts, an overlay with input frozen and the UI
		// material, back into the world on Hide.
		[Fact]
		public void ACollectibleNoteShowsItsTextsAsAnOverlayAndGoesBackOnHide()
		{
			Game.Start();
			var holder = Make<CollectibleMaterialSwitcher>( "Note" );
			holder.transform.position = new Vector3( 3f, 1f, 2f );
			var note = Make<Collectible>( "Text", holder.transform, typeof( RectTransform ), typeof( Canvas ) );
			note.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
			var texts = new List<Text> { Make<Text>( "Title", note.transform ), Make<Text>( "Body", note.transform ) };
			Set( note, "texts", texts );
			Set( note, "textFile", Resources.Load<TextAsset>( "Collectibles/Note" ) );
			var image = Make<Image>( "Paper", note.transform );
			Material world = new Material( Shader.Find( "Standard" ) ), ui = new Material( Shader.Find( "UI/Default" ) );
			Set( holder, "worldMaterial", world );
			Set( holder, "uiMaterial", ui );
			Set( holder, "images", new List<Image> { image } );
			holder.enabled = false;
			holder.enabled = true;
			var reader = Make<InteractableObject>( "Reader" );
			reader.OnInteraction.AddListener( note.Show );
			EngineHost.Frame();
			Assert.Equal( "A note", texts[0].text );

			reader.OnUse( null );
			Assert.True( EventManager.Instance.IsInputFreezed );
			Assert.Null( note.transform.parent );
			Assert.Equal( RenderMode.ScreenSpaceOverlay, note.GetComponent<Canvas>().renderMode );
			Assert.Same( ui, image.material );
			try {
				Localization.LocalizationManager.CurrentLanguage = SystemLanguage.Russian;
				Assert.Equal( "Записка", texts[0].text );
			} finally {
				Localization.LocalizationManager.CurrentLanguage = SystemLanguage.English;
			}

			note.Hide();
			Assert.False( EventManager.Instance.IsInputFreezed );
			Assert.Same( holder.transform, note.transform.parent );
			Assert.Equal( new Vector3( 3f, 1f, 2f ), note.transform.position );
			Assert.Equal( RenderMode.WorldSpace, note.GetComponent<Canvas>().renderMode );
			Assert.Same( world, image.material );
		}

		// The mine: a world object starting the shipped mini-game, its outcomes heard by the scene.
		static MiniGameController Mine( List<string> outcomes )
		{
			var controller = Make<MiniGameController>( "Mine" );
			Set( controller, "miniGamePrefab", Resources.Load<GameObject>( "UI/MineMiniGame" ) );
			foreach ( var outcome in new[] { "onSuccess", "onFailure", "onCancel" } ) {
				var e = new UnityEngine.Events.UnityEvent();
				e.AddListener( () => outcomes.Add( outcome ) );
				Set( controller, outcome, e );
			}
			return controller;
		}

		// Failure: the timer runs out. Success: the knob dragged off the pad and held there fills the progress
		// while the arrow spins by. Cancel: the controller ends it. Each gives the HUD and the input back.
		[Theory]
		[InlineData( 0f, "onFailure", 1000 )]
		[InlineData( 50f, "onSuccess", 900 )]
		[InlineData( 50f, "onCancel", 2 )]
		public void TheMineMiniGameEndsInSuccessFailureOrCancel( float knob, string outcome, int frames )
		{
			Game.NewGame();
			var outcomes = new List<string>();
			var controller = Mine( outcomes );
			controller.StartGame();
			var game = Object.FindObjectsOfType<MineMiniGame>().Single( g => g.name.EndsWith( "(Clone)" ) );
			EngineHost.Frame();
			Assert.True( EventManager.Instance.IsInputFreezed );
			Assert.False( UIManager.Instance.IsVisible );
			( (RectTransform)game.transform.Find( "Pad/Knob" ) ).anchoredPosition = new Vector2( 0f, knob );
			if ( outcome == "onCancel" )
				controller.CancelGame();
			EngineHost.Frames( frames );

			Assert.Equal( new[] { outcome }, outcomes );
			Assert.True( game == null );
			Assert.False( EventManager.Instance.IsInputFreezed );
			Assert.True( UIManager.Instance.IsVisible );
		}

		[Fact]
		public void TheScrewdriverHeadStretchesToWhereItIsDragged()
		{
			Game.Start();
			var driver = Make<MiniGame.Srewdriver>( "Screwdriver", null, typeof( RectTransform ) );
			( (RectTransform)driver.transform ).sizeDelta = new Vector2( 20f, 5f );
			var head = Make<RectTransform>( "Head" );
			Set( driver, "head", head );
			EngineHost.Frame();
			driver.transform.position = new Vector3( 30f, 40f, 0f );
			EngineHost.Frame();

			Assert.Equal( 50f, head.rect.width, 3 );
			Assert.Equal( 4f, ( (RectTransform)driver.transform ).sizeDelta.x, 3 );
		}

		// The teleporting enemy sees the player, and after teleportTime stands teleportDistance behind him
		// facing him; destroyed, it stops.
		[Fact]
		public void TheTeleporterAppearsBehindWhatItSeesUntilDestroyed()
		{
			Game.Start();
			var enemy = new GameObject( "Teleporter" );
			enemy.AddComponent<NavMeshAgent>();
			var destructable = enemy.AddComponent<Destructable>();
			Make<VisualSensor>( "Eyes", enemy.transform );
			var teleporter = enemy.AddComponent<Teleporter>();
			var ends = 0;
			( (UnityEngine.Events.UnityEvent)typeof( Teleporter ).GetField( "onTeleportEnd", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( teleporter ) ).AddListener( () => ends++ );
			var target = Make<VisualSensorDataProvider>( "Player" );
			target.transform.position = new Vector3( 0f, 0f, 10f );
			EngineHost.Frames( 100 );

			Assert.Equal( 1, ends );
			Assert.Equal( new Vector3( 0f, 0f, 8f ), enemy.transform.position );
			Assert.Equal( 0f, enemy.transform.eulerAngles.y, 2 );

			destructable.GetDamage( 150f, Vector3.zero, null );
			Assert.False( teleporter.enabled );
		}

		// With its chance, a spawner makes one of its sets' objects at its own pose when it is enabled.
		[Theory]
		[InlineData( 1f, 2 )]
		[InlineData( 0f, 0 )]
		public void ASpawnerMakesARandomSetsObjectsAtItsPose( float chance, int made )
		{
			Game.Start();
			var crate = new GameObject( "Crate" );
			var barrel = new GameObject( "Barrel" );
			var set = new SpawnerSet();
			Set( set, "objectsToSpawn", new List<SpawnObject> { Spawn( crate ), null, Spawn( barrel ) } );
			var spawner = Make<Spawner>( "Spawner" );
			spawner.gameObject.SetActive( false );
			spawner.transform.position = new Vector3( 4f, 0f, 4f );
			Set( spawner, "sets", new List<SpawnerSet> { set } );
			Set( spawner, "spawnChance", chance );
			spawner.gameObject.SetActive( true );

			var copies = Object.FindObjectsOfType<Transform>().Where( t => t.name.EndsWith( "(Clone)" ) ).ToList();
			Assert.Equal( made, copies.Count );
			Assert.All( copies, c => Assert.Equal( new Vector3( 4f, 0f, 4f ), c.position ) );
		}

		static SpawnObject Spawn( GameObject go )
		{
			var spawn = new SpawnObject();
			Set( spawn, "objectToSpawn", go );
			return spawn;
		}

		// The audio manager plays the clips shipped under Resources/Sounds by name, falls back to the
		// default item clip and stays silent while muted.
		[Fact]
		public void TheAudioManagerPlaysClipsByNameUnlessMuted()
		{
			Game.Start();
			var audio = Make<AudioManager>( "Audio Manager" );

			audio.PlaySound( audio.transform, "pickUpItem" );
			Assert.True( audio.isPlaying( "pickUpItem" ) );
			Assert.Equal( "useItem", audio.GetClipName( "FoodItem" ) );
			EngineHost.Frames( 10 );
			Assert.False( audio.isPlaying( "pickUpItem" ) );

			audio.MuteSound( true );
			audio.PlaySound( "dropItem" );
			Assert.False( audio.isPlaying( "dropItem" ) );
		}

		// A pooled player grows its pool when every source is busy; the id player adds the entry's delay;
		// the animator's sound behaviour plays once per loop past its normalised delay.
		[Fact]
		public void PooledPlayersPlayAnimationEventsAndIdsWithTheirDelays()
		{
			Game.Start();
			var animator = Make<Animator>( "Character" );
			var player = animator.gameObject.AddComponent<PooledIDSoundPlayer>();
			var pair = new SoundIDPair();
			Set( pair, "id", "step" );
			Set( pair, "delayChange", 0.5f );
			Set( pair, "clip", Clip( "step", 2f ) );
			Set( player, "sounds", new List<SoundIDPair> { pair } );
			for ( int i = 0; i < 6; i++ )
				player.OnSoundEvent( new AnimationEvent { objectReferenceParameter = Clip( "hit" ), floatParameter = 1f } );
			EngineHost.Frame();
			Assert.Equal( 6, Playing( player ) );
			Assert.Equal( 10, player.GetComponentsInChildren<AudioSource>().Length );
			EngineHost.Frames( 20 );

			var step = ScriptableObject.CreateInstance<AnimatorIDSoundPlayer>();
			Set( step, "id", "step" );
			animator.AddBehaviour( step );
			animator.SetCurrentState( "Walk", null, 0.05f, true );
			step.OnStateEnter( animator, animator.GetCurrentAnimatorStateInfo( 0 ), 0 );
			foreach ( var t in new[] { 0.05f, 0.2f, 0.6f, 1.3f } ) {
				animator.SetCurrentState( "Walk", null, t, true );
				step.OnStateUpdate( animator, animator.GetCurrentAnimatorStateInfo( 0 ), 0 );
			}
			player.PlaySound( "unknown", 0f, 1f );
			EngineHost.Frames( 12 );
			Assert.Equal( 0, Playing( player ) );
			EngineHost.Frames( 6 );
			Assert.Equal( 2, Playing( player ) );
		}

		// The radio's playlist runs on in order after each track ends; Next plays the switch sound first.
		[Fact]
		public void TheSoundPlayerRunsThroughItsPlaylist()
		{
			Game.Start();
			var radio = Make<SoundPlayer>( "Radio" );
			var tracks = new List<AudioClip> { Clip( "one" ), Clip( "two" ), Clip( "three" ) };
			Set( radio, "playlist", tracks );
			Set( radio, "randomOrder", false );
			Set( radio, "switchSound", Clip( "click", 0.1f ) );
			radio.Play();
			Assert.Same( tracks[0], radio.Source.clip );
			EngineHost.Frames( 20 );
			Assert.Same( tracks[1], radio.Source.clip );
			Assert.True( radio.Source.isPlaying );

			radio.Next();
			Assert.Equal( "click", radio.Source.clip.name );
			EngineHost.Frames( 6 );
			Assert.Same( tracks[2], radio.Source.clip );
			radio.Stop();
			Assert.False( radio.Source.isPlaying );
		}

		// Ambient sound plays a random child source every 2-10 s while the player is inside its trigger.
		[Fact]
		public void EnviromentSoundPlaysItsSourcesOnlyWhileThePlayerIsInside()
		{
			Game.Start();
			var zone = Make<EnviromentSound>( "Birds", null, typeof( BoxCollider ) );
			var bird = Make<AudioSource>( "Bird", zone.transform );
			bird.clip = Clip( "tweet", 0.1f );
			bird.playOnAwake = false;
			EngineHost.Frame();
			zone.OnTriggerEnter( null );
			Assert.True( PlayedWithin( bird, 330 ) );

			zone.OnTriggerExit( null );
			EngineHost.Frames( 5 );
			Assert.False( PlayedWithin( bird, 330 ) );
		}

		static bool PlayedWithin( AudioSource source, int frames )
		{
			for ( int i = 0; i < frames; i++ ) {
				if ( source.isPlaying )
					return true;
				EngineHost.Frame();
			}
			return false;
		}

		// A contusion moves the mixer to the contused snapshot and back to the default after its time;
		// the global map mutes it.
		[Fact]
		public void TheMixerControllerSwitchesSnapshots()
		{
			Game.Start();
			var mixer = new AudioMixer();
			var snapshots = new[] { "defaultSnapshot", "contusedSnapshot", "mutedSnapshot" }.ToDictionary( n => n, n => new AudioMixerSnapshot( mixer ) );
			var controller = Make<AudioMixedController>( "Mixer" );
			foreach ( var s in snapshots )
				Set( controller, s.Key, s.Value );
			EngineHost.Frame();

			controller.OnContusion();
			Assert.Same( snapshots["contusedSnapshot"], mixer.currentSnapshot );
			EngineHost.Frames( 70 );
			Assert.Same( snapshots["defaultSnapshot"], mixer.currentSnapshot );
			EventManager.Instance.OnEnterToGlobalMap();
			Assert.Same( snapshots["mutedSnapshot"], mixer.currentSnapshot );
		}

		// The minigun's barrels spin up while active, slow down while the reload state locks them, and their
		// sound follows the speed.
		[Fact]
		public void TheBarrelsSpinUpUnlessReloading()
		{
			Game.Start();
			var barrels = Make<Barrels>( "Barrels", null, typeof( AudioSource ) );
			Set( barrels, "acceleration", 600f );
			Set( barrels, "dumping", 1f );
			Set( barrels, "pitchOverSpeed", AnimationCurve.Linear( 0f, 0.5f, 1f, 1f ) );
			Set( barrels, "volumeOverSpeed", AnimationCurve.Linear( 0f, 0f, 1f, 1f ) );
			barrels.IsActive = true;
			EngineHost.Frames( 30 );
			Assert.True( barrels.IsReady );
			Assert.Equal( 1f, barrels.Source.volume );

			EventManager.Instance.EnterReloadState( default( AnimatorStateInfo ) );
			var speed = barrels.Speed;
			EngineHost.Frames( 30 );
			Assert.True( barrels.Speed < speed / 2f );
			EventManager.Instance.ExitReloadState();
			EngineHost.Frames( 30 );
			Assert.True( barrels.IsReady );
		}

		// A dropped launcher shows its rocket only while it is loaded.
		[Theory]
		[InlineData( 1, true )]
		[InlineData( 0, false )]
		public void TheLauncherPickUpShowsItsRocketWhenLoaded( int rounds, bool shown )
		{
			Game.NewGame();
			var weapon = (WeaponItem)SQLite.Instance.GetAllItems().Find( x => x.Name == "rpg" );
			weapon.Ammo.Count = rounds;
			var pickup = PickUpManager.Instance.GetPickUp( weapon );
			EngineHost.Frame();

			Assert.Equal( shown, pickup.transform.Find( "Rocket" ).gameObject.activeSelf );
		}

		// The scene's helpers: a link opened after its delay, a screenshot of the asked size, movers turning
		// (the gear in real time), a looped effect stopped after its duration and a hider destroying its object.
		[Fact]
		public void TheSmallHelpersDoTheirPartOverTime()
		{
			Game.Start();
			var link = Make<URLOpener>( "Link" );
			link.OpenURL( "https://example.org/" );
			var camera = Make<ScreenshotCamera>( "Screenshot Camera", null, typeof( Camera ) );
			var shot = camera.TakeScreenshot( 64, 32 );
			Assert.Equal( new[] { 64, 32 }, new[] { shot.width, shot.height } );
			Assert.False( camera.gameObject.activeSelf );
			var fan = Make<fanRotate>( "Fan" );
			fan.rotationSpeed = new Vector3( 0f, 90f, 0f );
			var gear = Make<Gear>( "Gear" );
			Set( gear, "speed", 30f );
			var effect = Make<CFX_AutoStopLoopedEffect>( "Smoke" );
			effect.effectDuration = 0.5f;
			effect.enabled = false;
			effect.enabled = true;
			effect.GetComponent<ParticleSystem>().Play();
			var hider = Make<DelayedHider>( "Hint" );
			Set( hider, "delay", 0.5f );
			var background = Make<BackgroundUpdater>( "Background", null, typeof( Image ) );
			EngineHost.Frame();
			Assert.Null( EngineHost.LastOpenedURL );
			Time.timeScale = 0f;
			EngineHost.Frames( 30 );
			Time.timeScale = 1f;
			background.Show();
			Assert.Equal( 1f, background.GetComponent<Image>().color.a );
			background.Hide();
			EngineHost.Frames( 30 );

			Assert.Equal( "https://example.org/", EngineHost.LastOpenedURL );
			Assert.Equal( 93f, fan.transform.eulerAngles.y, 0 );
			Assert.Equal( 61f, gear.transform.eulerAngles.z, 0 );
			Assert.False( effect.GetComponent<ParticleSystem>().isPlaying );
			Assert.True( hider == null );
			Assert.True( background.GetComponent<Image>().color.a < 0.05f );
		}
	}
}
