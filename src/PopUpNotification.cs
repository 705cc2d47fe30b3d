/*
 * Shows a notice window whenever EventManager raises OnMessage, filling its body from the
 * localized bundle; either button plays a click sound and hides it. The handler is attached in
 * OnEnable and removed in OnDisable, so it only listens while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpNotification : BaseUIWindow
{
	[SerializeField] private Button confirm = null;
	[SerializeField] private Button close = null;

	[SerializeField] private Text body = null;
	[SerializeField] private Localization.LocalizedStringBundle notEnoughMoneyString = null;

	private void OnEnable()
	{
		EventManager.Instance.OnMessage += SetText;
	}

	private void OnDisable()
	{
		EventManager.Instance.OnMessage -= SetText;
	}

	private void SetText(string msg)
	{
		body.text = notEnoughMoneyString;
		SetActive(true);
	}

    protected override void Awake()
    {
        base.Awake();
		confirm.onClick.AddListener(CloseClick);
		close.onClick.AddListener(CloseClick);
	}

	void CloseClick()
	{
		Singleton<AudioManager>.Instance.PlaySound("howManyPopUp_onOkClick");
		SetActive(false);
	}
}
