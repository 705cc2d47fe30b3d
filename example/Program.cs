// The start: does Unity's part for the game's first scene. Builds the main menu, clicks the menu
// button named on the command line (new or resume) through its onClick, builds each scene's objects
// when the game loads it, runs the given number of frames and prints what the game logs.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
	public static class Program
	{
		public static int Main( string[] args )
		{
			string button = args.Length > 0 ? args[0] : "new";
			int frames = args.Length > 1 ? int.Parse( args[1] ) : 300;
			if ( button != "new" && button != "resume" ) {
				Console.Error.WriteLine( "usage: Example [new|resume] [frames]" );
				return 2;
			}

			Host.Start( Path.Combine( Path.GetTempPath(), "survival-example" ) );
			Host.Click( button == "new" ? Scenes.NewGameButton : Scenes.ResumeButton );
			EngineHost.Frames( frames );

			var player = Player.Instance;
			Console.WriteLine( "scene: " + SceneManager.GetActiveScene().name );
			Console.WriteLine( "player: " + ( player != null ? player.transform.position.ToString() : "none" ) );
			Console.WriteLine( "item database ready: " + ( ItemDatabase.Instance != null && ItemDatabase.Instance.Ready ) );
			Console.WriteLine( "level loading: " + SceneLoadManager.Instance.LevelLoading + ", loaded scene: " + SceneLoadManager.Instance.LoadedSceneName );
			return 0;
		}
	}
}
