/*
 * On click, spawns the palmtop prefab at the world origin, logging errors when the button or the
 * prefab is missing.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// RequireComponent adds a Button when this component is added, so the null check in Start normally
/// passes.
/// </summary>
[RequireComponent(typeof(Button))]
public class PaltopButton : MonoBehaviour
{
    [SerializeField] private GameObject palmtopPrefab;

    // Use this for initialization
    void Start()
    {
        var button = GetComponent<Button>();
        if(button == null)
        {
            Debug.LogError("No button is assigned to object with PalmtopButton");
            return;
        }

        button.onClick.AddListener(ShowPalmtop);
    }

    private void ShowPalmtop()
    {
        if(palmtopPrefab == null)
        {
            Debug.LogError("Palmtop prefab is null. Please assign it");
            return;
        }

        Instantiate(palmtopPrefab, Vector3.zero, Quaternion.identity);
    }
}
