/*
 * Drives the sun, moon and stars from normalized day and month time. It rotates the sun's parent
 * and the moon root, samples curves for sun colour, sun intensity and skybox exposure, hides the
 * flare and sun disc at night, and fades moon and star alpha. Nothing happens when no sun is
 * assigned. The moon and star AnimationCurves are keyed in hours and evaluated at time * 24.
 */
using UnityEngine;

[System.Serializable]
public class SkyObjects
{
    [SerializeField]
    private Light sun;
    [SerializeField]
    private Transform moonRoot;
    [SerializeField]
    private MeshRenderer stars;
    private LensFlare flare;

    /// <summary>
    /// The flare is looked up on the sun object on first use and then cached.
    /// </summary>
    private LensFlare Flare
    {
        get
        {
            if(flare == null)
            {
                flare = sun.GetComponent<LensFlare>();
            }
            return flare;
        }
    }

    [SerializeField]
    private float normalSunSize = 0.093f;
    [SerializeField]
    private ColorCurve sourceColor = new ColorCurve();
    [SerializeField]
    private AnimationCurve starsAlphaOverTime = AnimationCurve.Linear(0f, 1f, 24f, 1f);
    [SerializeField]
    private AnimationCurve moonAlphaOverDay = AnimationCurve.Linear(0f, 1f, 24f, 1f);
    [SerializeField]
    private FloatCurve intensityOverTime = new FloatCurve();
    [SerializeField]
    private FloatCurve exposureOverTime = new FloatCurve();

    public void Update(double normalizedTimeOfDay, double normalizedTimeOfMounth)
    {
        if (sun != null)
        {
            // For example, time 0.25 gives 180 after PingPong and a rotation of 90 degrees, and
            // time 0.75 wraps to 0, giving -90 degrees.
            var angle = 360f * Mathf.Repeat((float)normalizedTimeOfDay + 0.25f, 1f);
            var exposure = exposureOverTime.GetForTime((float)normalizedTimeOfDay);
            angle = Mathf.PingPong(angle, 180f);
            
            // Night is before a quarter or after three quarters of the day, with both boundaries
            // excluded.
            var isNight = normalizedTimeOfDay > 0.75 || normalizedTimeOfDay < 0.25;
            sun.transform.parent.localRotation = Quaternion.AngleAxis(angle - 90, Vector3.right);
            
            if (moonRoot)
            {
                // The moon turns once per day plus one extra turn per month around its local
                // forward axis.
                moonRoot.transform.localRotation = Quaternion.AngleAxis(
                    (float)(360 * normalizedTimeOfMounth + normalizedTimeOfDay * 360), Vector3.forward);

                var moonRenderer = moonRoot.GetComponentInChildren<MeshRenderer>();

                var color = moonRenderer.material.GetColor("_MoonColor");
                color.a = moonAlphaOverDay.Evaluate((float)normalizedTimeOfDay * 24f);
                moonRenderer.material.SetColor("_MoonColor", color);
            }

            sun.intensity = intensityOverTime.GetForTime((float)normalizedTimeOfDay);
            sun.color = sourceColor.GetForTime(normalizedTimeOfDay);
            Flare.enabled = !isNight;

            // The skybox sun disc shrinks to zero at night.
            RenderSettings.skybox.SetFloat("_SunSize", !isNight ? normalSunSize : 0);
            RenderSettings.skybox.SetFloat("_Exposure", exposure);

            if (stars)
            {
                var material = stars.material;
                var color = material.GetColor("_TintColor");
                // Star alpha is clamped to 0..1, while moon alpha is used as the curve returns it.
                color.a = Mathf.Clamp01(starsAlphaOverTime.Evaluate((float)normalizedTimeOfDay * 24f));
                material.SetColor("_TintColor", color);

                stars.material = material;
            }
        }
    }
}
