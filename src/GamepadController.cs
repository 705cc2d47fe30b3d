/*
 * Reads the look and move axes from the legacy Input Manager afresh on each property access, as
 * x/y vectors.
 */
using UnityEngine;

public class GamepadController : MonoBehaviour
{

    public Vector2 LookInput
    {
        get
        {
            return new Vector2(Input.GetAxis("Look Horizontal"), Input.GetAxis("Look Vertical"));
        }
    }

    public Vector2 MoveInput
    { get { return new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")); } }
}
