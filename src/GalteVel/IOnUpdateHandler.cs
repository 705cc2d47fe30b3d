/*
 * Action contract called through a single parameterless Update method.
 */
namespace GalteVel
{
    public interface IOnUpdateHandler : IAction 
    {
        void Update();
    }
}
