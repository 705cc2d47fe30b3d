// The host's part of a scene: the references a scene would hold in its inspector. Every serialized
// Component or GameObject field that is left empty gets a child object of its own carrying that
// component, wired the same way in turn, before the tree is switched on.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Example
{
	public static class Wiring
	{
		const int MaxDepth = 4;

		// Makes an inactive object with the given components under parent, wires it, switches it on.
		public static GameObject Create( string name, Transform parent, params Type[] components )
		{
			var go = new GameObject( name );
			go.SetActive( false );
			if ( parent != null )
				go.transform.SetParent( parent, false );
			foreach ( var type in components )
				go.AddComponent( type );
			Wire( go, 0 );
			go.SetActive( true );
			return go;
		}

		public static void Wire( GameObject go, int depth )
		{
			foreach ( var component in go.GetComponents<Component>() )
				WireFields( component, go, depth );
		}

		static void WireFields( object target, GameObject owner, int depth )
		{
			if ( depth > MaxDepth || target == null )
				return;
			for ( var type = target.GetType(); type != null && type.Assembly.GetName().Name == "Game"; type = type.BaseType ) {
				foreach ( var field in type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) ) {
					if ( !field.IsPublic && field.GetCustomAttribute<SerializeField>() == null )
						continue;
					if ( field.IsNotSerialized || field.IsInitOnly )
						continue;
					var value = field.GetValue( target );
					var fieldType = field.FieldType;
					if ( fieldType == typeof( GameObject ) ) {
						if ( (UnityEngine.Object)value == null )
							field.SetValue( target, Child( owner, field.Name, null, depth ) );
					} else if ( typeof( Component ).IsAssignableFrom( fieldType ) ) {
						if ( (UnityEngine.Object)value == null && !fieldType.IsAbstract )
							field.SetValue( target, fieldType == typeof( Transform )
								? Child( owner, field.Name, null, depth ).transform
								: Child( owner, field.Name, fieldType, depth ).GetComponent( fieldType ) );
					} else if ( value != null && !fieldType.IsValueType && fieldType.IsSerializable
						&& !typeof( UnityEngine.Object ).IsAssignableFrom( fieldType ) && fieldType.Assembly.GetName().Name == "Game" ) {
						WireFields( value, owner, depth + 1 );
					}
				}
			}
		}

		static GameObject Child( GameObject owner, string name, Type component, int depth )
		{
			var go = new GameObject( name.TrimStart( '_' ) );
			go.transform.SetParent( owner.transform, false );
			if ( component != null ) {
				go.AddComponent( component );
				Wire( go, depth + 1 );
			}
			return go;
		}
	}
}
