/*
 * Runs the options window, whose sliders set look, zoom and gyroscope sensitivity and
 * acceleration. Start binds each slider to a label updater, fills the labels from Player, and
 * hides the window if it starts visible. Opening copies Player values into the sliders. Closing
 * writes the slider values back to Player and to PlayerSaveManager. TryEnable and Disable wrap
 * opening and closing with input freezing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class OptionsWindow : BaseUIWindow {
	[SerializeField] UnityEvent onBecomeVisible;
	[SerializeField] UnityEvent onBecomeInvisible;
    [SerializeField]
    Slider sensivity;
    [SerializeField]
    Text sensivityValue;

    [SerializeField]
    Slider gyroscopeSensivity;
    [SerializeField]
    Text gyroscopeSensivityValue;

    [SerializeField]
    Slider zoomSensivity;
    [SerializeField]
    Text zoomSensivityValue;

	[SerializeField]
	Slider acceleration;
	[SerializeField]
	Text accelerationValue;

	public UnityEvent OnBecomeVisible {
		get { return onBecomeVisible; }
	}

	public UnityEvent OnBecomeInvisible {
		get { return onBecomeInvisible; }
	}

	/// <summary>
	/// Only fetches the CanvasGroup and does not call the base Awake.
	/// </summary>
	protected override void Awake() {
		view = GetComponent<CanvasGroup>();
	}

	void Start() {
		Slider.SliderEvent onSensivityChanged = new Slider.SliderEvent();
		onSensivityChanged.AddListener(UpdateSensivity);
		// Assigning a new SliderEvent replaces any listeners the slider already had, leaving only
		// the label updater.
		sensivity.onValueChanged = onSensivityChanged;

		Slider.SliderEvent onZoomSensivityChanged = new Slider.SliderEvent();
		onZoomSensivityChanged.AddListener(UpdateZoomSensivity);
		zoomSensivity.onValueChanged = onZoomSensivityChanged;

		Slider.SliderEvent onGyroscopeSensivityChanged = new Slider.SliderEvent();
		onGyroscopeSensivityChanged.AddListener(UpdateGyroscopeSensivity);
		gyroscopeSensivity.onValueChanged = onGyroscopeSensivityChanged;

		Slider.SliderEvent onAccelerationChanged = new Slider.SliderEvent();
		onAccelerationChanged.AddListener(UpdateAcceleration);
		acceleration.onValueChanged = onAccelerationChanged;

		UpdateAcceleration(Singleton<Player>.Instance.Acceleration);

        UpdateSensivity(Singleton<Player>.Instance.MouseLookSensivity);
        UpdateZoomSensivity(Singleton<Player>.Instance.ZoomSensivity);
		UpdateGyroscopeSensivity(Singleton<Player>.Instance.GyroscopeSensivity);

		// Hides through base.SetActive so the close-time save in the override is skipped, but
		// OnBecomeInvisible still fires.
		if(isActive) {
			OnBecomeInvisible.Invoke();
			base.SetActive(false);
		}
	}

	void UpdateGyroscopeSensivity(float value) {
		gyroscopeSensivityValue.text = value.ToString("0.0");
	}

	void UpdateAcceleration(float value) {
		accelerationValue.text = value.ToString("0.0");
	}

    /// <summary>
    /// Setting a slider value raises onValueChanged only when the value changes, so the labels are
    /// also refreshed directly.
    /// </summary>
    void UpdateStats()
    {
        sensivity.value = Singleton<Player>.Instance.MouseLookSensivity;
        zoomSensivity.value = Singleton<Player>.Instance.ZoomSensivity;
		gyroscopeSensivity.value = Singleton<Player>.Instance.GyroscopeSensivity;
        acceleration.value = Singleton<Player>.Instance.Acceleration;

		UpdateAcceleration(Singleton<Player>.Instance.Acceleration);
        UpdateSensivity(Singleton<Player>.Instance.MouseLookSensivity);
        UpdateZoomSensivity(Singleton<Player>.Instance.ZoomSensivity);
		UpdateGyroscopeSensivity(Singleton<Player>.Instance.GyroscopeSensivity);
    }

	public override void SetActive(bool enable) {
		if (enable) {
			UpdateStats();
		} else {
			// Closing commits the sliders to Player first and then persists them under fixed keys.
			Singleton<Player>.Instance.Acceleration = acceleration.value;
			Singleton<Player>.Instance.MouseLookSensivity = sensivity.value;
			Singleton<Player>.Instance.ZoomSensivity = zoomSensivity.value;
			Singleton<Player>.Instance.GyroscopeSensivity = gyroscopeSensivity.value;

			PlayerSaveManager.UpdateSettings("acceleration", acceleration.value);
			// Look sensitivity is stored as a Vector2 with equal axes, so a slider at 5 saves (5,
			// 5).
			PlayerSaveManager.UpdateSettings("sensivity", Vector2.one * sensivity.value);
			PlayerSaveManager.UpdateSettings("zoomsensivity", zoomSensivity.value);
			PlayerSaveManager.UpdateSettings("gyroscopesensivity", gyroscopeSensivity.value);
		}
		// The visibility events fire before the base class changes the view.
		if (enable)
			OnBecomeVisible.Invoke();
		else
			OnBecomeInvisible.Invoke();

		base.SetActive(enable);
	}

	/// <summary>
	/// Freezes input only when it actually opens the window.
	/// </summary>
	public void TryEnable() {
		if (!isActive) {
			EventManager.Instance.FreezeInput(true);
			SetActive(true);
		}
	}

	/// <summary>
	/// Unfreezes input even when the window was already hidden.
	/// </summary>
	public void Disable() {
		if (isActive) 
			SetActive(false);
		EventManager.Instance.FreezeInput(false);
	}

    void UpdateSensivity(float value)
    {
        // Shows whole numbers, so a value of 3.6 displays "4", while gyroscope and acceleration
        // show one decimal place.
        sensivityValue.text = Mathf.RoundToInt(value).ToString();
    }

    void UpdateZoomSensivity(float value)
    {
        zoomSensivityValue.text = Mathf.RoundToInt(value).ToString();
    }
}
