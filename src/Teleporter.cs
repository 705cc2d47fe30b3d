/*
 * When a visual sensor reports a seen provider, this enemy stores it. A looping coroutine waits
 * until some provider is stored, raises onTeleport and waits teleportTime. If that provider is
 * still seen, it warps the NavMeshAgent teleportDistance behind the provider, faces it and raises
 * onTeleportEnd, then waits minTeleportationDelay before the next try. Sensor and damage listeners
 * are added in OnEnable and removed in OnDisable. Destruction stops the loop and disables the
 * component.
 */
using System.Collections;
using Decorations;
using Sensors;
using UnityEngine;
using UnityEngine.Events;

public class Teleporter : MonoBehaviour
{
    [SerializeField]
    UnityEvent onTeleport;
    [SerializeField]
    UnityEvent onTeleportEnd;

    [SerializeField]
    float teleportTime = 3f;
    [SerializeField]
    float teleportDistance = 2f;
    [SerializeField]
    float minTeleportationDelay = 40;
    /// <summary>
    /// Both waits are built once in OnEnable, so a changed teleportTime or minTeleportationDelay
    /// only takes effect on the next enable.
    /// </summary>
    WaitForSeconds teleportationDelay;
    WaitForSeconds teleportTimeDelay;

    Destructable destructable;
    VisualSensor visualSensor;
    bool canTeleport = true;
    /// <summary>
    /// Only one provider is tracked: a newly visible one replaces the stored one, and the replaced
    /// one leaving view is then ignored.
    /// </summary>
    VisualSensorDataProvider provider;

    void OnEnable()
    {
        teleportTimeDelay = new WaitForSeconds(teleportTime);
        teleportationDelay = new WaitForSeconds(minTeleportationDelay);
        visualSensor = GetComponentInChildren<VisualSensor>();
        if (visualSensor)
        {
            visualSensor.OnBecomeVisible.AddListener(OnBecomeVisible);
            visualSensor.OnBecomeInvisible.AddListener(OnBecomeInvisible);
        }
        destructable = GetComponent<Destructable>();
        if (destructable)
        {
            destructable.OnDestroyed.AddListener(OnObjectDestroyed);
        }
        StartCoroutine(Teleport());
    }

    void OnObjectDestroyed(float damage, Vector3 dir, DamageSensorDataProvider provider)
    {
        // Stops the loop at once. Setting enabled to false also runs OnDisable, which removes the
        // listeners.
        StopAllCoroutines();
        enabled = false;
    }

    void OnDisable()
    {
        if (visualSensor)
        {
            visualSensor.OnBecomeVisible.RemoveListener(OnBecomeVisible);
            visualSensor.OnBecomeInvisible.RemoveListener(OnBecomeInvisible);
        }
        if (destructable)
        {
            destructable.OnDestroyed.RemoveListener(OnObjectDestroyed);
        }
        StopAllCoroutines();
    }

    void OnBecomeVisible(VisualSensorDataProvider dataProvider)
    {
        provider = dataProvider;
    }

    void OnBecomeInvisible(VisualSensorDataProvider dataProvider)
    {
        // Clears only if the provider leaving is the tracked one, so another provider's exit does
        // not drop the current target.
        if (provider == dataProvider)
        {
            provider = null;
        }
    }

    bool CanTeleport(VisualSensorDataProvider dataProvider)
    {
        var t = dataProvider.transform;
        // Point behind the provider along its facing: at (0,0,0) facing +z with teleportDistance
        // 2, this gives (0,0,-2).
        var pos = t.position - t.forward * teleportDistance;
        NavMeshHit hit;
        // The search radius is float.MaxValue, so this passes whenever the NavMesh has any point
        // at all.
        return NavMesh.SamplePosition(pos, out hit, float.MaxValue, NavMesh.AllAreas);
    }

    IEnumerator Teleport()
    {
        while (true)
        {
            // Polls once per frame while nothing is in view.
            if (!provider)
            {
                yield return null;
                continue;
            }
            canTeleport = false;
            onTeleport.Invoke();
            yield return teleportTimeDelay;
            // The provider may have left view during the wind-up; the loop then restarts without a
            // cooldown and without raising onTeleportEnd.
            if (!provider)
            {
                yield return null;
                continue;
            }
            if (CanTeleport(provider))
            {
                var agent = GetComponent<NavMeshAgent>();
                agent.Warp(provider.transform.position - provider.transform.forward * teleportDistance);
                agent.transform.LookAt(provider.transform);
                onTeleportEnd.Invoke();
            }
            // The cooldown runs whether or not the warp happened.
            yield return teleportationDelay;
            canTeleport = true;
        }
    }

}
