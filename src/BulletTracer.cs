/*
 * Draws every ray segment reported by the sibling HitMaker as a debug line, red for eight seconds
 * by default, including the segments after a penetration.
 */
using UnityEngine;

[RequireComponent(typeof(HitMaker))]
public class BulletTracer : MonoBehaviour
{
    [SerializeField] private float rayLifetime = 8.0f;
    [SerializeField] private Color rayColor = Color.red;

    private void OnEnable()
    {
        GetComponent<HitMaker>().OnMakeShoot += ShowBullet;
    }

    private void ShowBullet(Vector3 origin, Vector3 direction, float distance, bool isSecondary)
    {
        Debug.DrawRay(origin, direction*distance, rayColor, rayLifetime);
    }

    private void OnDisable()
    {
        GetComponent<HitMaker>().OnMakeShoot -= ShowBullet;
    }
}
