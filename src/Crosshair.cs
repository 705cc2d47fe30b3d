/*
 * Drives the on-screen crosshair image. Each frame, while visible and not showing an item,
 * Crosshair raycasts forward from the main camera against the layers named in layerView and tints
 * the image with the matching layer colour, reverting to the default colour on a miss.
 * EventManager events swap in a CrosshairSetup sprite and size, show an interaction object's
 * sprite, or hide the image for zoom and conversations. lastSetup remembers the latest setup so
 * the view can be restored after hiding or after an item sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Sprite and size pair handed to UpdateView to replace the crosshair image.
/// </summary>
[Serializable]
public class CrosshairSetup
{
    [SerializeField]
    private Sprite sprite;
    [SerializeField]
    private Vector2 size = new Vector2(30, 30);


    public Sprite Sprite
    {
        get { return sprite; }
    }

    public Vector2 Size
    {
        get { return size; }
    }
}

[RequireComponent(typeof(Image))]
public class Crosshair : MonoBehaviour
{
    [SerializeField]
    private LayerSetup[] layerView;
    private Image m_image;
    private int mask;
    /// <summary>
    /// Layer whose colour is currently applied; -1 means none, which makes the next hit apply a
    /// colour again.
    /// </summary>
    private int selectedLayer;
    [SerializeField]
    private Vector2 itemImageSize = new Vector2(30, 30);
    /// <summary>
    /// ItemSelected while an interaction sprite is shown; it pauses raycast tinting and makes
    /// UpdateView only store new setups in lastSetup.
    /// </summary>
    private STATE state;

    private Color defaultColor;
    private Sprite defaultSprite;
    private Vector2 defaultRectSize;

    private CrosshairSetup lastSetup;

    /// <summary>
    /// Captures the image's starting colour, sprite and size as the defaults SetDefault restores,
    /// and forces the image on.
    /// </summary>
    void Awake()
    {
        m_image = GetComponent<Image>();
        defaultRectSize = m_image.rectTransform.sizeDelta;
        defaultSprite = m_image.sprite;
        defaultColor = m_image.color;
        if (!m_image.enabled)
        {
            m_image.enabled = true;
        }
        CreateMask();
        selectedLayer = -1;
    }

    void CreateMask()
    {
        string[] maskString = new string[layerView.Length];
        for (int i = 0; i < layerView.Length; i++)
        {
            maskString[i] = layerView[i].LayerName;
        }
        // LayerMask.GetMask turns the configured names into the bitmask Update raycasts against.
        mask = LayerMask.GetMask(maskString);
    }

    /// <summary>
    /// Each subscription here has a matching removal in OnDisable, so a disabled crosshair receives
    /// no events.
    /// </summary>
    void OnEnable()
    {
        EventManager.Instance.OnWeaponZoom += HideCrosshair;
        EventManager.Instance.OnUpdateCrosshair += UpdateView;
        EventManager.Instance.OnGetInteractionObject += SetSprite;
        EventManager.Instance.OnStartConversation += Hide;
        EventManager.Instance.OnStopConversation += Unhide;
    }

    void OnDisable()
    {
        EventManager.Instance.OnWeaponZoom -= HideCrosshair;
        EventManager.Instance.OnUpdateCrosshair -= UpdateView;
        EventManager.Instance.OnGetInteractionObject -= SetSprite;
        EventManager.Instance.OnStartConversation -= Hide;
        EventManager.Instance.OnStopConversation -= Unhide;
    }

    void Hide()
    {
        SetImageEnabled(false);
    }

    void Unhide()
    {
        SetImageEnabled(true);
    }

    void Update()
    {
        if (!m_image.enabled)
            return;

        if (state == STATE.ItemSelected) return;

        RaycastHit cast;
        Camera cam = Camera.main;

        // The ray runs 200 units along the camera's forward direction and only hits layers in
        // mask.
        if (Physics.Raycast(cam.transform.position, cam.transform.TransformDirection(Vector3.forward), out cast, 200f, mask))
        {
            int castLayer = cast.collider.gameObject.layer;
            // Colour is reapplied only when the hit layer differs from the last one.
            if (castLayer != selectedLayer)
            {
                for (int i = 0; i < layerView.Length; i++)
                {
                    if (layerView[i].Layer == castLayer)
                    {
                        layerView[i].Setup(m_image);
                        selectedLayer = layerView[i].Layer;
                        break;
                    }
                }
            }
        }
        else
        {
            if (selectedLayer >= 0)
            {
                m_image.color = defaultColor;
                selectedLayer = -1;
            }
        }
    }

    /// <summary>
    /// enable true hides the image; false shows it again only if a sprite is set.
    /// </summary>
    void HideCrosshair(bool enable)
    {
        if (enable)
        {
            m_image.enabled = false;
        }
        else
        {
            if (m_image.sprite != null)
                m_image.enabled = true;
        }
    }

    /// <summary>
    /// In the None state a setup is applied immediately and the image is shown only when its sprite
    /// is non-null. A null setup restores defaults in None and is ignored otherwise.
    /// </summary>
    void UpdateView(CrosshairSetup setup)
    {
        if (setup != null)
        {
            if (state == STATE.None)
            {
                m_image.sprite = setup.Sprite;
                m_image.rectTransform.sizeDelta = setup.Size;
                if (setup.Sprite != null)
                {
                    if (!m_image.enabled)
                    {
                        m_image.enabled = true;
                    }
                }
                else
                {
                    if (m_image.enabled)
                    {
                        m_image.enabled = false;
                    }
                }
                lastSetup = setup;
            }
            else
            {
                lastSetup = setup;
            }
        }
        else
        {
            if (state == STATE.None)
            {
                SetDefault();
            }
        }
        // Resetting selectedLayer makes Update apply the layer colour again on the next hit.
        selectedLayer = -1;
    }

    /// <summary>
    /// Showing restores lastSetup, or the defaults when none is stored; hiding just disables the
    /// image.
    /// </summary>
    public void SetImageEnabled(bool enable)
    {
        if (enable)
        {
            if (!m_image.enabled)
            {
                if (lastSetup != null)
                    UpdateView(lastSetup);
                else
                    SetDefault();
            }
        }
        else
        {
            if (m_image.enabled)
                m_image.enabled = false;
        }
    }

    /// <summary>
    /// A non-null sprite from the interaction object switches to ItemSelected with that sprite in
    /// white at itemImageSize; anything else returns to None and reapplies lastSetup, which falls
    /// back to defaults when null.
    /// </summary>
    void SetSprite(InteractionObject interactionObject)
    {
        if (interactionObject != null && interactionObject.GetSprite != null)
        {
            state = STATE.ItemSelected;
            if (!m_image.enabled)
            {
                m_image.enabled = true;
            }
            m_image.sprite = interactionObject.GetSprite;
            m_image.color = Color.white;
            m_image.rectTransform.sizeDelta = itemImageSize;
            selectedLayer = -1;
        }
        else
        {
            state = STATE.None;
            m_image.color = defaultColor;
            UpdateView(lastSetup);
        }
    }

    void SetDefault()
    {
        m_image.color = defaultColor;
        m_image.sprite = defaultSprite;
        m_image.rectTransform.sizeDelta = defaultRectSize;
        if (!m_image.enabled)
        {
            m_image.enabled = true;
        }
        // Clearing lastSetup means a later SetImageEnabled(true) also restores defaults.
        lastSetup = null;
    }

    [Serializable]
    class LayerSetup
    {
        [SerializeField]
        private string layerName;
        [SerializeField]
        private Color layerColor = Color.black;

        private int layer = -1;
        /// <summary>
        /// Resolved from layerName on first use and cached; NameToLayer returns -1 for an unknown
        /// name, so such a name is looked up again on every access.
        /// </summary>
        public int Layer
        {
            get
            {
                if (layer >= 0) return layer;
                layer = LayerMask.NameToLayer(layerName);
                return layer;
            }
        }

        public string LayerName
        {
            get { return layerName; }
        }

        public void Setup(Image image)
        {
            image.color = layerColor;
        }
    }

    enum STATE
    {
        None = 0,
        ItemSelected
    }
}
