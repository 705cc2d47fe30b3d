/*
 * Asset holding the highest ID handed out; IDMapper loads it from Resources/Mapping and raises it.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Mapping/ID info")]
public class IDInfo : ScriptableObject
{
    [SerializeField]
    private int maxKey;

    public int MaxKey
    {
        get
        {
            return maxKey;
        }

        set
        {
            maxKey = value;
        }
    }
}
