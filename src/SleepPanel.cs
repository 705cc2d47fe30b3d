/*
 * Runs a modal sleep dialog. A slider picks how many hours to sleep, and a watch previews the
 * resulting time of day. The sleep button starts a coroutine that speeds up the game clock until
 * that time passes or cancel is pressed. Input is frozen while the panel is enabled. The panel
 * finishes by destroying its own game object, which triggers OnDisable and unfreezes input.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls view and logic of sleep panel.
/// </summary>
public class SleepPanel : MonoBehaviour
{
    #region Public and private fields.

    [SerializeField]
    private Watch targetTimeWatch;

    [SerializeField]
    private Localization.LocalizedStringBundle hourText;  

    [SerializeField]
    private Button sleepButton;

    [SerializeField]
    private Button cancelButton;

    [SerializeField]
    private Slider timeSlider;

    [SerializeField]
    private Text timeText;

    /// <summary>
    /// Sleep length in game seconds. It defaults to one hour, matching the "1" shown at Start.
    /// </summary>
    private float timeToSleep = (float)TimeCounter.SecondsInHour;

    private bool stopSleep;

    private Coroutine sleepCoroutine;

    #endregion

    #region Unity methods.

    private void Start()
    {
        if (sleepButton)
        {
            sleepButton.onClick.AddListener(OnSleep);
        }

        if (cancelButton)
        {
            cancelButton.onClick.AddListener(OnCancel);
        }

        if (timeSlider)
        {
            timeSlider.onValueChanged.AddListener(SleepTimeChanged);
        }

        if (timeText)
        {
            timeText.text = string.Format(hourText, "1");
        }
    }

    private void OnEnable()
    {
        EventManager.Instance.FreezeInput(true);
    }

    private void OnDisable()
    {
        if (EventManager.Instance != null)
        {
            EventManager.Instance.FreezeInput(false);
        }
    }

    #endregion

    #region Methods.

    private void SleepTimeChanged(float time)
    {
        // The slider value is read as hours: for example, 6 becomes 6 / 24 = 0.25 of SecondsInDay.
        timeToSleep = (float)(time / 24.0f * TimeCounter.SecondsInDay);

        if (timeText)
        {
            timeText.text = string.Format(hourText, ((int)time).ToString());
        }
    }

    private void OnSleep()
    {
        //prevent double clicking on sleep button
        SetUIState(false);

        sleepCoroutine = StartCoroutine(Sleep(timeToSleep));
    }

    private void OnCancel()
    {
        stopSleep = true;
        // During sleep the coroutine sees stopSleep on its next frame and closes the panel itself.
        // Otherwise the panel closes at once.
        if (sleepCoroutine == null)
        {
            SetUIState(false);
            Hide();
        }
    }

    private IEnumerator Sleep(float time)
    {
        EventManager.Instance.SendStartSleep();

        TimeCounter timeCounter = FindObjectOfType<TimeCounter>();

        float startTimeScale = TimeCounter.Instance.TimeScale;
        // A higher clock scale makes game hours pass quickly; the previous scale is restored when
        // the loop ends.
        TimeCounter.Instance.TimeScale = 600.0f;

        double startTime = timeCounter.HoursSinceStart;
        // timeToSleep is converted back to hours so it can be compared with HoursSinceStart.
        double endTime = startTime + time / TimeCounter.SecondsInHour;

        while (!stopSleep && endTime > timeCounter.HoursSinceStart)
        {
            yield return null;
        }

        TimeCounter.Instance.TimeScale = startTimeScale;

        yield return new WaitForSeconds(1.0f);
        sleepCoroutine = null;

        Hide();
        // Destroy takes effect at the end of the frame, so the calls after Hide still run.
        SetUIState(false);

        EventManager.Instance.SendEndSleep();
    }

    private void Hide()
    {
        Destroy(gameObject);
    }

    private void SetUIState(bool state)
    {
        if (sleepButton)
        {
            sleepButton.interactable = state;
        }

        if (timeSlider)
        {
            timeSlider.interactable = state;
        }
    }

    #endregion

    private void Update()
    {
        // While not sleeping, the watch shows the time of day after the chosen sleep; during sleep
        // it is left alone.
        if (targetTimeWatch && sleepCoroutine == null)
        {
            targetTimeWatch.SetTime((float)TimeCounter.CalculateNormalizedTimeOfDay(TimeCounter.Instance.TimeSinceStart + timeToSleep));
        }
    }
}
