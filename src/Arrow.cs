/*
 * Drives a bow arrow. The arrow held on the bow is copied into a free projectile and then hidden,
 * and the copy flies under physics. On its first valid collision it sticks into penetrable targets
 * and damages any IDestroyable, which also removes it. Its Arrow component is always dropped after
 * that collision.
 */
using UnityEngine;

public class Arrow : MonoBehaviour
{
    [SerializeField] private SingleUnityLayer arrowLayer;
    [SerializeField] private Collider arrowCollider;
    [SerializeField] private Rigidbody body;

    private Bow parent;

    [SerializeField] private float scale = 0.5f;
    [SerializeField] private float damage = 80f;
    [SerializeField] private float frictionAmount = 5f;
    [SerializeField] private float lifeTime = 30f;
    [SerializeField] private Vector3 arrowSpeed = Vector3.forward * 30f;

    public void Shoot()
    {
        this.parent = this.GetComponentInParent<Bow>();
        // Copying with no parent while keeping world position frees the projectile from the bow's
        // movement, and the spawn pose is then taken from the held arrow.
        GameObject arrowGameObject = (GameObject)Instantiate(this.gameObject, null, true);
        arrowGameObject.transform.position = transform.position;
        arrowGameObject.transform.rotation = transform.rotation;
        if (arrowGameObject != null)
        {
            Arrow arrow = arrowGameObject.GetComponent<Arrow>();
            arrow.DoShoot();
            arrow.parent = this.parent;
        }
        gameObject.SetActive(false);
    }

    private void DoShoot()
    {
        this.transform.localScale = Vector3.one * this.scale;
        this.gameObject.layer = this.arrowLayer.LayerIndex;
        this.arrowCollider.enabled = true;
        this.body.isKinematic = false;
        // Speed is given in local space, so the default (0, 0, 30) becomes 30 units per second
        // along the arrow's forward axis.
        body.velocity = transform.TransformDirection(arrowSpeed);
        Destroy(gameObject, lifeTime);
    }

    public void OnCollisionEnter(Collision other)
    {
        if (other.gameObject == Singleton<Player>.Instance.gameObject || other.collider.isTrigger)
        {
            return;
        }
        NotPenetratable notPenetratable = other.gameObject.GetComponent<NotPenetratable>();
        if (notPenetratable == null)
        {
            body.isKinematic = true;
            transform.SetParent(other.transform);
            var damagable = other.gameObject.GetComponent<IDestroyable>();
            if (damagable != null)
            {
                damagable.GetDamage(this.damage, transform.forward, this.parent.GetComponentInParent<Sensors.DamageSensorDataProvider>());
                Destroy(this.gameObject);
            }
        }
        // Removing only the component stops further hit handling, while the object itself stays
        // until the lifetime timer set in DoShoot runs out.
        Destroy(this);
    }

    public void FixedUpdate()
    {
        if (this.body.isKinematic)
        {
            return;
        }
        this.transform.LookAt(this.transform.position + this.transform.forward);
    }
}
