// UnityEvent carrying a float value.
using System;
using UnityEngine.Events;

[Serializable]
public class FloatEvent : UnityEvent<float> { }
