/*
 * Lowers the player's radiation every frame by amountPerSecond times frame time, using the first
 * RadiationHandler found in the scene. Init replaces the rate with the item's "antiradin" feature
 * value when the item has one.
 */
using UnityEngine;

public class DeradiatePlayerFeature : MonoBehaviour, IInitializableSpecialItem
{
	[SerializeField]
	private float amountPerSecond = 1;
	private RadiationHandler radiationHandler;

	public float AmountPerSecond
	{
		get { return amountPerSecond; }
	}

	RadiationHandler RadiationHandler
	{
		get
		{
			if(radiationHandler == null)
			{
				radiationHandler = FindObjectOfType<RadiationHandler>();
			}

			return radiationHandler;
		}
	}


    void Update()
    {
        RadiationHandler.Deradiate(amountPerSecond * Time.deltaTime);
    }

    public void Init(SpecialItemHolder holder)
    {
        SpecialItem item = holder.ItemTemplate.Item as SpecialItem;

        if(item != null)
        {
            SpecialItemFeature antiradinFeature = item.Infos.features.Find(x => x.featureName == "antiradin");

            if(antiradinFeature != null)
            {
                // Without that feature, the serialized rate (default 1) stays in use.
                amountPerSecond = antiradinFeature.featureValue;
            }
        }
    }
}
