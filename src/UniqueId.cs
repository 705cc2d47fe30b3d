/*
 * Holds a serialized string key and an integer id that defaults to -1.
 */
using UnityEngine;

public class UniqueId : MonoBehaviour
{
    [SerializeField]
    private string key;
    [SerializeField]
    private int id = -1;
    public int Id => id;
    public string Key => key;
}
