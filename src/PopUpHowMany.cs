/*
 * Runs a pop-up that asks how many of an item to act on using a slider. Open stores the response
 * callback, item and click callback, then resets the slider to 0 within the given maximum. Confirm
 * calls the response only for a positive count. Both confirm and close reset the count and hide
 * the pop-up with its background.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpHowMany : BaseUIWindow {
	public delegate void Response(IconItem item, int count);

	[SerializeField] Slider m_slider;
	[SerializeField] Text countLabel;
	[SerializeField] Button confirmButton;
	[SerializeField] Button selectAllButton;
	[SerializeField] Button closeButton;
	[SerializeField] RectTransform background;

	IconItem curItem;
	int dropCount;
	Response action;
	System.Action OnAnyButtonClick;

	protected override void Awake() {
		base.Awake();

		m_slider.onValueChanged.AddListener(UpdateTextCount);
		confirmButton.onClick.AddListener(OnConfirmClick);
		selectAllButton.onClick.AddListener(OnTakeAllClick);
		closeButton.onClick.AddListener(OnCloseClick);
		background.gameObject.SetActive(false);
	}

	void UpdateTextCount(float value) {
		// A slider value of 2.6 becomes a count of 3.
		dropCount = Mathf.RoundToInt(value);
		countLabel.text = dropCount.ToString();
	}

	void OnConfirmClick() {
		if (OnAnyButtonClick != null)
			OnAnyButtonClick();
		// With a count of 0, no response is sent, though the confirm sound still plays.
		if (dropCount > 0 && action != null)
			action(curItem, dropCount);
		m_slider.value = 0;
		dropCount = 0;

		Singleton<AudioManager>.Instance.PlaySound("howManyPopUp_onOkClick");
		SetActive(false);
		background.gameObject.SetActive(false);
	}

	void OnTakeAllClick() {
		// Setting the value raises onValueChanged, which updates dropCount and the label.
		m_slider.value = m_slider.maxValue;
	}

	void OnCloseClick() {
		SetActive(false);
		m_slider.value = 0;
		dropCount = 0;
		// Clearing the response means a later confirm cannot reuse it until Open sets a new one.
		action = null;
		background.gameObject.SetActive(false);
		if (OnAnyButtonClick != null)
			OnAnyButtonClick();
	}

	public void Open(PopUpHowMany.Response action, IconItem item, int maxValue, System.Action clickCallback = null) {
		this.action = action;
		OnAnyButtonClick = clickCallback;
		m_slider.maxValue = maxValue;
		m_slider.value = 0;
		curItem = item;
		background.gameObject.SetActive(true);
		SetActive(true);
	}

	public void Close() {
		OnCloseClick();
	}
}
