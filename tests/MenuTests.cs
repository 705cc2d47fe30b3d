/*
 * Drives the start screen and main menu through clicks and counted engine frames, then checks the
 * active scene, the player's position, files under the test root and console output. The first
 * test restarts on the same root, so the earlier save is still on disk when New is pressed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class MenuTests
	{
		// New on the start screen of a game started again after a save: the saves are gone, the level starts afresh.
		[Fact]
		public void StartScreenNewGameDeletesTheSavesAndLoadsItsScene()
		{
			var root = Game.Start( Scenes.StartMenu );
			Host.Click( "newGame" );
			EngineHost.Frames( 30 );
			Player.Instance.transform.position = new Vector3( 5f, 1f, 7f );
			// The player is moved before saving so that a restored save would show; a fresh level
			// must put the player back at (0, 1, 0).
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 2 );

			Host.Start( root, Scenes.StartMenu );
			Host.Click( "newGame" );
			EngineHost.Frames( 30 );

			Assert.Equal( Scenes.Level, SceneManager.GetActiveScene().name );
			Assert.Equal( new Vector3( 0f, 1f, 0f ), Player.Instance.transform.position );
		}

		[Fact]
		public void StartScreenResumeKeepsTheAutosavesAndWithoutASceneNameLogsAnError()
		{
			var root = Game.Start( Scenes.StartMenu );
			// An empty file in the autosave folder stands for old saves that Resume must leave in
			// place.
			var marker = Path.Combine( root, "persistent", "autosave", "old.db" );
			Directory.CreateDirectory( Path.GetDirectoryName( marker ) );
			File.WriteAllText( marker, "" );
			Host.Click( "resumeGame" );
			EngineHost.Frames( 2 );
			Assert.True( File.Exists( marker ) );
			Assert.Equal( Scenes.Level, SceneManager.GetActiveScene().name );

			var log = new StringWriter();
			var console = Console.Out;
			Console.SetOut( log );
			try {
				// The next start screen is built with a null scene name, so New has nowhere to go
				// and should log the error and stay on the start menu.
				EngineHost.SceneBuilder = name => Scenes.BuildStartScreen( null );
				SceneManager.LoadScene( Scenes.StartMenu );
				EngineHost.Frames( 2 );
				Host.Click( "newGame" );
				EngineHost.Frames( 2 );
			} finally {
				// The console is restored even if a step throws, so later tests write to the real
				// output.
				Console.SetOut( console );
			}
			Assert.Contains( "[Error] Set Next Scene Name at Start Screen", log.ToString() );
			Assert.Equal( Scenes.StartMenu, SceneManager.GetActiveScene().name );
		}

		[Fact]
		public void MainMenuLoadsTheLevelOnceWithProgressAndIgnoresRepeatedClicks()
		{
			Game.Start();
			var menu = UnityEngine.Object.FindObjectOfType<MainMenuController>();
			int started = 0;
			var progress = new List<float>();
			Event<UnityEngine.Events.UnityEvent>( menu, "onStartLoading" ).AddListener( () => started++ );
			Event<FloatEvent>( menu, "onLoading" ).AddListener( progress.Add );

			// All three clicks, Resume included, land before any frame runs; only the first may
			// start a load, so the start listener must fire exactly once.
			Host.Click( Scenes.NewGameButton );
			Host.Click( Scenes.ResumeButton );
			Host.Click( Scenes.NewGameButton );
			EngineHost.Frames( 10 );
			// Ten frames in, the menu scene is still active; the level appears only after the next
			// twenty.
			Assert.Equal( Scenes.MainMenu, SceneManager.GetActiveScene().name );
			EngineHost.Frames( 20 );

			Assert.Equal( 1, started );
			Assert.NotEmpty( progress );
			Assert.Equal( Scenes.Level, SceneManager.GetActiveScene().name );
			Assert.Equal( 0, ApplicationManager.CurrentSaveIndex );
		}

		static T Event<T>( MainMenuController menu, string field )
		{
			// Reads a private instance field by name; a misspelled name gives a null FieldInfo and
			// the call throws.
			return (T)typeof( MainMenuController ).GetField( field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic ).GetValue( menu );
		}
	}
}
