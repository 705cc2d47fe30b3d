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
	private float timeLeft;

	void OnEnable()
	{
		timeLeft = effectDuration;
	}

	void Update()
	{
		if (timeLeft > 0f)
		{
			timeLeft -= Time.deltaTime;
			// Fires only once per enable, because timeLeft stays at or below zero afterward.
			if (timeLeft <= 0f)
			{
				GetComponent<ParticleSystem>().Stop(true);

				CFX_Demo_Translate trans = gameObject.GetComponent<CFX_Demo_Translate>();
				if (trans != null)
					trans.enabled = false;
			}
		}
	}
}
