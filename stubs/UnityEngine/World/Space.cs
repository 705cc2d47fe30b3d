// Stand-in for Unity's Space enum: the coordinate space that Transform moves and rotates in.
namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }
}
