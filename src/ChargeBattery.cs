/*
 * Recharges the scene's flashlight each frame at a rate per second. Init replaces the serialized
 * rate with the special item's "battery" feature value when the item has that feature.
 */
using UnityEngine;

public class ChargeBattery : MonoBehaviour, IInitializableSpecialItem
{
    [SerializeField]
    private float amountPerSecond;
    FlashLight flashlight;
    FlashLight Flashlight
    {
        get
        {
            if (flashlight == null)
            {
                flashlight = FindObjectOfType<FlashLight>();
            }

            return flashlight;
        }
    }

    public void Init(SpecialItemHolder holder)
    {
        SpecialItem item = holder.ItemTemplate.Item as SpecialItem;

        if (item != null)
        {
            SpecialItemFeature chargerFeature = item.Infos.features.Find(x => x.featureName == "battery");

            if(chargerFeature != null)
            {
                amountPerSecond = chargerFeature.featureValue;
            }
        }
    }

    void Update()
    {
        FlashLight light = Flashlight;

        // Nothing is charged while no flashlight is found or while it is in the Blink state.
        if(light == null || light.State == FlashLight.STATE.Blink)
        {
            return;
        }

        // Scaling by frame time keeps the rate per second; for example, 2 per second at 0.02 s per
        // frame adds 0.04.
        light.Recharge(amountPerSecond * Time.deltaTime);
    }
}
