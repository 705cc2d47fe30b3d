/*
 * Each frame sets a UI Image's fill amount to the charge level of a scene FlashLight, which is
 * looked up lazily and cached once found.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlashlightChargeLevelDisplayer : MonoBehaviour
{
    private Image image;
    private FlashLight flashlight;

    private FlashLight Flashlight
    {
        get
        {
            // The search is retried on every access while none is found.
            if (flashlight == null)
            {
                flashlight = FindObjectOfType<FlashLight>();
            }
            return flashlight;
        }
    }

    private void Start()
    {
        image = GetComponent<Image>();
    }

    private void Update()
    {
        if (Flashlight == null || image == null) { return; }

        image.fillAmount = Flashlight.ChargeAmount;
    }
}
