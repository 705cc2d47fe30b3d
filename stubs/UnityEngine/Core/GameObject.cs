// Stand-in for Unity's GameObject: components, active state with OnEnable/OnDisable cascade, tags, layers, scenes, find and messages.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_Building;
        internal int m_SceneHandle;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { }
        public GameObject(string name, params Type[] components) : this(name, false, false)
        {
            if (components != null)
                foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset, bool building)
        {
            m_Name = name ?? "";
            m_IsAsset = asset;
            m_Building = building;
            m_SceneHandle = asset ? 0 : SceneManager.CreationHandle;
            m_Transform = new Transform();
            AttachComponent(m_Transform);
            Engine.Register(this);
            Engine.Register(m_Transform);
        }

        // An object tree that lives outside any scene (prefab/asset): no messages, never found by Find*.
        internal static GameObject CreateAsset(string name) { return new GameObject(name, true, false); }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        internal bool IsLive { get { return !m_Destroyed && !m_IsAsset; } }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// This stub keeps any int as the layer. Unity accepts only layers 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        /// <summary>
        /// Any tag string is stored here. Unity throws for a tag that is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
        /// <summary>
        /// A tag that is not defined simply fails to match in this stub. Unity reports an error for
        /// it.
        /// </summary>
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Engine.RefreshTree(this);
        }

        public Scene scene
        {
            get
            {
                if (m_IsAsset) return new Scene(0);
                return new Scene(m_Transform.root.m_GameObject.m_SceneHandle);
            }
        }

        // --- components ---
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // Types whose required components are being added (mutual requirements end here).
        static readonly System.Collections.Generic.List<Type> s_Adding = new System.Collections.Generic.List<Type>();

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType)) { Debug.LogError("AddComponent: invalid type " + componentType); return null; }
            if (componentType == typeof(Transform)) return m_Transform;
            if (componentType == typeof(RectTransform)) return MakeRectTransform();
            if (componentType.IsAbstract) { Debug.LogError("Cannot add component of abstract type " + componentType.Name); return null; }
            s_Adding.Add(componentType);
            try
            {
                foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                        if (req != null && !req.IsAbstract && !s_Adding.Exists(req.IsAssignableFrom) && Engine.FindComponent(this, req) == null) AddComponent(req);
                }
            }
            finally { s_Adding.Remove(componentType); }
            var c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            Serializer.InitFields(c);
            Engine.Register(c);
            Engine.Refresh(c);
            return c;
        }

        internal RectTransform MakeRectTransform()
        {
            var old = m_Transform;
            var rt = old as RectTransform;
            if ((object)rt != null) return rt;
            rt = new RectTransform();
            rt.m_GameObject = this;
            rt.m_Parent = old.m_Parent;
            if ((object)old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            foreach (var ch in old.m_Children) { ch.m_Parent = rt; rt.m_Children.Add(ch); }
            old.m_Children.Clear();
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.LocalPos = old.m_LocalPosition;
            m_Components[0] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
            Engine.Register(rt);
            return rt;
        }

        public T GetComponent<T>() { return (T)(object)Engine.FindComponent(this, typeof(T)); }
        public Component GetComponent(Type type) { return Engine.FindComponent(this, type); }
        public T[] GetComponents<T>() { var l = new List<T>(); Engine.Collect(this, false, true, false, l); return l.ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); Engine.Collect(this, false, true, false, results); }
        public Component[] GetComponents(Type type) { return Engine.CollectTyped(this, type, false, true, false); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { var l = new List<T>(); Engine.Collect(this, true, includeInactive, false, l, true); return l.Count > 0 ? l[0] : default(T); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { var a = Engine.CollectTyped(this, type, true, includeInactive, false); return a.Length > 0 ? a[0] : null; }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Engine.Collect(this, true, includeInactive, false, l); return l.ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); Engine.Collect(this, true, includeInactive, false, results); }
        public Component[] GetComponentsInChildren(Type type) { return Engine.CollectTyped(this, type, true, false, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return Engine.CollectTyped(this, type, true, includeInactive, false); }

        public T GetComponentInParent<T>() { var l = new List<T>(); Engine.Collect(this, false, false, true, l, true); return l.Count > 0 ? l[0] : default(T); }
        public Component GetComponentInParent(Type type) { var a = Engine.CollectTyped(this, type, false, false, true); return a.Length > 0 ? a[0] : null; }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { var l = new List<T>(); Engine.Collect(this, false, includeInactive, true, l); return l.ToArray(); }

        // --- messages ---
        public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver, false); }
        public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver, false); }
        public void SendMessage(string methodName, SendMessageOptions options) { Engine.SendMessage(this, methodName, null, false, options, false); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.SendMessage(this, methodName, value, true, options, false); }
        public void BroadcastMessage(string methodName) { Engine.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver, true); }
        public void BroadcastMessage(string methodName, object parameter) { Engine.SendMessage(this, methodName, parameter, true, SendMessageOptions.RequireReceiver, true); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { Engine.SendMessage(this, methodName, null, false, options, true); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { Engine.SendMessage(this, methodName, parameter, true, options, true); }

        // --- finding ---
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string[] parts = name.TrimStart('/').Split('/');
            foreach (var go in Engine.LiveGameObjects())
            {
                if (!go.activeInHierarchy || go.m_Name != parts[parts.Length - 1]) continue;
                Transform t = go.m_Transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.m_Parent;
                    ok = (object)t != null && t.m_GameObject.m_Name == parts[i];
                }
                if (ok && name.StartsWith("/") && (object)t.m_Parent != null) ok = false;
                if (ok) return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        /// <summary>
        /// A tag that is not defined gives null in this stub. Unity throws for it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in Engine.LiveGameObjects())
                if (go.m_Tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            foreach (var go in Engine.LiveGameObjects())
                if (go.m_Tag == tag && go.activeInHierarchy) l.Add(go);
            return l.ToArray();
        }
    }
}
