/*
 * Shows one popup action slot that starts blank and is filled from a description and a callback.
 * Start caches its parts and hides the icon, SetupButton applies the active sprite, label, icon
 * and a single click handler, and ResetButton restores the start sprite and hides label and icon.
 */
using Localization;
using UnityEngine;
using UnityEngine.UI;
using System;

public class ActionButton : MonoBehaviour
{
	Image background;
	Button button;
	Text text;
	Image icon;

	public Sprite start, active;

	void Start () 
	{
		background = GetComponent<Image> ();
		button = GetComponent<Button> ();
		text = GetComponentInChildren<Text> ();
		// Index 1 skips this object's own Image, which GetComponentsInChildren returns first;
		// inactive children are searched too.
		icon = GetComponentsInChildren<Image> (true) [1];
		if (icon.enabled)
			icon.enabled = false;
	}
	
	public void SetupButton (ActionPopUp.ButtonDescription description, Action action)
	{
		background.sprite = active;

		text.enabled = true;
		text.text = description.name;

		icon.enabled = true;
		icon.sprite = description.icon;
		RectTransform iconRect = (RectTransform)icon.transform;
		description.rectData.SetupRectTransform (ref iconRect);
		// Clearing first keeps a reused slot from also firing its previous action.
		button.onClick.RemoveAllListeners ();
		button.onClick.AddListener (() => {
			action.Invoke ();
		});
	}

	public void ResetButton ()
	{
		button.onClick.RemoveAllListeners ();
		background.sprite = start;
		if (icon.enabled)
			icon.enabled = false;
		if (text.enabled)
			text.enabled = false;
	}
}
