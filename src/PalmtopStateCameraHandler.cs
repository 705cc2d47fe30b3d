using UnityEngine;

/// <summary>
/// Switches the camera's culling mask to onPalmtopLayers while the palmtop is open, and back to the
/// mask captured on enable when it closes.
/// </summary>
public class PalmtopStateCameraHandler : MonoBehaviour
{
    [SerializeField] private LayerMask onPalmtopLayers;

    private LayerMask normalLayerMask;

    void OnEnable()
    {
        normalLayerMask = GetComponent<Camera>().cullingMask;
        EventManager.Instance.OnPalmtopStateChanged += ChangeLayers;
    }

    void OnDisable()
    {
        EventManager.Instance.OnPalmtopStateChanged -= ChangeLayers;
    }

    private void ChangeLayers(bool toPalmtop)
    {
        GetComponent<Camera>().cullingMask = toPalmtop ? onPalmtopLayers : normalLayerMask;
    }
}
