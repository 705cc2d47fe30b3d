// Stand-in for the mobile touch package's missing parts (InputMobile, UIControl, GlobalEventReturn<R>); written from the callers in src/.
using System;
using System.Collections.Generic;
using UnityEngine;

// Registry of on-screen controls and the source of look axes.
public static class InputMobile
{
    static readonly List<UIControl> controls = new List<UIControl>();

    // Answers an axis ("Mouse X", "Mouse Y") per registered handler; the answers are summed.
    public static Func<string, float> LookAxisCallback;

    public static void Register(UIControl control)
    {
        if (control != null && !controls.Contains(control))
            controls.Add(control);
    }

    public static void Unregister(UIControl control)
    {
        controls.Remove(control);
    }

    public static float GetAxis(string axis)
    {
        if (LookAxisCallback == null)
            return 0f;
        float sum = 0f;
        foreach (Func<string, float> handler in LookAxisCallback.GetInvocationList())
            sum += handler(axis);
        return sum;
    }
}

// An on-screen touch control.
public class UIControl : MonoBehaviour
{
}

// Named global questions answered by whichever function registered under the name.
public static class GlobalEventReturn<R>
{
    static readonly Dictionary<string, Func<R>> handlers = new Dictionary<string, Func<R>>();

    public static void Register(string name, Func<R> handler)
    {
        Func<R> existing;
        handlers.TryGetValue(name, out existing);
        handlers[name] = existing + handler;
    }

    public static void Unregister(string name, Func<R> handler)
    {
        Func<R> existing;
        if (!handlers.TryGetValue(name, out existing))
            return;
        existing -= handler;
        if (existing == null)
            handlers.Remove(name);
        else
            handlers[name] = existing;
    }

    // The last registered function's answer, or default when none is registered.
    public static R Invoke(string name)
    {
        Func<R> handler;
        return handlers.TryGetValue(name, out handler) && handler != null ? handler() : default(R);
    }
}
