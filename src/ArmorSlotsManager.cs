/*
 * Shows which equipment slots can be used: each child of this object is one slot, in child order,
 * and the first N children are unlocked while the rest are locked. N is a running total kept in
 * openCount. It goes up or down by the SlotsCount feature power of armor as the Equpment singleton
 * reports items being created, worn, taken off or dropped.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmorSlotsManager : MonoBehaviour
{
    protected Player playerInfo;
    protected Player PlayerInfo
    {
        get
        {
            if (playerInfo == null)
            {
                playerInfo = FindObjectOfType<Player>();
            }
            return playerInfo;
        }
    }

    [SerializeField]
    private Sprite unlockedItemSprite;
    [SerializeField]
    private Sprite lockedItemSprite;

	private int openCount;

    /// <summary>
    /// Child index i is unlocked when i &lt; count. For example, with 5 children and count 2,
    /// children 0 and 1 get the unlocked sprite and an enabled frame, while children 2 to 4 are
    /// locked, emptied of their item and disabled. Every child needs an Image and an EqupmentFrame.
    /// </summary>
    void SetUnlockedCount(int count)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            Image image = child.GetComponent<Image>();

            bool show = i < count;
            image.sprite = show ? unlockedItemSprite : lockedItemSprite;

            EqupmentFrame frame = child.GetComponent<EqupmentFrame>();

            if(!show)
            {
                frame.RemoveItem();
            }

            frame.enabled = show;
        }
    }

    void Awake()
    {
        // Starts with every slot locked before any armor event can arrive.
        SetUnlockedCount(0);

        Singleton<Equpment>.Instance.OnCreateItem += OnItemWearedHandler;
        Singleton<Equpment>.Instance.OnWearItem += OnItemWearedHandler;
        Singleton<Equpment>.Instance.OnTakeOffItem += OnItemUnwearedHandler;
        Singleton<Equpment>.Instance.OnDropItem += OnItemUnwearedHandler;

    }

    void OnDestroy()
    {
        // When the singleton is already gone, there is nothing to unsubscribe from.
        if (Singleton<Equpment>.Instance == null)
        {
            return;
        }

        Singleton<Equpment>.Instance.OnCreateItem -= OnItemWearedHandler;
        Singleton<Equpment>.Instance.OnWearItem -= OnItemWearedHandler;
        Singleton<Equpment>.Instance.OnTakeOffItem -= OnItemUnwearedHandler;
        Singleton<Equpment>.Instance.OnDropItem -= OnItemUnwearedHandler;
    }

    void OnItemWearedHandler(IconItem item)
    {
        ArmorItem armorItem = item.Item as ArmorItem;

        if(armorItem == null || armorItem.Features == null)
        {
            return;
        }

        ArmorFeature slotsFeature = armorItem.Features.Find(x => x.Type == ArmorFeature.TYPE.SlotsCount);

        if(slotsFeature == null)
        {
            return;
        }

        // Creating and wearing armor both add its slot power to the total.
        openCount += slotsFeature.Power;
        SetUnlockedCount(openCount);
    }

    void OnItemUnwearedHandler(IconItem item)
    {
        ArmorItem armorItem = item.Item as ArmorItem;

        if (armorItem == null || armorItem.Features == null)
        {
            return;
        }

        ArmorFeature slotsFeature = armorItem.Features.Find(x => x.Type == ArmorFeature.TYPE.SlotsCount);

        if (slotsFeature == null)
        {
            return;
        }

        // Taking armor off or dropping it subtracts the same power that wearing added.
        openCount -= slotsFeature.Power;
        SetUnlockedCount(openCount);
    }
}
