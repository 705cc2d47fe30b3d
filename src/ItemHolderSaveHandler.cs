// Saves the contents of the scene's item holders (boxes, NPC stock) into the current slot's item database.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemHolderSaveHandler
{
	/// <summary>
	/// Writes at once; the returned enumerator lets a coroutine yield on it.
	/// </summary>
	public IEnumerator Save()
	{
		List<ItemHolder> holders = new List<ItemHolder>();
		foreach (ItemHolder holder in Object.FindObjectsOfType<ItemHolder>())
		{
			// A holder whose items are not loaded yet has nothing to save and would wipe its row.
			if (holder.Id != null && holder.Items != null)
			{
				holders.Add(holder);
			}
		}
		if (holders.Count > 0)
		{
			SQLite.Instance.UpdateBoxItems(holders);
		}
		return Done();
	}

	private static IEnumerator Done()
	{
		yield break;
	}
}
