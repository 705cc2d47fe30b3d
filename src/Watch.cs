/*
 * Writes the time of day from the scene's TimeCounter into a Text component, formatted for the
 * current localization language: English uses a 12-hour clock with AM/PM and Russian a 24-hour
 * clock. It refreshes every frame unless manualUpdate is set; in that case callers pass a
 * normalized time through SetTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Watch : MonoBehaviour
{

    private Dictionary<SystemLanguage, Action<float>> watchFunctions;

    [SerializeField]
    private bool manualUpdate;

    private TimeCounter counter;

    private TimeCounter Counter
    {
        get
        {
            if(counter == null)
            {
                counter = FindObjectOfType<TimeCounter>();
            }
            return counter;
        }
    }

    private Text text;

    private Text Text
    {
        get
        {
            if (text == null)
            {
                text = GetComponent<Text>();
            }
            return text;
        }
    }

    // Use this for initialization
    private void Start()
    {
        // Built in Start, so SetTime works only after this component has started; other languages
        // have no entry.
        watchFunctions = new Dictionary<SystemLanguage, Action<float>>()
        {
            { SystemLanguage.English, Set12HourTime },
            { SystemLanguage.Russian, Set24HourTime }
        };
        UpdateTime();
    }

    private void UpdateTime()
    {
        TimeCounter counter = Counter;
        if (counter == null)
        {
            Text.text = "Unknown";
            Debug.LogWarning("No time counter in the scene");
            return;
        }
        // NormalizedTimeOfDay is read as a fraction of the day from 0 to 1, as both formatters
        // expect.
        float time = (float)counter.NormalizedTimeOfDay;
        watchFunctions[Localization.LocalizationManager.CurrentLanguage](time);
    }

    public void SetTime(float time)
    {
        watchFunctions[Localization.LocalizationManager.CurrentLanguage](time);
    }

    private void Set12HourTime(float time)
    {
        // A time of 0.5625 gives 13.5 hours, which splits into hour 13 and 30 minutes.
        float hourOfDay = time * 24;
        int hour = Mathf.FloorToInt(hourOfDay);

        float hourFraction = hourOfDay - hour;
        int mins = Mathf.FloorToInt(hourFraction * 60);

        bool hasPM = hour >= 12;

        // 13:30 becomes 01:30 PM, hour 0 becomes 12 AM, and noon stays 12 PM.
        if (hour > 12)
            hour -= 12;
        else if (hour == 0)
            hour = 12;

        string hrs = hour.ToString();
        if (hour < 10)
            hrs = "0" + hrs;

        string min = mins.ToString();
        if (mins < 10)
            min = "0" + min;

        Text.text = string.Format("{0}:{1} {2}", hrs, min, hasPM ? "PM" : "AM");
    }

    private void Set24HourTime(float time)
    {
        // Same split as the 12-hour form, so 0.25 gives 06:00.
        float hourOfDay = time * 24;
        int hour = Mathf.FloorToInt(hourOfDay);

        float hourFraction = hourOfDay - hour;
        int mins = Mathf.FloorToInt(hourFraction * 60);

        string hrs = hour.ToString();
        if (hour < 10)
            hrs = "0" + hrs;

        string min = mins.ToString();
        if (mins < 10)
            min = "0" + min;

        Text.text = string.Format("{0}:{1}", hrs, min);
    }

    private void Update()
    {
        if (!manualUpdate)
            UpdateTime();
    }
}
