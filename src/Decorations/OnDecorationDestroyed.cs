// Event raised when a decoration is destroyed: damage, direction, damage source.
using System;
using Sensors;
using UnityEngine;
using UnityEngine.Events;

namespace Decorations
{
    [Serializable]
    public class OnDecorationDestroyed : UnityEvent<float, Vector3, DamageSensorDataProvider> { }
}
