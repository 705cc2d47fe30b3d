/*
 * Asset pairing a text key with a numeric ID; IDMapper creates these and scans those under
 * Resources/Mapping to check uniqueness.
 */
using UnityEngine;

public class IDKeyPair : ScriptableObject
{
    [SerializeField]
    private string key;

    [SerializeField]
    private int id;

    public string Key
    {
        get
        {
            return key;
        }

        set
        {
            key = value;
        }
    }

    public int Id
    {
        get
        {
            return id;
        }

        set
        {
            id = value;
        }
    }
}
