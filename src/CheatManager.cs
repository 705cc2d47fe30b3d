// Takes a typed cheat line, splits it into words and hands them to the OnCheatEntered listeners with a reply callback (logged and shown in the optional text).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CheatManager : MonoBehaviour
{
    [Serializable]
    public class CheatEvent : UnityEvent<string[], Action<string>> { }

    [SerializeField]
    private CheatEvent onCheatEntered;
    [SerializeField]
    private Text resultText;

    public CheatEvent OnCheatEntered
    {
        get { return onCheatEntered; }
    }

    public void EnterCheat(string line)
    {
        if (string.IsNullOrEmpty(line))
            return;

        string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

        if (words.Length == 0)
            return;

        onCheatEntered.Invoke(words, OnResult);
    }

    private void OnResult(string result)
    {
        Debug.Log(result);

        if (resultText != null)
            resultText.text = result;
    }
}
