// A loot table asset: groups of items with chances. GetRandomGroup draws one group (or none); a group's items are found in the item catalogue by pick-up path, as recipes name them.
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Items group set", menuName = "Items/Items group set")]
public class ItemsGroupSet : ScriptableObject
{
	[Serializable]
	public class ItemInfo
	{
		/// <summary>
		/// The item's PickUpPath in the catalogue.
		/// </summary>
		[SerializeField]
		private string prefabName;
		[SerializeField]
		private int count = 1;

		public string PrefabName
		{
			get { return prefabName; }
		}

		public int Count
		{
			get { return count; }
		}
	}

	[Serializable]
	public class ItemsGroup
	{
		/// <summary>
		/// Weight of the group in the draw; while all chances add up to less than 1, the rest is
		/// the chance of no group.
		/// </summary>
		[SerializeField]
		private float chance = 1f;
		[SerializeField]
		private List<ItemInfo> items = new List<ItemInfo>();

		public float Chance
		{
			get { return chance; }
		}

		/// <summary>
		/// New copies of the group's items from the default catalogue; a stackable item comes as
		/// one stack of Count, any other one Count times.
		/// </summary>
		public List<BaseItem> GetItems()
		{
			List<BaseItem> result = new List<BaseItem>();
			List<BaseItem> catalogue = SQLite.Instance.GetAllItems(true);
			foreach (ItemInfo info in items)
			{
				BaseItem item = catalogue.Find(x => x.PickUpPath == info.PrefabName);
				if (item == null)
				{
					Debug.LogError("No item with pick-up path " + info.PrefabName);
					continue;
				}
				StackableItem stack = item as StackableItem;
				if (stack != null)
				{
					result.Add(stack.Copy(info.Count));
				}
				else
				{
					for (int i = 0; i < info.Count; i++)
					{
						result.Add(item.Copy());
					}
				}
			}
			return result;
		}
	}

	[SerializeField]
	private List<ItemsGroup> groups = new List<ItemsGroup>();

	public ItemsGroup GetRandomGroup()
	{
		float total = 0f;
		foreach (ItemsGroup group in groups)
		{
			total += Mathf.Max(0f, group.Chance);
		}
		if (total <= 0f)
			return null;

		float draw = UnityEngine.Random.Range(0f, Mathf.Max(1f, total));
		ItemsGroup last = null;
		foreach (ItemsGroup group in groups)
		{
			float chance = Mathf.Max(0f, group.Chance);
			if (chance <= 0f)
				continue;
			if (draw < chance)
				return group;
			draw -= chance;
			last = group;
		}
		// A draw of exactly the upper bound lands on the last group when the chances fill the range.
		return total >= 1f ? last : null;
	}
}
