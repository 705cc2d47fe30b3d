/*
 * Keeps a map marker 40 units above its parent, facing a fixed direction, and turns its arrow to
 * follow the yaw of the player's first-person camera, offset by angleShift.
 */
using UnityEngine;

public class PlayerMarker : MonoBehaviour
{
    [SerializeField]
    private RectTransform arrow;

    [SerializeField]
    private float angleShift = 90f;

    private float height = 40;

    private void LateUpdate()
    {
        transform.position = transform.parent.position + Vector3.up * height;
        transform.LookAt(transform.position + Vector3.forward);
        arrow.LookAt(arrow.transform.position + Vector3.up);
        arrow.rotation = Quaternion.AngleAxis(Player.Instance.FPCamera.transform.eulerAngles.y + angleShift, Vector3.up) * arrow.rotation;
    }
}
