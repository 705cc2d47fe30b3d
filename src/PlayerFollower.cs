/*
 * After every frame's updates, moves this object to the player's first-person camera position, and
 * does nothing while the player or camera is missing.
 */
using UnityEngine;

public class PlayerFollower : MonoBehaviour
{
    private void LateUpdate()
    {
        var player = Singleton<Player>.Instance;
        if (player == null)
        {
            return;
        }

        var camera = player.FPCamera;
        if (camera == null)
        {
            return;
        }

        transform.position = camera.transform.position;
    }
}
