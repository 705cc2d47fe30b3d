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
			// A fresh process: no frozen input, no save read yet, and the game's static hubs forget the listeners of the last
			// run's objects (destroyed by the reset, some of them before they could unsubscribe).
			typeof( EventManager ).GetField( "isInputFreezed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic ).SetValue( EventManager.Instance, false );
			typeof( PlayerSaveManager ).GetField( "loadedPath", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic ).SetValue( null, null );
			DropDestroyedListeners( EventManager.Instance );
			DropDestroyedListeners( SceneLoadManager.Instance );
			DropDestroyedListeners( typeof( Inventory ) );
			DropDestroyedListeners( typeof( Window ) );
			EngineHost.SceneBuilder = Scenes.Build;
			SceneManager.LoadScene( firstScene );
			EngineHost.Frames( 2 );
		}

		// A Type as the hub: that class's static events.
		static void DropDestroyedListeners( object hub )
		{
			var type = hub as System.Type;
			if ( type != null )
				hub = null;
			foreach ( var field in ( type ?? hub.GetType() ).GetFields( ( type != null ? System.Reflection.BindingFlags.Static : System.Reflection.BindingFlags.Instance ) | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic ) ) {
				var listeners = field.GetValue( hub ) as System.Delegate;
				if ( listeners == null )
					continue;
				System.Delegate kept = null;
				foreach ( var listener in listeners.GetInvocationList() )
					if ( !( listener.Target is Object ) || (Object)listener.Target != null )
						kept = System.Delegate.Combine( kept, listener );
				field.SetValue( hub, kept );
			}
		}

		// A click on the named button, as the UI's event system would deliver it.
		public static void Click( string buttonName )
		{
			var go = GameObject.Find( buttonName );
			go.GetComponent<Button>().onClick.Invoke();
		}
	}
}
