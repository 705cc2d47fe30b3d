/*
 * Spins its object about the forward axis on unscaled time, so it keeps turning while paused.
 */
using UnityEngine;

public class Gear : MonoBehaviour
{
    [SerializeField] private float speed = 1;

    void Update()
    {
        transform.Rotate(Vector3.forward, speed * Time.unscaledDeltaTime);
    }
}
