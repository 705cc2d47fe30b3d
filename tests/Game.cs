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

		// A view field on the object, as the level's usable objects hold one, sees the player walk up to it.
		public static ViewField InViewOf( GameObject target )
		{
			var field = new GameObject( "View Field" );
			field.transform.SetParent( target.transform, false );
			field.AddComponent<SphereCollider>().radius = 3f;
			var view = field.AddComponent<ViewField>();
			EngineHost.Frames( 2 );
			view.SendMessage( "OnTriggerEnter", Player.Instance.GetComponent<Collider>() );
			EngineHost.Frames( 3 );
			return view;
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
