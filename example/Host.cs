// The host's part shared by the start and the tests: prepares the app's folders and bundled
// database, hands the scene builder to the engine stand-in, loads the first scene and clicks buttons.
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
	public static class Host
	{
		public static string AssetsPath {
			get {
				var dir = new DirectoryInfo( System.AppContext.BaseDirectory );
				while ( dir != null && !Directory.Exists( Path.Combine( dir.FullName, "Assets", "StreamingAssets" ) ) )
					dir = dir.Parent;
				return Path.Combine( dir.FullName, "Assets" );
			}
		}

		// Fresh engine state over the app folders under root; the bundled Data.db is built into
		// root/app/assets as Unity's build would pack StreamingAssets. Loads the first scene and starts it.
		public static void Start( string root, string firstScene = Scenes.MainMenu )
		{
			var dataPath = Path.Combine( root, "app" );
			Directory.CreateDirectory( Path.Combine( dataPath, "assets" ) );
			Directory.CreateDirectory( Path.Combine( root, "persistent" ) );
			DatabaseBundle.Build( Path.Combine( AssetsPath, "StreamingAssets", "Data.sql" ), Path.Combine( dataPath, "assets", "Data.db" ) );

			EngineHost.AssetsPath = AssetsPath;
			EngineHost.Reset( Path.Combine( root, "persistent" ), dataPath );
			// A fresh process: the game's static event hub keeps no listener of an earlier run's destroyed objects
			// and no frozen input.
			typeof( EventManager ).GetField( "isInputFreezed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic ).SetValue( EventManager.Instance, false );
			foreach ( var field in typeof( EventManager ).GetFields( System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic ) ) {
				var handlers = field.GetValue( EventManager.Instance ) as System.Delegate;
				if ( handlers != null )
					foreach ( var handler in handlers.GetInvocationList() )
						if ( handler.Target is Object && (Object)handler.Target == null )
							field.SetValue( EventManager.Instance, System.Delegate.Remove( (System.Delegate)field.GetValue( EventManager.Instance ), handler ) );
			}
			EngineHost.SceneBuilder = Scenes.Build;
			SceneManager.LoadScene( firstScene );
			EngineHost.Frames( 2 );
		}

		// A click on the named button, as the UI's event system would deliver it.
		public static void Click( string buttonName )
		{
			var go = GameObject.Find( buttonName );
			go.GetComponent<Button>().onClick.Invoke();
		}
	}
}
