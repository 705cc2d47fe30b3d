/*
 * Single stat row: Setup shows the icon only when the description has a sprite, then fills the
 * label and value and shows the row. Close hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemPropertiesLine : BaseUIWindow {

	[SerializeField] private Image skin;
	[SerializeField] private Text text, count;

	public void Setup(ItemProperties.LineDescription description, string count)
	{
		// The skin object is reactivated here in case an earlier Setup left it inactive.
		if(!skin.gameObject.activeSelf)
			skin.gameObject.SetActive(true);

		if (description.sprite != null)
		{
			if (!skin.enabled)
				skin.enabled = true;
			skin.sprite = description.sprite;
		}
		else
		{
			if (skin.enabled)
				skin.enabled = false;
		}
		
		this.text.text = description.text;
		this.count.text = count;

		SetActive(true);
	}

	public void Close()
	{
		SetActive(false);
	}
}
