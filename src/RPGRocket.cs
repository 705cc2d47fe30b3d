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
    private Sensors.DamageSensorDataProvider provider;
    private Coroutine moveCoroutine;
    
    public void Shoot(bool explodeFromStart, Vector3 startExplosionPosition)
    {
        GameObject clone = Instantiate(gameObject, transform.position, transform.rotation);
        var rpg = clone.GetComponent<RPGRocket>();
        rpg.StartMoving();
        rpg.provider = GetComponentInParent<Sensors.DamageSensorDataProvider>();
        rpg.previousPosition = transform.position;
        rpg.transform.SetParent(null);
        gameObject.SetActive(false);
        rpg.gameObject.layer = layerForWeapon.Mask;
        rpg.trigger.enabled = true;
        Destroy(rpg.gameObject, maxLifeTime);
        if (explodeFromStart)
        {
            rpg.Explode(startExplosionPosition);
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
        if (!trigger.enabled)
        {
            return;
        }
        Explode(previousPosition);
    }

    private void Explode(Vector3 explosionPosition)
    {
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
            transform.position += transform.forward * speed * Time.deltaTime;
            yield return null;
        }
    }
}
