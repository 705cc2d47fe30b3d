/*
 * Serializable inspector data for Spawner: a SpawnerSet is a list of SpawnObject entries, each
 * exposing one prefab reference read-only.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpawnObject
{
	[SerializeField]
	private GameObject objectToSpawn;

	public GameObject ObjectToSpawn
	{
		get { return objectToSpawn; }
	}
}

[System.Serializable]
public class SpawnerSet
{
	[SerializeField]
	private List<SpawnObject> objectsToSpawn;

	public List<SpawnObject> ObjectsToSpawn
	{
		get { return objectsToSpawn; }
	}
}
