/*
 * Action contract whose OnExit method receives a Transition argument.
 */
namespace GalteVel
{
    public interface IOnExitHandler : IAction
    {
        void OnExit(Transition transition);
    }
}
