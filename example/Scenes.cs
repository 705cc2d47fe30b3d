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
		public const string NewGameButton = "New Game";
		public const string ResumeButton = "Resume";

		public static void Build( string scene )
		{
			if ( scene == MainMenu )
				BuildMainMenu();
			else if ( scene == StartMenu )
				BuildStartScreen( Level );
			else
				BuildLevel();
		}

		static void BuildMainMenu()
		{
			var menu = Wiring.Create( "Main Menu", null, typeof( Canvas ), typeof( MainMenuController ) );
			var controller = menu.GetComponent<MainMenuController>();
			MenuButton( menu, NewGameButton, controller.OnNewGameClick );
			MenuButton( menu, ResumeButton, controller.OnResumeGameClick );
			Wiring.WireScene();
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
			Wiring.Create( "Application Manager", null, typeof( ApplicationManager ) );
			Wiring.Create( "Item Database", null, typeof( ItemDatabase ) );
			Wiring.Create( "Audio Manager", null, typeof( AudioManager ) );
			var hud = Wiring.Create( "HUD", null, typeof( Canvas ) );
			HandFrames( Wiring.Create( "Equpment", hud.transform, typeof( RectTransform ), typeof( Equpment ) ).GetComponent<Equpment>() );
			Wiring.Create( "Drop Bag", hud.transform, typeof( RectTransform ), typeof( DropBag ) );
			Wiring.Create( "Inventory", hud.transform, typeof( RectTransform ), typeof( Inventory ) );
			var entry = new GameObject( "Entry Point" );
			entry.tag = "EntryPoint";
			Player( new Vector3( 0f, 1f, 0f ) );
			Wiring.Create( "UI Manager", hud.transform, typeof( RectTransform ), typeof( UIManager ) );
			Wiring.WireScene();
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

		static GameObject Player( Vector3 position )
		{
			var player = new GameObject( "Player" );
			player.tag = "Player";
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
			foreach ( var handler in new[] { typeof( RadiationHandler ), typeof( ToxicityHandler ), typeof( HungryHandler ), typeof( BleedingHandler ) } ) {
				var child = new GameObject( handler.Name );
				child.transform.SetParent( player.transform, false );
				child.AddComponent( handler );
			}
			player.AddComponent<Player>();
			return player;
		}
	}
}
