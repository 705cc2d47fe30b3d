/*
 * Fades an Image's alpha toward a target every LateUpdate. Start records the authored alpha and
 * hides the image, Show jumps straight to that alpha, and Hide lets it ease out to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundUpdater : MonoBehaviour
{
    Image image;
    float initialAlpha;
    float targetAlpha;
    [SerializeField]
    private float changeSpeed = 5f;

    void Start()
    {
        image = GetComponent<Image>();
        initialAlpha = image.color.a;
        targetAlpha = 0;
        Color imageColor = image.color;
        image.color = new Color(imageColor.r, imageColor.g, imageColor.b, 0);
    }

    public void Show()
    {
        targetAlpha = initialAlpha;

        Color imageColor = image.color;
        image.color = new Color(imageColor.r, imageColor.g, imageColor.b, targetAlpha);
    }

    public void Hide()
    {
        targetAlpha = 0;
    }

    void LateUpdate()
    {
        if (image == null)
            return;
        Color imageColor = image.color;
        // With t = deltaTime × changeSpeed the fade eases out: at 60 fps and speed 5, t is about
        // 0.083, closing roughly 8% of the remaining gap each frame.
        float a = Mathf.Lerp(imageColor.a, targetAlpha, Time.deltaTime * changeSpeed);
        image.color = new Color(imageColor.r, imageColor.g, imageColor.b, a);
    }
}
