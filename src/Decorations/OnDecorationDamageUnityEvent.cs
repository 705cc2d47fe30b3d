// Event raised when a decoration takes damage: damage, direction, damage source.
using System;
using Sensors;
using UnityEngine;
using UnityEngine.Events;

namespace Decorations
{
    [Serializable]
    public class OnDecorationDamageUnityEvent : UnityEvent<float, Vector3, DamageSensorDataProvider> { }
}
