/*
 * Pickup visual that waits each frame until its PickUpItem has an item assigned. It then shows the
 * rocket model only if that weapon item's ammo list is not empty.
 */
using UnityEngine;
using System.Collections;

public class RPGPickup : MonoBehaviour {
    [SerializeField]
    private Transform rocket;

    private void OnEnable()
    {
        var item = GetComponent<PickUpItem>();
        StartCoroutine(Wait(item));
    }

    private IEnumerator Wait(PickUpItem item)
    {
        while(item.Item == null)
        {
            yield return null;
        }
        // Expects the item to be a WeaponItem; the result of the cast is used without a null
        // check.
        var rpg = item.Item as WeaponItem;
        rocket.gameObject.SetActive(rpg.Ammo.Count > 0);
    }

}
