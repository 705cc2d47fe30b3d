/*
 * Contract for a group updated through one parameterless UpdateGroup call.
 */
namespace GalteVel
{
    public interface IUpdatableGroup
    {
        void UpdateGroup();
    }
}
