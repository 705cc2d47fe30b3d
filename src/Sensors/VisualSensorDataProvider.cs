// Marks an object that VisualSensors can see.
using UnityEngine;

namespace Sensors
{
    public class VisualSensorDataProvider : MonoBehaviour
    {
    }
}
