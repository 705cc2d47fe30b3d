/*
 * A world object standing for one BaseItem that the player can take. Initialize must run before
 * Start, which destroys the object if no item was set. Using it passes the item to
 * EventManager.PickUp, plays a sound and destroys the object, and disabling it reports itself
 * through OnDestroyPickUpItem.
 */
using Localization;
using UnityEngine;
using UnityEngine.UI;

public class PickUpItem : MonoBehaviour, InteractionObject
{
    /// <summary>
    /// -1 when initialized without an id.
    /// </summary>
    public int Id { get; private set; }

    Sprite m_icon;
    BaseItem m_item;

    private Rigidbody body;

    public  BaseItem Item
    {
        get
        {
            return m_item;
        }
    }

    public Rigidbody Body
    {
        get
        {
            if (body != null)
            {
                return body;
            }
            body = GetComponent<Rigidbody>();
            return body;
        }
    }



    public Sprite GetSprite
    {
        get
        {
            if (m_icon != null)
            {
                return m_icon;
            }
            // The icon object is fetched by path and parented under this item, and its Image
            // sprite is cached. If nothing is found, the next read fetches again.
            var icon = ObjectManager.Instance.GetObject(m_item.IconPath);
            if (icon != null)
            {
                icon.transform.SetParent(transform);
                Image ic = icon.GetComponent<Image>();
                if (ic != null)
                {
                    m_icon = ic.sprite;
                }
            }
            return m_icon;
        }
    }

    public string GetName
    {
        get
        {
            return LocalizationManager.GetLocalized(m_item.Name, SystemLanguage.Unknown);
        }
    }

    private void Awake()
    {
        body = GetComponent<Rigidbody>();
    }

    void Start()
    {
        if (m_item == null)
        {
            Destroy(gameObject);
        }
    }

    private void OnDisable()
    {
        // The delegate is null when nothing is subscribed, so it is checked before invoking.
        if (EventManager.Instance.OnDestroyPickUpItem != null)
        {
            EventManager.Instance.OnDestroyPickUpItem(this);
        }
    }

    public void Initialize(int id, BaseItem item)
    {
        m_item = item;
        Id = id;
    }

    public void Initialize(BaseItem item)
    {
        m_item = item;
        Id = -1;
    }

    public void OnUse(Player actor)
    {
        EventManager.Instance.PickUp(m_item);
        AudioManager.Instance.PlaySound("pickUpItem");
        Destroy(gameObject);
    }

    public bool CanInteract(Player actor)
    {
        return true;
    }
}
