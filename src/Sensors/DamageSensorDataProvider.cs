// Marks the source of damage (a weapon's owner); handed to whatever it hurts.
using UnityEngine;

namespace Sensors
{
    public class DamageSensorDataProvider : MonoBehaviour
    {
    }
}
