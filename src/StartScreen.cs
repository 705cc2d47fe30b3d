using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartScreen : MonoBehaviour
{
    // Name of folder where save files are located.
    private const string saveFolder = "autosave";

    [SerializeField] private Button newGame = null;
    [SerializeField] private Button resumeGame = null;

    [SerializeField] private string loadSceneName = null;    

    private void Start()
    {
        // Check if LoadScene set in inspector or not
        if (string.IsNullOrEmpty(loadSceneName))
        {
            Debug.LogError("Set Next Scene Name at " + gameObject.name);
            return;
        }

        if (resumeGame != null)
        {
            resumeGame.onClick.AddListener(OnResumeGameClick);
        }

        if (newGame != null)
        {
            newGame.onClick.AddListener(OnNewGameClick);
        }
    }

    /// <summary>
    /// Method connected to onClick event and load LoadScene.
    /// </summary>
    public void OnResumeGameClick()
    {        
        LoadScene();
    }

    /// <summary>
    /// Method connected to onClick event.
    /// Remove all files in saveFolder and load LoadScene.
    /// </summary>
    public void OnNewGameClick()
    {
        string folder = Application.persistentDataPath + Path.AltDirectorySeparatorChar + saveFolder + Path.AltDirectorySeparatorChar;
        if (ClearDirectory(folder))
            LoadScene();
    }

    /// <summary>
    /// Remove all files in path directory.
    /// </summary>
    /// <param name="path">Path to directory.</param>
    /// <returns>False if the directory could not be removed.</returns>
    private bool ClearDirectory(string path)
    {
        try
        {
            // If directory exist.
            // Remove all files and subdirectories.
            if (Directory.Exists(path))
            {
                // Clear folder.
                Directory.Delete(path, true);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Load LoadScene.
    /// </summary>
    private void LoadScene()
    {
        SceneManager.LoadScene(loadSceneName);
    }
}
