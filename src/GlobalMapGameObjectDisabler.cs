/*
 * Deactivates its own game object while a global map is active and reactivates it on exit.
 * Subscribing in Awake and OnDestroy rather than OnEnable and OnDisable keeps the handlers
 * attached while the object is inactive.
 */
using UnityEngine;

public class GlobalMapGameObjectDisabler : MonoBehaviour 
{
    // Use this for initialization
    void Awake ()
    {
        EventManager.Instance.OnEnterToGlobalMap += OnEnterToGlobalMap;
        EventManager.Instance.OnExitFromGlobalMap += OnExitFromGlobalMap;
        SetState(!GlobalMapController.IsGlobalMapLevel);
    }
		
    private void OnDestroy()
    {
        if(EventManager.Instance == null)
            return;
        
        EventManager.Instance.OnEnterToGlobalMap -= OnEnterToGlobalMap;
        EventManager.Instance.OnExitFromGlobalMap -= OnExitFromGlobalMap;
    }

    private void SetState(bool state)
    {
        gameObject.SetActive(state);
    }

    private void OnEnterToGlobalMap()
    {
        SetState(false);
    }

    private void OnExitFromGlobalMap()
    {
        SetState(true);
    }
}
