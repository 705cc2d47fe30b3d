/*
 * Tests of the HUD owned by UIManager in a booted level. HudTests reads private HUD fields through
 * UiScene.Get, presses named buttons with Host.Click and advances frames before checking time
 * scale, toasts, stored settings, camera field of view, touch look axes and quality handlers.
 * HudWeaponButtonTests reaches UIManager's "playerWeapon" part through Inspector.Get and presses
 * its buttons directly. It uses WeaponTests to wear pistols and to enter and leave weapon animator
 * states by hand, so button visibility can be checked at each step.
 */
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class HudTests
	{
		/// <summary>
		/// Reads a private field of the UIManager singleton by name.
		/// </summary>
		static object Hud( string field )
		{
			return UiScene.Get( UIManager.Instance, field );
		}

		[Fact]
		public void DamageUpdatesTheHpViewAndPointsTheArrowAtTheSource()
		{
			Game.NewGame();
			var source = new GameObject( "Shooter" ).transform;
			source.position = Player.Instance.transform.position + new Vector3( 10f, 0f, 0f );

			// 30 damage shows as "70%" and a fill of 0.7. The source sits 10 units along +x, so
			// the arrow turns 90 degrees, compared to one decimal place.
			Player.Instance.DamageHandler.Damage( new DamageInfo( 30f, source, DamageInfo.DamageType.Bullet ) );

			var hp = Hud( "hp" );
			Assert.Equal( "70%", ( (Text)UiScene.Get( hp, "hp" ) ).text );
			Assert.Equal( 0.7f, ( (Image)UiScene.Get( hp, "hp_slider" ) ).fillAmount, 3 );
			var arrow = (Transform)UiScene.Get( Hud( "damageView" ), "arrow" );
			Assert.Equal( 90f, Quaternion.Angle( Quaternion.identity, arrow.rotation ), 1 );
		}

		[Fact]
		public void ASaveShowsTheGameSavedToastAndTheLoadingSplashFollowsTheLoad()
		{
			Game.NewGame();
			// The splash root starts inactive in a running level.
			var splash = (RectTransform)UiScene.Get( Hud( "lvlSplashScreen" ), "root" );
			Assert.False( splash.gameObject.activeSelf );

			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 10 );
			Assert.Equal( "Game Saved", ( (Text)Hud( "fadeText" ) ).text );

			UIManager.Instance.ShowText( "Hello" );
			Assert.Equal( "Hello", ( (Text)Hud( "fadeText" ) ).text );

			bool shown = false;
			// The flag is or-ed, so a single loading event that finds the splash active is enough.
			SceneLoadManager.Instance.OnLevelLoading += on => shown |= on && splash.gameObject.activeSelf;
			EventManager.Instance.RestartGame();
			EngineHost.Frames( 60 );
			Assert.True( shown );
			// The restart builds a new HUD, so the splash is fetched again before checking it was
			// hidden after the load.
			splash = (RectTransform)UiScene.Get( Hud( "lvlSplashScreen" ), "root" );
			Assert.False( splash.gameObject.activeSelf );
		}

		[Fact]
		public void OptionsPauseTheGameAndCloseSavesTheSettings()
		{
			Game.NewGame();
			var options = (OptionsWindow)Hud( "options" );
			var gameUi = (GameUI)Hud( "mainUI" );

			// Opening options pauses with a time scale of 0 and switches the top bar. Closing
			// restores 1 and stores the "sensivity" setting.
			Host.Click( "openOptions" );
			Assert.Equal( 0f, Time.timeScale );
			Assert.True( options.isActive );
			Assert.Equal( GameUI.TopBarState.Options, gameUi.State );
			EngineHost.Frames( 5 );

			Host.Click( "closeOptions" );
			Assert.Equal( 1f, Time.timeScale );
			Assert.False( options.isActive );
			Assert.Equal( GameUI.TopBarState.Default, gameUi.State );
			Assert.True( PlayerSaveManager.HasSettings( "sensivity" ) );

			var help = (Text)Hud( "inputButtonsDescription" );
			// Each PingPongHelp call flips whether the help text is enabled.
			UIManager.Instance.PingPongHelp();
			Assert.True( help.enabled );
			UIManager.Instance.PingPongHelp();
			Assert.False( help.enabled );
		}

		// A level holding its options window shown: Start hides it and the player's stored settings stay.
		[Fact]
		public void OptionsShownInTheLevelAreHiddenAtStartKeepingTheStoredSettings()
		{
			// Only the main menu is loaded here, so the stored sensitivity exists before the level
			// boots. The builder hook then makes the options window look shown by setting its
			// alpha to 1.
			Game.Start();
			PlayerSaveManager.UpdateSettings( "sensivity", Vector2.one * 8f );
			EngineHost.SceneBuilder = name => {
				Scenes.Build( name );
				var shown = Object.FindObjectOfType<OptionsWindow>();
				if ( shown != null )
					shown.GetComponent<CanvasGroup>().alpha = 1f;
			};
			Host.Click( Scenes.NewGameButton );
			EngineHost.Frames( 60 );

			Assert.False( ( (OptionsWindow)Hud( "options" ) ).isActive );
			Assert.Equal( 8f, Player.Instance.MouseLookSensivity );
			Assert.Equal( Vector2.one * 8f, PlayerSaveManager.GetSettings<Vector2>( "sensivity" ) );
		}

		[Fact]
		public void OptionsStayShutWhileInputIsFrozenAndExitFromPauseRestoresTime()
		{
			Game.NewGame();
			// While input is frozen, the options button does nothing and time keeps running.
			EventManager.Instance.FreezeInput( true );
			Host.Click( "openOptions" );
			Assert.Equal( 1f, Time.timeScale );
			EventManager.Instance.FreezeInput( false );

			Host.Click( "openOptions" );
			Assert.Equal( 0f, Time.timeScale );
			// Leaving from the paused options must log no exception, restore time, return to the
			// main menu and remove the player.
			Assert.DoesNotContain( "Exception", DialogueTests.Logged( () => { Host.Click( "exitGame" ); EngineHost.Frames( 5 ); } ) );

			Assert.Equal( 1f, Time.timeScale );
			Assert.Equal( Scenes.MainMenu, SceneManager.GetActiveScene().name );
			Assert.Null( Object.FindObjectOfType<Player>() );
		}

		[Fact]
		public void EditedButtonPositionsAreSavedAndRestoredAtStart()
		{
			Game.NewGame();
			var gameUi = (GameUI)Hud( "mainUI" );
			// The Fire button replaces the HUD's button list, so it is the only button edited and
			// saved.
			var fire = Wiring.Create( "Fire", gameUi.transform, typeof( RectTransform ), typeof( Button ) ).GetComponent<RectTransform>();
			UiScene.Set( gameUi, "gameButton", new[] { fire } );

			Host.Click( "buttonsSettings" );
			Assert.Equal( GameUI.Mode.Edit, gameUi.EditMode );
			Assert.False( fire.GetComponent<Button>().interactable );
			fire.localPosition = new Vector3( 120f, -40f, 0f );
			Host.Click( "saveButtons" );
			Assert.Equal( GameUI.Mode.None, gameUi.EditMode );
			Assert.True( fire.GetComponent<Button>().interactable );

			// A second GameUI on an inactive object gets a Fire copy plus an extra Jump. On
			// activation the copy takes the saved position, the extra one stays at zero and the
			// save button stays hidden.
			var other = Wiring.Create( "HUD 2", null, typeof( RectTransform ) );
			var copy = Wiring.Create( "Fire", other.transform, typeof( RectTransform ) ).GetComponent<RectTransform>();
			var added = Wiring.Create( "Jump", other.transform, typeof( RectTransform ) ).GetComponent<RectTransform>();
			other.SetActive( false );
			var restored = other.AddComponent<GameUI>();
			Wiring.Wire( other );
			UiScene.Set( restored, "gameButton", new[] { copy, added } ); // a button more than was saved
			other.SetActive( true );
			EngineHost.Frame();

			Assert.Equal( new Vector3( 120f, -40f, 0f ), copy.localPosition );
			Assert.Equal( Vector3.zero, added.localPosition );
			Assert.False( restored.saveButtons.gameObject.activeSelf );
		}

		[Fact]
		public void BinocularsOpenZoomWithinTheirLimitsAndClose()
		{
			Game.NewGame();
			var binoculars = UIManager.Instance.Binoculars;
			var camera = Camera.main;

			// Opening the binoculars narrows the field of view to 30. Ten zoom-ins stop at 5, ten
			// zoom-outs return to 30, and closing restores 60.
			Host.Click( "binocularsButton" );
			EngineHost.Frames( 2 );
			Assert.True( binoculars.isActive );
			Assert.True( Player.Instance.FPPlayer.Binoculars.Active );
			Assert.Equal( 30f, camera.fieldOfView );

			for ( int i = 0; i < 10; i++ )
				Host.Click( "zoomIn" );
			EngineHost.Frames( 10 );
			Assert.Equal( 5f, camera.fieldOfView );
			for ( int i = 0; i < 10; i++ )
				Host.Click( "zoomOut" );
			EngineHost.Frames( 10 );
			Assert.Equal( 30f, camera.fieldOfView );

			Host.Click( "binocularsButton" );
			EngineHost.Frames( 2 );
			Assert.False( binoculars.isActive );
			Assert.False( Player.Instance.FPPlayer.Binoculars.Active );
			Assert.Equal( 60f, camera.fieldOfView );
		}

		[Fact]
		public void TheJumpButtonJumpsUnlessThePlayerIsStuck()
		{
			// A press and release counts one jump. While the controller is in the "Stuck" state, a
			// press adds none.
			Game.NewGame();
			var trigger = (EventTrigger)UiScene.Get( Hud( "jumpTrigger" ), "eventTrigger" );
			var jumps = 0;
			Player.Instance.FPPlayer.Jump.StartCallbacks += () => jumps++;

			trigger.OnPointerDown( new PointerEventData( EventSystem.current ) );
			trigger.OnPointerUp( new PointerEventData( EventSystem.current ) );
			Assert.Equal( 1, jumps );

			Player.Instance.FPController.SetState( "Stuck", true, false, false );
			trigger.OnPointerDown( new PointerEventData( EventSystem.current ) );
			Assert.Equal( 1, jumps );
		}
			/// <summary>
			/// A drag inside the look area gives a positive "Mouse X" and a negative "Mouse Y" from
			/// a delta of (80, -40). Freezing input zeroes the axes, and after the finger lifts
			/// they settle back to 0.
			/// </summary>
			[Fact]
		public void ADragOnTheLookAreaTurnsIntoTheLookAxesUntilInputIsFrozen()
		{
			Game.NewGame();
			var inside = (Vector2)Object.FindObjectOfType<RotationController>().transform.position;

			Input.HostTouches( new Touch { fingerId = 3, phase = TouchPhase.Began, position = inside } );
			EngineHost.Frame();
			Input.HostTouches( new Touch { fingerId = 3, phase = TouchPhase.Moved, position = inside, deltaPosition = new Vector2( 80f, -40f ) } );
			EngineHost.Frame();

			Assert.InRange( InputMobile.GetAxis( "Mouse X" ), 0.099f, 1f );
			Assert.InRange( InputMobile.GetAxis( "Mouse Y" ), -1f, -0.099f );

			EventManager.Instance.FreezeInput( true );
			Assert.Equal( 0f, InputMobile.GetAxis( "Mouse X" ) );
			EventManager.Instance.FreezeInput( false );

			Input.HostTouches( new Touch { fingerId = 3, phase = TouchPhase.Ended, position = inside } );
			EngineHost.Frame();
			Input.HostTouches();
			EngineHost.Frames( 60 );
			Assert.Equal( 0f, InputMobile.GetAxis( "Mouse X" ), 3 );
		}

		[Fact]
		public void TheGraphicsLevelButtonSwitchesTheQualityHandlersAndIsKept()
		{
			Game.NewGame();
			var levels = new bool[3];
			var handler = Wiring.Create( "Water", null, typeof( QualityManagment.QualityChangeHandler ) ).GetComponent<QualityManagment.QualityChangeHandler>();
			// Gives the handler three empty level entries, whose events record into levels.
			JsonUtility.FromJsonOverwrite( "{\"onQualityChanged\":[{},{},{}]}", handler );
			var list = (System.Collections.Generic.List<QualityManagment.QualityLevelChangeHandler>)UiScene.Get( handler, "onQualityChanged" );
			for ( int i = 0; i < 3; i++ ) {
				var level = i;
				list[i].OnChanged.AddListener( on => levels[level] = on );
			}
			var switcher = Wiring.Create( "Graphics Switcher", null, typeof( QualityManagment.GraphicsSwitcher ) ).GetComponent<QualityManagment.GraphicsSwitcher>();
			var button = Wiring.Create( "Low Graphics", UIManager.Instance.transform, typeof( Button ) ).GetComponent<Button>();
			button.onClick.AddListener( () => switcher.SwitchGraphicsLevel( 0 ) );
			var high = Wiring.Create( "High Graphics", UIManager.Instance.transform, typeof( Button ) ).GetComponent<Button>();
			high.onClick.AddListener( () => switcher.SwitchGraphicsLevel( 4 ) );

			// Level 0 turns on only the first entry, while level 4 turns on only the third.
			// Re-enabling the handler applies the kept level again, setting the cleared flag back
			// to true.
			Host.Click( "Low Graphics" );
			Assert.Equal( new[] { true, false, false }, levels );
			Host.Click( "High Graphics" );
			Assert.Equal( new[] { false, false, true }, levels );
			Assert.Equal( 4, QualityManagment.QualityManager.GraphicsLevel );

			handler.gameObject.SetActive( false );
			levels[2] = false;
			handler.gameObject.SetActive( true );
			Assert.True( levels[2] );
		}
			/// <summary>
			/// A panel pauses time while shown. The top panel's interactability follows
			/// ChangeTopPanelState: entering "Reload" disables it, and with AllowedOnExit, leaving
			/// enables it again.
			/// </summary>
			[Fact]
		public void APanelStopsTimeWhileShownAndTheTopPanelFollowsTheAnimatorState()
		{
			Game.NewGame();
			var panel = Wiring.Create( "Map Panel", UIManager.Instance.transform, typeof( CanvasGroup ), typeof( Panel ) ).GetComponent<Panel>();
			var top = Wiring.Create( "Top Panel", UIManager.Instance.transform, typeof( CanvasGroup ), typeof( ToPanel ) ).GetComponent<CanvasGroup>();
			EngineHost.Frame();

			panel.Show();
			Assert.Equal( 0f, Time.timeScale );
			Assert.Equal( 1f, panel.Group.alpha );
			panel.Hide();
			Assert.Equal( 1f, Time.timeScale );
			Assert.Equal( 0f, panel.Group.alpha );
			panel.Show();
			panel.Show(); // shown twice, hidden once: time runs again
			panel.Hide();
			Assert.Equal( 1f, Time.timeScale );

			var animator = Player.Instance.gameObject.AddComponent<Animator>();
			var state = ScriptableObject.CreateInstance<ChangeTopPanelState>();
			animator.AddBehaviour( state );
			animator.SetCurrentState( "Reload" );
			state.OnStateEnter( animator, animator.GetCurrentAnimatorStateInfo( 0 ), 0 );
			Assert.False( top.interactable );
			UiScene.Set( state, "newState", ChangeTopPanelState.ZoomState.AllowedOnExit );
			state.OnStateExit( animator, animator.GetCurrentAnimatorStateInfo( 0 ), 0 );
			Assert.True( top.interactable );
		}

		[Fact]
		public void GraphicsStartAt30FpsAndAHighResolutionDisplayRendersSmaller()
		{
			// With a 1920x1080 display, GraphicsInitializator sets 30 fps and renders at 1024x576,
			// the same 16:9 ratio. The finally puts back the 1280x720 screen.
			Screen.currentResolution = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
			try {
				Game.NewGame();
				Wiring.Create( "Graphics", null, typeof( GraphicsInitializator ) );
				Assert.Equal( 30, Application.targetFrameRate );
				Assert.Equal( 1024, Screen.width );
				Assert.Equal( 576, Screen.height );
			} finally {
				Screen.currentResolution = new Resolution { width = 1280, height = 720, refreshRate = 60 };
				Screen.SetResolution( 1280, 720, true );
			}
		}
	}

	// The weapon HUD buttons as UIManager binds them (PlayerWeapon.Init), pressed as the player presses them.
	public class HudWeaponButtonTests
	{
		/// <summary>
		/// Reads a field of the object stored in UIManager's "playerWeapon" field.
		/// </summary>
		static T Hud<T>( string field )
		{
			return Inspector.Get<T>( Inspector.Get<object>( UIManager.Instance, "playerWeapon" ), field );
		}

		static void Click( string button )
		{
			Hud<Button>( button ).OnPointerClick( new PointerEventData( EventSystem.current ) );
			EngineHost.Frames( 2 );
		}

		static bool Shown( string button )
		{
			// Checks activeSelf, so a button counts as shown even when a parent is inactive.
			return Hud<Button>( button ).gameObject.activeSelf;
		}

		static GameObject Fire()
		{
			return Hud<UIManager.FireTrigger>( "fireTrigger" ).GameObject;
		}

		[Fact]
		public void FireReloadAndZoomShowWithThePistolAndWorkFromTheHud()
		{
			// Without a weapon, no fire, zoom or reload control shows. A full pistol shows fire
			// and zoom, but not reload.
			WeaponTests.NewGame();
			Assert.False( Fire().activeSelf );
			Assert.False( Shown( "zoom" ) );
			Assert.False( Shown( "reload" ) );

			var pistol = WeaponTests.WearPistol();
			Assert.True( Fire().activeSelf );
			Assert.True( Shown( "zoom" ) );
			Assert.False( Shown( "reload" ) );

			// One shot, driven through the Fire state by hand, leaves 7 rounds and shows reload.
			// Reloading refills to 8 and hides it again.
			var trigger = Fire().GetComponent<EventTrigger>();
			trigger.OnPointerDown( new PointerEventData( EventSystem.current ) );
			WeaponTests.Enter<FireStateHandler>( pistol, "Fire" );
			trigger.OnPointerUp( new PointerEventData( EventSystem.current ) );
			WeaponTests.Exit<FireStateHandler>( pistol );
			Assert.Equal( 7, pistol.WeaponItem.Ammo.Count );
			Assert.True( Shown( "reload" ) );

			Click( "reload" );
			Assert.True( Player.Instance.FPPlayer.Reload.Active );
			WeaponTests.Enter<ReloadStateHandler>( pistol, "Reload" );
			WeaponTests.Exit<ReloadStateHandler>( pistol );
			Assert.Equal( 8, pistol.WeaponItem.Ammo.Count );
			Assert.False( Shown( "reload" ) );

			Click( "zoom" );
			Assert.True( Player.Instance.FPPlayer.Zoom.Active );
			Click( "zoom" );
			Assert.False( Player.Instance.FPPlayer.Zoom.Active );
		}

		[Fact]
		public void TheHideButtonPutsTheWeaponAndItsButtonsAwayAndBack()
		{
			WeaponTests.NewGame();
			var pistol = WeaponTests.WearPistol();

			// The put-away state is left by hand so the weapon can reach its hidden state. Fire,
			// zoom and the ammo text go away, and a second press brings all of them back.
			Click( "hideWeapon" );
			WeaponTests.Exit<PutAwayStateHandler>( pistol );
			EngineHost.Frames( 2 );
			Assert.True( pistol.InHideState );
			Assert.False( Fire().activeSelf );
			Assert.False( Shown( "zoom" ) );
			Assert.False( Hud<Text>( "ammo" ).enabled );

			Click( "hideWeapon" );
			Assert.False( pistol.InHideState );
			Assert.True( pistol.gameObject.activeSelf );
			Assert.True( Fire().activeSelf );
			Assert.True( Shown( "zoom" ) );
			Assert.True( Hud<Text>( "ammo" ).enabled );
		}

		[Fact]
		public void NextAndPreviousButtonsSwitchBetweenTheTwoSlotsUnlessTheBinocularsAreUp()
		{
			// The second pistol goes into the other slot. Each switch completes only after the
			// outgoing weapon leaves its put-away state.
			WeaponTests.NewGame();
			var first = WeaponTests.WearPistol();
			var second = WeaponTests.WearPistol( false );
			var holder = Player.Instance.GetComponentInChildren<PlayerWeapon>();

			Click( "nextWeapon" );
			WeaponTests.Exit<PutAwayStateHandler>( first );
			EngineHost.Frames( 2 );
			Assert.Same( second, holder.UsedWeapon );

			Click( "previosWeapon" );
			WeaponTests.Exit<PutAwayStateHandler>( second );
			EngineHost.Frames( 2 );
			Assert.Same( first, holder.UsedWeapon );

			// With the binoculars up, the next button is disabled and pressing it starts no
			// change.
			Host.Click( "binocularsButton" );
			EngineHost.Frames( 1 );
			WeaponTests.Exit<PutAwayStateHandler>( first );
			EngineHost.Frames( 2 );
			Assert.False( Hud<Button>( "nextWeapon" ).interactable );
			Assert.False( Fire().activeSelf );
			Click( "nextWeapon" );
			Assert.False( holder.ChangeWeaponNow );
			Assert.Same( first, holder.UsedWeapon );
		}

		[Fact]
		public void TheNumberKeysWearTheWeaponOfTheirHandSlot()
		{
			WeaponTests.NewGame();
			var first = WeaponTests.WearPistol();
			var second = WeaponTests.WearPistol( false );
			var holder = Player.Instance.GetComponentInChildren<PlayerWeapon>();

			// Alpha2 selects the second slot and Alpha1 the first, each once the outgoing weapon
			// is put away.
			Input.HostKeyDown( KeyCode.Alpha2 );
			EngineHost.Frame();
			WeaponTests.Exit<PutAwayStateHandler>( first );
			EngineHost.Frames( 2 );
			Assert.Same( second, holder.UsedWeapon );

			Input.HostKeyDown( KeyCode.Alpha1 );
			EngineHost.Frame();
			WeaponTests.Exit<PutAwayStateHandler>( second );
			EngineHost.Frames( 2 );
			Assert.Same( first, holder.UsedWeapon );
		}
	}
}
