/*
 * Marks a level as a global map just by being present, and raises the enter and exit events for
 * the global map.
 */
using UnityEngine;

public class GlobalMapController : MonoBehaviour 
{
    private static GlobalMapController controller;

    public static GlobalMapController Controller
    {
        get
        {
            // FindObjectOfType returns only active objects, so IsGlobalMapLevel is false when no
            // enabled controller is loaded.
            if(controller == null)
                controller = FindObjectOfType<GlobalMapController>();

            return controller;
        }
    }
    public static bool IsGlobalMapLevel{get{return Controller != null;}}

    void OnEnable () 
    {
        EventManager.Instance.SendEnterToGlobalMap();

        EventManager.Instance.OnExitFromGlobalMap += OnExit;
    }

    private bool onExitWasSent;
    private void OnExit()
    {
        onExitWasSent = true;
    }

    void OnDisable () 
    {
        EventManager.Instance.OnExitFromGlobalMap -= OnExit;

        // The exit event is raised here only if it was not already received, so listeners get one
        // exit per stay.
        if(EventManager.Instance != null && !onExitWasSent)
            EventManager.Instance.SendExitFromGlobalMap();
    }
}
