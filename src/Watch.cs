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
        float time = (float)counter.NormalizedTimeOfDay;
        watchFunctions[Localization.LocalizationManager.CurrentLanguage](time);
    }

    public void SetTime(float time)
    {
        watchFunctions[Localization.LocalizationManager.CurrentLanguage](time);
    }

    private void Set12HourTime(float time)
    {
        float sflag = time * 24;
        int flag = Mathf.FloorToInt(sflag);

        float mflag = sflag - flag;
        int mins = Mathf.FloorToInt(mflag * 60);

        bool hasPM = flag >= 12;

        if (flag > 12)
            flag -= 12;
        else if (flag == 0)
            flag = 12;

        string hrs = flag.ToString();
        if (flag < 10)
            hrs = "0" + hrs;

        string min = mins.ToString();
        if (mins < 10)
            min = "0" + min;

        Text.text = string.Format("{0}:{1} {2}", hrs, min, hasPM ? "PM" : "AM");
    }

    private void Set24HourTime(float time)
    {
        float sflag = time * 24;
        int flag = Mathf.FloorToInt(sflag);

        float mflag = sflag - flag;
        int mins = Mathf.FloorToInt(mflag * 60);

        string hrs = flag.ToString();
        if (flag < 10)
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
