/*
 * Popup for one save slot: Show records the slot index and name and rewires the Save, Load and
 * Cancel buttons, replacing listeners from earlier calls. Saving writes through ApplicationManager
 * to the chosen slot. Loading reloads save data, then either resumes from the main menu or
 * restarts the running game and closes the open panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveDialogue : MonoBehaviour
{
    [SerializeField]
    private Button save;

    [SerializeField]
    private Button load;

    [SerializeField]
    private Button cancel;

    private string saveName;

    private int saveIndex;

    [SerializeField]
    private bool isMainMenu;

    public void Show(int index, string name)
    {
        gameObject.SetActive(true);
        saveName = name;
        saveIndex = index;
        // Slot 0, labeled as the autosave in SaveLoadWindow, cannot be saved to by hand.
        save.interactable = index != 0;
        save.onClick.RemoveAllListeners();
        save.onClick.AddListener(Save);
        // Load is enabled only when data exists under this slot's name.
        load.interactable = PlayerSaveManager.HasSave(saveName);
        load.onClick.RemoveAllListeners();
        load.onClick.AddListener(Load);
        cancel.onClick.RemoveAllListeners();
        cancel.onClick.AddListener(() => { gameObject.SetActive(false); });
    }

    private void Save()
    {
        ApplicationManager.CurrentSaveIndex = saveIndex;
        ApplicationManager.Instance.SaveGame();
        gameObject.SetActive(false);
    }

    private void Load()
    {
        ApplicationManager.CurrentSaveIndex = saveIndex;
        PlayerSaveManager.Reload();
        if(isMainMenu)
        {
            FindObjectOfType<MainMenuController>().OnResumeGameClick();
        }
        else
        {
            EventManager.Instance.RestartGame();
            gameObject.SetActive(false);

            var palmtop = GetComponentInParent<Palmtop>();
            if (palmtop != null)
                palmtop.Close();

            if (Inventory.Instance)
                Inventory.Instance.SetActive(false);
            if (Equpment.Instance)
                Equpment.Instance.SetActive(false);

            EventManager.Instance.FreezeInput(false);
        }
    }
}
