/*
 * Contract for nodes moved by a 2D offset or set to a position.
 */
using UnityEngine;

namespace GalteVel
{
    public interface IMovableNode
    {
        void MoveNode(Vector2 shift);
        void SetPosition(Vector2 inPosition);
    }
}
