/*
 * Spawns a short-lived copy of an effect at the point each shot reaches. The position is origin +
 * normalized direction × distance; for example, origin (0,0,0), direction (0,0,5) and distance 10
 * give (0,0,10). The handler is added on enable and removed on disable.
 */
using UnityEngine;
using UnityEngine.Events;

using SFX;



public class PlasmaTrail: HitMakerListener
{
    [SerializeField]
    private GameObject effect;

    [SerializeField]
    private float turnOffDelay = 0.5f;

    protected override void OnEnable()
    {
        base.OnEnable();

        OnShootEvent.AddListener(OnShootEventHandler);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        OnShootEvent.RemoveListener(OnShootEventHandler);
    }

    private void OnShootEventHandler(Vector3 origin, Vector3 direction, float distance, bool isSecondary)
    {
        GameObject current = Instantiate(effect, effect.transform.position, effect.transform.rotation);

        // Instantiate copies the template's active state, so this call makes the clone visible
        // even when the template is kept inactive.
        current.SetActive(true);
        current.transform.position = origin + direction.normalized * distance;

        Destroy(current, turnOffDelay);
    }
}
