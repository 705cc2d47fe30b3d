/*
 * UI text that shows a reading from the zone detectors of a worn special item. SpecialItemCanvas
 * calls OnItemCreated, which subscribes to every ZoneDetector of the listened damage type in the
 * item. Their level changes set a target value. A coroutine started in OnEnable eases the shown
 * number toward that target every frame and adds a random jitter.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DetectorText : MonoBehaviour, IOnSpecialItemCreateHandler
{
    private ZoneDetector currentDetector;
    private float currentValue;
    private float currentRandom;
    private float displayValue;
    private Text text;

    /// <summary>
    /// Chance, checked each frame, of keeping the current jitter; at 0.8 a new jitter is drawn on
    /// roughly one frame in five.
    /// </summary>
    [Range(0f, 1f)]
    [SerializeField]
    private float randomnessChance = 0.8f;
    /// <summary>
    /// Full width of the jitter range; a value of 5 gives offsets between -2.5 and 2.5.
    /// </summary>
    [SerializeField]
    private float fluctuation = 5f;
    [SerializeField]
    private float valueChangeSpeed = 10f;
    [SerializeField]
    private DamageInfo.DamageType listeningType = DamageInfo.DamageType.Radiation;

    public Text Text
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

    private void OnEnable()
    {
        // Resets the target to zero, so a re-enabled readout eases down from its last shown value
        // until a detector reports again.
        currentValue = 0f;
        StartCoroutine(UpdateText());
    }

    private void OnDestroy()
    {
        if (currentDetector == null)
        {
            return;
        }

        currentDetector.OnLevelChanged.RemoveListener(OnValueChanged);
    }

    public void OnItemCreated(SpecialItemHolder holder)
    {
        GameObject item = holder.CurrentItem;

        ZoneDetector[] detectors = item.GetComponentsInChildren<ZoneDetector>();

        for (int i = 0; i < detectors.Length; ++i)
        {
            // Detectors of other damage types in the same item are ignored.
            if (detectors[i].SearchingType != listeningType)
            {
                continue;
            }

            detectors[i].OnLevelChanged.AddListener(OnValueChanged);
        }
    }

    private void OnValueChanged(float newValue)
    {
        currentValue = newValue;
    }

    private IEnumerator UpdateText()
    {
        while (true)
        {
            // Mathf.Lerp clamps its factor at 1, so when valueChangeSpeed times deltaTime reaches
            // 1 the value jumps straight to the target.
            displayValue = Mathf.Lerp(displayValue, currentValue, valueChangeSpeed * Time.deltaTime);

            if (Random.Range(0f, 1f) > randomnessChance)
            {
                currentRandom = Random.Range(-fluctuation * 0.5f, fluctuation * 0.5f);
            }

            // The jitter is added every frame, not only when it is redrawn, and the next Lerp
            // pulls the value back, so the number wobbles around the target. It is then clamped at
            // 0.
            displayValue += currentRandom;

            if (displayValue < 0f)
            {
                displayValue = 0f;
            }

            Text.text = displayValue.ToString("0.0");

            yield return null;
        }
    }
}
