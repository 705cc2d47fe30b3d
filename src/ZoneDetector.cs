/*
 * Tracks how deep a worn special item is inside damage zones of one type. Trigger enter and exit
 * add or subtract the zone's value to a running level, skipping zones below a protection threshold
 * read from the item in Init. Each change raises onLevelChanged with the raw level and every
 * AmountChangeEvent with it rescaled. DetectorText listens to onLevelChanged.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Maps an amount onto a configurable output range before raising its FloatEvent.
/// </summary>
[System.Serializable]
public class AmountChangeEvent
{
    [SerializeField]
    private float minValue;
    [SerializeField]
    private float maxValue = 100f;
    [SerializeField]
    private FloatEvent onChanged;

    public void Invoke(float currentAmount, float maxAmount)
    {
        // Clamps to 0..maxAmount and then lerps. With the default range 0..100, 30 out of 60 gives
        // ratio 0.5 and an output of 50, while 90 is clamped and gives 100. maxAmount must be
        // above zero.
        float amount = Mathf.Clamp(currentAmount, 0f, maxAmount);
        float ratio = amount / maxAmount;

        onChanged.Invoke(Mathf.Lerp(minValue, maxValue, ratio));
    }
}

public class ZoneDetector : MonoBehaviour, IInitializableSpecialItem
{
    private SpecialItem item;
    [SerializeField]
    private FloatEvent onLevelChanged;

    [SerializeField]
    private DamageInfo.DamageType searchingType = DamageInfo.DamageType.Radiation;
    /// <summary>
    /// Set only in Init; zones whose value is below it are ignored.
    /// </summary>
    private float threshold;

    [SerializeField]
    private List<AmountChangeEvent> onChanged;
    [SerializeField]
    private float maxLevel = 100f;

    private float level;
    private List<DamageZone> foundZones = new List<DamageZone>();

    private List<Collider> foundObjects = new List<Collider>();

    public FloatEvent OnLevelChanged
    {
        get
        {
            return onLevelChanged;
        }
    }

    public DamageInfo.DamageType SearchingType
    {
        get
        {
            return searchingType;
        }
    }

    private void Start()
    {
        // Raises the events once, so listeners see the starting level.
        UpdateEvents();
    }

    private void OnEnable()
    {
        // Each enable starts from zero, so zones already overlapping are not counted until they
        // are entered again.
        level = 0;
    }

    public void OnTriggerEnter(Collider other)
    {
        UpdateLevel(other, true);
    }

    private void UpdateLevel(Collider other, bool add)
    {
        // foundZones is a reused buffer. It is cleared, refilled with the collider's DamageZone
        // components, and searched for the first one of the wanted type.
        foundZones.Clear();

        other.GetComponents(foundZones);

        DamageZone zone = foundZones.Find(x => x.DamageType == searchingType);

        if (!zone)
        {
            return;
        }
        // The same check runs on enter and exit. With a threshold of 20, a zone of 15 is never
        // counted, and a zone of 25 adds 25 on entry and removes it on exit.
        if(zone.Value < threshold)
        {
            return;
        }

        if (add)
        {
            level += zone.Value;
        }
        else
        {
            level -= zone.Value;
        }

        UpdateEvents();
    }

    private void UpdateEvents()
    {
        for (int i = 0; i < onChanged.Count; ++i)
        {
            onChanged[i].Invoke(level, maxLevel);
        }

        onLevelChanged.Invoke(level);
    }

    public void OnTriggerExit(Collider other)
    {
        UpdateLevel(other, false);
    }

    private string GetFeatureName(int index)
    {
        return ItemProperties.Description.Id.Names[index];
    }

    /// <summary>
    /// Assumes the holder wears a SpecialItem that has the matching protection feature. Other
    /// damage types leave the threshold at 0, so every zone of that type counts.
    /// </summary>
    public void Init(SpecialItemHolder holder)
    {
        item = holder.ItemTemplate.Item as SpecialItem;

        if (searchingType == DamageInfo.DamageType.Radiation)
        {
            threshold = item.Infos.features.Find(x => x.featureName == GetFeatureName(ItemProperties.Description.Id.protectionRadiation)).featureValue;
        }
        else if (searchingType == DamageInfo.DamageType.Chemical)
        {
            threshold = item.Infos.features.Find(x => x.featureName == GetFeatureName(ItemProperties.Description.Id.protectionChemical)).featureValue;
        }
        else if (searchingType == DamageInfo.DamageType.Heat)
        {
            threshold = item.Infos.features.Find(x => x.featureName == GetFeatureName(ItemProperties.Description.Id.protectionHeat)).featureValue;
        }
    }
}
