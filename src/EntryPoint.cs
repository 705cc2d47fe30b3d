/*
 * Marks a spawn spot identified by a string tag and draws a half-transparent yellow cube, 4 units
 * on each side, at that spot in the editor scene view.
 */
using UnityEngine;

/// <summary>
/// Point were player will be spawned
/// </summary>
public class EntryPoint : MonoBehaviour
{
    /// <summary>
    /// Tag of the entry point which is used as an ID
    /// </summary>
    [SerializeField]
    private string tag;

    /// <summary>
    /// Getter for the Tag. 
    /// </summary>
    public string Tag
    {
        get
        {
            return tag;
        }
    }

    void OnDrawGizmos()
    {
        Color color = Color.yellow;
        color.a = 0.5f;
        Gizmos.color = color;

        Gizmos.DrawCube(transform.position, Vector3.one * 4);
    }
}
