/*
 * Serializable pairing of a state name with a UnityEvent set up in the Inspector, exposed
 * read-only through two properties.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

[Serializable]
public class StateSaverLoadingEvent
{
    [SerializeField]
    private string stateName;

    [SerializeField]
    private UnityEvent onStateLoaded;

    public string StateName
    {
        get
        {
            return stateName;
        }
    }

    public UnityEvent OnStateLoaded
    {
        get
        {
            return onStateLoaded;
        }
    }
}
