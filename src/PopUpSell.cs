/*
 * A confirmation window for a forced sale, opened by EventManager's OnTryForceSell while this
 * component is enabled. Enable keeps the caller's callback and shows the amount. Confirm runs that
 * callback, while discard or close drop it, and every exit also hides the separate background.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopUpSell : BaseUIWindow
{
	[SerializeField] private Button confirm = null;
	[SerializeField] private Button discard = null;
	[SerializeField] private Button close = null;

	[SerializeField] private Text body = null;
	[SerializeField] private RectTransform background = null;

	[SerializeField] private Localization.LocalizedStringBundle sellText = null;

	private Action m_callback;

	private void OnEnable()
	{
		EventManager.Instance.OnTryForceSell += Enable;
	}

	private void OnDisable()
	{
		EventManager.Instance.OnTryForceSell -= Enable;
	}

	void Enable(Action callback, float money)
	{
		m_callback = callback;

		// The localized text serves as the format pattern, and money is its first argument.
		body.text = string.Format(sellText, money);

		background.gameObject.SetActive(true);
		SetActive(true);
	}

	protected override void Awake()
    {
        base.Awake();
		confirm.onClick.AddListener(OnConfirmClick);
		discard.onClick.AddListener(OnCloseClick);
		close.onClick.AddListener(OnCloseClick);
	}

	private void OnConfirmClick()
	{
		if(m_callback != null){
			m_callback();
		}
		background.gameObject.SetActive(false);
		SetActive(false);
	}

	private void OnCloseClick()
	{
		if(m_callback != null){
			m_callback = null;
		}
		background.gameObject.SetActive(false);
		SetActive(false);
	}

	/// <summary>
	/// Hides the window and its background but keeps any stored callback.
	/// </summary>
	public void Close(){
		background.gameObject.SetActive(false);
		SetActive(false);
	}
}
