/*
 * Each test starts a fresh game and drives the player through the HUD's private buttons and
 * triggers, reached by field name through Inspector. It then checks the player's handlers, the
 * controller's states and the HUD texts. Several tests save and then exit and resume or restart,
 * so they also check what the save brings back.
 */
using System.Reflection;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Tests.Inspector;

namespace Tests
{
	// The player on the first-person package: boot and rebirth, run, jump, look and interact, death,
	// footsteps, cheats and options.
	public class PlayerTests
	{
		/// <summary>
		/// Reads the singleton on each use, so the helpers follow the current player after a resume
		/// or restart.
		/// </summary>
		static Player P { get { return Player.Instance; } }

		static void Hit( float damage )
		{
			// Bullet damage with no source; the amounts used below are traced against a starting
			// health of 100.
			P.DamageHandler.Damage( new DamageInfo( damage, null, DamageInfo.DamageType.Bullet ) );
		}

		static Button HudButton( string field )
		{
			return Get<Button>( UIManager.Instance, field );
		}

		static void Press( EventTrigger trigger, bool down )
		{
			var data = new PointerEventData( EventSystem.current );
			// Calls the trigger's pointer handlers directly, so down and up are separate steps the
			// test can check between.
			if ( down ) trigger.OnPointerDown( data ); else trigger.OnPointerUp( data );
		}

		[Fact]
		public void BootLoadsThePlayersSavesAndRebirthRestoresThem()
		{
			Game.NewGame();
			Assert.Equal( 100f, P.DamageHandler.CurrentHealth );
			Hit( 40f );
			P.EnergyHandler.Energy = 50f;
			P.Money = 321f;
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 10 );
			Host.Click( "exitGame" );
			EngineHost.Frames( 5 );
			Host.Click( Scenes.ResumeButton );
			EngineHost.Frames( 60 );

			// 100 less the 40 hit leaves 60, which must come back together with the saved money
			// after exit and resume.
			Assert.Equal( 60f, P.DamageHandler.CurrentHealth );
			Assert.InRange( P.EnergyHandler.Energy, 50f, 55f ); // saved, then regenerating
			Assert.Equal( 321f, P.Money );
		}

		[Fact]
		public void DeathOpensTheDeathScreenAndRestartBringsThePlayerBackAsSaved()
		{
			Game.NewGame();
			Hit( 25f );
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 10 );
			Player died = null;
			EventManager.Instance.OnPlayerDie += p => died = p;

			Hit( 100f );
			EngineHost.Frames( 2 );
			var deadWindow = Get<PopUpPlayerDie>( UIManager.Instance, "deadWindow" );
			Assert.True( P.FPPlayer.Dead.Active );
			Assert.True( P.FPController.StateEnabled( "Dead" ) );
			Assert.Same( P, died );
			Assert.True( deadWindow.isActive );
			Hit( 10f );
			// A hit taken after death does not push health below zero.
			Assert.Equal( 0f, P.DamageHandler.CurrentHealth );

			Get<Button>( deadWindow, "restart" ).onClick.Invoke();
			EngineHost.Frames( 60 );

