/*
 * Provides reflection lookups: reading, writing and describing fields reached through a ValuePath,
 * listing a type's serializable fields, and finding or constructing types by short name or by
 * interface. DataDescriptor gathers a type's fields once, and ReflectionHelper caches one per type
 * in a static dictionary that GetField and SetField resolve names through. The path methods walk a
 * ValuePath token by token, treating index tokens as IList positions and name tokens as fields
 * found up the base-type chain. The type lookups share two static indexes that Init fills on the
 * first call needing them.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using GalteVelReflectionUtility;
using GalteVel;
using System.Collections;
using UnityEngine;

namespace GalteVel
{
    /// <summary>
    /// Marker attribute: AddTypeFields skips any field carrying it, even a public or
    /// [SerializeField] one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class IgnoreFieldInDataDescriptorAttribute : Attribute
    {
        public IgnoreFieldInDataDescriptorAttribute() { }
    }

    [System.Obsolete]
    public class DataDescriptor
    {
        /// <summary>
        /// Instance fields only, public and non-public, so static fields never enter a descriptor.
        /// GetFields with these flags returns a type's own private fields but not the private
        /// fields of its bases, which is why GetFieldsIncludingBase walks the chain itself.
        /// </summary>
        BindingFlags bindFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Maps a name to the first accepted field with that name; later fields of the same name
        /// from other declaring types go only into fields.
        /// </summary>
        Dictionary<string, FieldInfo> fieldsByName = new Dictionary<string, FieldInfo>();
        /// <summary>
        /// Every accepted field in visiting order, including shadowed base fields that share a name
        /// with a derived one; FieldsCount and the int indexer read this list.
        /// </summary>
        List<FieldInfo> fields = new List<FieldInfo>();


        public DataDescriptor(Type type)
        {
            AddTypeFields(type);
        }

        /// <summary>
        /// A field is kept when it has neither NonSerializedAttribute nor
        /// IgnoreFieldInDataDescriptorAttribute and is either public or marked
        /// UnityEngine.SerializeField. The attribute tests compare exact types, so an attribute
        /// class derived from one of these does not count.
        /// </summary>
        void AddTypeFields(Type type)
        {
            FieldInfo[] typeFields = GetFieldsIncludingBase(type);
            foreach (FieldInfo info in typeFields)
            {
                object[] attributes = info.GetCustomAttributes(true);
                if (Array.Exists(attributes, x => x.GetType() == typeof(NonSerializedAttribute)))
                {
                    continue;
                }

                if (Array.Exists(attributes, x => x.GetType() == typeof(IgnoreFieldInDataDescriptorAttribute)))
                {
                    continue;
                }

                if (info.IsPublic == false)
                {
                    if (Array.Exists(attributes, x => x.GetType() == typeof(UnityEngine.SerializeField)) == false)
                    {
                        continue;
                    }
                }
                
                // A name already registered with the same DeclaringType is the same field reached
                // again through another level of the hierarchy, and it is dropped. With a
                // different DeclaringType it is a shadowed field: it is appended to fields while
                // fieldsByName keeps the earlier one. Example: Derived declares new int hp over
                // Base.hp; both land in fields, and this["hp"] returns whichever of the two was
                // met first.
                FieldInfo existedField = null;
                if (fieldsByName.TryGetValue(info.Name, out existedField))
                {
                    if(existedField.DeclaringType == info.DeclaringType)
                    {
                        continue;
                    }
                }
                if (existedField == null)
                {
                    fieldsByName.Add(info.Name, info);
                }
                fields.Add(info);
            }
        }

        /// <summary>
        /// Walks from type up through object, adding each level's fields to a set, so private
        /// fields of every base class are collected too. Public and protected inherited fields come
        /// back from more than one level; any repeat the set keeps is dropped by the DeclaringType
        /// check in AddTypeFields.
        /// </summary>
        protected FieldInfo[] GetFieldsIncludingBase(Type type)
        {
            HashSet<FieldInfo> fieldsInfoWithInheritance = new HashSet<FieldInfo>();
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo[] currentFieldsInfo = t.GetFields(bindFlags);
                foreach (FieldInfo i in currentFieldsInfo)
                {
                    fieldsInfoWithInheritance.Add(i);
                }
            }
            return fieldsInfoWithInheritance.ToArray();
        }

        public int FieldsCount
        {
            get { return fields.Count; }
        }
        /// <summary>
        /// Position in fields; an out-of-range index throws from the List.
        /// </summary>
        public FieldInfo this[int index]
        {
            get { return GetFieldInfo(index); }
        }
        /// <summary>
        /// Returns null for an unknown name; for a shadowed name only the field registered first is
        /// reachable this way.
        /// </summary>
        public FieldInfo this[string name]
        {
            get { return GetFieldInfo(name); }
        }

        public FieldInfo GetFieldInfo(int index)
        {
            return fields[index];
        }

        public FieldInfo GetFieldInfo(string name)
        {
            FieldInfo field = null;
            fieldsByName.TryGetValue(name, out field);
            return field;
        }
    }

    /// <summary>
    /// The descriptor cache and the type indexes below are static fields shared by every caller.
    /// </summary>
    [System.Obsolete]
    public static class ReflectionHelper
    {
        /// <summary>
        /// Adds Static and FlattenHierarchy to the instance flags, so lookups also find static
        /// members, including public and protected statics inherited from base types.
        /// </summary>
        static BindingFlags Flags
        {
            get
            {
                return BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            }
        }

        /// <summary>
        /// GetField does not return private fields declared on a base type even with NonPublic, so
        /// on a miss this recurses into BaseType; it ends with null once the chain runs out past
        /// object.
        /// </summary>
        public static FieldInfo GetFieldInfoFullHierarchy(string name, Type type)
        {
            if (type == null)
            {
                return null;
            }

            FieldInfo field = type.GetField(name, Flags);

            if (field == null)
            {
                return GetFieldInfoFullHierarchy(name, type.BaseType);
            }

            return field;
        }

        /// <summary>
        /// Replaces obj at each token. An index token takes that element of obj as an IList. A name
        /// token on an IList counts only as "size", giving the list's Count; any other name leaves
        /// obj unchanged. Any other name reads the field found up the runtime type's hierarchy.
        /// Example: for tokens items, 2, hp, obj becomes items, then items[2], then its hp value.
        /// </summary>
        public static object GetValueByPath(object obj, ValuePath path)
        {
            for (int i = 0; i < path.Count; i++)
            {
                // Taken from the runtime type at each step, so fields declared only on a subclass
                // of a field's declared type are still found.
                Type type = obj != null ? obj.GetType() : null;

                Token token = path[i];

                if (token.IsIndex)
                {
                    System.Collections.IList list = obj as System.Collections.IList;
                    obj = list[token.Index];
                }
                else
                {
                    if (obj is System.Collections.IList)
                    {
                        if (token.TokenString == "size")
                        {
                            System.Collections.IList list = obj as System.Collections.IList;
                            obj = list != null ? list.Count : 0;
                        }
                    }
                    else
                    {
                        // A name missing from the whole hierarchy leaves fieldInfo null, and
                        // GetValue then throws.
                        FieldInfo fieldInfo = GetFieldInfoFullHierarchy(token.TokenString, type);
                        obj = fieldInfo.GetValue(obj);
                    }
                }
            }

            return obj;
        }

        /// <summary>
        /// Returns the FieldInfo of the last named field instead of a value. Trailing index tokens
        /// are trimmed first, so a path ending in an element reports the collection field:
        /// items[2][3] is cut back to items.
        /// </summary>
        public static FieldInfo GetFieldInfoByPath(object obj, ValuePath path)
        {
            ValuePath currentPath = new ValuePath(path);

            // The lastIndex > 0 bound keeps at least token 0, so a path made only of index tokens
            // still visits its first token.
            int lastIndex = currentPath.Count - 1;
            for (; lastIndex > 0 && currentPath[lastIndex].IsIndex == true; lastIndex--)
            {
            }

            FieldInfo result = null;

            for (int i = 0; i <= lastIndex; i++)
            {
                Type type = obj != null ? obj.GetType() : null;

                Token token = currentPath[i];

                if (token.IsIndex)
                {
                    System.Collections.IList list = obj as System.Collections.IList;
                    obj = list[token.Index];
                }
                else
                {
                    if (obj is System.Collections.IList)
                    {
                        if (token.TokenString == "size")
                        {
                            System.Collections.IList list = obj as System.Collections.IList;
                            obj = list != null ? list.Count : 0;
                        }
                    }
                    else
                    {
                        result = GetFieldInfoFullHierarchy(token.TokenString, type);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Includes inherited attributes, and returns an empty array rather than null when no field
        /// resolves, so callers can iterate directly.
        /// </summary>
        public static object[] GetFieldAttributesByPath(object obj, ValuePath path)
        {
            FieldInfo last = GetFieldInfoByPath(obj, path);
            if (last == null)
            {
                return new object[0];
            }

            return last.GetCustomAttributes(true);
        }

        /// <summary>
        /// Walks like GetValueByPath over every token but the last, then writes. A final index
        /// token stores value into that IList slot; a final name stores it into the field found on
        /// the reached object's runtime type. Example: for tokens items, 2, hp, obj is walked to
        /// items[2] and its hp is set.
        /// </summary>
        public static void SetValueByPath(object obj, object value, ValuePath path)
        {
            for (int i = 0; i < path.Count - 1; i++)
            {
                Type type = obj != null ? obj.GetType() : null;

                Token token = path[i];

                if (token.IsIndex)
                {
                    System.Collections.IList list = obj as System.Collections.IList;
                    obj = list[token.Index];
                }
                else
                {
                    if (obj is System.Collections.IList)
                    {
                        if (token.TokenString == "size")
                        {
                            System.Collections.IList list = obj as System.Collections.IList;
                            obj = list != null ? list.Count : 0;
                        }
                    }
                    else
                    {
                        FieldInfo fieldInfo = GetFieldInfoFullHierarchy(token.TokenString, type);
                        obj = fieldInfo.GetValue(obj);
                    }
                }
            }

            Token lastToken = path[path.Count - 1];
            if (lastToken.IsIndex)
            {
                System.Collections.IList list = obj as System.Collections.IList;
                list[lastToken.Index] = value;
            }
            else
            {
                FieldInfo fieldInfo = GetFieldInfoFullHierarchy(lastToken.TokenString, obj.GetType());
                fieldInfo.SetValue(obj, value);
            }
        }

        /// <summary>
        /// One DataDescriptor per type, built on first request by GetDescriptorFor and never
        /// evicted.
        /// </summary>
        static Dictionary<Type, DataDescriptor> descriptors = new Dictionary<Type, DataDescriptor>();

        public static DataDescriptor GetDescriptorFor(Type type)
        {
            DataDescriptor descriptor = null;
            if (!descriptors.TryGetValue(type, out descriptor))
            {
                descriptor = new DataDescriptor(type);
                descriptors.Add(type, descriptor);
            }

            return descriptor;
        }

        /// <summary>
        /// The field is looked up on the declared type T, not on owner's runtime type, and only
        /// among the fields DataDescriptor accepts. An unknown or filtered-out name gives a null
        /// FieldInfo, and the call throws.
        /// </summary>
        public static object GetField<T>(string name, T owner)
        {
            return GetDescriptorFor(typeof(T)).GetFieldInfo(name).GetValue(owner);
        }

        /// <summary>
        /// Uses the same lookup as GetField; SetValue throws if value is not assignable to the
        /// field's type.
        /// </summary>
        public static void SetField<T>(string name, T owner, object value)
        {
            FieldInfo field = GetDescriptorFor(typeof(T)).GetFieldInfo(name);
            field.SetValue(owner, value);
        }

        /// <summary>
        /// Uses the default binder with Flags, so static and non-public overloads are found too;
        /// returns null when no overload matches the given parameter types.
        /// </summary>
        public static MethodInfo GetMethod(Type type, string name, params Type[] parametersTypes)
        {
            return type.GetMethod(name, Flags, null, parametersTypes, null);
        }

        public static FieldInfo GetFieldInfo(Type type, string name)
        {
            return type.GetField(name, Flags);
        }

        public static FieldInfo GetFieldInfo<T>(string name)
        {
            return typeof(T).GetField(name, Flags);
        }

        public static List<Type> GetDerivedClasses<T>()
        {
            return GetDerivedClasses(typeof(T));
        }

        /// <summary>
        /// Counts BaseType steps from derived up to parent. It returns 0 for the same type and -1
        /// when derived is not a subclass, which covers any interface given as parent. Example:
        /// with C : B : A, distance(A, C) is 2.
        /// </summary>
        public static int GetInheritenceDistance(Type parent, Type derived)
        {
            if (parent == derived)
            {
                return 0;
            }

            if (!derived.IsSubclassOf(parent))
            {
                return -1;
            }

            Type test = derived;
            int result = 0;
            while (test != parent)
            {
                test = test.BaseType;
                result++;
            }
            return result;
        }

        /// <summary>
        /// Scans every type indexed by Init and keeps strict subclasses of inType. The type itself
        /// and implementers of an interface are left out, because IsSubclassOf is false in both
        /// cases. The set stops a type from being listed twice.
        /// </summary>
        public static List<Type> GetDerivedClasses(this Type inType)
        {
            if (!isInitialized)
            {
                Init();
            }

            Type type = inType;
            var nameMapEnubmerator = typesByName.Values;
            HashSet<Type> result = new HashSet<Type>();
            foreach (List<Type> types in nameMapEnubmerator)
            {
                foreach (Type t in types)
                {
                    if (result.Contains(t))
                    {
                        continue;
                    }

                    if (t.IsSubclassOf(type))
                    {
                        result.Add(t);
                    }
                }
            }
            return result.ToList<Type>();
        }

        [System.Obsolete]
        public static T[] GetAttributes<T>(this Type type, bool inherit) where T : Attribute
        {
            return type.GetCustomAttributes(typeof(T), inherit) as T[];
        }

        [System.Obsolete]
        public static T[] GetAttributes<T, S>(bool inherit) where T : Attribute
        {
            return GetAttributes<T>(typeof(S), inherit);
        }

        [System.Obsolete]
        public static T GetAttribute<T>(this Type type, bool inherit) where T : Attribute
        {
            T[] attributes = GetAttributes<T>(type, inherit);
            // Gives the first matching attribute, or null when the type has none.
            return attributes.Length > 0 ? attributes[0] : null;
        }

        [System.Obsolete]
        public static T GetAttribute<T, S>(bool inherit) where T : Attribute
        {
            return GetAttribute<T>(typeof(S), inherit);
        }

        

        #region TypesLayer

        /// <summary>
        /// The query is deferred: assemblies are scanned each time the result is enumerated, not
        /// when this returns. It also lacks the per-assembly catch that Init uses.
        /// </summary>
        public static IEnumerable<Type> GetTypesWithAttribute<TAttribute>(bool inherit) where TAttribute : Attribute
        {
            return (from a in AppDomain.CurrentDomain.GetAssemblies()
                    from t in a.GetTypes()
                    where t.IsDefined(typeof(TAttribute), inherit)
                    select t);
        }

        /// <summary>
        /// Keyed by Type.Name without namespace, so types that share a short name across namespaces
        /// or assemblies collect in one list in registration order.
        /// </summary>
        static Dictionary<string, List<Type>> typesByName = new Dictionary<string, List<Type>>();
        /// <summary>
        /// Maps each interface to every type whose GetInterfaces lists it, which includes derived
        /// interfaces and abstract classes as well as concrete ones.
        /// </summary>
        static Dictionary<Type, List<Type>> typesByInterfaces = new Dictionary<Type, List<Type>>();
        /// <summary>
        /// Set only after Init has scanned every loaded assembly; assemblies loaded after the first
        /// lookup are never indexed.
        /// </summary>
        static bool isInitialized = false;

        /// <summary>
        /// Returns the first type registered under that short name, or null if none is registered.
        /// Example: with two types named Config, GetType("Config") gives whichever one Init met
        /// first.
        /// </summary>
        public static Type GetType(string name)
        {
            if (!isInitialized)
            {
                Init();
            }

            List<Type> types = null;
            if (typesByName.TryGetValue(name, out types))
            {
                if (types.Count == 0)
                {
                    return null;
                }

                return types[0];
            }

            return null;
        }

        /// <summary>
        /// Returns the cached list itself, so callers must not modify it; an unknown interface gets
        /// a fresh empty list.
        /// </summary>
        public static List<Type> GetTypesImplementingInterface(Type type)
        {
            if (!isInitialized)
            {
                Init();
            }

            List<Type> types = null;
            if (typesByInterfaces.TryGetValue(type, out types))
            {
                if (types.Count == 0)
                {
                    return new List<Type>();
                }
                return types;
            }

            return new List<Type>();
        }

        /// <summary>
        /// Picks the first concrete entry, skipping derived interfaces and abstract classes;
        /// returns null when none qualifies.
        /// </summary>
        public static Type GetTypeImplementingInterface(Type type)
        {
            if (!isInitialized)
            {
                Init();
            }

            var types = GetTypesImplementingInterface(type);
            if (types.Count == 0)
            {
                return null;
            }

            return types.Find(x => !x.IsInterface && !x.IsAbstract);
        }

        /// <summary>
        /// Resolves the interface by short name first, then finds its concrete implementer.
        /// </summary>
        public static Type GetTypeImplementingInterface(string type)
        {
            if (!isInitialized)
            {
                Init();
            }

            return GetTypeImplementingInterface(GetType(type));
        }

        /// <summary>
        /// byType chooses between building the type with that short name and building the first
        /// concrete implementer of the interface with that name. The constructor is chosen from the
        /// runtime types of the arguments, so a null argument makes the lookup throw. Any failure,
        /// such as no type or no matching constructor, is logged and gives null.
        /// </summary>
        static object CreateInstance(string typeName, bool byType, params object[] parameters)
        {
            try
            {
                Type type = byType ? GetType(typeName) : GetTypeImplementingInterface(typeName);
                ConstructorInfo ctor = type.GetConstructor(Array.ConvertAll<object, Type>(parameters, x => x.GetType()));
                return ctor.Invoke(parameters);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e.Message + " " + e.StackTrace);
            }

            return null;
        }

        public static object CreateInstance(string typeName, params object[] parameters)
        {
            return CreateInstance(typeName, true, parameters);
        }

        /// <summary>
        /// Looks the type up by typeof(T).Name only, so a different type with the same short name
        /// may be built; the cast then fails, is logged, and default(T) is returned.
        /// </summary>
        public static T CreateInstance<T>(params object[] parameters)
        {
            try
            {
                return (T)CreateInstance(typeof(T).Name, parameters);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e.Message + " " + e.StackTrace);
            }

            return default(T);
        }


        public static object CreateInstanceImplementingInterface(string typeName, params object[] parameters)
        {
            return CreateInstance(typeName, false, parameters);
        }

        /// <summary>
        /// T's short name selects an indexed interface, and its first concrete implementer is built
        /// and cast to T.
        /// </summary>
        public static T CreateInstanceImplementingInterface<T>(params object[] parameters)
        {
            try
            {
                return (T)CreateInstanceImplementingInterface(typeof(T).Name, parameters);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e.Message + " " + e.StackTrace);
            }

            return default(T);
        }

        public static Type GetTypeImplementingInterface<T>()
        {
            return GetTypeImplementingInterface(typeof(T));
        }

        public static List<Type> GetTypesImplementingInterface<T>()
        {
            return GetTypesImplementingInterface(typeof(T));
        }

        /// <summary>
        /// Indexes every type of every loaded assembly by short name and by each interface it
        /// implements. An assembly whose GetTypes throws is logged and skipped, so the indexes can
        /// be partial. isInitialized is set either way, so this runs only once.
        /// </summary>
        static void Init()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                try
                {
                    Type[] types = assembly.GetTypes();
                    foreach (Type type in types)
                    {
                        AddType(type);

                        Type[] interfaces = type.GetInterfaces();
                        foreach (Type i in interfaces)
                        {
                            AddInterface(i, type);
                        }
                    }
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.Log("Failed to get types for " + assembly.FullName + " " + e.Message + " " + e.StackTrace);
                }
            }
            isInitialized = true;
        }

        static void AddType(Type type)
        {
            List<Type> namedTypes = null;

            if (!typesByName.TryGetValue(type.Name, out namedTypes))
            {
                namedTypes = new List<Type>();
                typesByName.Add(type.Name, namedTypes);
            }

            namedTypes.Add(type);
        }

        static void AddInterface(Type interfaceType, Type realType)
        {
            List<Type> interfacedType = null;
            if (!typesByInterfaces.TryGetValue(interfaceType, out interfacedType))
            {
                interfacedType = new List<Type>();
                typesByInterfaces.Add(interfaceType, interfacedType);
            }

            interfacedType.Add(realType);
        }

        #endregion
    }
}
