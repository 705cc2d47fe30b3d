// The tests' helper: a fresh game over its own temporary folders, started at the main menu.
using System;
using System.IO;
using Example;
using UnityEngine;

[assembly: Xunit.CollectionBehavior( DisableTestParallelization = true )]

namespace Tests
{
	public static class Game
	{
		public static string Start( string firstScene = Scenes.MainMenu )
		{
			var root = Path.Combine( Path.GetTempPath(), "survival-tests", Guid.NewGuid().ToString( "N" ) );
			Host.Start( root, firstScene );
			return root;
		}

		// From the main menu's New Game button to the booted level.
		public static string NewGame()
		{
			var root = Start();
			Host.Click( Scenes.NewGameButton );
			EngineHost.Frames( 60 );
			return root;
		}
	}
}
