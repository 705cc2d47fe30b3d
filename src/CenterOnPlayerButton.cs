/*
 * Opens the MapCamera's player-centering view when the attached UI button is clicked, listening
 * only while this component is enabled.
 */
using UnityEngine;

public class CenterOnPlayerButton : MonoBehaviour
{
    void OnEnable()
    {
        GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnClick);
    }

    void OnDisable()
    {
        GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(OnClick);
    }

    private void OnClick()
    {
        FindObjectOfType<MapCamera>().CenterOnPlayer();
    }
}
