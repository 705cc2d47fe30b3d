// Loads the prefabs named by item database paths ("Assets/Resources/<path>.prefab") from Resources, caches them and makes instances.
using System.Collections.Generic;
using UnityEngine;

public class ObjectManager
{
	private const string resourcesFolder = "Resources/";
	private const string prefabExtension = ".prefab";

	private static readonly ObjectManager instance = new ObjectManager();

	public static ObjectManager Instance
	{
		get { return instance; }
	}

	private readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	/// <summary>
	/// A new scene instance of the prefab at the path, or null if there is none.
	/// </summary>
	public GameObject GetObject(string path)
	{
		GameObject prefab = GetPrefab(path);
		if (prefab == null)
			return null;
		return Object.Instantiate(prefab);
	}

	/// <summary>
	/// The prefab asset itself, for reading its components.
	/// </summary>
	public GameObject GetPrefab(string path)
	{
		if (string.IsNullOrEmpty(path))
			return null;

		GameObject prefab;
		if (prefabs.TryGetValue(path, out prefab) && prefab != null)
			return prefab;

		prefab = Resources.Load<GameObject>(GetResourcePath(path));
		if (prefab == null)
		{
			Debug.LogError("No prefab at " + path);
			prefabs.Remove(path);
			return null;
		}
		prefabs[path] = prefab;
		return prefab;
	}

	private static string GetResourcePath(string path)
	{
		string result = path.Replace('\\', '/');
		int index = result.LastIndexOf(resourcesFolder);
		if (index >= 0)
		{
			result = result.Substring(index + resourcesFolder.Length);
		}
		if (result.EndsWith(prefabExtension))
		{
			result = result.Substring(0, result.Length - prefabExtension.Length);
		}
		return result;
	}
}
