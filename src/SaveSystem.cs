/*
 * PositionSaver writes its object's position and rotation as JSON under "<SaveKey.Key> world
 * position" whenever EventManager raises OnSaveGame. It restores them once at start, after the
 * item database reports ready. TransformData is the serialized shape of that record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TransformData
{
    public Vector3 position;

    public Quaternion rotation;
}

[RequireComponent(typeof(SaveKey))]
public class PositionSaver : MonoBehaviour
{
    private SaveKey id;

    public SaveKey Id
    {
        get
        {
            if(id == null)
            {
                id = GetComponent<SaveKey>();
            }

            return id;
        }
    }

    /// <summary>
    /// Checks once per frame, at end of frame, until ItemDatabase is ready.
    /// </summary>
    protected IEnumerator WaitForDatabaseIsReady()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        while (!ItemDatabase.Instance.Ready)
        {
            yield return wait;
        }
    }

    private IEnumerator Start()
    {
        // Subscribes before waiting, so a save raised during the wait still records the current
        // transform.
        EventManager.Instance.OnSaveGame += Save;

        yield return StartCoroutine(WaitForDatabaseIsReady());

        Load();
    }

    protected void OnDestroy()
    {
        EventManager.Instance.OnSaveGame -= Save;
    }

    public void Save()
    {
        if (Id == null)
            return;

        PlayerSaveManager.AddSave(Id.Key + " world position", JsonUtility.ToJson(
            new TransformData()
            {
                position = transform.position,
                rotation = transform.rotation,
            }));
    }

    private void Load()
    {
        if (Id == null)
            return;

        var key = Id.Key + " world position";
        // Nothing is applied when no record exists, so the scene's own placement stays.
        if(PlayerSaveManager.HasKey(key))
        {
            var json = PlayerSaveManager.LoadSave<string>(key);
            var data = JsonUtility.FromJson<TransformData>(json);
            transform.position = data.position;
            transform.rotation = data.rotation;
        }
    }
}
