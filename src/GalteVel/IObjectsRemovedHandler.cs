/*
 * Callback contract invoked through OnObjectsCollected, taking no arguments at all.
 */
namespace GalteVel
{
    public interface IObjectsRemovedHandler
    {
        void OnObjectsCollected();
    }
}
