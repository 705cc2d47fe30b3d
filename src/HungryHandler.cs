/*
 * Tracks two meters, hunger and thirst, each a Hungry instance that rises with TimeCounter real
 * time and falls when a food or drink item is used. Each meter maps its value to None, Green,
 * Yellow or Red by quarters of maxHungry. A band change runs an action from transitionTable that
 * shows or hides the skin, recolors the highlight, and starts or stops a named damage coroutine on
 * this handler. Values are saved under "hungryState" and read back in Start and after a level
 * reload; Start loads before Init, so the first band reflects the saved values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HungryHandler : MonoBehaviour
{
    [System.Serializable]
    private class Save
    {
        /// <summary>
        /// Saving also records each current value as that meter's previousLevel, which Hungry.Reset
        /// restores.
        /// </summary>
        public Save(HungryHandler hungryHandler)
        {
            HungryLevel = hungryHandler.hungryLevel.hungry;
            hungryHandler.hungryLevel.OnSave();

            ThirstyLevel = hungryHandler.thirstyLevel.hungry;
            hungryHandler.thirstyLevel.OnSave();
        }

        public float HungryLevel { get; private set; }
        public float ThirstyLevel { get; private set; }
    }

    [System.Serializable]
    public class Hungry
    {
        public Image skin;
        public Image hightlight;
        [SerializeField] private Color firstColor = Color.green;
        [SerializeField] private Color secondColor = Color.yellow;
        [SerializeField] private Color thirdColor = Color.red;
        [SerializeField] private float hungrySpeed = 1f;
        [SerializeField] private float maxHungry = 1000f;
        [SerializeField] private ColorTransition.DamageData yellowStateDamage;
        [SerializeField] private ColorTransition.DamageData redStateDamage;
        [HideInInspector] public float hungry;

        private HungryHandler m_handler;
        /// <summary>
        /// Holds the name of a coroutine method on the handler. StopCoroutine with a string only
        /// stops routines started with the same string, so both starting and stopping use this
        /// field.
        /// </summary>
        private string damageRoutine;
        /// <summary>
        /// Holds the value at the last save; it is 0 until OnSave first runs.
        /// </summary>
        private float previousLevel;

        public void OnSave()
        {
            previousLevel = hungry;
        }
        public bool IsSafe {
            get { return m_state == ColorTransition.State.Green || m_state == ColorTransition.State.None; }
        }

        public ColorTransition.State State {
            get { return m_state; }
        }

        public ColorTransition.DamageData DamageData { get; private set; }

        private Dictionary<ColorTransition.Transition, System.Action> transitionTable = new Dictionary<ColorTransition.Transition, System.Action>();

        /// <summary>
        /// Must run once per meter, because a second call would repeat Dictionary.Add with existing
        /// keys and throw.
        /// </summary>
        public void Init(HungryHandler handler, string coroutine )
        {
            m_handler = handler;
            damageRoutine = coroutine;
            // With maxHungry 1000, the bands are None up to 250, Green up to 500, Yellow up to 750
            // and Red above that.
            noneLevel = maxHungry * 0.25f;
            greenLevel = maxHungry * 0.5f;
            yellowLevel = maxHungry * 0.75f;
            
            // m_state starts as None, so the skin is hidden first. The closing UpdateState then
            // moves from None to the current band, starting damage if that band is Yellow or Red.
            if (skin.gameObject.activeSelf)
            {
                skin.gameObject.SetActive(false);
            }

            // Every ordered pair of two different states among the four has an entry; UpdateState
            // never looks up a pair of equal states.
            transitionTable.Add(new ColorTransition.Transition(ColorTransition.State.None, ColorTransition.State.Green), NoneToGreen);
            transitionTable.Add(new ColorTransition.Transition(ColorTransition.State.None, ColorTransition.State.Yellow), NoneToYellow);
            transitionTable.Add(new ColorTransition.Transition(ColorTransition.State.None, ColorTransition.State.Red), NoneToRed);

            transitionTable.Add(new ColorTransition.Transition(ColorTransition.State.Green, ColorTransition.State.None), GreenToNone);
            transitionTable.Add(new ColorTransition.Transition(ColorTransition.State.Green, ColorTransition.State.Yellow), GreenToYellow);
            transitionTable.Add(new ColorTransition.Transition(ColorTransition.State.Green, ColorTransition.State.Red), GreenToRed);

            transitionTable.Add(new ColorTransition.Transition(ColorTransition.State.Yellow, ColorTransition.State.None), YellowToNone);
            transitionTable.Add(new ColorTransition.Transition(ColorTransition.State.Yellow, ColorTransition.State.Green), YellowToGreen);
            transitionTable.Add(new ColorTransition.Transition(ColorTransition.State.Yellow, ColorTransition.State.Red), YellowToRed);

            transitionTable.Add(new ColorTransition.Transition(ColorTransition.State.Red, ColorTransition.State.None), RedToNone);
            transitionTable.Add(new ColorTransition.Transition(ColorTransition.State.Red, ColorTransition.State.Green), RedToGreen);
            transitionTable.Add(new ColorTransition.Transition(ColorTransition.State.Red, ColorTransition.State.Yellow), RedToYellow);
            UpdateState();
        }

        private void NoneToGreen() {
            skin.gameObject.SetActive(true);
            hightlight.color = firstColor;
        }

        /// <summary>
        /// DamageData is set before the coroutine starts, because the coroutine reads its delay and
        /// damage on its first run.
        /// </summary>
        private void NoneToYellow()
        {
            skin.gameObject.SetActive(true);
            hightlight.color = secondColor;
            DamageData = yellowStateDamage;
            m_handler.StartCoroutine(damageRoutine);
        }

        private void NoneToRed()
        {
            skin.gameObject.SetActive(true);
            hightlight.color = thirdColor;
            DamageData = redStateDamage;
            m_handler.StartCoroutine(damageRoutine);
        }

        private void GreenToNone()
        {
            skin.gameObject.SetActive(false);
        }

        private void GreenToYellow()
        {
            hightlight.color = secondColor;
            DamageData = yellowStateDamage;
            m_handler.StartCoroutine(damageRoutine);
        }

        private void GreenToRed()
        {
            hightlight.color = thirdColor;
            DamageData = redStateDamage;
            m_handler.StartCoroutine(damageRoutine);
        }

        /// <summary>
        /// Leaving Yellow or Red for a safe band stops the damage routine.
        /// </summary>
        private void YellowToNone()
        {
            m_handler.StopCoroutine(damageRoutine);
            skin.gameObject.SetActive(false);
        }

        private void YellowToGreen()
        {
            m_handler.StopCoroutine(damageRoutine);
            hightlight.color = firstColor;
        }

        /// <summary>
        /// Stops and restarts rather than only swapping DamageData, because the running routine
        /// cached its WaitForSeconds delay and only a fresh start picks up the new one.
        /// </summary>
        private void YellowToRed()
        {
            DamageData = redStateDamage;
            hightlight.color = thirdColor;
            m_handler.StopCoroutine(damageRoutine);
            m_handler.StartCoroutine(damageRoutine);
        }

 

        private void RedToNone()
        {
            m_handler.StopCoroutine(damageRoutine);
            skin.gameObject.SetActive(false);
        }

        private void RedToGreen()
        {
            m_handler.StopCoroutine(damageRoutine);
            hightlight.color = firstColor;
        }

        private void RedToYellow()
        {
            DamageData = yellowStateDamage;
            hightlight.color = secondColor;
            m_handler.StopCoroutine(damageRoutine);
            m_handler.StartCoroutine(damageRoutine);
        }


        public void Update(float deltaTime)
        {
            // At maxHungry the meter stops rising and UpdateState is skipped. At speed 1 and max
            // 1000, a meter starting at 0 reaches Red after just over 750 units of the passed
            // delta time.
            if (hungry < maxHungry)
            {
                hungry += deltaTime * hungrySpeed;

                hungry = Mathf.Clamp(hungry, 0, maxHungry);
                UpdateState();
            }
        }

        private void UpdateState()
        {
            ColorTransition.State nextState = ColorTransition.State.None;
            // Each bound is inclusive at the top: exactly 500 is Green, while 500.1 is Yellow.
            if (hungry <= noneLevel)
            {
                nextState = ColorTransition.State.None;
            }
            else if(hungry <= greenLevel)
            {
                nextState = ColorTransition.State.Green;
            }
            else if (hungry <= yellowLevel)
            {
                nextState = ColorTransition.State.Yellow;
            }
            else
            {
                nextState = ColorTransition.State.Red;
            }

            if (m_state != nextState)
            {
                ColorTransition.Transition transition = new ColorTransition.Transition(m_state, nextState);
                System.Action action = null;
                transitionTable.TryGetValue(transition, out action);
                // m_state changes only after its action has run. Without an entry, the pair is
                // logged and the state stays the same, so the same pair is tried again on the next
                // update.
                if (action != null)
                {
                    action();
                    m_state = nextState;
                }else
                {
                    Debug.LogError(transition);
                }
            }
        }

        public void Eat(float calories)
        {
            // For example, hungry at 800 (Red) eating 400 gives 400, so RedToGreen stops the
            // damage routine; the clamp keeps the value at 0 or above.
            hungry -= calories;
            hungry = Mathf.Clamp(hungry, 0, maxHungry);
            UpdateState();
        }

        public void Burn(float calories)
        {
            hungry += calories;
            hungry = Mathf.Clamp(hungry, 0, maxHungry);
            UpdateState();
        }

        private float noneLevel;
        private float greenLevel;
        private float yellowLevel;
        private ColorTransition.State m_state = ColorTransition.State.None;

       
        /// <summary>
        /// Старт игрового уровня
        /// </summary>
        public void Reset()
        {
            // Returns to the value recorded at the last save and re-runs the band check, which may
            // start or stop damage.
            hungry = this.previousLevel;
            UpdateState();
        }
    }

    public Hungry HungryLevel
    {
        get { return hungryLevel; }
    }

    public Hungry ThirstyLevel
    {
        get { return thirstyLevel; }
    }

    [SerializeField] private Hungry hungryLevel;
    [SerializeField] private Hungry thirstyLevel;

    

    private FPPlayerDamageHandler m_damageHandler;

    private void Awake()
    {
        // Cached in Awake, which runs before Start, so the damage coroutines that Init may start
        // already have their target.
        m_damageHandler = GetComponent<FPPlayerDamageHandler>();
    }

    private void Start()
    {
        Load();
        hungryLevel.Init(this, "FoodDamage");
        thirstyLevel.Init(this, "WaterDamage");
    }


    public bool IsSafe
    {
        get { return hungryLevel.IsSafe && thirstyLevel.IsSafe; }
    }
    

    private void OnEnable()
    {
        // These subscriptions are undone in OnDisable, so a disabled handler receives no save,
        // reload, menu or item callbacks.
        EventManager.Instance.OnUseItem += UpdateHungry;
        EventManager.Instance.OnLevelReloadEnd += Reset;
        Singleton<UIManager>.Instance.OnOpenOptionsMenu += HideSkin;
        EventManager.Instance.OnSaveGame += MakeSave;
    }

    private void OnDisable()
    {
        EventManager.Instance.OnUseItem -= UpdateHungry;
        EventManager.Instance.OnLevelReloadEnd -= Reset;
        Singleton<UIManager>.Instance.OnOpenOptionsMenu -= HideSkin;
        EventManager.Instance.OnSaveGame -= MakeSave;
    }

    private void MakeSave()
    {
        PlayerSaveManager.AddSave("hungryState", new Save(this));
    }

    private void Load()
    {
        Save save = PlayerSaveManager.LoadSave<Save>("hungryState");
        if(save != null)
        {
            hungryLevel.hungry = save.HungryLevel;
            thirstyLevel.hungry = save.ThirstyLevel;
        }
    }

    /// <summary>
    /// A true argument hides both skins. False shows each skin whose meter is not None, matching
    /// the transitions, where only None hides the skin.
    /// </summary>
    private void HideSkin(bool enable)
    {
        if (enable)
        {
            if (hungryLevel.skin.gameObject.activeSelf)
            {
                hungryLevel.skin.gameObject.SetActive(false);
            }
            if (thirstyLevel.skin.gameObject.activeSelf)
            {
                thirstyLevel.skin.gameObject.SetActive(false);
            }
        }else
        {
            if (hungryLevel.State != ColorTransition.State.None)
            {
                hungryLevel.skin.gameObject.SetActive(true);
            }
            if (thirstyLevel.State != ColorTransition.State.None)
            {
                thirstyLevel.skin.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Старт игрового уровня
    /// </summary>
    private void Reset()
    {
        // Only reloads the saved values; the band is re-evaluated on the next Update while the
        // meter is below maxHungry.
        Load();
    }

    private void UpdateHungry(IconItem icon)
    {
        // Items that are not an EdibleItem are ignored. A FoodItem feeds the hunger meter, an
        // AquaItem feeds the thirst meter, and any other edible does nothing here.
        EdibleItem edible = icon.Item as EdibleItem;
        if (edible != null)
        {
            if (edible is FoodItem)
            {
                hungryLevel.Eat(edible.Calories);
            }
            else if (edible is AquaItem)
            {
                thirstyLevel.Eat(edible.Calories);
            }
        }
    }

    private void Update()
    {
        // The meters stay frozen while no TimeCounter instance exists.
        if(TimeCounter.Instance == null)
        {
            return;
        }
        hungryLevel.Update(TimeCounter.Instance.RealTimeDeltaTime);
        thirstyLevel.Update(TimeCounter.Instance.RealTimeDeltaTime);
    }

    IEnumerator FoodDamage()
    {
        // The delay is read once when the routine starts, so a new DamageData delay needs a
        // restart. Damage is dealt immediately, then again after every delay.
        WaitForSeconds delay = new WaitForSeconds(hungryLevel.DamageData.delay);
        while (true)
        {
            
            m_damageHandler.Damage(new DamageInfo(hungryLevel.DamageData.damage, null, DamageInfo.DamageType.Hungry));
            yield return delay;
        }
    }

    IEnumerator WaterDamage()
    {
        // Same loop as FoodDamage, but using the thirst meter's data and the Thirsty damage type.
        WaitForSeconds delay = new WaitForSeconds(thirstyLevel.DamageData.delay);
        while (true)
        {
            
            m_damageHandler.Damage(new DamageInfo(thirstyLevel.DamageData.damage, null, DamageInfo.DamageType.Thirsty));
            yield return delay;
        }
    }
}
