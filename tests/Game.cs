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
			DropDestroyedListeners( EventManager.Instance );
			DropDestroyedListeners( SceneLoadManager.Instance );
			DropDestroyedListeners( typeof( Inventory ) );
			DropDestroyedListeners( typeof( Window ) );
			return root;
		}

		// A fresh game is a fresh process: the game's static hubs forget the listeners of the last
		// game's objects (destroyed by the reset, some of them before they could unsubscribe). A Type
		// as the hub: that class's static events.
		static void DropDestroyedListeners( object hub )
		{
			var type = hub as Type;
			if ( type != null )
				hub = null;
			foreach ( var field in ( type ?? hub.GetType() ).GetFields( ( type != null ? System.Reflection.BindingFlags.Static : System.Reflection.BindingFlags.Instance ) | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic ) ) {
				var listeners = field.GetValue( hub ) as Delegate;
				if ( listeners == null )
					continue;
				Delegate kept = null;
				foreach ( var listener in listeners.GetInvocationList() )
					if ( !( listener.Target is UnityEngine.Object ) || (UnityEngine.Object)listener.Target != null )
						kept = Delegate.Combine( kept, listener );
				field.SetValue( hub, kept );
			}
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

	// Host's part: inspector values of scene objects, serialized fields found up the type's bases
	// (an int given for an enum field is converted, as the inspector stores enums).
	public static class Inspector
	{
		public static void Set( object target, string field, object value )
		{
			var f = Field( target, field );
			f.SetValue( target, f.FieldType.IsEnum && value != null && !f.FieldType.IsInstanceOfType( value ) ? Enum.ToObject( f.FieldType, value ) : value );
		}

		public static object Get( object target, string field )
		{
			return Field( target, field ).GetValue( target );
		}

		public static T Get<T>( object target, string field )
		{
			return (T)Get( target, field );
		}

		static System.Reflection.FieldInfo Field( object target, string name )
		{
			for ( var type = target.GetType(); type != null; type = type.BaseType ) {
				var f = type.GetField( name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly );
				if ( f != null )
					return f;
			}
			throw new MissingFieldException( target.GetType().Name, name );
		}
	}
}
