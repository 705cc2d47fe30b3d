// Asset of a GalteVel state machine: owns its objects (an object's ID is its index), clones itself for a runtime owner, runs its layers and saves a clone's runtime state.
/*
 * Asset form (Resources "<path>.asset.json"): the machine's fields, with its objects made in place and
 * referring to each other by "$id", e.g.
 * { "$type": "QuestSystem.QuestStateMachine", "questId": "Quest 0",
 *   "objects": [ { "$type": "GalteVel.LayersGroup", "$id": "root", "groupName": "Root", "objects": [ { "ref": "main" } ] },
 *                { "$type": "GalteVel.ActionsLayer", "$id": "main", "layerName": "Main", ... }, ... ],
 *   "layersGroup": { "ref": "root" }, "variablesGroup": { "ref": "variables" } }
 * "objects" lists every object of the machine; an object's ID is its index there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace GalteVel
{
	/// <summary>
	/// An object's ID is its index in objects, and GetObjectByID, Clone, ToJson and FromJson all
	/// rely on that. Anything that removes or reorders entries therefore changes the IDs of later
	/// objects.
	/// </summary>
	public class StateMachine : ScriptableObject, ISerializationCallbackReceiver
	{
		/// <summary>
		/// One saved variable: its ID, plus parallel lists of field names and their values as
		/// invariant-culture strings. ToJson always adds one name and one value together.
		/// </summary>
		[Serializable]
		private class VariableState
		{
			public int id;
			public List<string> fields = new List<string>();
			public List<string> values = new List<string>();
		}

		[Serializable]
		private class RuntimeState
		{
			public List<int> layers = new List<int>();
			public List<int> nodes = new List<int>();
			public List<VariableState> variables = new List<VariableState>();
		}

		/// <summary>
		/// Wraps the GameObject that a runtime clone was made for. Clone sets it, and it is never
		/// replaced afterwards.
		/// </summary>
		public class RuntimeOwner
		{
			private readonly GameObject gameObject;

			public RuntimeOwner(GameObject inGameObject)
			{
				gameObject = inGameObject;
			}

			public GameObject GameObject
			{
				get
				{
					return gameObject;
				}
			}
		}

		private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		/// <summary>
		/// These are private fields of StateMachineObject and ActionsLayer, written through
		/// reflection by Clone, CreateStateMachineObject and FromJson. GetField returns null if a
		/// field is renamed, so the names must match the declarations.
		/// </summary>
		private static readonly FieldInfo originalIDField = typeof(StateMachineObject).GetField("originalID", BindingFlags.Instance | BindingFlags.NonPublic);
		private static readonly FieldInfo createdInRuntimeField = typeof(StateMachineObject).GetField("createdInRuntime", BindingFlags.Instance | BindingFlags.NonPublic);
		private static readonly FieldInfo currentNodeField = typeof(ActionsLayer).GetField("currentNode", BindingFlags.Instance | BindingFlags.NonPublic);
		/// <summary>
		/// Each machine made by Clone is registered here until its Delete call. InvokeEventGlobal
		/// sends events to every machine still in this list.
		/// </summary>
		private static readonly List<StateMachine> runtimeStateMachines = new List<StateMachine>();

		[SerializeField]
		[IgnoreFieldInDataDescriptor]
		private List<StateMachineObject> objects = new List<StateMachineObject>();
		[SerializeField]
		[IgnoreFieldInDataDescriptor]
		protected LayersGroup layersGroup;
		[SerializeField]
		[IgnoreFieldInDataDescriptor]
		protected VariablesGroup variablesGroup;

		/// <summary>
		/// Only Clone sets this flag. As a result, only objects created on a clone after cloning
		/// get marked as created in runtime.
		/// </summary>
		private bool isRuntime;
		private RuntimeOwner stateMachineOwner;

		public LayersGroup LayersGroup
		{
			get
			{
				return layersGroup;
			}
		}

		public VariablesGroup VariablesGroup
		{
			get
			{
				return variablesGroup;
			}
		}

		public RuntimeOwner StateMachineOwner
		{
			get
			{
				return stateMachineOwner;
			}
		}

		/// <summary>
		/// Both root groups are made through CreateStateMachineObject, so they get IDs in objects
		/// like any other object. IsNotCollectable keeps them as the roots of collection.
		/// </summary>
		protected virtual void Initialize()
		{
			layersGroup = CreateStateMachineObject<LayersGroup>();
			layersGroup.GroupName = "Root";

			variablesGroup = CreateStateMachineObject<VariablesGroup>();
			variablesGroup.GroupName = "Root";
		}

		#region Objects

		public T CreateStateMachineObject<T>() where T : StateMachineObject
		{
			return CreateStateMachineObject(typeof(T)) as T;
		}

		/// <summary>
		/// The object is appended before Initialize runs, so its ID is the old count. Objects that
		/// its initializer creates come after it. For example, with 3 objects a new
		/// NodeEnterBehaviour gets ID 3 and the NodeEnter it creates gets ID 4.
		/// </summary>
		public StateMachineObject CreateStateMachineObject(Type type)
		{
			StateMachineObject obj = (StateMachineObject)CreateInstance(type);
			obj.name = type.Name;
			obj.Owner = this;
			objects.Add(obj);
			if (isRuntime)
			{
				createdInRuntimeField.SetValue(obj, true);
			}

			IInitializableStateMachineObject initializable = obj as IInitializableStateMachineObject;
			if (initializable != null)
			{
				initializable.Initialize();
			}
			return obj;
		}

		/// <summary>
		/// Returns -1 for an object that is not in the list.
		/// </summary>
		public int GetObjectID(StateMachineObject obj)
		{
			return objects.IndexOf(obj);
		}

		/// <summary>
		/// Any out-of-range ID gives null, including the -1 that ToJson saves for a layer with no
		/// current node.
		/// </summary>
		public StateMachineObject GetObjectByID(int id)
		{
			if (id < 0 || id >= objects.Count)
			{
				return null;
			}
			return objects[id];
		}

		/// <summary>
		/// Takes the object out without destroying it. List.Remove shifts every later object's ID
		/// down by one.
		/// </summary>
		public void RemoveFromStateMachine(StateMachineObject obj)
		{
			objects.Remove(obj);
		}

		/// <summary>
		/// Removes and destroys the object, then runs a collection. That collection can destroy
		/// further objects that only this one kept reachable.
		/// </summary>
		public void DeleteObject(StateMachineObject obj)
		{
			objects.Remove(obj);
			DestroyImmediate(obj);
			CollectObjects();
		}

		/// <summary>
		/// Returns the first match in ID order, or null.
		/// </summary>
		public T Find<T>(Predicate<T> predicate) where T : StateMachineObject
		{
			for (int i = 0; i < objects.Count; i++)
			{
				T obj = objects[i] as T;
				if (obj != null && predicate(obj))
				{
					return obj;
				}
			}
			return null;
		}

		/// <summary>
		/// Builds a new list in ID order, so a caller can change it without touching objects.
		/// </summary>
		public IEnumerable<T> FindAll<T>() where T : StateMachineObject
		{
			List<T> result = new List<T>();
			for (int i = 0; i < objects.Count; i++)
			{
				T obj = objects[i] as T;
				if (obj != null)
				{
					result.Add(obj);
				}
			}
			return result;
		}

		public List<Variable> GetAllVariables()
		{
			return new List<Variable>(FindAll<Variable>());
		}

		/// <summary>
		/// These are the roots from which CollectObjects starts. A subclass can override this to
		/// keep more objects alive.
		/// </summary>
		public virtual bool IsNotCollectable(StateMachineObject obj)
		{
			return obj == layersGroup || obj == variablesGroup;
		}

		/// <summary>
		/// With no root variables group every variable counts as in place. Otherwise a variable is
		/// in place only when the group's Contains, called with true, does not find it.
		/// </summary>
		public virtual bool IsInPlaceVariable(Variable variable)
		{
			return variablesGroup == null || !variablesGroup.Contains(variable, true);
		}

		// Destroys the objects no longer reachable from the kept ones, then lets the holders drop them.
		private void CollectObjects()
		{
			// Mark phase: start from the non-null roots and follow FindReferences depth-first.
			// When reachable.Add returns false the object was already visited, so cycles end.
			HashSet<StateMachineObject> reachable = new HashSet<StateMachineObject>();
			Stack<StateMachineObject> pending = new Stack<StateMachineObject>();
			for (int i = 0; i < objects.Count; i++)
			{
				StateMachineObject obj = objects[i];
				if (obj != null && IsNotCollectable(obj))
				{
					pending.Push(obj);
				}
			}
			while (pending.Count > 0)
			{
				StateMachineObject obj = pending.Pop();
				if (obj == null || !reachable.Add(obj))
				{
					continue;
				}
				HashSet<StateMachineObject> references = new HashSet<StateMachineObject>();
				obj.FindReferences(references);
				foreach (StateMachineObject reference in references)
				{
					pending.Push(reference);
				}
			}

			// Sweep phase: it walks backwards so that RemoveAt does not shift entries that have
			// not been checked yet. Null slots are dropped as well, which renumbers later IDs.
			for (int i = objects.Count - 1; i >= 0; i--)
			{
				StateMachineObject obj = objects[i];
				if (obj == null || !reachable.Contains(obj))
				{
					objects.RemoveAt(i);
					if (obj != null)
					{
						DestroyImmediate(obj);
					}
				}
			}

			// Handlers are told only after the sweep, so they see the final list.
			for (int i = 0; i < objects.Count; i++)
			{
				IObjectsRemovedHandler handler = objects[i] as IObjectsRemovedHandler;
				if (handler != null)
				{
					handler.OnObjectsCollected();
				}
			}
		}

		#endregion

		#region Runtime

		/// <summary>
		/// The clone keeps the asset's name and gets its own serialized fields declared below
		/// StateMachine. It then receives one copy per object at the same index. Null slots stay
		/// null so that IDs line up between the original and the clone.
		/// </summary>
		public virtual StateMachine Clone(GameObject owner)
		{
			StateMachine clone = (StateMachine)CreateInstance(GetType());
			clone.name = name;
			clone.isRuntime = true;
			clone.stateMachineOwner = new RuntimeOwner(owner);
			CopySerializedFields(this, clone, typeof(StateMachine));

			List<StateMachineObject> originals = objects;
			for (int i = 0; i < originals.Count; i++)
			{
				StateMachineObject original = originals[i];
				StateMachineObject copy = null;
				if (original != null)
				{
					copy = (StateMachineObject)CreateInstance(original.GetType());
					copy.name = original.name;
					// Fields of StateMachineObject itself are not copied. Owner and originalID are
					// set here instead, with originalID being the index i in the original.
					CopySerializedFields(original, copy, typeof(StateMachineObject));
					copy.Owner = clone;
					originalIDField.SetValue(copy, i);
				}
				clone.objects.Add(copy);
			}
			// RestoreReferences runs only once every copy exists in clone.objects and is owned by
			// the clone. CopyValue leaves references to Unity objects pointing at the original
			// machine's objects.
			for (int i = 0; i < clone.objects.Count; i++)
			{
				if (clone.objects[i] != null)
				{
					clone.objects[i].RestoreReferences();
				}
			}

			// The root groups are found by index: the original group's ID names its copy. A group
			// missing from the original gives -1 and so null.
			clone.layersGroup = clone.GetObjectByID(GetObjectID(layersGroup)) as LayersGroup;
			clone.variablesGroup = clone.GetObjectByID(GetObjectID(variablesGroup)) as VariablesGroup;
			// Each original variable is paired with its copy at the same index for the subclass
			// hook below.
			for (int i = 0; i < originals.Count; i++)
			{
				Variable variable = originals[i] as Variable;
				if (variable != null)
				{
					clone.TrySetAsStateMachineVariable(variable, this, clone.objects[i] as Variable);
				}
			}

			runtimeStateMachines.Add(clone);
			return clone;
		}

		/// <summary>
		/// Does nothing in this class. It is called once per variable during Clone, after the root
		/// groups are set.
		/// </summary>
		protected virtual void TrySetAsStateMachineVariable(Variable variable, StateMachine original, Variable created)
		{
		}

		/// <summary>
		/// Does nothing while there is no layers group.
		/// </summary>
		public void Update()
		{
			if (LayersGroup != null)
			{
				LayersGroup.UpdateGroup();
			}
		}

		/// <summary>
		/// Unity's Destroy is deferred to the end of the frame, so the objects still exist during
		/// the rest of the current frame.
		/// </summary>
		public void Delete()
		{
			runtimeStateMachines.Remove(this);
			for (int i = 0; i < objects.Count; i++)
			{
				if (objects[i] != null)
				{
					Destroy(objects[i]);
				}
			}
			Destroy(this);
		}

		public static void InvokeEventGlobal(string eventName, object eventData)
		{
			// A destroyed machine compares equal to null through Unity's == operator, so RemoveAll
			// drops it. The array copy lets a handler create or delete machines without disturbing
			// this loop.
			runtimeStateMachines.RemoveAll(x => x == null);
			StateMachine[] machines = runtimeStateMachines.ToArray();
			for (int i = 0; i < machines.Length; i++)
			{
				LayersGroup group = machines[i] != null ? machines[i].LayersGroup : null;
				if (group != null)
				{
					group.OnEvent(eventName, eventData);
				}
			}
		}

		// Runtime state: the current node of every actions layer and the plain field values of every variable.
		public string ToJson()
		{
			// Layer and variable entries are keyed by index. The JSON therefore only fits a
			// machine whose objects sit at the same indexes, such as another clone of the same
			// asset.
			RuntimeState state = new RuntimeState();
			for (int i = 0; i < objects.Count; i++)
			{
				ActionsLayer layer = objects[i] as ActionsLayer;
				if (layer != null)
				{
					state.layers.Add(i);
					state.nodes.Add(layer.CurrentNode != null ? GetObjectID(layer.CurrentNode) : -1);
				}

				Variable variable = objects[i] as Variable;
				if (variable != null)
				{
					VariableState variableState = new VariableState();
					variableState.id = i;
					// Walks from the concrete type up to, but excluding, StateMachineObject, and
					// DeclaredOnly lists each field once. Only non-null serialized fields of
					// primitive, enum or string type are kept. For example, a StringVariable named
					// "Name" holding "abc" gives fields [value, variableName] and values [abc,
					// Name], and a null string is not written.
					for (Type type = variable.GetType(); type != typeof(StateMachineObject); type = type.BaseType)
					{
						foreach (FieldInfo field in type.GetFields(InstanceFields))
						{
							if (!IsSerializedField(field) || !IsPlainType(field.FieldType))
							{
								continue;
							}
							object value = field.GetValue(variable);
							if (value == null)
							{
								continue;
							}
							variableState.fields.Add(field.Name);
							// Invariant culture writes 1.5 as "1.5" in every locale, which matches
							// what Convert.ChangeType expects in FromJson.
							variableState.values.Add(Convert.ToString(value, CultureInfo.InvariantCulture));
						}
					}
					state.variables.Add(variableState);
				}
			}
			return JsonUtility.ToJson(state);
		}

		/// <summary>
		/// Null or empty input, or a null parse result, leaves the machine unchanged.
		/// </summary>
		public void FromJson(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return;
			}
			RuntimeState state = JsonUtility.FromJson<RuntimeState>(json);
			if (state == null)
			{
				return;
			}

			// Only pairs present in both lists are used, and an ID that no longer names an
			// ActionsLayer is skipped. A node ID of -1, or one that is not a Node, sets
			// currentNode to null. The field is written directly, so no layer method runs.
			for (int i = 0; i < state.layers.Count && i < state.nodes.Count; i++)
			{
				ActionsLayer layer = GetObjectByID(state.layers[i]) as ActionsLayer;
				if (layer != null)
				{
					currentNodeField.SetValue(layer, GetObjectByID(state.nodes[i]) as Node);
				}
			}

			for (int i = 0; i < state.variables.Count; i++)
			{
				VariableState variableState = state.variables[i];
				Variable variable = GetObjectByID(variableState.id) as Variable;
				if (variable == null)
				{
					continue;
				}
				// Names are looked up from the concrete type upward, and unknown names or
				// non-plain field types are skipped. Enums are parsed by the name that
				// Convert.ToString wrote, and bool reads "True" or "False". A value that does not
				// parse throws.
				for (int j = 0; j < variableState.fields.Count && j < variableState.values.Count; j++)
				{
					FieldInfo field = FindField(variable.GetType(), variableState.fields[j]);
					if (field == null || !IsPlainType(field.FieldType))
					{
						continue;
					}
					string value = variableState.values[j];
					field.SetValue(variable, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value) : Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
				}
			}
		}

		#endregion

		#region Serialization

		public void OnBeforeSerialize()
		{
		}

		// The objects of a loaded asset belong to it.
		public void OnAfterDeserialize()
		{
			for (int i = 0; i < objects.Count; i++)
			{
				if (objects[i] != null && objects[i].Owner != this)
				{
					objects[i].Owner = this;
				}
			}
		}

		/// <summary>
		/// Type.GetType finds a plain full name only in the calling assembly and the core library,
		/// so every loaded assembly is then tried in turn. The first match wins, and the result is
		/// null if none is found.
		/// </summary>
		internal static Type FindType(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
			{
				return null;
			}
			Type type = Type.GetType(typeName);
			if (type != null)
			{
				return type;
			}
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(typeName);
				if (type != null)
				{
					return type;
				}
			}
			return null;
		}

		/// <summary>
		/// Walks base types because DeclaredOnly hides inherited fields. The most derived
		/// declaration of a name is found first.
		/// </summary>
		private static FieldInfo FindField(Type type, string fieldName)
		{
			for (; type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(fieldName, InstanceFields);
				if (field != null)
				{
					return field;
				}
			}
			return null;
		}

		/// <summary>
		/// Same rule as Unity's serializer: an instance field that is not readonly, const or
		/// [NonSerialized], and is public or marked [SerializeField].
		/// </summary>
		private static bool IsSerializedField(FieldInfo field)
		{
			return !field.IsStatic && !field.IsInitOnly && !field.IsLiteral
				&& !field.IsDefined(typeof(NonSerializedAttribute), false)
				&& (field.IsPublic || field.IsDefined(typeof(SerializeField), false));
		}

		/// <summary>
		/// These are the types that ToJson can write as a string and FromJson can parse back.
		/// </summary>
		private static bool IsPlainType(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string);
		}

		// Copies the serialized fields declared below stopType, as Unity's serializer copies an object.
		private static void CopySerializedFields(object source, object target, Type stopType)
		{
			// With a null stopType the whole chain up to object is copied. With StateMachineObject
			// as stopType, the fields of StateMachineObject and its bases are left at their
			// defaults.
			for (Type type = source.GetType(); type != null && type != stopType; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(InstanceFields))
				{
					if (IsSerializedField(field))
					{
						field.SetValue(target, CopyValue(field.GetValue(source)));
					}
				}
			}
		}

		/// <summary>
		/// Unity objects, value types and strings are shared as they are. Arrays and List&lt;T&gt;
		/// get new containers with each element copied in turn. Serializable types outside the core
		/// library are copied field by field, and any other object is shared.
		/// </summary>
		private static object CopyValue(object value)
		{
			if (value == null)
			{
				return null;
			}
			Type type = value.GetType();
			if (value is UnityEngine.Object || type.IsValueType || type == typeof(string))
			{
				return value;
			}
			if (type.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					copy.SetValue(CopyValue(source.GetValue(i)), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList source = (IList)value;
				IList copy = (IList)Activator.CreateInstance(type);
				for (int i = 0; i < source.Count; i++)
				{
					copy.Add(CopyValue(source[i]));
				}
				return copy;
			}
			// The assembly check keeps core library types, which may be marked Serializable too,
			// on the shared path below.
			if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
			{
				// The parameterless constructor, private included, is used when one exists so that
				// field initializers run. Otherwise an uninitialized instance is made, with every
				// field zero or null, and CopySerializedFields with a null stop then fills every
				// level.
				object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true)
					: RuntimeHelpers.GetUninitializedObject(type);
				CopySerializedFields(value, copy, null);
				return copy;
			}
			return value;
		}

		#endregion
	}
}
