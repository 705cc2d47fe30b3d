/*
 * Adds click handlers to, or removes all listeners from, the Button on the same object, which is
 * looked up anew on every call.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class StartTradingButton : MonoBehaviour
{
	public void AddListener(UnityAction onClick)
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener(onClick);
    }

    public void Clear()
    {
        var button = GetComponent<Button>();
        button.onClick.RemoveAllListeners();
    }
}