			Assert.False( deadWindow.isActive );
			Assert.False( P.FPPlayer.Dead.Active );
			Assert.False( P.FPController.StateEnabled( "Dead" ) );
			// The save was taken at 100 less 25, so restart brings back 75 and the HUD label reads
			// 75%.
			Assert.Equal( 75f, P.DamageHandler.CurrentHealth );
			Assert.Equal( "75%", Get<Text>( Get<object>( UIManager.Instance, "hp" ), "hp" ).text );
		}

		[Fact]
		public void TheRunButtonRunsOnStaminaUntilItRunsOut()
		{
			Game.NewGame();
			var runButton = Get<object>( UIManager.Instance, "moveStateButton" );
			P.FPController.MoveDirection = Vector3.forward;
			EngineHost.Frames( 5 );
			// 21 sits just over the run limit of 20. The run starts, drains to about 18 over the
			// next 30 frames, and stops once stamina gives out; the HUD shows the value as a whole
			// percent.
			P.EnergyHandler.Energy = 21f;

			Get<Button>( runButton, "button" ).onClick.Invoke();
			Assert.True( P.FPPlayer.Run.Active );
			Assert.Same( Get<Sprite>( runButton, "runSkin" ), Get<Image>( runButton, "icon" ).sprite );
			EngineHost.Frames( 30, 1f );
			Assert.True( P.FPPlayer.Run.Active );
			Assert.InRange( P.EnergyHandler.Energy, 17.9f, 18.1f );
			Assert.Equal( "18%", Get<Text>( Get<object>( UIManager.Instance, "energy" ), "energy" ).text );

			EngineHost.Frames( 200, 1f );
			Assert.False( P.FPPlayer.Run.Active );
			Assert.Same( Get<Sprite>( runButton, "moveSkin" ), Get<Image>( runButton, "icon" ).sprite );
			// Running out also plays the clip named pant on one of the audio manager's sources.
			Assert.Contains( AudioManager.Instance.GetComponentsInChildren<AudioSource>(), s => s.clip != null && s.clip.name == "pant" );
			Get<Button>( runButton, "button" ).onClick.Invoke();
			Assert.False( P.FPPlayer.Run.Active ); // under 20 stamina

			P.FPController.MoveDirection = Vector3.zero;
			EngineHost.Frames( 25, 1f );
			// Standing for 25 frames lets stamina climb back to at least 20, so the next refusal
			// comes from the zero move direction alone.
			Assert.InRange( P.EnergyHandler.Energy, 20f, 100f );
			Get<Button>( runButton, "button" ).onClick.Invoke();
			Assert.False( P.FPPlayer.Run.Active ); // standing still
		}

		[Fact]
		public void TheJumpButtonJumpsUnlessTheLoadSticksThePlayer()
		{
			Game.NewGame();
			var jump = Get<EventTrigger>( Get<object>( UIManager.Instance, "jumpTrigger" ), "eventTrigger" );
			Press( jump, true );
			Assert.True( P.FPPlayer.Jump.Active );
			Press( jump, false );
			Assert.False( P.FPPlayer.Jump.Active );

			// A load of 85 puts the controller in Stuck, which blocks the jump; at 10 the Stuck
			// state no longer applies, and the crouch state blocks the jump instead.
			EventManager.Instance.UpdatePlayerItemsWeight( 85f );
			Assert.True( P.FPController.StateEnabled( "Stuck" ) );
			Press( jump, true );
			Assert.False( P.FPPlayer.Jump.Active );

			EventManager.Instance.UpdatePlayerItemsWeight( 10f );
			P.FPController.SetState( "Crouch", true, false, false );
			Press( jump, true );
			Assert.False( P.FPPlayer.Jump.Active );
		}

		[Fact]
		public void AWeaponThatForbidsRunAndJumpStopsTheRunAndHidesTheirButtonsUntilPutAway()
		{
			WeaponTests.NewGame();
			var run = Get<Button>( Get<object>( UIManager.Instance, "moveStateButton" ), "button" );
			var jump = Get<EventTrigger>( Get<object>( UIManager.Instance, "jumpTrigger" ), "eventTrigger" );
			P.FPController.MoveDirection = Vector3.forward;
			EngineHost.Frames( 5 );
			run.onClick.Invoke();
			Assert.True( P.FPPlayer.Run.Active );

			// Item 8 goes into the inventory and is equipped; the weapon it adds is found among
			// the player's children, inactive ones included, by its item reference.
			var icon = WeaponTests.InInventory( WeaponTests.Item<WeaponItem>( 8 ) );
			Equpment.Instance.AddItem( icon );
			var minigun = System.Linq.Enumerable.First( P.GetComponentsInChildren<Weapon>( true ), w => ReferenceEquals( w.WeaponItem, icon.Item ) );
			Set( minigun, "canRun", false ); // the prefab's inspector values
			Set( minigun, "canJump", false );
			EngineHost.Frames( 2 );
			Assert.False( P.FPPlayer.Run.Active );
			Assert.False( run.gameObject.activeSelf );
			Assert.False( jump.gameObject.activeSelf );
			Assert.False( P.IsAllowedToRun || P.IsAllowedToJump );

			// Hiding the weapon and ending its put-away state gives run and jump back.
			P.SwitchWeaponHideState();
			EngineHost.Frames( 1 );
			WeaponTests.Exit<PutAwayStateHandler>( minigun );
			EngineHost.Frames( 2 );
			Assert.True( run.gameObject.activeSelf );
			Assert.True( jump.gameObject.activeSelf );
			Assert.True( P.IsAllowedToRun && P.IsAllowedToJump );
		}

		[Fact]
		public void ClimbingLocksTheHudUnlessTheWeaponIsZoomedOrReloading()
		{
			Game.NewGame();
			var binoculars = HudButton( "binocularsButton" );
			P.FPPlayer.Climb.TryStart( true );
			Assert.True( P.FPPlayer.Climb.Active );
			// While climbing, the binoculars button is not interactable and the jump trigger is
			// disabled; stopping the climb turns the button back on.
			Assert.False( binoculars.interactable );
			Assert.False( Get<EventTrigger>( Get<object>( UIManager.Instance, "jumpTrigger" ), "eventTrigger" ).enabled );
			P.FPPlayer.Climb.Stop();
			Assert.True( binoculars.interactable );

			P.FPPlayer.Reload.Active = true;
			P.FPPlayer.Climb.TryStart( true );
			Assert.False( P.FPPlayer.Climb.Active );
		}

		[Fact]
		public void ADroppedItemLandsInFrontOfThePlayerOrBehindWhenAWallIsInTheWay()
		{
			Game.NewGame();
			var eye = P.FPCamera.transform.position;
			// The first pass drops into open space, the second with a wall 1.2 units ahead of the
			// eye; the wall stays for the rest of the loop.
			foreach ( var wall in new[] { false, true } ) {
				if ( wall ) {
					var box = new GameObject( "Wall" ).AddComponent<BoxCollider>();
					box.size = new Vector3( 10f, 10f, 0.2f );
					box.transform.position = eye + Vector3.forward * 1.2f;
				}
				var jacket = System.Linq.Enumerable.First( SQLite.Instance.GetAllItems( true ), i => i.Name == "armor_jacket" );
				PickUpManager.Instance.GetPickUp( jacket ).OnUse( P );
				EngineHost.Frames( 2 );
				var icon = System.Linq.Enumerable.First( Object.FindObjectsOfType<IconItem>(), i => i.Item.Name == "armor_jacket" );
				Inventory.Instance.DropItem( icon, 1, false );
				EngineHost.Frames( 2 );

				var dropped = System.Linq.Enumerable.Single( Object.FindObjectsOfType<PickUpItem>() );
				// The drop lands one unit below the eye and half a unit in front, or half a unit
				// behind when the wall is in the way. The pickup is destroyed so the next pass
				// finds exactly one.
				Assert.Equal( eye + Vector3.down + ( wall ? Vector3.back : Vector3.forward ) * 0.5f, dropped.transform.position );
				Object.DestroyImmediate( dropped.gameObject );
			}
		}

		[Fact]
		public void LookingAtASavePointNamesItAndTheLookButtonUsesIt()
		{
			Game.NewGame();
			var look = Get<LookButton>( UIManager.Instance, "lookButton" );
			Assert.False( look.GetComponent<Button>().IsInteractable() ); // nothing in view
			look.GetComponent<Button>().onClick.Invoke(); // a press that uses nothing
			var point = new GameObject( "Save Point" );
			point.AddComponent<BoxCollider>().size = new Vector3( 1f, 2f, 1f );
			point.transform.position = P.FPCamera.transform.position + P.FPCamera.transform.forward * 1.5f;
			JsonUtility.FromJsonOverwrite( "{\"m_name\":{\"strings\":[{\"value\":\"Save point\"}]}}", point.AddComponent<SaveButton>() );
			var view = Game.InViewOf( point );
			var label = look.GetComponentInChildren<Text>();
			Assert.True( label.enabled );
			Assert.Equal( "Save point", label.text );
			// No location is stored until the button is used on the point.
			Assert.False( PlayerSaveManager.HasKey( "playerLocation" ) );

			look.GetComponent<Button>().OnPointerClick( new PointerEventData( EventSystem.current ) );
			EngineHost.Frames( 10 );
			Assert.True( PlayerSaveManager.HasKey( "playerLocation" ) );

			// Sending OnTriggerExit with the player's collider to the view object takes the point
			// out of view, and the label is hidden.
			view.SendMessage( "OnTriggerExit", P.GetComponent<Collider>() );
			EngineHost.Frames( 2 );
			Assert.False( label.enabled );
		}

		[Fact]
		public void FootstepsPlayTheClipOfTheSurfaceWalkedOn()
		{
			Game.NewGame();
			var surfaces = FootStepManager.Instance.surfaceTypes;
			P.FPController.MoveDirection = Vector3.forward;
			EngineHost.Frames( 30 );
			Assert.Same( surfaces[0].Sounds[0], P.GetComponent<AudioSource>().clip ); // the level's ground
			Assert.True( P.GetComponent<AudioSource>().isPlaying );

			// a stone floor, known by its texture
			var floor = new GameObject( "Floor" );
			floor.AddComponent<BoxCollider>().size = new Vector3( 100f, 1f, 100f );
			// The floor's main texture is the first texture of the second surface type, so that
			// surface's first sound must replace the ground's.
			floor.AddComponent<MeshRenderer>().material = new Material( Shader.Find( "Standard" ) ) { mainTexture = surfaces[1].Textures[0] };
			EngineHost.Frames( 30 );
			Assert.Same( surfaces[1].Sounds[0], P.GetComponent<AudioSource>().clip );
		}

		[Fact]
		public void CheatWordsSetTheMoneyAndTheEnergyDrain()
		{
			Game.NewGame();
			var cheats = Object.FindObjectOfType<CheatManager>();
			cheats.EnterCheat( "the_sun_gold 5000" );
			Assert.Equal( 5000f, P.Money );
			Assert.Equal( "Set 5000 money amount", Get<Text>( cheats, "resultText" ).text );
			cheats.EnterCheat( "the_sun_energy 0" );
			Assert.Equal( 0f, P.EnergyHandler.ReduceEnergySpeed );
			// A non-numeric or missing amount leaves the money at 5000.
			cheats.EnterCheat( "the_sun_gold lots" );
			cheats.EnterCheat( "the_sun_gold" );
			Assert.Equal( 5000f, P.Money );
			ApplicationManager.Instance.SaveGame(); // the cheats still heard after a restart from the save
			EngineHost.Frames( 10 );
			EventManager.Instance.RestartGame();
			EngineHost.Frames( 60 );
			// The manager is found again after the restart, and it still takes cheats.
			Object.FindObjectOfType<CheatManager>().EnterCheat( "the_sun_gold 1234" );
			Assert.Equal( 1234f, P.Money );
		}

		[Fact]
		public void OptionsShowAndStoreTheSensitivitiesThePlayerReadsBack()
		{
			Game.NewGame();
			var options = Get<OptionsWindow>( UIManager.Instance, "options" );
			UIManager.Instance.OpenOptions();
			Assert.True( options.isActive );
			// The sensitivity label starts at 5 and follows its slider. A second OpenOptions call
			// closes the window, and the mobile input then reads the look sensitivity as (8, 8).
			Assert.Equal( "5", Get<Text>( options, "sensivityValue" ).text );
			Get<Slider>( options, "sensivity" ).value = 8f;
			Get<Slider>( options, "zoomSensivity" ).value = 3f;
			Get<Slider>( options, "gyroscopeSensivity" ).value = 2.5f;
			Get<Slider>( options, "acceleration" ).value = 0.5f;
			Assert.Equal( "8", Get<Text>( options, "sensivityValue" ).text );
			Assert.Equal( "2.5", Get<Text>( options, "gyroscopeSensivityValue" ).text );
			UIManager.Instance.OpenOptions();
			Assert.False( options.isActive );
			Assert.Equal( new Vector2( 8f, 8f ), P.GetComponent<FPInputMobile>().MouseLookSensitivity );

			Host.Click( "exitGame" );
			EngineHost.Frames( 5 );
			Host.Click( Scenes.ResumeButton );
			EngineHost.Frames( 60 );
			// After exit and resume, all four values come back from the save.
			Assert.Equal( 8f, P.MouseLookSensivity );
			Assert.Equal( 3f, P.ZoomSensivity );
			Assert.Equal( 2.5f, P.GyroscopeSensivity );
			Assert.Equal( 0.5f, P.Acceleration );
		}
	}
}
