/*
 * Routes newly created or worn special items from Equpment to the first free SpecialItemHolder
 * among this object's children. The holder list is rebuilt on each enable, and both events share
 * one handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialItemHoldersManager : MonoBehaviour
{
    private List<SpecialItemHolder> holders = new List<SpecialItemHolder>();

    private void OnEnable()
    {
        holders.Clear();
        holders.AddRange(GetComponentsInChildren<SpecialItemHolder>());

        Equpment.Instance.OnCreateItem += OnItemWearedHandler;
        Equpment.Instance.OnWearItem += OnItemWearedHandler;
    }

    private void OnDisable()
    {
        Equpment.Instance.OnCreateItem -= OnItemWearedHandler;
        Equpment.Instance.OnWearItem -= OnItemWearedHandler;
    }

    private SpecialItemHolder GetFreeItemHolder()
    {
        // Returns the first free holder in the order GetComponentsInChildren returned them, so
        // earlier slots fill first.
        return holders.Find(x => x.IsFree);
    }

    private void OnItemWearedHandler(IconItem item)
    {
        // Null entries and non-special items are ignored.
        if(item == null || !(item.Item is SpecialItem))
        {
            return;
        }

        SpecialItemHolder holder = GetFreeItemHolder();

        if(holder == null)
        {
            // When every slot is taken, the item is not worn and only an error is logged.
            Debug.LogError("No free special item slot");
            return;
        }

        holder.WearItem(item);
    }
}
