/*
 * Resolves a bullet as hitscan. It casts a ray from the origin with random spread, and at the
 * first hit it applies damage, impulse, hit effects and possible penetration, each scaled by the
 * hit distance as a fraction of the bullet's range. A penetrating hit recurses with a new start
 * point, direction and bullet, marked as secondary. This continues until the penetration count
 * runs out, the ray misses, or the object removes the bullet. Every segment, hit or miss, is
 * reported to OnMakeShoot.
 */
using UnityEngine;

public static class HitHelper
{
    private static readonly float maxSpeedOnHitChange = 0.5f;

    public static void MakeShoot(Bullet bullet, Transform originTransform, LayerMask layerMask, QueryTriggerInteraction hitTrigger, System.Action<Vector3, Vector3, float, bool> OnMakeShoot, Sensors.DamageSensorDataProvider dataProvider)
    {
        // The direction starts as (x, y, 1) in the origin's local space, with x and y random
        // within ±dispersion, so a spread of 0.02 tilts it at most about 1.1 degrees per axis from
        // forward.
        Vector3 resultDirection = Vector3.one;
        resultDirection.x = Random.Range(-bullet.dispersion, bullet.dispersion);
        resultDirection.y = Random.Range(-bullet.dispersion, bullet.dispersion);
        resultDirection = originTransform.TransformDirection(resultDirection);
        DoShoot(originTransform, originTransform.position, bullet, resultDirection, false, layerMask, hitTrigger, OnMakeShoot, dataProvider);
    }

    private static void DoShoot(
            Transform origin,
            Vector3 startPosition,
            Bullet bullet, 
            Vector3 direction,
            bool isSecondary,
            LayerMask layerMask,
            QueryTriggerInteraction hitTrigger,
            System.Action<Vector3, Vector3, float, bool> OnMakeShoot, Sensors.DamageSensorDataProvider dataProvider)
    {
        RaycastHit rayInfo;
        if (Physics.Raycast(startPosition, direction, out rayInfo, bullet.fireRange, layerMask, hitTrigger))
        {
            if (OnMakeShoot != null)
            {
                OnMakeShoot(startPosition, direction, rayInfo.distance, isSecondary);
            }
            // For example, a hit at 25 of a 100 range gives ratio 0.25, and a force curve from 20
            // at 0 to 5 at 1 then yields an impulse of 16.25; damage is scaled by the falloff
            // curve clamped to 0..1.
            float rayFireDistanceRatio = rayInfo.distance/bullet.fireRange;
            float damage = bullet.damage*Mathf.Clamp01(bullet.damageFalloff.Evaluate(rayFireDistanceRatio));
            IDestroyable destroyableComponent = (IDestroyable) rayInfo.collider.gameObject.GetComponent(typeof (IDestroyable));
            if (destroyableComponent != null)
            {
                destroyableComponent.GetDamage(damage, direction, dataProvider);
            }
            var rb = rayInfo.rigidbody;
            if (rb)
            {
                float impactForce = bullet.forceOverDistance.Evaluate(rayFireDistanceRatio);
                // The impulse pushes into the surface, against its normal, at the hit point.
                rb.AddForceAtPosition(-rayInfo.normal*impactForce, rayInfo.point, ForceMode.Impulse);
            }
            var damageHandler = rayInfo.collider.GetComponent<DamageHandler>();
            if (damageHandler)
            {
                damageHandler.Damage(new DamageInfo(damage, origin, DamageInfo.DamageType.Physical));
            }
            SFX.SFXHitManager sfx = rayInfo.collider.gameObject.GetComponent<SFX.SFXHitManager>();
            if (sfx != null)
            {
                sfx.OnHit(rayInfo);
            }
            if (bullet.penetrationsCount > 0)
            {
                var ball = rayInfo.collider.GetComponent<Decorations.BallisticObject>();
                if (ball != null)
                {
                    var powerOnTiles = Mathf.Clamp01(bullet.penetrationPowerOverDistance.Evaluate(rayFireDistanceRatio))*bullet.penetrationPower;
                    // dot is 1 for a head-on hit and near 0 for a grazing one, and with a power
                    // curve from 1 down to 0 and a power of 50, a hit at ratio 0.25 brings 37.5
                    // into the interaction check.
                    var dot = Mathf.Abs(Vector3.Dot(rayInfo.normal, direction.normalized));
                    var type = ball.GetInterationType(powerOnTiles, dot);
                    if (type != Decorations.BallisticObject.InterationType.SELF_REMOVE)
                    {
                        bullet.penetrationsCount--;
                        direction = ball.GetNewDirection(direction, rayInfo.normal, type);
                        bullet = ball.ModifyBullet(bullet, type);
                        // The follow-up keeps the original origin for damage info, starts where
                        // the ballistic object decides, and is flagged as secondary.
                        DoShoot(origin, ball.GetModifiedPosition(rayInfo.point, rayInfo.normal, type), bullet, direction, true, layerMask, hitTrigger, OnMakeShoot, dataProvider);
                    }
                }
            }
        }
        else if (OnMakeShoot != null)
        {
            // A miss reports the full range as the segment length.
            OnMakeShoot(startPosition, direction, bullet.fireRange, isSecondary);
        }
    }
}
