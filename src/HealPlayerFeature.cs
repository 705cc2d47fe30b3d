/*
 * Component on a worn special item that heals the player every frame at a per-second rate.
 * SpecialItemHolder calls Init when the item is worn, and Init may replace the serialized rate
 * with the item's heal feature value.
 */
using UnityEngine;

public class HealPlayerFeature : MonoBehaviour, IInitializableSpecialItem
{
    private FPPlayerDamageHandler playerDamageHandler;

    [SerializeField]
    private float amountPerSecond = 1f;

    public float AmountPerSecond
    {
        get
        {
            return amountPerSecond;
        }
    }

    private FPPlayerDamageHandler PlayerDamageHandler
    {
        get
        {
            if (playerDamageHandler == null)
            {
                playerDamageHandler = FindObjectOfType<FPPlayerDamageHandler>();
            }

            return playerDamageHandler;
        }
    }

    private void Update()
    {
        // Scaling by deltaTime keeps the rate per second: at 2 per second and a 0.02-second frame,
        // it heals 0.04.
        PlayerDamageHandler.Heal(amountPerSecond * Time.deltaTime);
    }

    public void Init(SpecialItemHolder holder)
    {
        SpecialItem item = holder.ItemTemplate.Item as SpecialItem;

        // If the item is not a SpecialItem or has no "heal" feature, the serialized rate stays.
        if (item != null)
        {
            SpecialItemFeature feature = item.Infos.features.Find(x => x.featureName == "heal");

            if (feature != null)
            {
                amountPerSecond = feature.featureValue;
            }
        }
    }

}
