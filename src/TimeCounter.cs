/*
 * Keeps the game clock as seconds since start and exposes it as hours, as a day fraction and as a
 * fraction of a 30-day month. The clock advances each frame by real frame time times timeSpeed and
 * timeScale. At Start, and after every level reload, it waits until ItemDatabase reports ready. It
 * then loads the clock from the save store under one key, or starts it at startTime hours, and
 * IsReady stays false while waiting. On the save event the clock is written back as JSON. Instance
 * finds the scene's TimeCounter lazily.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeCounter : MonoBehaviour
{
    bool isReady;
    #region Parameters

    public static readonly double SecondsInMinute = 60d;
    public static readonly double SecondsInHour = 60d*SecondsInMinute;
    /// <summary>
    /// A day is 86400 seconds and a month is 30 days, or 2,592,000 seconds.
    /// </summary>
    public static readonly double SecondsInDay = 24d*SecondsInHour;
    public static readonly double SecondsInMounth = 30d*SecondsInDay;

    private static readonly string enviromentParametersName = "EnviromentParameters";

    #endregion

    public bool IsReady
    {
        get { return isReady; }
    }

    #region Static

    static TimeCounter instance;

    public static TimeCounter Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<TimeCounter>();
            }

            return instance;
        }
    }

    #endregion

    #region Serialized fields

    [SerializeField]
    private float startTime = 9.5f;
    [SerializeField]
    private float timeScale = 1f;
    /// <summary>
    /// Game seconds per real second at time scale 1. The default of 100 makes one game day last 864
    /// real seconds.
    /// </summary>
    [SerializeField]
    private float timeSpeed = 100f;

    #endregion

    #region Private fields

    private EnviromentParameters parameters = new EnviromentParameters();

    #endregion

    #region Public Properties

    public float TimeScale
    {
        get { return timeScale; }
        set { timeScale = value; }
    }
    /// <summary>
    /// Скорость в секундах.
    /// </summary>
    public float TimeSpeed
    {
        get { return timeSpeed; }
        set
        {
            if (value < 0)
            {
                Debug.LogError("Can't set negative time speed");
                return;
            }

            timeSpeed = value;
        }
    }

    /// <summary>
    /// Dividing the last game-time step by timeSpeed yields timeScale times the frame's
    /// Time.deltaTime. For example, a step of 50 at speed 100 gives 0.5. When the speed is about
    /// zero, the result is 0, which avoids dividing by zero.
    /// </summary>
    public float RealTimeDeltaTime
    {
        get 
        {
            if (Mathf.Approximately(timeSpeed, 0))
            {
                return 0;
            }
            return (float)(parameters.Delta / timeSpeed); 
        }
    }
    public float DeltaTime { get { return (float)parameters.Delta; } }

    public double TimeSinceStart
    {
        get { return parameters.timeSinceStart; }
    }

    public double HoursSinceStart { get { return parameters.timeSinceStart / SecondsInHour; } }

    public double NormalizedTimeOfDay
    {
        get
        {
            return CalculateNormalizedTimeOfDay(parameters.timeSinceStart);
        }
    }

    /// <summary>
    /// Keeps the fractional part of the elapsed days, so 129600 seconds, which is 1.5 days, gives
    /// 0.5.
    /// </summary>
    public static double CalculateNormalizedTimeOfDay(double time)
    {
        var days = time / SecondsInDay;

        return days - Mathf.Floor((float)days);
    }

    /// <summary>
    /// True before 6:00 and after 18:00 of game time.
    /// </summary>
    public bool IsNight { get { return NormalizedTimeOfDay < 0.25 || NormalizedTimeOfDay > 0.75; } }

    /// <summary>
    /// В диапазоне 0 ... 1
    /// </summary>
    public double NormalizedTimeOfMounth
    {
        get
        {
            // For example, day 45 is 1.5 months, which gives 0.5.
            var days = parameters.timeSinceStart / SecondsInDay;
            var mounths = days / 30;

            return mounths - Mathf.Floor((float)mounths);
        }
    }

    public void AddTimeAmount(double seconds)
    {
        if (seconds < 0)
        {
            Debug.LogError("Can't add negative amount of seconds");
            return;
        }

        // Jumps added here never appear in Delta, because Update overwrites previousTime before
        // advancing.
        parameters.timeSinceStart += seconds;
    }

    #endregion

    #region Private methods

    private void OnEnable()
    {
        EventManager.Instance.OnSaveGame += Save;
        EventManager.Instance.OnLevelReloadEnd += Reset;
    }

    private void OnDisable()
    {
        EventManager.Instance.OnSaveGame -= Save;
        EventManager.Instance.OnLevelReloadEnd -= Reset;
    }

    protected void Reset()
    {
        StartCoroutine(DoLoad());
    }

    /// <summary>
    /// Start runs as a coroutine that finishes once the clock has been loaded.
    /// </summary>
    protected System.Collections.IEnumerator Start()
    {
        yield return DoLoad();
    }

    private System.Collections.IEnumerator DoLoad()
    {
        isReady = false;
        var wait = new WaitForEndOfFrame();
        // Polls ItemDatabase readiness at the end of each frame before reading the save.
        while(!Singleton<ItemDatabase>.Instance.Ready)
        {
            yield return wait;
        }

        Load();
        isReady = true;
    }

    private void Load()
    {
        isReady = false;

        if (!PlayerSaveManager.HasKey(enviromentParametersName))
        {
            parameters = new EnviromentParameters();
            // startTime is in hours, so 9.5 becomes 34200 seconds. previousTime matches it, which
            // makes the first Delta zero.
            parameters.timeSinceStart = startTime * 60 * 60;
            parameters.previousTime = parameters.timeSinceStart;
        }
        else
        {
            // Otherwise both stored times are restored from the saved JSON string.
            parameters = JsonUtility.FromJson<EnviromentParameters>(
                PlayerSaveManager.LoadSave<string>(enviromentParametersName)
            );
        }

        isReady = true;
    }

    private void Save()
    {
        PlayerSaveManager.AddSave(enviromentParametersName, JsonUtility.ToJson(parameters));
    }

    protected virtual void Update()
    {
        parameters.previousTime = parameters.timeSinceStart;
        // For example, speed 100, scale 1 and a 0.02-second frame advance the clock by 2 game
        // seconds.
        parameters.timeSinceStart += timeSpeed * timeScale * Time.deltaTime;
    }

    #endregion
}
