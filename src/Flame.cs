/*
 * Fire particle emitter that passes each particle collision to the struck object. It notifies an
 * IFlameInteractionHandler and an IFlamable if either is present, and hands both the damage
 * provider found in its parents at Start.
 */
using UnityEngine;

public class Flame : MonoBehaviour
{
    private Sensors.DamageSensorDataProvider damageDataProvider;
    [SerializeField]
    private float temperature = 1000;

    public float Temperature
    {
        get
        {
            return temperature;
        }
    }

    private void Start()
    {
        damageDataProvider = GetComponentInParent<Sensors.DamageSensorDataProvider>();
    }

    private void OnParticleCollision(GameObject other)
    {
        IFlameInteractionHandler handler = other.GetComponent<IFlameInteractionHandler>();
        if (handler != null)
        {
            handler.Interact(this, damageDataProvider);
        }

        // Both checks run independently, so an object that has both components receives both
        // calls.
        IFlamable flamable = other.GetComponent<IFlamable>();
        if (flamable != null)
        {
            flamable.OnFlameHit(this, damageDataProvider);
        }
    }
}
