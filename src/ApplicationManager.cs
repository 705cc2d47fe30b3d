/*
 * Keeps one persistent manager alive across scene loads. It sets up UI input, names save slots,
 * and starts save and scene-load coroutines through SceneLoadManager. Saving and scene changes
 * each reuse one CoroutineController, so a request made while the previous one is still running is
 * dropped rather than queued. While this component is enabled, scene changes also record a spawn
 * point.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ApplicationManager : Singleton<ApplicationManager>
{

    CoroutineController sceneLoadController = null;
    CoroutineController saveGameController = null;

    /// <summary>
    /// This is static so the chosen slot survives scene loads. It starts at 1, so SaveName is
    /// "save_1" by default.
    /// </summary>
    static int currentSaveIndex = 1;
    public  static string GetSaveName(int saveIndex)
	{
        // Indices below 1 map to SaveInfo.DefaultName. Any other index gives "save_" plus the
        // number, so 3 gives "save_3".
        if(saveIndex <1)
		{
            return SaveInfo.DefaultName;
		}
		return $"save_{saveIndex}";	
	}
    public static int CurrentSaveIndex { get => currentSaveIndex; set => currentSaveIndex = value; }
    public static string SaveName
	{
		get
		{
            return GetSaveName(currentSaveIndex);
		}
	}
   

    void Awake()
    {
        // Navigation events are turned off on the scene's existing EventSystem, or on a new one
        // created as a child that then persists with this object.
        var eventSystem = FindObjectOfType<EventSystem>();
        if (eventSystem != null)
        {
            if (eventSystem.sendNavigationEvents)
            {
                eventSystem.sendNavigationEvents = false;
            }
        }
        else
        {
            var go = new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
            go.transform.SetParent(transform);
            go.GetComponent<EventSystem>().sendNavigationEvents = false;
        }

        DontDestroyOnLoad(this.gameObject);
    }


    private void OnEnable()
    {
        EventManager.Instance.OnSceneChanged += SceneLoadManager.Instance.SaveSpawnPoint;
    }
    private void OnDisable()
    {
        EventManager.Instance.OnSceneChanged -= SceneLoadManager.Instance.SaveSpawnPoint;

    }

    void Start()
    {
        // The loader's startup coroutine runs on this object, which survives scene loads.
        StartCoroutine(SceneLoadManager.Instance.Start());
    }

    public void ApplicationQuit()
    {
        Application.Quit();
    }

    public void SaveGame()
    {
        if (saveGameController != null)
        {
            // If a save is in progress, this call does nothing. Otherwise the idle controller gets
            // a fresh iterator and restarts.
            if (saveGameController.Status != CoroutineController.STATUS.Running)
            {
                saveGameController.Setup(CreateGameSave());
                saveGameController.Start();
            }
        }
        else
        {
            saveGameController = this.CreateCoroutineController(CreateGameSave());
            saveGameController.Start();
        }
    }

	IEnumerator CreateGameSave()
	{
		// The steps run in order, and each yield waits for the step before it: item holders, the
		// loaded scene's pick-ups, then the player's current pose as the spawn point. Only then
		// are SaveGame and GameSaved raised.
		yield return new ItemHolderSaveHandler().Save();
        yield return PickUpManager.Instance.SavePickUpItems(SceneLoadManager.Instance.LoadedSceneName);
        SceneLoadManager.Instance.SaveSpawnPoint(new Transfer(new SceneReference(SceneLoadManager.Instance.LoadedScenePath), Singleton<Player>.Instance.transform.position, Singleton<Player>.Instance.transform.rotation));
        EventManager.Instance.SaveGame();
        EventManager.Instance.GameSaved();
    }

    public void LoadSaveLevel()
    {
        // LoadSaveLevel, ReloadLevel and ChangeLevel share sceneLoadController, so only one scene
        // operation runs at a time.
        if (sceneLoadController != null)
        {
            if (sceneLoadController.Status != CoroutineController.STATUS.Running)
            {
                sceneLoadController.Setup(SceneLoadManager.Instance.LoadSaveLevel(true));
                sceneLoadController.Start();
            }
        }
        else
        {
            sceneLoadController = this.CreateCoroutineController(SceneLoadManager.Instance.LoadSaveLevel(true));
            sceneLoadController.Start();
        }
    }  
    
    public void ReloadLevel()
    {
        if (sceneLoadController != null)
        {
            if (sceneLoadController.Status != CoroutineController.STATUS.Running)
            {
                sceneLoadController.Setup(SceneLoadManager.Instance.Reload());
                sceneLoadController.Start();
            }
        }
        else
        {
            sceneLoadController = this.CreateCoroutineController(SceneLoadManager.Instance.Reload());
            sceneLoadController.Start();
        }
    }

    public void ChangeLevel(Transfer point)
    {
        if (sceneLoadController != null)
        {
            if (sceneLoadController.Status != CoroutineController.STATUS.Running)
            {
                sceneLoadController.Setup(SceneLoadManager.Instance.Load(point));
                sceneLoadController.Start();
            }
        }
        else
        {
            sceneLoadController = this.CreateCoroutineController(SceneLoadManager.Instance.Load(point));

            sceneLoadController.Start();
        }
    }




}
