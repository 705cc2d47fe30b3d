/*
 * Keeps a toxicity level clamped to 0..maxToxicityLevel and maps its ratio to a configured State:
 * the last entry in states whose MinRatio is at or below the ratio. After loading, a coroutine
 * invokes the current state's OnUpdateState event every frame. Each change to the level recolors
 * the highlight and shows or hides the icon. The level is saved on the save event and reloaded at
 * start and on level reload, after the item database is ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ToxicityHandler : MonoBehaviour
{
    /// <summary>
    /// One inspector-configured toxicity band, with its color, its lower ratio bound and an event
    /// invoked each frame while it is current.
    /// </summary>
    [Serializable]
    public class State
    {
        [SerializeField]
        bool isSafeState;

        public bool IsSafeState
        {
            get
            {
                return isSafeState;
            }
        }

        [SerializeField]
        Color color;

        public Color Color
        {
            get
            {
                return color;
            }
        }

        [SerializeField]
        float updateRate = 1f;

        public float UpdateRate
        {
            get
            {
                return updateRate;
            }
        }

        WaitForSeconds delay;

        /// <summary>
        /// Created from UpdateRate on first read and then cached.
        /// </summary>
        public WaitForSeconds Delay
        {
            get
            {
                if (delay == null)
                {
                    delay = new WaitForSeconds(UpdateRate);
                }

                return delay;
            }
        }

        /// <summary>
        /// A fraction of maxToxicityLevel; GetCurrentState picks the last list entry whose bound is
        /// met, so list order decides which band wins.
        /// </summary>
        [SerializeField]
        float minRatio;

        public float MinRatio
        {
            get
            {
                return minRatio;
            }
        }

        [SerializeField]
        UnityEvent onUpdateState;

        public UnityEvent OnUpdateState
        {
            get
            {
                return onUpdateState;
            }
        }
    }

    /// <summary>
    /// Stays false during a reload, so OnUpdateState is not invoked until Load has run.
    /// </summary>
    bool updating;

    public float ToxicityLevel
    {
        get
        {
            return toxicityLevel;
        }
        // Each write clamps the value and refreshes the icon, so AddToxicity and Detoxicate need
        // no bounds checks of their own.
        private set
        {
            toxicityLevel = Mathf.Clamp(value, 0, maxToxicityLevel);
            UpdateIcon();
        }
    }

    public float ToxicityRatio
    {
        // For example, a level of 25 with a maximum of 100 gives 0.25.
        get { return toxicityLevel / maxToxicityLevel; }
    }

    [SerializeField]
    float maxToxicityLevel = 100f;

    float toxicityLevel;

    [SerializeField]
    Image image;

    [SerializeField]
    Image highlight;

    [SerializeField]
    List<State> states = new List<State>();

    DamageInfo damage = new DamageInfo(0, null, DamageInfo.DamageType.Unknown);

    Coroutine updateCoroutine;

    static readonly string saveName = "toxicity";

    protected IEnumerator WaitForDatabaseIsReady()
    {
        var wait = new WaitForEndOfFrame();

        while (!Singleton<ItemDatabase>.Instance.Ready)
        {
            yield return wait;
        }
    }

    /// <summary>
    /// True when no state matches or when the matching state is marked by isSafeState.
    /// </summary>
    public bool IsSafe
    {
        get
        {
            State state = GetCurrentState();
            return state == null || state.IsSafeState;
        }
    }

    void Start()
    {
        EventManager.Instance.OnSaveGame += Save;
        EventManager.Instance.OnLevelReloadEnd += Reload;
        Singleton<UIManager>.Instance.OnOpenOptionsMenu += OnOptionsStateChanged;

        Reload();
    }

    void OnDestroy()
    {
        EventManager.Instance.OnSaveGame -= Save;
        EventManager.Instance.OnLevelReloadEnd -= Reload;
        if (Singleton<UIManager>.Instance)
        {
            Singleton<UIManager>.Instance.OnOpenOptionsMenu -= OnOptionsStateChanged;
        }
    }

    void Reload()
    {
        StartCoroutine(DoReload());
    }

    /// <summary>
    /// updateCoroutine is started only once, so repeated reloads reuse the same loop.
    /// </summary>
    System.Collections.IEnumerator DoReload()
    {
        updating = false;
        yield return StartCoroutine(WaitForDatabaseIsReady());

        Load();
        if (updateCoroutine == null)
        {
            updateCoroutine = StartCoroutine(UpdateState());
        }
        
        updating = true;
    }

    /// <summary>
    /// Ignores its argument and toggles: it hides a visible icon, otherwise UpdateIcon shows it
    /// again if a state matches.
    /// </summary>
    void OnOptionsStateChanged(bool state)
    {
        if (image.gameObject.activeInHierarchy)
        {
            image.gameObject.SetActive(false);
        }
        else
        {
            UpdateIcon();
        }
    }

    void Save()
    {
        PlayerSaveManager.AddSave(saveName, ToxicityLevel);
    }

    void Load()
    {
        if (PlayerSaveManager.HasKey(saveName))
        {
            ToxicityLevel = PlayerSaveManager.LoadSave<float>(saveName);
        }
        else
        {
            ToxicityLevel = 0f;
        }
    }

    System.Collections.IEnumerator UpdateState()
    {
        while (true)
        {
            State state = GetCurrentState();

            if (state != null && updating)
            {
				state.OnUpdateState.Invoke();
            }

            yield return null;
        }
    }

    /// <summary>
    /// Scaled by Time.deltaTime, so calling it every frame deals amount damage per second; 10 at 50
    /// fps is 0.2 per frame. The damage goes to the Player singleton.
    /// </summary>
    public void ApplyToxicDamage(float amount)
    {
        damage.Type = DamageInfo.DamageType.Chemical;
        damage.Damage = amount * Time.deltaTime;
        Singleton<Player>.Instance.DamageHandler.Damage(damage);
    }

    /// <summary>
    /// Negative amounts are rejected with an error, and the setter clamps the result at
    /// maxToxicityLevel.
    /// </summary>
    public void AddToxicity(float amount)
    {
        if (amount < 0f)
        {
            Debug.LogError("Can't add negative toxicity level");
            return;
        }

        ToxicityLevel += amount;
    }

    public void Detoxicate(float amount)
    {
        if (amount < 0f)
        {
            Debug.LogError("Can't remove negative amount for toxicity");
            return;
        }

        ToxicityLevel -= amount;
    }

    /// <summary>
    /// FindLast returns null when no MinRatio is at or below the current ratio.
    /// </summary>
    State GetCurrentState()
	{
		return states.FindLast(x => x.MinRatio <= ToxicityRatio);		
	}

    /// <summary>
    /// With no matching state, the icon is hidden and the highlight resets to white.
    /// </summary>
    void UpdateIcon()
    {
        State state = GetCurrentState();
        highlight.color = state != null ? state.Color : Color.white;
        image.gameObject.SetActive(state != null);
    }
}
