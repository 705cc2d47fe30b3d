// Stand-in for Unity's UnityEvent family: persistent (scene-wired, copied by Instantiate) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public enum UnityEventCallState
    {
        Off = 0,
        EditorAndRuntime = 1,
        RuntimeOnly = 2
    }

    public enum PersistentListenerMode
    {
        EventDefined = 0,
        Void = 1,
        Object = 2,
        Int = 3,
        Float = 4,
        String = 5,
        Bool = 6
    }

    // One listener wired "in the scene": a target and a method name (plus an optional fixed argument).
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal object m_CallTarget;      // target when it is not a UnityEngine.Object (host convenience)
        [SerializeField] internal string m_TypeName;        // declaring type of the method
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal PersistentListenerMode m_Mode = PersistentListenerMode.EventDefined;
        [SerializeField] internal UnityEventCallState m_CallState = UnityEventCallState.RuntimeOnly;
        [SerializeField] internal Object m_ObjectArgument;
        [SerializeField] internal int m_IntArgument;
        [SerializeField] internal float m_FloatArgument;
        [SerializeField] internal string m_StringArgument;
        [SerializeField] internal bool m_BoolArgument;

        [NonSerialized] private MethodInfo m_Cached;
        [NonSerialized] private Type m_CachedOn;

        internal void Invoke(Type[] eventArgTypes, object[] eventArgs)
        {
            // Only Off is tested here, so RuntimeOnly and EditorAndRuntime calls both run in this
            // stub, whereas Unity skips RuntimeOnly calls outside play mode.
            if (m_CallState == UnityEventCallState.Off || string.IsNullOrEmpty(m_MethodName))
                return;

            object target;
            if (!ReferenceEquals(m_Target, null))
            {
                if (m_Target == null) // destroyed
                    return;
                target = m_Target;
            }
            else
                target = m_CallTarget;

            Type type = null;
            if (!string.IsNullOrEmpty(m_TypeName))
                type = Type.GetType(m_TypeName, false);
            if (type == null && target != null)
                type = target.GetType();
            if (type == null)
                return;
            if (target != null && !type.IsInstanceOfType(target))
                type = target.GetType();

            var method = Resolve(type, eventArgTypes);
            if (method == null)
            {
                Debug.LogWarning("UnityEvent: method " + m_MethodName + " not found on " + type.Name);
                return;
            }

            object[] args;
            switch (m_Mode)
            {
                case PersistentListenerMode.Void: args = new object[0]; break;
                case PersistentListenerMode.Object: args = new object[] { m_ObjectArgument == null ? null : m_ObjectArgument }; break;
                case PersistentListenerMode.Int: args = new object[] { m_IntArgument }; break;
                case PersistentListenerMode.Float: args = new object[] { m_FloatArgument }; break;
                case PersistentListenerMode.String: args = new object[] { m_StringArgument }; break;
                case PersistentListenerMode.Bool: args = new object[] { m_BoolArgument }; break;
                default: args = eventArgs; break;
            }

            try
            {
                method.Invoke(method.IsStatic ? null : target, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private MethodInfo Resolve(Type type, Type[] eventArgTypes)
        {
            if (m_Cached != null && m_CachedOn == type)
                return m_Cached;

            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.Name != m_MethodName || m.IsGenericMethodDefinition)
                        continue;
                    if (Matches(m.GetParameters(), eventArgTypes))
                    {
                        m_Cached = m;
                        m_CachedOn = type;
                        return m;
                    }
                }
            }
            return null;
        }

        private bool Matches(ParameterInfo[] ps, Type[] eventArgTypes)
        {
            switch (m_Mode)
            {
                case PersistentListenerMode.Void: return ps.Length == 0;
                case PersistentListenerMode.Int: return ps.Length == 1 && ps[0].ParameterType == typeof(int);
                case PersistentListenerMode.Float: return ps.Length == 1 && ps[0].ParameterType == typeof(float);
                case PersistentListenerMode.String: return ps.Length == 1 && ps[0].ParameterType == typeof(string);
                case PersistentListenerMode.Bool: return ps.Length == 1 && ps[0].ParameterType == typeof(bool);
                case PersistentListenerMode.Object:
                    return ps.Length == 1 && typeof(Object).IsAssignableFrom(ps[0].ParameterType)
                        && (m_ObjectArgument == null || ps[0].ParameterType.IsInstanceOfType(m_ObjectArgument));
                default:
                    if (ps.Length != eventArgTypes.Length)
                        return false;
                    for (int i = 0; i < ps.Length; i++)
                        if (ps[i].ParameterType != eventArgTypes[i])
                            return false;
                    return true;
            }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> m_RuntimeCalls;

        protected UnityEventBase() { }

        private List<PersistentCall> Persistent
        {
            get
            {
                if (m_PersistentCalls == null)
                    m_PersistentCalls = new List<PersistentCall>();
                return m_PersistentCalls;
            }
        }

        private List<Delegate> Runtime
        {
            get
            {
                if (m_RuntimeCalls == null)
                    m_RuntimeCalls = new List<Delegate>();
                return m_RuntimeCalls;
            }
        }

        internal virtual Type[] ArgumentTypes { get { return Type.EmptyTypes; } }

        public int GetPersistentEventCount()
        {
            return Persistent.Count;
        }

        public Object GetPersistentTarget(int index)
        {
            return index >= 0 && index < Persistent.Count ? Persistent[index].m_Target : null;
        }

        public string GetPersistentMethodName(int index)
        {
            return index >= 0 && index < Persistent.Count ? Persistent[index].m_MethodName : null;
        }

        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
            if (index >= 0 && index < Persistent.Count)
                Persistent[index].m_CallState = state;
        }

        public void RemoveAllListeners()
        {
            Runtime.Clear();
        }

        // Host side: wires a persistent listener with no arguments, as a scene would (UnityEventTools.AddVoidPersistentListener).
        public void AddVoidPersistentListener(UnityAction call)
        {
            AddPersistent(call, PersistentListenerMode.Void, null);
        }

        // Host side: wires a persistent listener with a fixed argument (int, float, string, bool or an Object).
        public void AddPersistentListener<TArg>(UnityAction<TArg> call, TArg argument)
        {
            PersistentListenerMode mode;
            if (typeof(TArg) == typeof(int)) mode = PersistentListenerMode.Int;
            else if (typeof(TArg) == typeof(float)) mode = PersistentListenerMode.Float;
            else if (typeof(TArg) == typeof(string)) mode = PersistentListenerMode.String;
            else if (typeof(TArg) == typeof(bool)) mode = PersistentListenerMode.Bool;
            else if (typeof(Object).IsAssignableFrom(typeof(TArg))) mode = PersistentListenerMode.Object;
            else throw new ArgumentException("Unsupported persistent argument type " + typeof(TArg));
            AddPersistent(call, mode, argument);
        }

        protected void AddPersistent(Delegate call, PersistentListenerMode mode, object argument)
        {
            if (call == null)
                throw new ArgumentNullException("call");
            var pc = new PersistentCall();
            // Unity refuses a persistent listener whose instance target is not a
            // UnityEngine.Object; this stub accepts one and keeps that target in m_CallTarget
            // instead.
            var target = call.Target as Object;
            if (!ReferenceEquals(target, null))
                pc.m_Target = target;
            else
                pc.m_CallTarget = call.Target;
            pc.m_TypeName = call.Method.DeclaringType.AssemblyQualifiedName;
            pc.m_MethodName = call.Method.Name;
            pc.m_Mode = mode;
            switch (mode)
            {
                case PersistentListenerMode.Int: pc.m_IntArgument = (int)argument; break;
                case PersistentListenerMode.Float: pc.m_FloatArgument = (float)argument; break;
                case PersistentListenerMode.String: pc.m_StringArgument = (string)argument; break;
                case PersistentListenerMode.Bool: pc.m_BoolArgument = (bool)argument; break;
                case PersistentListenerMode.Object: pc.m_ObjectArgument = (Object)argument; break;
            }
            Persistent.Add(pc);
        }

        protected void AddCall(Delegate call)
        {
            if (call != null)
                Runtime.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            if (call != null)
                Runtime.RemoveAll(d => d.Equals(call));
        }

        // Persistent (enabled) calls first, then a snapshot of the runtime calls.
        protected Delegate[] PrepareInvoke(object[] args)
        {
            var persistent = Persistent.ToArray();
            var runtime = Runtime.ToArray();
            var types = ArgumentTypes;
            foreach (var pc in persistent)
                pc.Invoke(types, args);
            return runtime;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }

        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void AddPersistentListener(UnityAction call) { AddPersistent(call, PersistentListenerMode.EventDefined, null); }

        public void Invoke()
        {
            foreach (var d in PrepareInvoke(new object[0]))
                ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private static readonly Type[] s_Types = { typeof(T0) };

        public UnityEvent() { }

        internal override Type[] ArgumentTypes { get { return s_Types; } }

        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void AddPersistentListener(UnityAction<T0> call) { AddPersistent(call, PersistentListenerMode.EventDefined, null); }

        public void Invoke(T0 arg0)
        {
            foreach (var d in PrepareInvoke(new object[] { arg0 }))
                ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        private static readonly Type[] s_Types = { typeof(T0), typeof(T1) };

        public UnityEvent() { }

        internal override Type[] ArgumentTypes { get { return s_Types; } }

        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }
        public void AddPersistentListener(UnityAction<T0, T1> call) { AddPersistent(call, PersistentListenerMode.EventDefined, null); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var d in PrepareInvoke(new object[] { arg0, arg1 }))
                ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        private static readonly Type[] s_Types = { typeof(T0), typeof(T1), typeof(T2) };

        public UnityEvent() { }

        internal override Type[] ArgumentTypes { get { return s_Types; } }

        public void AddListener(UnityAction<T0, T1, T2> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveCall(call); }
        public void AddPersistentListener(UnityAction<T0, T1, T2> call) { AddPersistent(call, PersistentListenerMode.EventDefined, null); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var d in PrepareInvoke(new object[] { arg0, arg1, arg2 }))
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        private static readonly Type[] s_Types = { typeof(T0), typeof(T1), typeof(T2), typeof(T3) };

        public UnityEvent() { }

        internal override Type[] ArgumentTypes { get { return s_Types; } }

        public void AddListener(UnityAction<T0, T1, T2, T3> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { RemoveCall(call); }
        public void AddPersistentListener(UnityAction<T0, T1, T2, T3> call) { AddPersistent(call, PersistentListenerMode.EventDefined, null); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (var d in PrepareInvoke(new object[] { arg0, arg1, arg2, arg3 }))
                ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3);
        }
    }
}
