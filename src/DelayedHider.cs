/*
 * Destroys its own game object once the serialized delay in seconds has passed.
 */
using UnityEngine;

public class DelayedHider : MonoBehaviour 
{
    [SerializeField]
    private float delay =1f;

    void Start ()
    {
        Destroy(gameObject, delay);
    }
}
