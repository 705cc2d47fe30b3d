// A surface that bullets can pierce or ricochet off: strong enough head-on hits go through, grazing hits bounce, the rest stop.
using UnityEngine;

namespace Decorations
{
    public class BallisticObject : MonoBehaviour
    {
        public enum InterationType
        {
            PENETRATION,
            RICOCHET,
            SELF_REMOVE
        }

        [SerializeField]
        private float penetrationThreshold = 10f;
        [SerializeField]
        private float ricochetMaxDot = 0.25f;
        [SerializeField]
        private float thickness = 0.2f;
        [SerializeField]
        private float penetrationDamageFactor = 0.5f;
        [SerializeField]
        private float ricochetDamageFactor = 0.3f;

        /// <summary>
        /// Penetration is tested first, with power scaled by |dot|. With threshold 10: power 20 at
        /// dot 0.6 gives 12 and penetrates; dot 0.5 gives exactly 10, which also penetrates; dot
        /// 0.2 gives 4 and ricochets, since 0.2 ≤ 0.25; dot 0.4 gives 8 and stops.
        /// </summary>
        public InterationType GetInterationType(float power, float dot)
        {
            if (power * Mathf.Abs(dot) >= penetrationThreshold)
                return InterationType.PENETRATION;

            if (Mathf.Abs(dot) <= ricochetMaxDot)
                return InterationType.RICOCHET;

            return InterationType.SELF_REMOVE;
        }

        public Vector3 GetNewDirection(Vector3 dir, Vector3 normal, InterationType type)
        {
            if (type == InterationType.RICOCHET)
                return dir - 2f * Vector3.Dot(dir, normal) * normal;

            return dir;
        }

        public Bullet ModifyBullet(Bullet bullet, InterationType type)
        {
            if (type == InterationType.PENETRATION)
            {
                bullet.damage *= penetrationDamageFactor;
                // Each pierced surface costs the threshold from the remaining power, clamped at
                // zero.
                bullet.penetrationPower = Mathf.Max(0f, bullet.penetrationPower - penetrationThreshold);
            }
            else if (type == InterationType.RICOCHET)
            {
                bullet.damage *= ricochetDamageFactor;
            }
            else
            {
                // A stopped bullet loses all damage and all remaining penetrations.
                bullet.damage = 0f;
                bullet.penetrationsCount = 0;
            }

            return bullet;
        }

        public Vector3 GetModifiedPosition(Vector3 point, Vector3 normal, InterationType type)
        {
            // A penetrating hit continues from the far side, one thickness behind the surface.
            // Other hits move the point just off the surface along the normal.
            if (type == InterationType.PENETRATION)
                return point - normal * thickness;

            return point + normal * 0.01f;
        }
    }
}
