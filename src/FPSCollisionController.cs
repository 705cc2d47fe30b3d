/*
 * Relays trigger crossings on one border object to the DirectionController on its parent, tagged
 * with this border's serialized direction, but only for colliders carrying a CharacterController.
 */
using UnityEngine;

public class FPSCollisionController : MonoBehaviour 
{
	[SerializeField] private DirectionEnter direction;
	DirectionController controller;

    private void OnTriggerEnter(Collider other) 
	{
		// Looked up lazily and cached; while none is found, every contact logs an error and is
		// ignored.
		if (controller == null)
		{
			controller = transform.parent.gameObject.GetComponent<DirectionController>();
		}

		if(controller != null)
		{
			if (other.transform.gameObject.GetComponent<CharacterController>() != null)
            {
                controller.OnEnter(direction, other.transform);
            }			
		}
		else
		{
			Debug.LogError("DirectionController not found");
		}			
    }

	private void OnTriggerExit(Collider other) 
	{
		if (controller == null)
		{
			controller = transform.parent.gameObject.GetComponent<DirectionController>();
		}

		if(controller != null)
		{
			if (other.transform.gameObject.GetComponent<CharacterController>() != null)
            {
                controller.OnExit(direction, other.transform);
            }	
		}
		else
		{
			Debug.LogError("DirectionController not found");
		}		
    }
}
