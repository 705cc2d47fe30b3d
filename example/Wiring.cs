// The host's part of a scene: the references a scene would hold in its inspector. A serialized
// reference to one of the game's components that the host placed in the scene points at it; every
// other serialized Component or GameObject field left empty gets a child object of its own carrying
// that component (with the parts its code looks up on it), wired the same way in turn.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static class Wiring
	{
		const int MaxDepth = 5;

		// Parts a component's own code fetches with GetComponent(InChildren|InParent): on the object, on a
		// child, and (optionally) on a parent made for it.
		static readonly Dictionary<Type, Type[][]> Parts = new Dictionary<Type, Type[][]> {
			{ typeof( FlashLight ), new[] { new[] { typeof( Light ) }, new Type[0] } },
			{ typeof( LookButton ), new[] { new[] { typeof( Button ) }, new[] { typeof( Text ) } } },
			{ typeof( Window ), new[] { new[] { typeof( CanvasGroup ) }, new Type[0] } },
			{ typeof( ActionButton ), new[] { new[] { typeof( Image ), typeof( Button ) }, new[] { typeof( Text ), typeof( Image ) } } },
			{ typeof( FadeText ), new[] { new Type[0], new Type[0], new[] { typeof( Image ), typeof( BackgroundUpdater ) } } },
			{ typeof( UIManager ), new[] { new[] { typeof( CanvasGroup ) }, new Type[0] } },
			{ typeof( Watch ), new[] { new[] { typeof( Text ) }, new Type[0] } },
		};

		// Parts a component's code fetches on the object one of its fields points at ("Type.field").
		static readonly Dictionary<string, Type[]> FieldParts = new Dictionary<string, Type[]> {
			{ "DropBag.craftButton", new[] { typeof( CanvasGroup ) } },
			{ "DropBag.disasembleButton", new[] { typeof( CanvasGroup ) } },
		};

		static List<Component> placed = new List<Component>();

		// An object the host places in the scene, with the given components.
		public static GameObject Create( string name, Transform parent, params Type[] components )
		{
			var go = new GameObject( name );
			if ( parent != null )
				go.transform.SetParent( parent, false );
			foreach ( var type in components )
				Add( go, type );
			return go;
		}

		// Wires every object placed so far in the scene being built.
		public static void WireScene()
		{
			placed = new List<Component>( UnityEngine.Object.FindObjectsOfType<Component>() );
			foreach ( var component in placed.ToArray() )
				WireFields( component, component.gameObject, 0 );
		}

		// Wires one object placed after its scene was built.
		public static void Wire( GameObject go )
		{
			placed = new List<Component>( UnityEngine.Object.FindObjectsOfType<Component>() );
			foreach ( var component in go.GetComponents<Component>() )
				WireFields( component, go, 0 );
		}

		static Component Add( GameObject go, Type type )
		{
			var component = go.GetComponent( type ) ?? go.AddComponent( type );
			Type[][] parts;
			if ( Parts.TryGetValue( type, out parts ) ) {
				foreach ( var own in parts[0] )
					if ( go.GetComponent( own ) == null )
						go.AddComponent( own );
				foreach ( var child in parts[1] )
					Create( child.Name, go.transform, child );
			}
			return component;
		}

		static void WireFields( object target, GameObject owner, int depth )
		{
			if ( depth > MaxDepth || target == null )
				return;
			for ( var type = target.GetType(); type != null && type.Assembly.GetName().Name == "Game"; type = type.BaseType ) {
				foreach ( var field in type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) ) {
					if ( !field.IsPublic && field.GetCustomAttribute<SerializeField>() == null )
						continue;
					if ( field.GetCustomAttribute<NonSerializedAttribute>() != null || field.IsInitOnly )
						continue;
					var value = field.GetValue( target );
					var fieldType = field.FieldType;
					if ( fieldType == typeof( GameObject ) ) {
						if ( (UnityEngine.Object)value == null )
							field.SetValue( target, Child( owner, field.Name, null, depth ) );
					} else if ( typeof( Component ).IsAssignableFrom( fieldType ) ) {
						if ( (UnityEngine.Object)value == null && !fieldType.IsAbstract )
							field.SetValue( target, Placed( fieldType ) ?? ( fieldType == typeof( Transform )
								? Child( owner, field.Name, null, depth ).transform
								: Child( owner, field.Name, fieldType, depth ).GetComponent( fieldType ) ) );
						Type[] extra;
						var part = (Component)field.GetValue( target );
						if ( part != null && FieldParts.TryGetValue( type.Name + "." + field.Name, out extra ) )
							foreach ( var t in extra )
								if ( part.GetComponent( t ) == null )
									part.gameObject.AddComponent( t );
					} else if ( value != null && !fieldType.IsValueType && fieldType.GetCustomAttribute<SerializableAttribute>() != null
						&& fieldType.Assembly.GetName().Name == "Game" ) {
						WireFields( value, owner, depth + 1 );
					}
				}
			}
		}

		static Component Placed( Type type )
		{
			if ( type.Assembly.GetName().Name != "Game" )
				return null;
			return placed.Find( c => type.IsInstanceOfType( c ) );
		}

		static GameObject Child( GameObject owner, string name, Type component, int depth )
		{
			var go = new GameObject( name.TrimStart( '_' ) );
			go.transform.SetParent( owner.transform, false );
			Type[][] parts;
			if ( component != null && Parts.TryGetValue( component, out parts ) && parts.Length > 2 )
				go.transform.SetParent( Create( name + " background", owner.transform, parts[2] ).transform, false );
			if ( component != null ) {
				var added = Add( go, component );
				foreach ( var c in go.GetComponents<Component>() )
					WireFields( c, go, depth + 1 );
			}
			return go;
		}
	}
}
