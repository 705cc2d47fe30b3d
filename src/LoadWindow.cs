/*
 * Labels each child button with the save name for its position, in the order
 * GetComponentsInChildren returns the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadWindow : MonoBehaviour
{
    void Start()
	{
        var buttons = GetComponentsInChildren<Button>();
        for(int i = 0; i < buttons.Length; i++)
        {
            var button = buttons[i];
            int index = i;
            button.GetComponentInChildren<Text>().text = ApplicationManager.GetSaveName(index);
            button.onClick.AddListener(delegate { });
        }
	}
}
