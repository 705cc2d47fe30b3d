// Stand-in for the first-person controller package: activities (conditions + callbacks), messages and values carried by the player's event handler; written from the callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Something the player does (run, zoom, reload, ...): start/stop guarded by conditions, with callbacks.
public class Activity
{
    readonly MonoBehaviour owner;

    public Func<bool> StartConditions;
    public Func<bool> StopConditions;
    public Action StartCallbacks;
    public Action StopCallbacks;
    public Action FailStartCallbacks;

    // Package-side hooks: run after Active turns true (before StartCallbacks) and after StopCallbacks.
    internal Action OnStarted;
    internal Action OnStopped;

    public Activity(MonoBehaviour owner, string name)
    {
        this.owner = owner;
        Name = name;
    }

    public string Name { get; private set; }

    // Plain flag: setting it runs no callbacks (weapons set Reload.Active themselves).
    public bool Active { get; set; }

    static bool AllTrue(Func<bool> conditions)
    {
        if (conditions == null)
            return true;
        foreach (Func<bool> condition in conditions.GetInvocationList())
        {
            if (!condition())
                return false;
        }
        return true;
    }

    // execute false: only asks whether every start condition holds (nothing starts, no callbacks).
    // execute true: an inactive activity whose conditions all hold starts; otherwise FailStartCallbacks.
    public bool TryStart(bool execute = false)
    {
        if (!execute)
            return AllTrue(StartConditions);
        if (Active)
            return false;
        if (!AllTrue(StartConditions))
        {
            if (FailStartCallbacks != null)
                FailStartCallbacks();
            return false;
        }
        Start();
        return true;
    }

    // Stops an active activity when every stop condition holds.
    public bool TryStop(bool execute)
    {
        if (!Active || !AllTrue(StopConditions))
            return false;
        if (execute)
            StopNow();
        return true;
    }

    // Stops without asking the stop conditions, now or after the delay.
    public void Stop(float delay = 0f)
    {
        if (delay <= 0f || owner == null || !owner.isActiveAndEnabled)
            StopNow();
        else
            owner.StartCoroutine(StopLater(delay));
    }

    IEnumerator StopLater(float delay)
    {
        yield return new WaitForSeconds(delay);
        StopNow();
    }

    public void PingPong(bool execute)
    {
        if (Active)
            TryStop(execute);
        else
            TryStart(execute);
    }

    internal void Start()
    {
        Active = true;
        if (OnStarted != null)
            OnStarted();
        if (StartCallbacks != null)
            StartCallbacks();
    }

    void StopNow()
    {
        if (!Active)
            return;
        Active = false;
        if (StopCallbacks != null)
            StopCallbacks();
        if (OnStopped != null)
            OnStopped();
    }
}

// An activity that carries a value (WearWeapon: the cell index).
public class Activity<T>
{
    public Func<T, bool> StartConditions;
    public Func<T, bool> StopConditions;
    public Action<T> StartCallbacks;
    public Action<T> StopCallbacks;
    public Action<T> FailStartCallbacks;

    public Activity(string name)
    {
        Name = name;
    }

    public string Name { get; private set; }
    public bool Active { get; set; }
    public T Argument { get; private set; }

    static bool AllTrue(Func<T, bool> conditions, T arg)
    {
        if (conditions == null)
            return true;
        foreach (Func<T, bool> condition in conditions.GetInvocationList())
        {
            if (!condition(arg))
                return false;
        }
        return true;
    }

    public bool TryStart(T arg)
    {
        if (Active)
            return false;
        if (!AllTrue(StartConditions, arg))
        {
            if (FailStartCallbacks != null)
                FailStartCallbacks(arg);
            return false;
        }
        Active = true;
        Argument = arg;
        if (StartCallbacks != null)
            StartCallbacks(arg);
        return true;
    }

    public bool TryStop(T arg)
    {
        if (!Active || !AllTrue(StopConditions, arg))
            return false;
        Active = false;
        if (StopCallbacks != null)
            StopCallbacks(arg);
        return true;
    }

    public void Stop()
    {
        if (!Active)
            return;
        Active = false;
        if (StopCallbacks != null)
            StopCallbacks(Argument);
    }
}

// A message without data sent to whoever registered (Stop: halts the controller).
public class PlayerMessage
{
    Action listeners;

    public void Register(Action listener) { listeners += listener; }
    public void Unregister(Action listener) { listeners -= listener; }

    public void Send()
    {
        if (listeners != null)
            listeners();
    }
}

// A message with data delivered by calling a named method of each registered target (FallImpact: fall speed on landing).
public class PlayerMessage<T>
{
    class Entry
    {
        public object Target;
        public MethodInfo Method;
        public int Order;
    }

    readonly List<Entry> entries = new List<Entry>();

    public void Register(object target, string methodName, int order)
    {
        if (target == null || string.IsNullOrEmpty(methodName))
            return;
        MethodInfo method = null;
        for (Type t = target.GetType(); t != null && method == null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (m.Name == methodName && ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(typeof(T)))
                {
                    method = m;
                    break;
                }
            }
        }
        if (method == null)
        {
            Debug.LogError("Message method not found: " + target.GetType().Name + "." + methodName);
            return;
        }
        Unregister(target);
        int index = 0;
        while (index < entries.Count && entries[index].Order <= order)
            index++;
        entries.Insert(index, new Entry { Target = target, Method = method, Order = order });
    }

    public void Unregister(object target)
    {
        entries.RemoveAll(e => ReferenceEquals(e.Target, target));
    }

    public void Send(T value)
    {
        foreach (Entry e in entries.ToArray())
        {
            var unityObject = e.Target as UnityEngine.Object;
            if (!ReferenceEquals(unityObject, null) && unityObject == null)
                continue;
            e.Method.Invoke(e.Target, new object[] { value });
        }
    }
}

// A value others set and the package applies later (Rotation: look angles the camera takes over).
public class PlayerValue<T>
{
    T value;
    internal bool Pending;

    public T Get() { return value; }

    public void Set(T newValue)
    {
        value = newValue;
        Pending = true;
    }
}

// Components with named states switched on and off ("Freeze", "Zoom", "Stuck", "Binocular", "Dead" ...).
public abstract class FPStateComponent : MonoBehaviour
{
    readonly HashSet<string> states = new HashSet<string>();

    public bool StateEnabled(string state)
    {
        return states.Contains(state);
    }

    // recursive: also every state component below this object (includeDisabled: inactive ones too).
    public void SetState(string state, bool enabled, bool recursive, bool includeDisabled)
    {
        if (recursive)
        {
            foreach (FPStateComponent c in GetComponentsInChildren<FPStateComponent>(includeDisabled))
                c.SetOwnState(state, enabled);
        }
        SetOwnState(state, enabled);
    }

    internal void SetOwnState(string state, bool enabled)
    {
        bool changed = enabled ? states.Add(state) : states.Remove(state);
        if (changed)
            OnStatesChanged();
    }

    internal bool InDefaultState { get { return states.Count == 0; } }

    protected virtual void OnStatesChanged() { }
}
