// Keeps whether the weapon it sits on is aimed (zoomed) or held at the hip.
using UnityEngine;

public class ProceduralAimHandler : MonoBehaviour
{
    private bool aimState;

    public void SetAimState(bool state)
    {
        aimState = state;
    }
}
