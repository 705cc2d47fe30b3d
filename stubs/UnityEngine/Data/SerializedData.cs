// Field-level (de)serializer behind JsonUtility and the Resources asset loader, following Unity's serializer rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    // Where Object references inside a JSON document point to: "$id"-named inline objects of the same file
    // and, for prefabs, GameObject paths from the prefab root.
    internal class AssetContext
    {
        public string File;
        public GameObject PrefabRoot;
        public readonly Dictionary<string, Object> Ids = new Dictionary<string, Object>();
        public readonly List<Object> Created = new List<Object>(); // inline objects, the file's sub-assets
    }

    internal static class SerializedData
    {
        const int MaxDepth = 10;
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // ---------- which fields and types Unity serializes ----------

        // Serialized fields of a type, base class fields first; fields of the engine's own Object classes are left out.
        public static FieldInfo[] GetFields(Type type)
        {
            lock (fieldCache)
            {
                FieldInfo[] cached;
                if (fieldCache.TryGetValue(type, out cached)) return cached;
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    if (typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly) break;
                    chain.Insert(0, t);
                }
                var list = new List<FieldInfo>();
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(Declared))
                        if (IsSerializedField(f)) list.Add(f);
                cached = list.ToArray();
                fieldCache[type] = cached;
                return cached;
            }
        }

        public static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            // Any field whose name holds '<' is skipped in this stub, so an auto-property backing
            // field marked [field: SerializeField] is never serialized here, while Unity
            // serializes such a field under its backing-field name.
            if (f.Name.IndexOf('<') >= 0) return false; // compiler-made backing fields
            return IsSerializableType(f.FieldType, false);
        }

        public static bool IsSerializableType(Type t, bool inCollection)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray)
                return !inCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), true);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return !inCollection && IsSerializableType(t.GetGenericArguments()[0], true);
            return IsSerializableClass(t);
        }

        public static bool IsSerializableClass(Type t)
        {
            // Abstract and interface types are rejected in every case here, and no check for
            // [SerializeReference] is made, whereas Unity serializes a field of such a type by
            // reference when the field carries [SerializeReference].
            if (t.IsAbstract || t.IsInterface || t.IsPointer || t.IsByRef || t.ContainsGenericParameters) return false;
            if (typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(object).Assembly) return false; // Dictionary, Decimal, DateTime ... are not serialized
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // A new instance as Unity's serializer makes one: the parameterless constructor if there is one, else uninitialized.
        public static object CreateDefault(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // Serialized strings, lists, arrays and [Serializable] class fields that are null get values, as after Unity deserializes.
        public static void FillNulls(object target, int depth)
        {
            if (target == null || depth > MaxDepth) return;
            foreach (FieldInfo f in GetFields(target.GetType()))
            {
                Type ft = f.FieldType;
                if (ft.IsValueType || typeof(Object).IsAssignableFrom(ft) || f.GetValue(target) != null) continue;
                object value = CreateDefault(ft);
                if (!ft.IsArray && ft != typeof(string) && !(value is IList)) FillNulls(value, depth + 1);
                f.SetValue(target, value);
            }
        }

        // ---------- writing ----------

        public static string ToJson(object obj, bool pretty)
        {
            if (obj == null) return "";
            Type t = obj.GetType();
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || t.IsArray || obj is IList) return "{}";
            using (var stream = new MemoryStream())
            {
                var options = new JsonWriterOptions
                {
                    Indented = pretty,
                    IndentSize = 4,
                    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                    SkipValidation = true
                };
                using (var w = new Utf8JsonWriter(stream, options))
                {
                    WriteObject(w, obj, 0);
                }
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static string JsonName(FieldInfo f)
        {
            var dm = f.GetCustomAttribute<DataMemberAttribute>();
            return dm != null && !string.IsNullOrEmpty(dm.Name) ? dm.Name : f.Name;
        }

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            var receiver = obj as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnBeforeSerialize();
            w.WriteStartObject();
            if (depth <= MaxDepth)
            {
                foreach (FieldInfo f in GetFields(obj.GetType()))
                {
                    w.WritePropertyName(JsonName(f));
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
                }
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object value, Type t, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                var o = value as Object;
                w.WriteStartObject();
                w.WriteNumber("instanceID", o != null ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (t == typeof(string)) w.WriteStringValue((string)value ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)value);
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else if (t == typeof(float)) WriteFloat(w, (float)value);
            else if (t == typeof(double)) WriteDouble(w, (double)value);
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)value);
            else if (t == typeof(char)) w.WriteNumberValue((int)(char)value);
            else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else if (t == typeof(LayerMask))
            {
                w.WriteStartObject();
                w.WriteNumber("m_Bits", ((LayerMask)value).value);
                w.WriteEndObject();
            }
            else if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (value != null)
                    foreach (object item in (IEnumerable)value) WriteValue(w, item, et, depth);
                w.WriteEndArray();
            }
            else
            {
                if (value == null) value = CreateDefault(t);
                WriteObject(w, value, depth);
            }
        }

        static void WriteFloat(Utf8JsonWriter w, float f)
        {
            if (float.IsNaN(f) || float.IsInfinity(f)) w.WriteStringValue(f.ToString(CultureInfo.InvariantCulture));
            else w.WriteNumberValue(f);
        }

        static void WriteDouble(Utf8JsonWriter w, double d)
        {
            if (double.IsNaN(d) || double.IsInfinity(d)) w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
            else w.WriteNumberValue(d);
        }

        // ---------- reading ----------

        public static JsonDocument Parse(string json)
        {
            return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
        }

        static bool TryGetMember(JsonElement obj, FieldInfo f, out JsonElement value)
        {
            if (obj.TryGetProperty(f.Name, out value)) return true;
            string dm = JsonName(f);
            if (dm != f.Name && obj.TryGetProperty(dm, out value)) return true;
            // m_Keys is also accepted as "keys"
            if (f.Name.StartsWith("m_", StringComparison.Ordinal) && f.Name.Length > 2)
            {
                string alias = char.ToLowerInvariant(f.Name[2]) + f.Name.Substring(3);
                if (obj.TryGetProperty(alias, out value)) return true;
            }
            return false;
        }

        // Sets the serialized fields of target that the JSON object names; others keep their values.
        public static void ReadFields(object target, JsonElement obj, AssetContext ctx, int depth)
        {
            if (obj.ValueKind != JsonValueKind.Object) return;
            foreach (FieldInfo f in GetFields(target.GetType()))
            {
                JsonElement member;
                if (!TryGetMember(obj, f, out member)) continue;
                f.SetValue(target, ReadValue(member, f.FieldType, f.GetValue(target), ctx, depth + 1));
            }
        }

        // Sets any instance field, or else a settable property, of that name (prefab component fields).
        public static void ReadMember(object target, string name, JsonElement value, AssetContext ctx)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Declared);
                if (f != null && !f.IsStatic && !f.IsLiteral)
                {
                    f.SetValue(target, ReadValue(value, f.FieldType, f.GetValue(target), ctx, 1));
                    return;
                }
            }
            PropertyInfo p = target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0)
            {
                object existing = p.CanRead ? p.GetValue(target) : null;
                p.SetValue(target, ReadValue(value, p.PropertyType, existing, ctx, 1));
                return;
            }
            Debug.LogWarning((ctx != null ? ctx.File + ": " : "") + target.GetType().FullName + " has no field '" + name + "'");
        }

        public static object ReadValue(JsonElement e, Type t, object existing, AssetContext ctx, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t)) return ReadObjectReference(e, t, existing, ctx, depth);
            if (e.ValueKind == JsonValueKind.Null)
                return t.IsValueType ? Activator.CreateInstance(t) : CreateDefault(t);
            if (t == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool))
            {
                if (e.ValueKind == JsonValueKind.True) return true;
                if (e.ValueKind == JsonValueKind.False) return false;
                if (e.ValueKind == JsonValueKind.Number) return e.GetDouble() != 0;
                return bool.Parse(e.GetString());
            }
            if (t.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.String) return Enum.Parse(t, e.GetString(), true);
                return Enum.ToObject(t, e.GetInt64());
            }
            if (t.IsPrimitive) return ReadNumber(e, t);
            if (t == typeof(LayerMask)) return ReadLayerMask(e);
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                if (e.ValueKind != JsonValueKind.Array) return existing ?? Array.CreateInstance(et, 0);
                Array array = Array.CreateInstance(et, e.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in e.EnumerateArray())
                    array.SetValue(ReadValue(item, et, null, ctx, depth), i++);
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                if (e.ValueKind != JsonValueKind.Array) return existing ?? Activator.CreateInstance(t);
                var list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement item in e.EnumerateArray())
                    list.Add(ReadValue(item, et, null, ctx, depth));
                return list;
            }
            if (e.ValueKind == JsonValueKind.Array && (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Quaternion) || t == typeof(Color)))
                return ReadFloatArray(e, t);
            if (e.ValueKind != JsonValueKind.Object) return existing ?? CreateDefault(t);
            if (depth > MaxDepth) return existing;
            object target = existing ?? CreateDefault(t);
            ReadFields(target, e, ctx, depth);
            FillNulls(target, depth);
            var receiver = target as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnAfterDeserialize();
            return target;
        }

        static object ReadNumber(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.String)
            {
                string s = e.GetString();
                if (t == typeof(char)) return s.Length > 0 ? s[0] : '\0';
                return Convert.ChangeType(double.Parse(s, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
            }
            if (e.ValueKind == JsonValueKind.True) return Convert.ChangeType(1, t);
            if (e.ValueKind == JsonValueKind.False) return Convert.ChangeType(0, t);
            if (t == typeof(float)) return (float)e.GetDouble();
            if (t == typeof(double)) return e.GetDouble();
            if (t == typeof(ulong)) return e.GetUInt64();
            long l;
            if (e.TryGetInt64(out l)) return Convert.ChangeType(l, t, CultureInfo.InvariantCulture);
            return Convert.ChangeType(Math.Round(e.GetDouble()), t, CultureInfo.InvariantCulture);
        }

        static object ReadFloatArray(JsonElement e, Type t)
        {
            var v = new float[4];
            if (t == typeof(Color) || t == typeof(Quaternion)) v[3] = 1f;
            int i = 0;
            foreach (JsonElement item in e.EnumerateArray())
            {
                if (i < 4) v[i] = (float)item.GetDouble();
                i++;
            }
            if (t == typeof(Vector2)) return new Vector2(v[0], v[1]);
            if (t == typeof(Vector3)) return new Vector3(v[0], v[1], v[2]);
            if (t == typeof(Quaternion)) return i == 3 ? Quaternion.Euler(v[0], v[1], v[2]) : new Quaternion(v[0], v[1], v[2], v[3]);
            return new Color(v[0], v[1], v[2], v[3]);
        }

        static LayerMask ReadLayerMask(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Number:
                    return e.GetInt32();
                case JsonValueKind.String:
                    return LayerMask.GetMask(e.GetString());
                case JsonValueKind.Array:
                    var names = new List<string>();
                    foreach (JsonElement item in e.EnumerateArray()) names.Add(item.GetString());
                    return LayerMask.GetMask(names.ToArray());
                case JsonValueKind.Object:
                    JsonElement bits;
                    if (e.TryGetProperty("m_Bits", out bits) || e.TryGetProperty("value", out bits) || e.TryGetProperty("m_Mask", out bits))
                        return bits.GetInt32();
                    break;
            }
            return 0;
        }

        // ---------- Object references ----------
        // null; {"asset": "path"} (a Resources asset); {"ref": "id"} ("$id" of an inline object) or, in a prefab,
        // {"ref": "child/path#Type"}; an inline object {"$type": "Full.TypeName", "$id": "id", ...fields}
        // making a ScriptableObject; {"instanceID": n} keeps the field as it is.
        static object ReadObjectReference(JsonElement e, Type t, object existing, AssetContext ctx, int depth)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (e.ValueKind == JsonValueKind.String) return LoadAsset(e.GetString(), t);
            if (e.ValueKind != JsonValueKind.Object) return existing;
            JsonElement p;
            if (e.TryGetProperty("asset", out p)) return LoadAsset(p.GetString(), t);
            if (e.TryGetProperty("ref", out p)) return ResolveRef(p.GetString(), t, ctx);
            if (e.TryGetProperty("$type", out p) || e.TryGetProperty("$id", out p)) return ReadInlineObject(e, t, ctx, depth);
            return existing;
        }

        static Object LoadAsset(string path, Type t)
        {
            path = StripResources(path);
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                return Fit(Resources.Load(path, typeof(GameObject)), t);
            return Fit(Resources.Load(path, t), t);
        }

        static string StripResources(string path)
        {
            if (path == null) return "";
            path = path.Replace('\\', '/');
            if (path.StartsWith("Assets/", StringComparison.Ordinal)) path = path.Substring(7);
            if (path.StartsWith("Resources/", StringComparison.Ordinal)) path = path.Substring(10);
            return path;
        }

        static Object ReadInlineObject(JsonElement e, Type t, AssetContext ctx, int depth)
        {
            JsonElement p;
            Object obj = null;
            string id = e.TryGetProperty("$id", out p) ? p.GetString() : null;
            if (id != null && ctx != null) ctx.Ids.TryGetValue(id, out obj);
            if (obj == null)
            {
                obj = CreateInline(e, t, ctx);
                if (obj == null) return null;
                if (id != null && ctx != null) ctx.Ids[id] = obj;
            }
            if (depth <= MaxDepth * 4)
            {
                ReadFields(obj, e, ctx, depth);
                FillNulls(obj, 0);
                var receiver = obj as ISerializationCallbackReceiver;
                if (receiver != null) receiver.OnAfterDeserialize();
            }
            return Fit(obj, t);
        }

        static Object CreateInline(JsonElement e, Type t, AssetContext ctx)
        {
            JsonElement p;
            Type type = t;
            if (e.TryGetProperty("$type", out p))
            {
                type = FindType(p.GetString());
                if (type == null)
                {
                    Debug.LogError((ctx != null ? ctx.File + ": " : "") + "unknown type " + p.GetString());
                    return null;
                }
            }
            if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError((ctx != null ? ctx.File + ": " : "") + "cannot make an inline " + type.FullName);
                return null;
            }
            ScriptableObject so = ScriptableObject.CreateInstance(type);
            if (e.TryGetProperty("name", out p) && p.ValueKind == JsonValueKind.String) so.name = p.GetString();
            else so.name = type.Name;
            if (ctx != null) ctx.Created.Add(so);
            return so;
        }

        // Creates the "$id"-named inline objects of a document before its fields are read, so references may come first.
        public static void CollectIds(JsonElement e, AssetContext ctx)
        {
            if (e.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement item in e.EnumerateArray()) CollectIds(item, ctx);
                return;
            }
            if (e.ValueKind != JsonValueKind.Object) return;
            JsonElement id, type;
            if (e.TryGetProperty("$id", out id) && e.TryGetProperty("$type", out type) && !ctx.Ids.ContainsKey(id.GetString()))
            {
                Object obj = CreateInline(e, typeof(ScriptableObject), ctx);
                if (obj != null) ctx.Ids[id.GetString()] = obj;
            }
            foreach (JsonProperty prop in e.EnumerateObject()) CollectIds(prop.Value, ctx);
        }

        static Object ResolveRef(string reference, Type t, AssetContext ctx)
        {
            if (ctx == null || reference == null) return null;
            Object obj;
            if (ctx.Ids.TryGetValue(reference, out obj)) return Fit(obj, t);
            if (ctx.PrefabRoot == null)
            {
                Debug.LogError(ctx.File + ": unresolved reference '" + reference + "'");
                return null;
            }
            string path = reference, component = null;
            int hash = reference.IndexOf('#');
            if (hash >= 0)
            {
                path = reference.Substring(0, hash);
                component = reference.Substring(hash + 1);
            }
            Transform tr = ctx.PrefabRoot.transform;
            if (path.Length > 0 && path != ".")
            {
                foreach (string part in path.Split('/'))
                {
                    Transform next = null;
                    for (int i = 0; i < tr.childCount; i++)
                        if (tr.GetChild(i).gameObject.name == part) { next = tr.GetChild(i); break; }
                    if (next == null)
                    {
                        Debug.LogError(ctx.File + ": no object at '" + path + "'");
                        return null;
                    }
                    tr = next;
                }
            }
            if (component != null)
            {
                Type ct = FindType(component);
                if (ct == null)
                {
                    Debug.LogError(ctx.File + ": unknown type " + component);
                    return null;
                }
                return Fit(tr.gameObject.GetComponent(ct), t);
            }
            return Fit(tr.gameObject, t);
        }

        // The object itself if it fits the wanted type, its GameObject, or a component of that type on it.
        public static Object Fit(Object obj, Type t)
        {
            if (obj == null) return null;
            if (t.IsInstanceOfType(obj)) return obj;
            GameObject go = obj as GameObject;
            if (go == null && obj is Component) go = ((Component)obj).gameObject;
            if (go == null) return null;
            if (t == typeof(GameObject)) return go;
            if (typeof(Component).IsAssignableFrom(t)) return go.GetComponent(t);
            return null;
        }

        // ---------- types by name ----------

        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        // Full name (with '+' or '.' for nested types) across loaded assemblies, else a unique short name.
        public static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (typeCache)
            {
                Type found;
                if (typeCache.TryGetValue(name, out found)) return found;
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                foreach (Assembly a in assemblies)
                {
                    found = a.GetType(name, false);
                    if (found != null) break;
                }
                if (found == null)
                {
                    foreach (Assembly a in assemblies)
                    {
                        Type[] types;
                        try { types = a.GetTypes(); }
                        catch (ReflectionTypeLoadException ex) { types = ex.Types; }
                        foreach (Type t in types)
                        {
                            if (t == null) continue;
                            if (t.FullName != null && t.FullName.Replace('+', '.') == name) { found = t; break; }
                        }
                        if (found != null) break;
                    }
                }
                if (found == null)
                {
                    foreach (Assembly a in assemblies)
                    {
                        if (a.IsDynamic || a.FullName.StartsWith("System", StringComparison.Ordinal) || a.FullName.StartsWith("Microsoft", StringComparison.Ordinal)) continue;
                        Type[] types;
                        try { types = a.GetTypes(); }
                        catch (ReflectionTypeLoadException ex) { types = ex.Types; }
                        foreach (Type t in types)
                        {
                            if (t == null || t.Name != name) continue;
                            if (found != null && found != t)
                            {
                                Debug.LogError("Type name '" + name + "' is ambiguous; use the full name");
                                typeCache[name] = null;
                                return null;
                            }
                            found = t;
                        }
                    }
                }
                if (found != null) typeCache[name] = found;
                return found;
            }
        }
    }
}
