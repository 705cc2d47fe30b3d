/*
 * On each enable, if a random roll in 0 to 1 does not exceed spawnChance, picks one set at random
 * and instantiates each of its non-null prefabs at this object's position and rotation.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spawner : MonoBehaviour
{
	[SerializeField]
	private List<SpawnerSet> sets;
	[SerializeField]
	[Range(0,1)]
	private float spawnChance = 1;

	void OnEnable()
	{
		OnLoaded();
	}

	void OnLoaded()
	{
		// For example, spawnChance 0.3 spawns only on rolls up to 0.3.
		if(Random.Range(0f, 1f) > spawnChance)
		{
			return;
		}

		if(sets.Count == 0)
		{
			return;
		}

		SpawnerSet targetSet = sets[Random.Range(0, sets.Count)];

		for (int i = 0; i < targetSet.ObjectsToSpawn.Count; i++)
		{
			SpawnObject objectTospawn = targetSet.ObjectsToSpawn[i];

			if(objectTospawn != null && objectTospawn.ObjectToSpawn != null)
			{
				Object.Instantiate(objectTospawn.ObjectToSpawn, transform.position, transform.rotation);
			}
		}
	}
}
