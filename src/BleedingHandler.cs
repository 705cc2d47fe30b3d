/*
 * Keeps a bleeding level clamped between zero and maxBleedingLevel. Hits may raise the level by
 * chance, the level decays every frame, and it drives periodic damage, a sound and a warning icon.
 * Start subscribes to save, reload, options-menu and player-damage events. It then reloads, which
 * waits for the item database, restores the saved level and starts a single endless UpdateState
 * loop. Every write through BleedingLevel refreshes the icon, so its colour and visibility follow
 * the level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BleedingHandler : MonoBehaviour
{
    [SerializeField]
    private float bleedingThreshold = 5f;
    [SerializeField]
    private float removeBleedingSpeed = 4f;
    [SerializeField]
    private AudioSource bleedingSound;
    [SerializeField]
    private float bleedingDelay = 2f;

    [SerializeField]
    private AnimationCurve damageOverAmount = AnimationCurve.Linear(0, 0, 100, 10);

    [SerializeField]
    private float maxBleedingLevel = 100;

    /// <summary>
    /// One DamageInfo is reused for every bleeding tick; ApplyBleedingDamage overwrites its type
    /// and amount before each send.
    /// </summary>
    private DamageInfo damage = new DamageInfo(0, null, DamageInfo.DamageType.Unknown);
	private bool isHiden = false;
    private const string bleeding = "bleeding";

    [System.Serializable]
    public class BleedingData
    {
        [SerializeField]
        public DamageInfo.DamageType type;
        [SerializeField]
        public AnimationCurve bleedingChanceOverDamage = AnimationCurve.Linear(0, 0, 100, 1);
        [SerializeField]
        public AnimationCurve bleedingAmountOverDamage = AnimationCurve.Linear(0, 0, 100, 80);
    }

    [SerializeField]
    private List<BleedingData> data = new List<BleedingData>();
    [SerializeField]
    private List<State> states = new List<State>();

    [System.Serializable]
    public class State
    {
        [SerializeField]
        private bool isSafe;
        public bool IsSafe
        {
            get
            {
                return isSafe;
            }
        }
        [SerializeField]
        private Color color;
        public Color Color
        {
            get
            {
                return color;
            }
        }
        [SerializeField]
        private float minRatio;
        public float MinRatio
        {
            get
            {
                return minRatio;
            }
        }
        [SerializeField]
        private UnityEvent onUpdateState;
        public UnityEvent OnUpdateState
        {
            get
            {
                return onUpdateState;
            }
        }
    }

    private float lastBleedPlayTime = 0;

    private float bleedingLevel;
    public float BleedingLevel
    {
        get
        {
            return bleedingLevel;
        }
        private set
        {
            // Clamping keeps the level in range, e.g. 90 + 30 with a max of 100 stores 100. Every
            // assignment, including the per-frame decay, refreshes the icon.
            bleedingLevel = Mathf.Clamp(value, 0, maxBleedingLevel);
            UpdateIcon();
        }
    }
    public float BleedingRatio
    {
        get
        {
            // Ranges 0 to 1, e.g. a level of 25 out of 100 gives 0.25.
            return bleedingLevel / maxBleedingLevel;
        }
    }

    [SerializeField]
    private Image image;
    [SerializeField]
    private Image highlight;

    protected IEnumerator WaitForDatabaseIsReady()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        // Polls at each frame end until the database is ready, so Load never runs before it.
        while (Singleton<ItemDatabase>.Instance.Ready == false)
        {
            yield return wait;
        }
    }

    public bool IsSafe
    {
        get
        {
            // True at or below 10% of the maximum, independently of the configured states.
            return BleedingRatio <= 0.1f;
        }
    }

    private void Start()
    {
        EventManager.Instance.OnSaveGame += Save;
        EventManager.Instance.OnLevelReloadEnd += Reload;

        Singleton<UIManager>.Instance.OnOpenOptionsMenu += OnOptionsStateChanged;
        Singleton<Player>.Instance.DamageHandler.OnDamage.AddListener(OnDamage);
        Reload();
    }

    private void OnDestroy()
    {
        EventManager.Instance.OnSaveGame -= Save;
        EventManager.Instance.OnLevelReloadEnd -= Reload;

        // Skips unsubscribing when the singleton is already gone during teardown.
        if (Singleton<UIManager>.Instance)
        {
            Singleton<UIManager>.Instance.OnOpenOptionsMenu -= OnOptionsStateChanged;
        }
        if (Singleton<Player>.Instance)
        {
            Singleton<Player>.Instance.DamageHandler.OnDamage.RemoveListener(OnDamage);
        }
    }

    private void OnDamage(DamageInfo info)
    {
        // Only damage types listed in data can start bleeding; the first matching entry is used.
        BleedingData d = data.Find(x => x.type == info.Type);
        if (d == null)
        {
            return;
        }

        // With the default curves, 40 damage gives a 0.4 chance, and on success it adds 32 to the
        // level.
        float chance = d.bleedingChanceOverDamage.Evaluate(info.Damage);

        if (chance >= Random.Range(0f, 1f))
        {
            BleedingLevel += d.bleedingAmountOverDamage.Evaluate(info.Damage);
        }
    }

    private void Reload()
    {
        StartCoroutine(DoReload());
    }

    bool updating = false;
    private IEnumerator DoReload()
    {
        // Pauses damage ticks until the saved level has been loaded.
        updating = false;
        yield return StartCoroutine(WaitForDatabaseIsReady());
        Load();

        // Only one UpdateState loop is ever started; later reloads reuse it.
        if (updateCoroutine == null)
        {
            updateCoroutine = StartCoroutine(UpdateState());
        }

        updating = true;
    }


    private void OnOptionsStateChanged(bool state)
    {
        isHiden = state;
    }

    private void Save()
    {
        PlayerSaveManager.AddSave(bleeding, BleedingLevel);
    }

    private void Load()
    {
        if (PlayerSaveManager.HasKey(bleeding))
        {
            BleedingLevel = PlayerSaveManager.LoadSave<float>(bleeding);
        }
        else
        {
            BleedingLevel = 0;
        }
    }

    private Coroutine updateCoroutine = null;
    private IEnumerator UpdateState()
    {
        while (true)
        {
            // Damage applies only above the threshold, e.g. a level of 50 on the default curve
            // yields 5, scaled by frame time.
            if (updating && bleedingLevel > bleedingThreshold)
            {
                ApplyBleedingDamage(damageOverAmount.Evaluate(BleedingLevel));
            }

            float ratio = bleedingLevel / maxBleedingLevel;

            // Silent at 20% or less; above that, volume equals the ratio.
            bleedingSound.volume = ratio > 0.2f ? ratio : 0;

            // The replay gap shrinks with the ratio, e.g. a delay of 2 at ratio 0.5 needs at least
            // 1 second, and the sound never overlaps itself.
            if (Time.time - lastBleedPlayTime >= bleedingDelay * ratio && !bleedingSound.isPlaying)
            {
                bleedingSound.Play();
                lastBleedPlayTime = Time.time;
            }

            if (TimeCounter.Instance)
            {
                // Decay uses TimeCounter's real-time delta and is skipped when no TimeCounter
                // exists.
                BleedingLevel -= removeBleedingSpeed * TimeCounter.Instance.RealTimeDeltaTime;
            }

            Color c = highlight.color;
            // Pulses the highlight alpha between 0 and 1 on unscaled time, overriding the alpha
            // that UpdateIcon set.
            c.a = Mathf.Abs(Mathf.Sin(Time.unscaledTime));
            highlight.color = c;

            yield return null;
        }
    }

    public void ApplyBleedingDamage(float amount)
    {
        damage.Type = DamageInfo.DamageType.Bleeding;
        damage.Damage = amount * Time.deltaTime;
        Singleton<Player>.Instance.DamageHandler.Damage(damage);
    }

    public void AddBleeding(float amount)
    {
        // A negative amount is logged and leaves the level unchanged.
        if (amount < 0)
        {
            Debug.LogError("Can't add negative bleeding level");
            return;
        }
        BleedingLevel += amount;
    }

    public void RemoveBleeding(float amount)
    {
        if (amount < 0)
        {
            Debug.LogError("Can't remove negative amount for bleeding");
            return;
        }
        BleedingLevel -= amount;
    }

    private State GetCurrentState()
    {
        // Takes the last state whose MinRatio is at or below the ratio, so states should be in
        // ascending order. For example, MinRatios 0, 0.3 and 0.7 at ratio 0.5 pick 0.3. It returns
        // null when none match.
        return states.FindLast(x => x.MinRatio <= BleedingRatio);
    }

    private void UpdateIcon()
    {
        State s = GetCurrentState();

        highlight.color = s != null ? s.Color : Color.white;
        // Shown only when a state matches, the level is nonzero and the options menu is closed. A
        // menu change shows up at the next level write.
        image.gameObject.SetActive(s != null && !Mathf.Approximately(BleedingLevel, 0) && !isHiden);
    }
}
