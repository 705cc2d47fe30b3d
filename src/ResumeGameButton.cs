/*
 * Hooks its required Button up to EventManager.RestartGame when the component wakes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ResumeGameButton : MonoBehaviour
{
	private void Awake()
	{
		var button = GetComponent<Button>();
		button.onClick.AddListener(EventManager.Instance.RestartGame);
	}
}
