/*
 * Answers every fired bullet while enabled. OnFireBullet events go to HitHelper with this player's
 * hit layers, trigger handling and damage sensor provider. OnMakeShoot listeners such as
 * BulletTracer receive each resulting ray segment.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Player))]
public class HitMaker : MonoBehaviour
{
    [SerializeField]
    private LayerMask hitLayers;
    public LayerMask HitLayers { get { return hitLayers; } }
    private Transform playerCamera;
    public Action<Vector3, Vector3, float, bool> OnMakeShoot;
    private Sensors.DamageSensorDataProvider dataProvider;

    /// <summary>
    /// The default is Ignore, so trigger colliders do not stop bullets.
    /// </summary>
    [SerializeField] private QueryTriggerInteraction hitTrigger = QueryTriggerInteraction.Ignore;

    private void Start()
    {
        dataProvider = GetComponent<Sensors.DamageSensorDataProvider>();
        var player = GetComponent<Player>();
        playerCamera = player.FPCamera.Transform;
    }

    private void MakeShoot(Bullet bullet, Transform position)
    {
        HitHelper.MakeShoot(bullet, position, this.hitLayers, hitTrigger, OnMakeShoot, dataProvider);
    }

    private void OnEnable()
    {
        EventManager.Instance.OnFireBullet += MakeShoot;
    }

    private void OnDisable()
    {
        EventManager.Instance.OnFireBullet -= MakeShoot;
    }
}
