// Blows up: everything damageable within the radius takes damage falling off linearly with distance.
using System.Collections.Generic;
using Sensors;
using UnityEngine;

namespace Weaponry
{
    public class Explosive : MonoBehaviour
    {
        [SerializeField]
        private float radius = 5f;
        [SerializeField]
        private float damage = 100f;
        /// <summary>
        /// -1 sets every bit, so all layers are hit by default.
        /// </summary>
        [SerializeField]
        private LayerMask layers = -1;

        public void Explode(DamageSensorDataProvider provider)
        {
            Vector3 center = transform.position;
            Collider[] colliders = Physics.OverlapSphere(center, radius, layers);
            // Shared by both checks, so an object with several colliders in the sphere is damaged
            // once, by whichever collider comes first.
            HashSet<object> damaged = new HashSet<object>();

            for (int i = 0; i < colliders.Length; i++)
            {
                Collider collider = colliders[i];
                Vector3 offset = collider.transform.position - center;
                // Uses the collider's transform position, not its nearest point: damage 100,
                // radius 5, a transform 2 away takes 100 × (1 − 0.4) = 60; at 5 or more, it gets 0
                // and is skipped.
                float amount = damage * (1f - Mathf.Clamp01(offset.magnitude / radius));

                if (amount <= 0f)
                    continue;

                IDestroyable destroyable = collider.GetComponentInParent<IDestroyable>();
                if (destroyable != null && damaged.Add(destroyable))
                    destroyable.GetDamage(amount, offset.normalized, provider);

                DamageHandler damageHandler = collider.GetComponentInParent<DamageHandler>();
                if (damageHandler != null && damaged.Add(damageHandler))
                    damageHandler.Damage(new DamageInfo(amount, transform, DamageInfo.DamageType.Explosion));
            }
        }
    }
}
