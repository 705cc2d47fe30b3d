/*
 * Piecewise-linear day curves. Each key holds a time in hours and a colour or float value.
 * ColorCurve and FloatCurve sort their keys by time once, on first use. They then blend the two
 * keys around normalizedTime * 24, wrapping from the last key to the first across midnight.
 * ParameterCurve.GetForTime supplies the two key indices and the blend ratio. A curve needs at
 * least one key, because the first key is always read.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TimedParameterTimeStamp
{
    [SerializeField]
    double time;

    public double Time
    {
        get { return time; }
    }
}

[System.Serializable]
public class ParameterCurve
{
    /// <summary>
    /// Indices of the keys to blend from and to, and the 0..1 position between them.
    /// </summary>
    protected struct State
    {
        public int firstIndex;
        public int secondIndex;
        public float ratio;
    }

    protected void Sort<T>(List<T> list) where T : TimedParameterTimeStamp
    {
        list.Sort((x, y) =>
        {
            return x.Time.CompareTo(y.Time);
        });
    }

    protected State GetForTime<T>(double normalizedTime, List<T> info) where T : TimedParameterTimeStamp
    {
        var state = new State();

        var realTime = normalizedTime * 24;

        // The loop finds the last key at or before the current hour. It keeps the last key when
        // all keys are earlier, and yields -1 when the first key is already later.
        int firstId = info.Count - 1;
        for (int i = 0; i < info.Count; ++i)
        {
            var value = info[i];
            if (value.Time > realTime)
            {
                firstId = i - 1;
                break;
            }
        }

        state.firstIndex = firstId == -1 ? info.Count - 1 : firstId;
        state.secondIndex = (firstId + 1) % info.Count;

        // Before the first key, the blend runs from the last key, shifted back 24 hours, to the
        // first key. With keys at 6 and 18 and hour 0, that is from -6 to 6, giving ratio 0.5.
        bool isInFirstPart = state.secondIndex == 0 && info[0].Time >= realTime;
        // After the last key, the blend runs to the first key shifted forward 24 hours. With keys
        // at 6 and 18 and hour 21, that is from 18 to 30, giving ratio 0.25.
        bool isInSecondPart = state.firstIndex >= info.Count - 1 && info[0].Time < realTime;
        if (isInSecondPart || isInFirstPart)
        {
            state.firstIndex = info.Count - 1;
            state.secondIndex = 0;
        }

        var firstTime = info[state.firstIndex].Time;
        var secondTime = info[state.secondIndex].Time;

        if (isInSecondPart)
        {
            secondTime += 24;
        }

        if (isInFirstPart)
        {
            firstTime -= 24;
        }

        var localDelta = secondTime - firstTime;

        var t = realTime - firstTime;
        // Keys sharing the same time give ratio 1, which selects the second key.
        state.ratio = (float)(Mathf.Approximately((float)localDelta, 0) ? 1 : t / localDelta);

        return state;
    }
}

[System.Serializable]
public class ColorTimeStamp : TimedParameterTimeStamp
{
    [SerializeField]
    Color color;

    public Color Color
    {
        get { return color; }
    }
}

[System.Serializable]
public class FloatTimeStamp : TimedParameterTimeStamp
{
    [SerializeField]
    float value;

    public float Value
    {
        get { return value; }
    }
}

[System.Serializable]
public class ColorCurve : ParameterCurve
{
    private bool isSorted = false;
    [SerializeField]
    private List<ColorTimeStamp> colors = new List<ColorTimeStamp>();
    
    public Color GetForTime(double normalizedTime)
    {
        if(!isSorted)
        {
            Sort(colors);
            isSorted = true;
        }

        var state = GetForTime(normalizedTime, colors);
        
        // Color.Lerp clamps the ratio to 0..1.
        return Color.Lerp(colors[state.firstIndex].Color, colors[state.secondIndex].Color, state.ratio);
    }
}

[System.Serializable]
public class FloatCurve : ParameterCurve
{
    private bool isSorted = false;
    [SerializeField]
    private List<FloatTimeStamp> values = new List<FloatTimeStamp>();

    public float GetForTime(float normalizedTime)
    {
        if (!isSorted)
        {
            Sort(values);
            isSorted = true;
        }

        var state = GetForTime(normalizedTime, values);

        // Between keys at 6 and 18, hour 12 gives ratio 0.5 and the midpoint value.
        return Mathf.Lerp(values[state.firstIndex].Value, values[state.secondIndex].Value, state.ratio);
    }
}
