/*
 * Drives scene transitions through one static instance. LoadSaveLevel restores the location saved
 * under a fixed key or adopts the current scene, Load saves state and moves to a given Transfer,
 * and Reload reloads the last target. Each routine is a coroutine that sets LevelLoading, raises
 * OnLevelLoading with true before its work and false after, reports AsyncOperation progress
 * through OnUpdateLoadingProgress, rebuilds pickups for the scene and announces it through
 * EventManager. The defaultTransfer and loadedSceneName fields carry state between calls: Reload
 * needs an earlier LoadSaveLevel or Load, and Load removes pickups of the scene that the previous
 * call recorded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoadManager
{
    /// <summary>
    /// Receives AsyncOperation.progress from the scene-load loops on each pass while the load is
    /// not yet done.
    /// </summary>
    public delegate void UpdateProgress(float progress);

    /// <summary>
    /// Key under which SaveSpawnPoint stores the player's Transfer and from which LoadSaveLevel and
    /// Reload read it back.
    /// </summary>
    private const string saveName = "playerLocation";

    /// <summary>
    /// Last destination: set from the save or from the active scene by LoadSaveLevel, from the
    /// argument by Load, and read by Reload.
    /// </summary>
    private Transfer defaultTransfer;
    /// <summary>
    /// Updated only after a load finishes, so Load can still remove the pickups of the scene being
    /// left.
    /// </summary>
    private string loadedSceneName;
    private string loadedScenePath;

    #region Properties

    private static readonly SceneLoadManager instance = new SceneLoadManager();
    public static SceneLoadManager Instance {
        get {
            return instance;
        }
    }

    public string LoadedSceneName {
        get {
            return loadedSceneName;
        }
    }
    public string LoadedScenePath {
        get {
            return loadedScenePath;
        }
    }

    public bool LevelLoading { get; private set; }

    #endregion

    public Action<bool> OnLevelLoading;
    public UpdateProgress OnUpdateLoadingProgress;

    /// <summary>
    /// 보조 스폰지점 데이터 저장
    /// </summary>
    public void SaveSpawnPoint(Transfer point)
    {
        PlayerSaveManager.AddSave(saveName, point);
        PlayerSaveManager.WriteSave();
    }

    /// <summary>
    /// The class is not a MonoBehaviour, so Unity does not call this itself; it only yields
    /// LoadSaveLevel(false) and must be run as a coroutine by a caller.
    /// </summary>
    public IEnumerator Start()
    {
        yield return LoadSaveLevel(false);
    }

    public IEnumerator LoadSaveLevel(bool isReloading)
    {
        LevelLoading = true;
        if (OnLevelLoading != null)
        {
            OnLevelLoading(LevelLoading);
        }

        yield return new WaitForEndOfFrame();

        // 오디오 음소거
        AudioManager audioManager = AudioManager.Instance;
        audioManager.MuteSound(true);

        // Null when nothing was saved under the key, which selects the branch that keeps the
        // current scene.
        Transfer point = PlayerSaveManager.LoadSave<Transfer>(saveName);

        if (point != null)
        {
            defaultTransfer = point;

            // 페이드 인 시작
            if (OnLevelLoading != null)
            {
                OnLevelLoading.Invoke(true);
            }

            // 다음 프레임까지 기다리기 (페이드 인이 제대로 적용되기 위함)
            yield return null;

            // Pickup creation below needs the item database, so loading waits frame by frame until
            // it reports Ready.
            while (!ItemDatabase.Instance.Ready)
            {
                yield return null;
            }

            // 씬 로드
            AsyncOperation load = SceneManager.LoadSceneAsync(point.Scene.SceneName, LoadSceneMode.Single);
            while (!load.isDone)
            {
                if (OnUpdateLoadingProgress != null)
                {
                    OnUpdateLoadingProgress(load.progress);
                }

                yield return null;
            }

            yield return PickUpManager.Instance.CreatePickUpItems(point.Scene.SceneName);

            EventManager.Instance.SceneChanged(point);
            loadedSceneName = defaultTransfer.Scene.SceneName;
            loadedScenePath = defaultTransfer.Scene.ScenePath;

            // 페이드 아웃 시작
            if (OnLevelLoading != null)
            {
                OnLevelLoading.Invoke(false);
            }
        }
        else
        {
            // With no save, the active scene and the player's current position and rotation become
            // the default target, and no scene is loaded.
            defaultTransfer = new Transfer(new SceneReference(SceneManager.GetActiveScene().path), Player.Instance.transform.position, Player.Instance.transform.rotation);

            // 페이드 인 시작
            if (OnLevelLoading != null)
            {
                OnLevelLoading.Invoke(true);
            }

            // 다음 프레임까지 기다리기 (페이드 인이 제대로 적용되기 위함)
            yield return null;

            // 아이템 데이터베이스 준비 대기
            while (!ItemDatabase.Instance.Ready)
            {
                yield return null;
            }

            yield return PickUpManager.Instance.CreatePickUpItems(defaultTransfer.Scene.SceneName);

            loadedSceneName = defaultTransfer.Scene.SceneName;
            loadedScenePath = defaultTransfer.Scene.ScenePath;

            // 페이드 아웃 시작
            if (OnLevelLoading != null)
            {
                OnLevelLoading.Invoke(false);
            }
        }

        AudioManager.Instance.MuteSound(false);

        LevelLoading = false;

        // Only a reload request raises LevelReloadEnd; the call from Start passes false.
        if (isReloading)
        {
            EventManager.Instance.LevelReloadEnd();
        }
    }

    public IEnumerator Load(Transfer point)
    {
        LevelLoading = true;
        defaultTransfer = point;

        // 페이드 인 시작
        if (OnLevelLoading != null)
        {
            OnLevelLoading.Invoke(true);
        }

        // 일정 시간 대기 (페이드 인이 제대로 적용되기 위함)
        yield return new WaitForSeconds(Time.unscaledDeltaTime);

        ApplicationManager.CurrentSaveIndex = 0;
        yield return new ItemHolderSaveHandler().Save();

        // loadedSceneName still names the scene being left at this point.
        yield return PickUpManager.Instance.RemovePickUpItems(loadedSceneName);

        EventManager.Instance.SaveGame();

        // The player is lifted 9999 units above its current position before the old scene unloads.
        Player.Instance.FPController.SetPosition(Player.Instance.transform.position + Vector3.up * 9999);

        // 씬 로드
        AsyncOperation load = SceneManager.LoadSceneAsync(point.Scene.SceneName, LoadSceneMode.Single);
        while (!load.isDone)
        {
            if (OnUpdateLoadingProgress != null)
            {
                OnUpdateLoadingProgress(load.progress);
            }

            yield return new WaitForSeconds(Time.unscaledDeltaTime);
        }

        // 시스템 주요 로직 초기화 이후 페이드 아웃
        yield return new WaitForSecondsRealtime(0.2f);

        yield return PickUpManager.Instance.CreatePickUpItems(point.Scene.SceneName);

        EventManager.Instance.SceneChanged(point);
        loadedSceneName = point.Scene.SceneName;
        loadedScenePath = point.Scene.ScenePath;

        // 페이드 아웃 시작
        if (OnLevelLoading != null)
        {
            OnLevelLoading.Invoke(false);
        }

        // GameSaved is raised only after the fade-out, pairing with the SaveGame event raised
        // before the scene change.
        EventManager.Instance.GameSaved();

        LevelLoading = false;
    }

    public IEnumerator Reload()
    {
        LevelLoading = true;

        // 페이드 인 시작
        if (OnLevelLoading != null)
        {
            OnLevelLoading.Invoke(true);
        }

        // 씬 로드
        AsyncOperation load = SceneManager.LoadSceneAsync(defaultTransfer.Scene.SceneName, LoadSceneMode.Single);
        while (!load.isDone)
        {
            if (OnUpdateLoadingProgress != null)
            {
                OnUpdateLoadingProgress(load.progress);
            }

            yield return null;
        }

        // 다음 프레임까지 대기 (씬 초기화 완료 대기)
        yield return null;

        yield return PickUpManager.Instance.CreatePickUpItems(defaultTransfer.Scene.SceneName);

        EventManager.Instance.LevelReloadEnd();

        // 타이틀->게임 리로드 상황에서는 플레이어 위치 초기화 필요
        Transfer point = PlayerSaveManager.LoadSave<Transfer>(saveName);
        if (point != null)
        {
            EventManager.Instance.SceneChanged(point);
        }
        else
        {
            EventManager.Instance.SceneChanged(defaultTransfer);
        }

        // 페이드 아웃 시작
        if (OnLevelLoading != null)
        {
            OnLevelLoading.Invoke(false);
        }

        AudioManager.Instance.MuteSound(false);

        LevelLoading = false;
    }
}
