/*
 * Contract for a layer updated through one parameterless UpdateLayer call.
 */
namespace GalteVel
{
    public interface IUpdatableLayer
    {
        void UpdateLayer();
    }
}
