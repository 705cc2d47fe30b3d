/*
 * Extends TimeCounter's clock to drive the environment. Each frame, after the clock advances, it
 * feeds normalized day and month time to the sky objects and sets ambient light and fog colour,
 * density and distances from day curves. EnviromentParameters stores the clock in seconds along
 * with its value one frame earlier, and their difference is the last step.
 */
using UnityEngine;

#region Serializable classes

[System.Serializable]
public class EnviromentParameters
{
    [SerializeField]
    public double previousTime = 0;
    [SerializeField]
    public double timeSinceStart = 0;

    public double Delta { get { return timeSinceStart - previousTime; } }
}

#endregion

public class TimeController : TimeCounter
{
    [SerializeField]
    private SkyObjects sunParameters;
    [SerializeField]
    private ColorCurve ambientColors;
    [SerializeField]
    private ColorCurve fogColor;
    [SerializeField]
    private FloatCurve fogDensity = new FloatCurve();
    [SerializeField]
    private FloatCurve fogStart = new FloatCurve();
    [SerializeField]
    private FloatCurve fogEnd = new FloatCurve();

    protected override void Update()
    {
        // The base update must run first so that every curve samples the time advanced this frame.
        base.Update();

        var t = (float)NormalizedTimeOfDay;
        sunParameters.Update(t, NormalizedTimeOfMounth);
        RenderSettings.ambientLight = ambientColors.GetForTime(t);
        RenderSettings.fogColor = fogColor.GetForTime(t);
        RenderSettings.fogDensity = fogDensity.GetForTime(t);
        RenderSettings.fogStartDistance = fogStart.GetForTime(t);
        RenderSettings.fogEndDistance = fogEnd.GetForTime(t);
    }
}
