/*
 * Makes the camera follow the map character, keeping its own rotation and sitting a fixed distance
 * back along its view direction.
 */
using UnityEngine;

public class GlobalMapCamera : MonoBehaviour 
{

    private Transform target;

    [SerializeField]
    private float distance = 10;

    void Start ()
    {
        target = FindObjectOfType<GlobalMapCharacter>().transform;
    }	

    void LateUpdate ()
    {
        if(target == null)
            return;

        // With a distance of 10, the camera sits 10 units behind the target along its own forward
        // axis.
        transform.position = target.position - transform.forward * distance;
    }
}
