/*
 * Stops a looping particle effect effectDuration seconds after each enable, including its child
 * systems, and disables any CFX_Demo_Translate on the same object. A duration of zero or less
 * never stops it.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
	public float effectDuration = 2.5f;
	private float d;

	void OnEnable()
	{
		d = effectDuration;
	}

	void Update()
	{
		if (d > 0f)
		{
			d -= Time.deltaTime;
			// Fires only once per enable, because d stays at or below zero afterward.
			if (d <= 0f)
			{
				GetComponent<ParticleSystem>().Stop(true);

				CFX_Demo_Translate trans = gameObject.GetComponent<CFX_Demo_Translate>();
				if (trans != null)
					trans.enabled = false;
			}
		}
	}
}
