/*
 * Gives an object a save key made of the active scene path and a number assigned by the scene's
 * KeyHolder, registering on Start and unregistering on destroy. It also runs in edit mode, so
 * numbers are assigned while editing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class SaveKey : MonoBehaviour
{
    private static KeyHolder keyHolder = null;

    private static KeyHolder KeyHolder
    {
        get
        {
            if(keyHolder == null)
            {
                keyHolder = FindObjectOfType<KeyHolder>();
            }
            return keyHolder;
        }
    }

    public string Key
    {
        get
        {
            return string.Format("Scene {0} item {1}", SceneManager.GetActiveScene().path, KeyHolder.GetKey(this));
        }
    }

    private void Start()
    {
        KeyHolder.Register(this);
    }

    private void OnDestroy()
    {
        var keyHolder = KeyHolder;
        if(keyHolder != null)
            KeyHolder.Unregister(this);
    }
}
