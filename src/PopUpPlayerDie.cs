/*
 * A death window: Open shows it, and the restart button asks EventManager to restart the game,
 * then hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpPlayerDie : BaseUIWindow
{
	[SerializeField] private Button restart = null;

	protected override void Awake()
	{
		base.Awake();
		restart.onClick.AddListener(Restart);
	}

	void Restart()
	{
		EventManager.Instance.RestartGame();
		SetActive(false);
	}

	void Resume()
	{
		EventManager.Instance.RestartGame();
		SetActive(false);
	}

	public void Open()
	{
		SetActive(true);
	}

}
