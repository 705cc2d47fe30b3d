/*
 * Component on a worn special item that adds radiation to the player every frame at a per-second
 * rate. SpecialItemHolder calls Init when the item is worn, and Init may replace the serialized
 * rate with the item's radiation feature value.
 */
using UnityEngine;

public class IrradiatePlayerFeature : MonoBehaviour, IInitializableSpecialItem
{
    private RadiationHandler radiationHandler;

    [SerializeField]
    private float amountPerSecond = 1f;

    public float AmountPerSecond
    {
        get
        {
            return amountPerSecond;
        }
    }

    private RadiationHandler RadiationHandler
    {
        get
        {
            if (radiationHandler == null)
            {
                radiationHandler = FindObjectOfType<RadiationHandler>();
            }

            return radiationHandler;
        }
    }

    private void Update()
    {
        // Scaling by deltaTime keeps the rate per second: at 2 per second and a 0.02-second frame,
        // it adds 0.04.
        RadiationHandler.Irradiate(amountPerSecond * Time.deltaTime);
    }

    public void Init(SpecialItemHolder holder)
    {
        SpecialItem item = holder.ItemTemplate.Item as SpecialItem;

        // If the item is not a SpecialItem or has no "radiation" feature, the serialized rate
        // stays.
        if(item != null)
        {
            SpecialItemFeature feature = item.Infos.features.Find(x => x.featureName == "radiation");

            if(feature != null)
            {
                amountPerSecond = feature.featureValue;
            }
        }
    }

}
