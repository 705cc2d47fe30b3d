/*
 * Handles main menu actions. Resume loads the configured level, New Game first resets the save
 * index and clears the autosave, player and item data, and Quit exits the application. Loading
 * runs as a single coroutine; while loadingCoroutine is set, further clicks are ignored, and it is
 * cleared once the load finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Mono.Data.Sqlite;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour
{
	private const string saveFolder = "autosave";
	private const string dataFolder = "Data";

	private Coroutine loadingCoroutine;
	[SerializeField] private UnityEngine.Events.UnityEvent onStartLoading;
	[SerializeField] private FloatEvent onLoading;
	[SerializeField] private string levelName = "TestLevel_GlobalMap";

	private IEnumerator LoadScene()
	{
		onStartLoading.Invoke();
		// This wait uses unscaled time, so it still ends when Time.timeScale is 0.
		yield return new WaitForSecondsRealtime(.5f);
		var operation = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Single);

		while(!operation.isDone)
		{
			// Reports the async operation's progress to listeners every frame until the load is
			// done.
			onLoading.Invoke(operation.progress);
			yield return null;
		}

		loadingCoroutine = null;
	}

	public void Quit()
	{
		Application.Quit();
	}

	public void OnResumeGameClick()
	{
		if(loadingCoroutine != null)
			return;

		loadingCoroutine = StartCoroutine(LoadScene());
	}

	public void OnNewGameClick()
	{
		if(loadingCoroutine != null)
			return;

		ApplicationManager.CurrentSaveIndex = 0;

		PlayerSaveManager.ClearAutosave();
		PlayerSaveManager.ClearData();
		ItemDatabase.ClearAutosave();
		loadingCoroutine = StartCoroutine(LoadScene());
	}

	private void ClearDirectory(string path)
	{
		if(Directory.Exists(path))
			Directory.Delete(path, true);
	}
}
