/*
 * Turns a serialized list of components off while a global map is active and back on when it is
 * left. The handlers are subscribed in Awake and the starting state is applied at once, so
 * components are already correct if the map was entered before this object existed.
 */
using System.Collections.Generic;

using UnityEngine;

public class GlobalMapBehaviourDisabler : MonoBehaviour 
{
    [SerializeField]
    private List<Behaviour> behaviours;

    void Awake ()
    {
        EventManager.Instance.OnEnterToGlobalMap += OnEnterToGlobalMap;
        EventManager.Instance.OnExitFromGlobalMap += OnExitFromGlobalMap;

        if(GlobalMapController.IsGlobalMapLevel)
            OnEnterToGlobalMap();
        else
            OnExitFromGlobalMap();
    }

    private void OnDestroy()
    {
        // Unsubscribing is skipped when the event manager is already gone, for example during
        // teardown.
        if(EventManager.Instance == null)
            return;

        EventManager.Instance.OnEnterToGlobalMap -= OnEnterToGlobalMap;
        EventManager.Instance.OnExitFromGlobalMap -= OnExitFromGlobalMap;
    }

    private void OnEnterToGlobalMap()
    {
        for(int i = 0; i < behaviours.Count; i++)
        {
            // Entries that are unassigned or destroyed compare equal to null and are skipped.
            if(behaviours[i] == null)
                continue;
            behaviours[i].enabled = false;
        }
    }
    private void OnExitFromGlobalMap()
    {
        for(int i = 0; i < behaviours.Count; ++ i)
        {
            if(behaviours[i] == null)
                continue;

            behaviours[i].enabled = true;
        }
    }
}
