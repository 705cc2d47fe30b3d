/*
 * Boots a new game and checks the level scene, the item database, the four slot database files and
 * the spawn point. It then checks that a position saved before exiting to the main menu comes back
 * on resume.
 */
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		[Fact]
		public void NewGameBuildsTheSlotDatabasesAndBootsTheLevel()
		{
			var root = Game.NewGame();

			Assert.Equal( Scenes.Level, SceneManager.GetActiveScene().name );
			Assert.True( ItemDatabase.Instance.Ready );
			Assert.False( SceneLoadManager.Instance.LevelLoading );
			// Every slot, the autosave one included, must exist as its own .db file under
			// persistent/autosave below the root NewGame returns.
			foreach ( var slot in new[] { "autosave", "save_1", "save_2", "save_3" } )
				Assert.True( File.Exists( Path.Combine( root, "persistent", "autosave", slot + ".db" ) ) );
			Assert.NotEmpty( SQLite.Instance.GetAllItems( true ) );
			Assert.Equal( new Vector3( 0f, 1f, 0f ), Player.Instance.transform.position );
		}

		[Fact]
		public void ResumeAfterASaveLoadsTheSavedLocation()
		{
			Game.NewGame();
			Player.Instance.transform.position = new Vector3( 5f, 1f, 7f );
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 10 );
			Host.Click( "exitGame" );
			EngineHost.Frames( 5 );
			Assert.Equal( Scenes.MainMenu, SceneManager.GetActiveScene().name );

			Host.Click( Scenes.ResumeButton );
			EngineHost.Frames( 60 );

			Assert.Equal( Scenes.Level, SceneManager.GetActiveScene().name );
			Assert.Equal( new Vector3( 5f, 1f, 7f ), Player.Instance.transform.position );
		}
	}
}
