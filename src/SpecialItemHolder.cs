/*
 * A slot that shows one worn special item. WearItem spawns the item's prefab through ObjectManager
 * and parents it to the player's camera. It then initializes the item's canvas and every
 * IInitializableSpecialItem on it. Equpment take-off and drop events, or destruction of the slot,
 * remove the item again. SpecialItemHoldersManager picks a free slot through IsFree.
 */
using UnityEngine;
using UnityEngine.Events;

public class SpecialItemHolder : MonoBehaviour
{
    /// <summary>
    /// The inventory entry this slot wears. OnTakeOffItem compares it by reference to decide
    /// whether an event is meant for this slot.
    /// </summary>
    private IconItem itemTemplate;

    [SerializeField]
    private UnityEvent onItemWeared;
    [SerializeField]
    private UnityEvent onItemTakeOff;

    private GameObject currentItem;
    private FPCamera playerCamera;

    public IconItem ItemTemplate
    {
        get
        {
            return itemTemplate;
        }
    }

    public UnityEvent OnItemWeared
    {
        get
        {
            return onItemWeared;
        }
    }

    public UnityEvent OnItemTakeOff
    {
        get
        {
            return onItemTakeOff;
        }
    }

    public GameObject CurrentItem
    {
        get
        {
            return currentItem;
        }
    }

    /// <summary>
    /// Depends only on the spawned instance. Destroy is deferred to the end of the frame, so a slot
    /// stays busy until then.
    /// </summary>
    public bool IsFree
    {
        get
        {
            return CurrentItem == null;
        }
    }

    private FPCamera PlayerCamera
    {
        get
        {
            if (playerCamera == null)
            {
                playerCamera = FindObjectOfType<FPCamera>();
            }

            return playerCamera;
        }
    }

    private void OnEnable()
    {
        // Take-off and drop both go to the same handler, so dropping the worn item removes it as
        // well.
        Equpment.Instance.OnTakeOffItem += OnTakeOffItem;
        Equpment.Instance.OnDropItem += OnTakeOffItem;
    }

    private void OnDisable()
    {
        // Unlike OnEnable, OnDisable tolerates a missing Equpment.Instance.
        if (Equpment.Instance == null)
        {
            return;
        }

        Equpment.Instance.OnTakeOffItem -= OnTakeOffItem;
        Equpment.Instance.OnDropItem -= OnTakeOffItem;
    }

    private void OnDestroy()
    {
        TakeOffItem();
    }

    private void OnTakeOffItem(IconItem item)
    {
        SpecialItem special = item.Item as SpecialItem;

        // Events for other items, or for non-special items, are ignored.
        if (special == null || item != itemTemplate)
        {
            return;
        }

        TakeOffItem();
    }

    /// <summary>
    /// The take-off event fires only if an instance existed; the template is cleared either way.
    /// </summary>
    private void TakeOffItem()
    {
        if (currentItem)
        {
            Destroy(currentItem);
            onItemTakeOff.Invoke();
        }

        itemTemplate = null;
    }

    public void WearItem(IconItem item)
    {
        SpecialItem special = item.Item as SpecialItem;

        if (special == null)
        {
            return;
        }

        itemTemplate = item;

        // Swapping items destroys the old instance without raising onItemTakeOff; only
        // onItemWeared is raised.
        if (currentItem)
        {
            Destroy(currentItem);
        }

        onItemWeared.Invoke();

        currentItem = ObjectManager.Instance.GetObject(special.PrefabPath);

        // Local position and rotation are reset, so the instance sits exactly on the camera.
        currentItem.transform.SetParent(PlayerCamera.transform);
        currentItem.transform.localPosition = Vector3.zero;
        currentItem.transform.localRotation = Quaternion.identity;

        SpecialItemCanvas canvasInit = currentItem.GetComponentInChildren<SpecialItemCanvas>();

        // The canvas is initialized first, so its handlers are subscribed before ZoneDetector and
        // the feature components receive Init.
        if(canvasInit)
        {
            canvasInit.Init(this);
        }

        IInitializableSpecialItem[] initializables = currentItem.GetComponentsInChildren<IInitializableSpecialItem>();

        for (int i = 0; i < initializables.Length; ++i)
        {
            initializables[i].Init(this);
        }
    }
}
