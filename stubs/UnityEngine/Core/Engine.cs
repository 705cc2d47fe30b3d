// Stand-in engine core: object registry, message dispatch, lifecycle (Awake/OnEnable/Start/OnDisable/OnDestroy), player loop, Invoke and Destroy queues.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Finds message methods by name on a type hierarchy (public or not, most derived first), cached per type.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();
        static readonly Dictionary<MethodInfo, Type[]> s_Params = new Dictionary<MethodInfo, Type[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static MethodInfo[] All(Type type, string name)
        {
            MethodInfo[] found;
            if (s_Cache.TryGetValue((type, name), out found)) return found;
            found = Array.Empty<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                var l = new List<MethodInfo>();
                foreach (var m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition)
                    {
                        l.Add(m);
                        s_Params[m] = Array.ConvertAll(m.GetParameters(), p => p.ParameterType);
                    }
                if (l.Count > 0) { found = l.ToArray(); break; }
            }
            s_Cache[(type, name)] = found;
            return found;
        }

        static Type[] Params(MethodInfo m)
        {
            Type[] ps;
            if (!s_Params.TryGetValue(m, out ps)) s_Params[m] = ps = Array.ConvertAll(m.GetParameters(), p => p.ParameterType);
            return ps;
        }

        // argc 0: parameterless method; argc 1: a one-parameter method accepting arg, else a parameterless one.
        internal static MethodInfo Find(Type type, string name, int argc, object arg)
        {
            var all = All(type, name);
            if (all.Length == 0) return null;
            if (argc == 1)
                foreach (var m in all)
                {
                    var ps = Params(m);
                    if (ps.Length == 1 && (arg == null ? !ps[0].IsValueType : ps[0].IsInstanceOfType(arg))) return m;
                }
            foreach (var m in all) if (Params(m).Length == 0) return m;
            return null;
        }

        internal static void Invoke(Object target, MethodInfo m, object arg)
        {
            object r;
            try { r = m.Invoke(target, Params(m).Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return; }
            catch (Exception e) { Debug.LogException(e); return; }
            var routine = r as IEnumerator;
            var mb = target as MonoBehaviour;
            if (routine != null && (object)mb != null) Coroutines.Start(mb, routine, null);
        }

        internal static void Send(Object target, string name)
        {
            var m = Find(target.GetType(), name, 0, null);
            if (m != null) Invoke(target, m, null);
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<Component> s_Components = new List<Component>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> s_Scriptables = new List<ScriptableObject>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        internal static bool s_InFrame;
        // While the host builds a scene, its objects wait for Awake/OnEnable until the whole scene exists, as in a scene load.
        internal static bool s_SceneBuilding;
        internal static bool s_QuitPending;
        static bool s_NeedsCompact;

        class InvokeEntry { public MonoBehaviour owner; public string name; public double due; public float rate; public bool cancelled; }

        // --- registry ---
        internal static void Register(Object o)
        {
            var go = o as GameObject;
            if ((object)go != null) { s_GameObjects.Add(go); return; }
            var c = o as Component;
            if ((object)c != null)
            {
                s_Components.Add(c);
                var mb = c as MonoBehaviour;
                if ((object)mb != null) s_Behaviours.Add(mb);
                return;
            }
            var so = o as ScriptableObject;
            if ((object)so != null) s_Scriptables.Add(so);
        }

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            var arr = s_GameObjects.ToArray();
            foreach (var go in arr) if (go.IsLive) yield return go;
        }

        internal static List<GameObject> Roots(int sceneHandle)
        {
            var l = new List<GameObject>();
            foreach (var go in s_GameObjects)
                if (go.IsLive && (object)go.m_Transform.m_Parent == null && go.m_SceneHandle == sceneHandle) l.Add(go);
            return l;
        }

        internal static List<Object> FindObjects(Type type, bool firstOnly)
        {
            var result = new List<Object>();
            if (type == null) return result;
            if (typeof(GameObject).IsAssignableFrom(type) || type == typeof(Object))
                foreach (var go in s_GameObjects)
                    if (go.IsLive && go.activeInHierarchy) { result.Add(go); if (firstOnly) return result; }
            if (type.IsAssignableFrom(typeof(Component)) || typeof(Component).IsAssignableFrom(type) || type.IsInterface)
                foreach (var c in s_Components)
                {
                    if (c.m_Destroyed || !type.IsInstanceOfType(c)) continue;
                    var go = c.m_GameObject;
                    if (!go.IsLive || !go.activeInHierarchy) continue;
                    result.Add(c);
                    if (firstOnly) return result;
                }
            if (type.IsAssignableFrom(typeof(ScriptableObject)) || typeof(ScriptableObject).IsAssignableFrom(type) || type.IsInterface)
                foreach (var so in s_Scriptables)
                    if (!so.m_Destroyed && type.IsInstanceOfType(so)) { result.Add(so); if (firstOnly) return result; }
            return result;
        }

        // --- component queries ---
        internal static Component FindComponent(GameObject go, Type type)
        {
            foreach (var c in go.m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        internal static void Collect<T>(GameObject go, bool children, bool includeInactive, bool parents, List<T> results, bool firstOnly = false)
        {
            var type = typeof(T);
            if (parents)
            {
                for (Transform t = go.m_Transform; (object)t != null; t = t.m_Parent)
                    if (CollectOn(t.m_GameObject, type, includeInactive, results, firstOnly)) return;
                return;
            }
            if (!children) { CollectOn(go, type, true, results, firstOnly); return; }
            CollectTree(go, type, includeInactive, results, firstOnly);
        }

        static bool CollectTree<T>(GameObject go, Type type, bool includeInactive, List<T> results, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy) return false;
            if (CollectOn(go, type, true, results, firstOnly)) return true;
            foreach (var ch in go.m_Transform.m_Children.ToArray())
                if (CollectTree(ch.m_GameObject, type, includeInactive, results, firstOnly)) return true;
            return false;
        }

        // Returns true when firstOnly and something was found.
        static bool CollectOn<T>(GameObject go, Type type, bool includeInactive, List<T> results, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy) return false;
            foreach (var c in go.m_Components)
            {
                if (c.m_Destroyed || !type.IsInstanceOfType(c)) continue;
                results.Add((T)(object)c);
                if (firstOnly) return true;
            }
            return false;
        }

        internal static Component[] CollectTyped(GameObject go, Type type, bool children, bool includeInactive, bool parents)
        {
            var l = new List<Component>();
            Collect(go, children, includeInactive, parents, l);
            return l.FindAll(c => type.IsInstanceOfType(c)).ToArray();
        }

        // --- lifecycle ---
        internal static void Refresh(Component c)
        {
            if (c.m_Destroyed) return;
            var go = c.m_GameObject;
            if (go.m_IsAsset || go.m_Building || go.m_Destroyed || s_SceneBuilding) return;
            var mb = c as MonoBehaviour;
            if ((object)mb == null) return;
            bool active = go.activeInHierarchy;
            if (active && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Send(mb, "Awake");
                if (mb.m_Destroyed) return;
                active = go.activeInHierarchy;
            }
            bool on = active && mb.m_Enabled;
            if (on != mb.m_On)
            {
                mb.m_On = on;
                Messages.Send(mb, on ? "OnEnable" : "OnDisable");
            }
            if (!active) Coroutines.Stop(mb, co => true);
        }

        internal static void RefreshTree(GameObject go)
        {
            if (go.m_IsAsset || go.m_Building || go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray()) Refresh(c);
            foreach (var ch in go.m_Transform.m_Children.ToArray()) RefreshTree(ch.m_GameObject);
        }

        internal static void StartScriptable(ScriptableObject so)
        {
            Messages.Send(so, "Awake");
            if (so.m_Destroyed) return;
            so.m_On = true;
            Messages.Send(so, "OnEnable");
        }

        static void RunStarts()
        {
            for (int round = 0; round < 16; round++)
            {
                bool any = false;
                foreach (var mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started || !mb.m_On || mb.m_Destroyed || mb.m_GameObject.m_IsAsset) continue;
                    mb.m_Started = true;
                    any = true;
                    Messages.Send(mb, "Start");
                }
                if (!any) break;
            }
        }

        static void SendAll(string message)
        {
            foreach (var mb in s_Behaviours.ToArray())
            {
                if (!mb.m_On || !mb.m_Started || mb.m_Destroyed) continue;
                var m = Messages.Find(mb.GetType(), message, 0, null);
                if (m != null) Messages.Invoke(mb, m, null);
            }
        }

        internal static void SendMessage(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options, bool broadcast)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            bool received = false;
            var targets = new List<MonoBehaviour>();
            if (broadcast) Collect(go, true, false, false, targets);
            else Collect(go, false, true, false, targets);
            foreach (var mb in targets)
            {
                if (mb.m_Destroyed) continue;
                var m = Messages.Find(mb.GetType(), name, hasArg ? 1 : 0, arg);
                if (m == null) continue;
                received = true;
                Messages.Invoke(mb, m, arg);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // --- destruction ---
        internal static void ScheduleDestroy(Object o, float t)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, double>(o, Time.s_Time + Math.Max(0f, t)));
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            var go = o as GameObject;
            if ((object)go != null) { DestroyGameObject(go); return; }
            var c = o as Component;
            if ((object)c != null)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
                DestroyComponent(c, true);
                c.m_GameObject.m_Components.Remove(c);
                return;
            }
            var so = o as ScriptableObject;
            if ((object)so != null)
            {
                if (so.m_On) { so.m_On = false; Messages.Send(so, "OnDisable"); }
                Messages.Send(so, "OnDestroy");
            }
            o.m_Destroyed = true;
            s_NeedsCompact = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            Gather(go, all);
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if ((object)mb != null && mb.m_On && !mb.m_Destroyed) { mb.m_On = false; Messages.Send(mb, "OnDisable"); }
                }
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    DestroyComponent(c, false);
            foreach (var g in all) g.m_Destroyed = true;
            var p = go.m_Transform.m_Parent;
            if ((object)p != null) p.m_Children.Remove(go.m_Transform);
            s_NeedsCompact = true;
        }

        static void Gather(GameObject go, List<GameObject> all)
        {
            if (go.m_Destroyed) return;
            all.Add(go);
            foreach (var ch in go.m_Transform.m_Children.ToArray()) Gather(ch.m_GameObject, all);
        }

        static void DestroyComponent(Component c, bool sendDisable)
        {
            if (c.m_Destroyed) return;
            var mb = c as MonoBehaviour;
            if ((object)mb != null)
            {
                if (sendDisable && mb.m_On) { mb.m_On = false; Messages.Send(mb, "OnDisable"); }
                if (mb.m_Awoken && !mb.m_GameObject.m_IsAsset) Messages.Send(mb, "OnDestroy");
                Coroutines.Stop(mb, co => true);
                CancelInvoke(mb, null);
            }
            c.m_Destroyed = true;
            s_NeedsCompact = true;
        }

        static void ProcessDestroys()
        {
            for (int round = 0; round < 16 && s_PendingDestroy.Count > 0; round++)
            {
                var due = new List<Object>();
                for (int i = 0; i < s_PendingDestroy.Count; i++)
                    if (s_PendingDestroy[i].Value <= Time.s_Time + 1e-6) { due.Add(s_PendingDestroy[i].Key); s_PendingDestroy.RemoveAt(i); i--; }
                if (due.Count == 0) break;
                foreach (var o in due) DestroyNow(o);
            }
            for (int i = 0; i < s_PendingDestroy.Count; i++)
                if (s_PendingDestroy[i].Key.m_Destroyed) { s_PendingDestroy.RemoveAt(i); i--; }
        }

        static void Compact()
        {
            if (!s_NeedsCompact) return;
            s_NeedsCompact = false;
            s_GameObjects.RemoveAll(o => o.m_Destroyed);
            s_Components.RemoveAll(o => o.m_Destroyed);
            s_Behaviours.RemoveAll(o => o.m_Destroyed);
            s_Scriptables.RemoveAll(o => o.m_Destroyed);
        }

        // --- invoke ---
        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, name = name, due = Time.s_Time + Math.Max(0f, time), rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            foreach (var e in s_Invokes)
                if (ReferenceEquals(e.owner, owner) && (name == null || e.name == name)) e.cancelled = true;
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            foreach (var e in s_Invokes)
                if (!e.cancelled && ReferenceEquals(e.owner, owner) && (name == null || e.name == name)) return true;
            return false;
        }

        static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray())
            {
                if (e.cancelled) continue;
                if (e.owner.m_Destroyed) { e.cancelled = true; continue; }
                if (e.due > Time.s_Time + 1e-6) continue;
                if (e.rate > 0f) e.due += e.rate; else e.cancelled = true;
                var m = Messages.Find(e.owner.GetType(), e.name, 0, null);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called."); continue; }
                Messages.Invoke(e.owner, m, null);
            }
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        // --- player loop ---
        internal static void RunFrame(float dt)
        {
            s_InFrame = true;
            try
            {
                Time.BeginFrame(dt);
                RunStarts();
                int steps = 0;
                float frameDelta = Time.deltaTime;
                // The fixed-step loop stops after 16 steps in one frame and moves the fixed clock
                // up to the frame time, which drops the remaining steps. Unity instead limits
                // catch-up through Time.maximumDeltaTime.
                while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-6 && Time.fixedDeltaTime > 0f)
                {
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    SendAll("FixedUpdate");
                    Coroutines.ResumeFixed();
                    if (++steps >= 16) { Time.s_FixedTime = Time.s_Time; break; }
                }
                Time.deltaTime = frameDelta;
                SendAll("Update");
                RunInvokes();
                SceneManager.UpdateAsync();
                Coroutines.ResumeFrame();
                SendAll("LateUpdate");
                Coroutines.ResumeEndOfFrame();
                ProcessDestroys();
                SceneManager.ProcessPending();
                if (s_QuitPending) { s_QuitPending = false; SendQuit(); }
                Coroutines.Compact();
                Compact();
            }
            finally { s_InFrame = false; }
        }

        internal static void SendQuit()
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Awoken && !mb.m_GameObject.m_IsAsset) Messages.Send(mb, "OnApplicationQuit");
        }

        // Destroys every scene object (not assets nor ScriptableObjects) as quitting the app does, and clears queues.
        internal static void ResetAll()
        {
            foreach (var go in LiveGameObjects().ToList())
                if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null)
                    try { DestroyNow(go); } catch (Exception e) { Debug.LogException(e); }
            foreach (var go in s_GameObjects)
                if (!go.m_IsAsset) { go.m_Destroyed = true; foreach (var c in go.m_Components) c.m_Destroyed = true; }
            foreach (var go in s_GameObjects)
                if (go.m_IsAsset)
                    foreach (var ch in go.m_Transform.m_Children.ToArray())
                        if (ch.m_GameObject.m_Destroyed) go.m_Transform.m_Children.Remove(ch);
            s_NeedsCompact = true;
            Compact();
            s_PendingDestroy.Clear();
            s_Invokes.Clear();
            Coroutines.Clear();
            s_QuitPending = false;
            s_InFrame = false;
        }
    }
}
