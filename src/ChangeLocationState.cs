/*
 * Quest action that records a global map location's on/off state without writing it at once.
 * Entering the state registers a one-shot saver on EventManager, which writes the state under
 * GlobalMapLocation.Key plus the location ID at the next save. If a level reload starts first, the
 * saver unsubscribes and the change is dropped.
 */
using UnityEngine;
using GalteVel;

[MenuLocation("Global map/Change location state")]
public class ChangeLocationState : Action, IOnEnterHandler
{
    [SerializeField]
    private string locationID;
    [SerializeField]
    private bool state = true;

    /// <summary>
    /// Holds its own copies of the ID and state for the pending write.
    /// </summary>
    private class LocationStateSaver
    {
        public string id;
        public bool state;

        public void Unsubscribe()
        {
            EventManager.Instance.OnSaveGame -= Save;
            EventManager.Instance.OnLevelReloadStart -= Unsubscribe;
        }

        /// <summary>
        /// Unsubscribes right after writing, so each saver writes at most once.
        /// </summary>
        public void Save()
        {
            PlayerSaveManager.AddSave(GlobalMapLocation.Key + id, state);
            Unsubscribe();
        }
    }

    public void OnEnter(Transition transition)
    {
        // Each entry creates its own saver, so entering twice before a save registers two writers
        // for the same key.
        LocationStateSaver saver = new LocationStateSaver();

        saver.id = locationID;
        saver.state = state;

        EventManager.Instance.OnSaveGame += saver.Save;
        EventManager.Instance.OnLevelReloadStart += saver.Unsubscribe;
    }

}
