/*
 * Camera aim assist. Every minAimTime seconds a coroutine sphere-casts forward from the FPCamera
 * and picks the first hit whose bounds centre is not blocked as the target. Each LateUpdate turns
 * the player's rotation part of the way toward that target. The turn rate is set by
 * speedOverDistance and aimPower, and an AutoAimDataProvider on the target can move the aim point
 * and scale the rate. The camera and player are found in OnEnable, which also starts the
 * coroutine.
 */
using System.Collections;
using UnityEngine;

public class AimHelper : MonoBehaviour
{
    PlayerEventHandler player;
    FPCamera fpCamera;

    /// <summary>
    /// SphereCastNonAlloc fills at most these 20 slots and drops further hits. Unity does not sort
    /// the slots by distance.
    /// </summary>
    RaycastHit[] hits = new RaycastHit[20];
    Collider currentTarget;
    [SerializeField]
    LayerMask aimMask;
    [SerializeField]
    LayerMask blockingMask;
    [Space(10)]
    [SerializeField]
    float aimRadius = 2;
    [SerializeField]
    float aimDistance = 30;
    [SerializeField]
    float minAimTime = 1;
    [Space(10)]
    [SerializeField]
    float aimPower = 2;
    [SerializeField]
    AnimationCurve speedOverDistance = AnimationCurve.Linear(0, 1, 1, 0.2f);

    void OnEnable()
    {
        player = FindObjectOfType<PlayerEventHandler>();
        fpCamera = FindObjectOfType<FPCamera>();
        StartCoroutine(UpdateAimTarget());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Walks the hits in buffer order and returns the first one with a clear line from the camera
    /// to its collider's bounds centre. It returns false only when every candidate is blocked.
    /// </summary>
    bool GetHit(int availableCount, out RaycastHit result)
    {
        result = new RaycastHit();
        for (int i = 0; i < availableCount; i++)
        {
            result = hits[i];
            var dir = result.collider.bounds.center - fpCamera.transform.position;
            var ray = new Ray(fpCamera.transform.position, dir);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, dir.magnitude, blockingMask.value))
            {
                if (i == availableCount - 1)
                {
                    return false;
                }
                continue;
            }
            return true;
        }
        return true;
    }

    IEnumerator UpdateAimTarget()
    {
        var delay = new WaitForSeconds(minAimTime);
        while (true)
        {
            var ray = new Ray(fpCamera.transform.position, fpCamera.transform.forward);
            int hitsCount = Physics.SphereCastNonAlloc(ray, aimRadius, hits, aimDistance, aimMask.value);
            // With nothing in the cast, the old target keeps pulling for one more delay before it
            // is cleared.
            if (hitsCount == 0)
            {
                yield return delay;
                currentTarget = null;
                continue;
            }
            var hit = new RaycastHit();
            if (GetHit(hitsCount, out hit))
            {
                currentTarget = hit.collider;
            }
            else
            {
                currentTarget = null;
            }
            yield return delay;
        }
    }

    void LateUpdate()
    {
        if (currentTarget == null)
        {
            return;
        }
        var aimProvider = currentTarget.GetComponent<AutoAimDataProvider>();
        // Aims at the provider's point when there is one, otherwise at the collider's bounds
        // centre.
        var dir = (aimProvider ? aimProvider.AimPosition : currentTarget.bounds.center) - fpCamera.transform.position;
        var distance = dir.magnitude;
        // Fraction of the aim range: a target 15 m away with aimDistance 30 gives 0.5. The default
        // curve returns 0.6 there, which aimPower 2 turns into 1.2.
        var distanceMultiplier = distance / aimDistance;
        var speedMultiplier = speedOverDistance.Evaluate(distanceMultiplier) * aimPower;
        if (aimProvider)
        {
            speedMultiplier *= aimProvider.GetMultiplier(distanceMultiplier);
        }
        // Slerp clamps its fraction to 1. At 60 fps with speed 1.2, each frame covers about 0.02
        // of the remaining angle; a rate above 1 per frame snaps straight onto the target.
        var lookDir = Quaternion.Slerp(fpCamera.transform.rotation, Quaternion.LookRotation(dir), Time.deltaTime * speedMultiplier);
        // Only pitch (x) and yaw (y) are passed on, so roll is dropped.
        player.Rotation.Set(new Vector2(lookDir.eulerAngles.x, lookDir.eulerAngles.y));
    }

    /// <summary>
    /// Draws the cast volume from this transform, which may differ from the camera the cast uses.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, aimRadius);
        Gizmos.DrawWireSphere(transform.position + transform.forward * aimDistance, aimRadius);

        Gizmos.DrawLine(transform.position + transform.up * aimRadius, transform.position + transform.forward * aimDistance + transform.up * aimRadius);
        Gizmos.DrawLine(transform.position - transform.up * aimRadius, transform.position + transform.forward * aimDistance - transform.up * aimRadius);

        Gizmos.DrawLine(transform.position + transform.right * aimRadius, transform.position + transform.forward * aimDistance + transform.right * aimRadius);
        Gizmos.DrawLine(transform.position - transform.right * aimRadius, transform.position + transform.forward * aimDistance - transform.right * aimRadius);
    }
}
