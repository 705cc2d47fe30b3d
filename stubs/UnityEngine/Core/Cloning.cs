// Stand-in for Unity's serializer as Instantiate and component creation use it: non-null serializable fields, deep copies with reference remapping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serializer
    {
        /// <summary>
        /// Serialize-by-value objects nested deeper than this are no longer created or copied here.
        /// Unity's serializer allows nesting up to a depth of 10.
        /// </summary>
        const int MaxDepth = 7;
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> s_Serializable = new Dictionary<Type, bool>();
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        static bool IsCoreBase(Type t)
        {
            return t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(GameObject) || t == typeof(Transform) || t == typeof(RectTransform);
        }

        internal static bool IsEngine(FieldInfo f) { return f.DeclaringType.Assembly == s_Engine; }

        static bool IsSystem(Type t)
        {
            string a = t.Assembly.GetName().Name;
            return a == "System.Private.CoreLib" || a.StartsWith("System.", StringComparison.Ordinal) || a == "mscorlib" || a == "netstandard";
        }

        static bool Marked(Type t)
        {
#pragma warning disable SYSLIB0050
            return (t.Attributes & TypeAttributes.Serializable) != 0;
#pragma warning restore SYSLIB0050
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        // Unity's rule for what a field of this type serializes.
        internal static bool IsSerializable(Type t)
        {
            bool r;
            if (s_Serializable.TryGetValue(t, out r)) return r;
            s_Serializable[t] = false;
            // Arrays and List<T> are judged only by their element type. So an array of arrays or a
            // list of lists counts as serializable here, while Unity does not serialize such
            // nested collections.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) r = true;
            else if (t.IsArray) r = t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            else if (IsList(t)) r = IsSerializable(t.GetGenericArguments()[0]);
            else if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer || t.ContainsGenericParameters) r = false;
            else if (t.Assembly == s_Engine) r = t.IsValueType || Marked(t);
            else r = Marked(t) && !IsSystem(t);
            s_Serializable[t] = r;
            return r;
        }

        static bool EngineCopyable(Type t)
        {
            if (t == typeof(object) || t.IsValueType || typeof(Delegate).IsAssignableFrom(t) || IsSerializable(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && EngineCopyable(t.GetElementType());
            return IsList(t) && EngineCopyable(t.GetGenericArguments()[0]);
        }

        // Fields copied by the serializer: user fields by Unity's rules; engine stand-in fields are all copied (native state).
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (s_Fields.TryGetValue(type, out result)) return result;
            var l = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCoreBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (IsEngine(f))
                    {
                        if (EngineCopyable(f.FieldType)) l.Add(f);
                    }
                    else if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType)) l.Add(f);
                }
            result = l.ToArray();
            s_Fields[type] = result;
            return result;
        }

        static object New(Type t)
        {
            if (t.IsAbstract || t.IsInterface) return null;
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        static object DefaultFor(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            if (t.IsValueType || typeof(Object).IsAssignableFrom(t) || depth > MaxDepth) return null;
            var inst = New(t);
            if (inst != null) InitFields(inst, depth + 1);
            return inst;
        }

        // Makes the serializable reference fields of a new component/ScriptableObject (or nested class) non-null.
        internal static void InitFields(object obj) { InitFields(obj, 0); }

        static void InitFields(object obj, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (var f in Fields(obj.GetType()))
            {
                if (IsEngine(f) || f.FieldType.IsValueType || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                object v = f.GetValue(obj);
                if (v == null) { v = DefaultFor(f.FieldType, depth); if (v != null) f.SetValue(obj, v); }
                else if (!(v is string) && !(v is IList) && !(v is Object)) InitFields(v, depth + 1);
            }
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map) { CopyFields(src, dst, map, 0); }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth, IsEngine(f)));
        }

        static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth, bool engine)
        {
            if (v == null) return engine ? null : DefaultFor(declared, depth);
            var o = v as Object;
            if ((object)o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            if (v is string) return v;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            var d = v as Delegate;
            if (d != null) return Remap(d, map);
            if (depth > MaxDepth) return engine ? v : null;
            if (t.IsArray)
            {
                var src = (Array)v;
                var et = t.GetElementType();
                var arr = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(src.GetValue(i), et, map, depth + 1, engine), i);
                return arr;
            }
            if (IsList(t))
            {
                var et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) list.Add(CopyValue(item, et, map, depth + 1, engine));
                return list;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == s_Engine || Fields(t).Length == 0) return v;
                object box = Activator.CreateInstance(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) f.SetValue(box, f.GetValue(v));
                CopyFields(v, box, map, depth + 1);
                return box;
            }
            if (!IsSerializable(t)) return engine ? v : null;
            var copy = New(t);
            if (copy == null) return null;
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        static Delegate Remap(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate result = null;
            foreach (var part in d.GetInvocationList())
            {
                var target = part.Target as Object;
                Object m;
                Delegate p = part;
                if ((object)target != null && map.TryGetValue(target, out m))
                {
                    try { p = Delegate.CreateDelegate(part.GetType(), m, part.Method); } catch (ArgumentException) { }
                }
                result = Delegate.Combine(result, p);
            }
            return result;
        }
    }

    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject;
            var comp = original as Component;
            if ((object)go != null || (object)comp != null)
            {
                var srcRoot = (object)go != null ? go : comp.m_GameObject;
                var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                var root = CopyTree(srcRoot, null, map);
                foreach (var kv in map)
                {
                    var sc = kv.Key as Component;
                    if ((object)sc == null || sc is Transform) continue;
                    Serializer.CopyFields(sc, kv.Value, map);
                    var sb = sc as Behaviour;
                    if ((object)sb != null) ((Behaviour)kv.Value).m_Enabled = sb.m_Enabled;
                }
                root.m_Name = srcRoot.m_Name + "(Clone)";
                var rt = root.m_Transform;
                var st = srcRoot.m_Transform;
                if (Object.IsNull(parent))
                {
                    rt.position = hasPose ? position : st.position;
                    rt.rotation = hasPose ? rotation : st.rotation;
                }
                else
                {
                    rt.SetParent(parent, false);
                    if (hasPose) { rt.position = position; rt.rotation = rotation; }
                    else if (worldStays) { rt.position = st.position; rt.rotation = st.rotation; }
                }
                foreach (var kv in map)
                {
                    var g = kv.Value as GameObject;
                    if ((object)g != null) g.m_Building = false;
                }
                Engine.RefreshTree(root);
                return (object)go != null ? (Object)root : map[comp];
            }
            var so = original as ScriptableObject;
            if ((object)so != null)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                map[so] = copy;
                Serializer.CopyFields(so, copy, map);
                copy.m_Name = so.m_Name + "(Clone)";
                Engine.Register(copy);
                Engine.StartScriptable(copy);
                return copy;
            }
            var clone = original.ShallowClone();
            clone.m_Name = original.m_Name + "(Clone)";
            return clone;
        }

        static GameObject CopyTree(GameObject src, GameObject parentCopy, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.m_Name, false, true);
            map[src] = dst;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.isStatic = src.isStatic;
            var st = src.m_Transform;
            Transform t = dst.m_Transform;
            if ((object)parentCopy != null)
            {
                t.m_Parent = parentCopy.m_Transform;
                parentCopy.m_Transform.m_Children.Add(t);
            }
            var srt = st as RectTransform;
            if ((object)srt != null)
            {
                var drt = dst.MakeRectTransform();
                drt.m_AnchorMin = srt.m_AnchorMin; drt.m_AnchorMax = srt.m_AnchorMax; drt.m_AnchoredPosition = srt.m_AnchoredPosition;
                drt.m_SizeDelta = srt.m_SizeDelta; drt.m_Pivot = srt.m_Pivot; drt.m_Z = srt.m_Z;
                t = drt;
            }
            else t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            map[st] = t;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.AttachComponent(nc);
                Engine.Register(nc);
                map[c] = nc;
            }
            foreach (var ch in st.m_Children.ToArray()) CopyTree(ch.m_GameObject, dst, map);
            return dst;
        }
    }
}
