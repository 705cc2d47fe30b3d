/*
 * Exposes the inspector-assigned icon image and the count and probability text fields as read-only
 * properties.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftItemIcon : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private Text countText;
    [SerializeField] private Text probabilityText;

    public Image Icon => icon;
    public Text CountText => countText;
    public Text ProbabilityText => probabilityText;
}
