/*
 * Keeps the item list for one scene object, filled once the item database is ready: from SQLite
 * rows found by the holder's id, otherwise from a random loot group, otherwise empty. While
 * enabled, it answers the GetBox event with itself. Adding a stackable item merges it into an
 * equal entry by summing counts, and removing one either drops the entry or subtracts counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class ItemHolder : MonoBehaviour {

    [SerializeField]
    private ItemsGroupSet loot;

    /// <summary>
    /// This stays null until LoadItems assigns it, so AddItem and RemoveItem should run only after
    /// loading.
    /// </summary>
    protected List<BaseItem> m_holder;

    [SerializeField]
    [HideInInspector]
    protected IDKeyPair id;

    public virtual bool IsOwnerOf (IDKeyPair key) {
        return key == id;
    }

    public IList<BaseItem> Items {
        get { return m_holder; }
    }

    protected string SaveKey {
        get {
            if (id == null)
                return null;
            return id.Key + " " + id.Id;
        }
    }

    public IDKeyPair Id {
        get { return id; }
    }
    protected virtual IEnumerator Start() {
        yield return StartCoroutine(LoadItems());
    }

    protected IEnumerator LoadItems(bool useDefault = false, IDKeyPair exactKey = null) {
        WaitForEndOfFrame delay = new WaitForEndOfFrame();
        // Polls once per end of frame until the database reports ready.
        while (Singleton<ItemDatabase>.Instance.Ready == false)
            yield return delay;
        // exactKey replaces the id's Id for the lookup, and a null id skips the database.
        var items = (id != null ? SQLite.Instance.GetItems( exactKey == null ? id.Id : exactKey.Id, useDefault): null);
        if (items != null)
            m_holder = items;
        else if (loot == null)
            m_holder = new List<BaseItem>();
        else {
            var group = loot.GetRandomGroup();
            m_holder = (group == null ? new List<BaseItem>() : group.GetItems());
        }
    }

    protected virtual void OnEnable() {
        EventManager.Instance.GetBox += Get;
    }

    protected virtual void OnDisable() {
        EventManager.Instance.GetBox -= Get;
    }

    protected ItemHolder Get() {
        return this;
    }

    public void AddItem(BaseItem item) {
        if (item is StackableItem) {
            // For example, holding 5 of an equal stackable item and adding 3 leaves one entry of
            // 8.
            var existing = m_holder.Find((x) => x != null && x.Equals(item));
            if (existing != null) {
                var stack = (StackableItem)existing;
                stack.Count += item.Count;
            } else
                m_holder.Add(item);
        }
        else
            m_holder.Add(item);
    }

    public void RemoveItem(BaseItem item) {
        var stack = item as StackableItem;
        if (stack != null) {
            var existing = m_holder.Find((x) => x.Equals(item));
            if (existing != null) {
                // A matching count removes the entry, so 8 held minus 3 leaves 5.
                if (existing.Count == item.Count)
                    m_holder.Remove(existing);
                else
                    ((StackableItem)existing).Count -= item.Count;
            }
            else
                Debug.LogError("Item dosn't exsist");
        }
        else
            m_holder.Remove(item);
    }
}
