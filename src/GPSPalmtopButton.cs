/*
 * Makes the attached button non-interactable when the current level is the global map level.
 */
using UnityEngine;
using UnityEngine.UI;

public class GPSPalmtopButton : MonoBehaviour
{
    void Start()
    {
        if(!GlobalMapController.IsGlobalMapLevel)
            return;

        GetComponent<Button>().interactable = false;
    }
}
