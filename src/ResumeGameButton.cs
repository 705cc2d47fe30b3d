using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ResumeGameButton : MonoBehaviour
{
	private void Awake()
	{
		var b = GetComponent<Button>();
		b.onClick.AddListener(EventManager.Instance.RestartGame);
	}
}
