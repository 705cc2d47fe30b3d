/*
 * Queues a change to an entry point's open flag, keyed by scene path plus tag, to be written on
 * the next game save after any collider enters this trigger.
 */
using UnityEngine;

public class GlobalMapEntryPointOpenStateChanger : MonoBehaviour
{
    [System.Serializable]
    public class Saver
    {
        [SerializeField]
        private SceneReference scene;

        [SerializeField]
        private string tag;

        [SerializeField]
        private bool newState = true;

        public void Unsubscribe()
        {
            EventManager.Instance.OnSaveGame -= Save;
        }

        public void Save()
        {
            PlayerSaveManager.AddSave(scene.ScenePath + tag, newState);
            EventManager.Instance.OnSaveGame -= Save;
        }
    }

    [SerializeField]
    private Saver info;

    void OnTriggerEnter (Collider other)
    {
        // Removing before adding keeps exactly one subscription when the trigger is entered
        // repeatedly.
        EventManager.Instance.OnSaveGame -= info.Save;
        EventManager.Instance.OnSaveGame += info.Save;

        EventManager.Instance.OnLevelReloadStart -= info.Unsubscribe;
        EventManager.Instance.OnLevelReloadStart += info.Unsubscribe;
    }
}
