// Spawns, saves and removes the world items (PickUpItem) of a scene through the current slot's item database, and makes the world object for a dropped item.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PickUpManager
{
	private static readonly PickUpManager instance = new PickUpManager();

	public static PickUpManager Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// The pick-ups this manager made and that were not taken or destroyed since.
	/// </summary>
	private readonly List<PickUpItem> spawned = new List<PickUpItem>();

	private PickUpManager()
	{
		EventManager.Instance.OnDestroyPickUpItem += OnDestroyPickUpItem;
	}

	private void OnDestroyPickUpItem(InteractionObject pickUp)
	{
		spawned.Remove(pickUp as PickUpItem);
		spawned.RemoveAll(x => x == null);
	}

	/// <summary>
	/// Writes the items still lying in the scene, replacing what was saved for it; an empty scene
	/// is saved as such, so its default items do not come back. Works at once; the result can be yielded.
	/// </summary>
	public IEnumerator SavePickUpItems(string sceneName)
	{
		List<PickUpItem> items = new List<PickUpItem>();
		foreach (PickUpItem pickUp in Object.FindObjectsOfType<PickUpItem>())
		{
			if (pickUp.Item != null)
			{
				items.Add(pickUp);
			}
		}

		SQLite.Instance.RemovePickUp(sceneName);
		if (items.Count > 0)
		{
			SQLite.Instance.SavePickUp(items, sceneName);
		}
		else
		{
			SQLite.Instance.SaveEmptyPickUp(sceneName);
		}
		return Done();
	}

	/// <summary>
	/// Creates the scene's saved items (or its default ones) at their stored poses.
	/// </summary>
	public IEnumerator CreatePickUpItems(string sceneName)
	{
		spawned.RemoveAll(x => x == null);
		foreach (PickUpItemData data in SQLite.Instance.GetPickUp(sceneName))
		{
			PickUpItem pickUp = Spawn(data.Item);
			if (pickUp != null)
			{
				pickUp.transform.position = data.Position;
				pickUp.transform.rotation = data.Rotation;
				pickUp.Initialize(data.Id, data.Item);
			}
		}
		return Done();
	}

	/// <summary>
	/// Destroys the items this manager spawned.
	/// </summary>
	public IEnumerator RemovePickUpItems(string sceneName)
	{
		List<PickUpItem> items = new List<PickUpItem>(spawned);
		spawned.Clear();
		foreach (PickUpItem pickUp in items)
		{
			if (pickUp != null)
			{
				Object.Destroy(pickUp.gameObject);
			}
		}
		return Done();
	}

	/// <summary>
	/// Makes the world object of a dropped item; the caller places it.
	/// </summary>
	public PickUpItem GetPickUp(BaseItem item)
	{
		PickUpItem pickUp = Spawn(item);
		if (pickUp != null)
		{
			pickUp.Initialize(item);
		}
		return pickUp;
	}

	private PickUpItem Spawn(BaseItem item)
	{
		GameObject go = ObjectManager.Instance.GetObject(item.PickUpPath);
		if (go == null)
			return null;
		PickUpItem pickUp = go.GetComponent<PickUpItem>();
		if (pickUp == null)
		{
			Debug.LogError("No PickUpItem on " + item.PickUpPath);
			Object.Destroy(go);
			return null;
		}
		spawned.Add(pickUp);
		return pickUp;
	}

	private static IEnumerator Done()
	{
		yield break;
	}
}
