/*
 * Rocket used by RPG. Shoot copies this held rocket in place, starts the copy moving, passes it
 * the damage provider from the parents, detaches it, and hides the held one. It also sets the
 * copy's layer, enables its trigger, and schedules its destruction after maxLifeTime. The copy
 * flies forward each frame and records its previous position. Touching a non-trigger collider
 * makes it explode at that previous position. Exploding stops movement, runs Weaponry.Explosive,
 * invokes onBang, and schedules destruction after lifeTimeAfterBang.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class RPGRocket : MonoBehaviour
{
    [SerializeField]
    private UnityEvent onBang;
    [SerializeField]
    private SingleUnityLayer layerForWeapon;
    [SerializeField]
    private float maxLifeTime = 10;
    [SerializeField]
    private float lifeTimeAfterBang = 5;
    [SerializeField]
    private float speed = 5;

    private Vector3 previousPosition;
    [SerializeField]
    private Collider trigger;
    /// <summary>
    /// Damage provider copied from the launcher's parents so the explosion can pass it on.
    /// </summary>
    private Sensors.DamageSensorDataProvider provider;
    private Coroutine moveCoroutine;
    
    public void Shoot(bool explodeFromStart, Vector3 startExplosionPosition)
    {
        GameObject clone = Instantiate(gameObject, transform.position, transform.rotation);
        var rocket = clone.GetComponent<RPGRocket>();
        rocket.StartMoving();
        rocket.provider = GetComponentInParent<Sensors.DamageSensorDataProvider>();
        // Seeds the previous position so a collision in the first frame still has a valid
        // explosion point.
        rocket.previousPosition = transform.position;
        rocket.transform.SetParent(null);
        gameObject.SetActive(false);
        rocket.gameObject.layer = layerForWeapon.Mask;
        rocket.trigger.enabled = true;
        // If the rocket explodes, a second destruction timer is scheduled, and whichever finishes
        // first removes the object.
        Destroy(rocket.gameObject, maxLifeTime);
        if (explodeFromStart)
        {
            rocket.Explode(startExplosionPosition);
        }
    }

    private void StartMoving()
    {
        moveCoroutine = StartCoroutine(Move());
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.isTrigger)
        {
            return;
        }
        // The trigger is disabled once the rocket explodes, so later contacts cannot make it
        // explode again.
        if (!trigger.enabled)
        {
            return;
        }
        Explode(previousPosition);
    }

    private void Explode(Vector3 explosionPosition)
    {
        // Moves back to the last frame's position so the explosion is not placed inside the
        // surface it struck.
        transform.position = explosionPosition;
        trigger.enabled = false;
        if (moveCoroutine != null)
        {
            StopCoroutine(moveCoroutine);
        }
        GetComponent<Weaponry.Explosive>().Explode(provider);
        Destroy(gameObject, lifeTimeAfterBang);
        onBang.Invoke();
    }

    private IEnumerator Move()
    {
        while (true)
        {
            previousPosition = transform.position;
            // Distance per frame scales with frame time; at speed 5 and 60 fps, that is about
            // 0.083 units.
            transform.position += transform.forward * speed * Time.deltaTime;
            yield return null;
        }
    }
}
