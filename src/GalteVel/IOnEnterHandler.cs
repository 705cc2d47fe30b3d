/*
 * Action contract whose OnEnter method receives a Transition argument.
 */
namespace GalteVel
{
    public interface IOnEnterHandler : IAction
    {
		void OnEnter(Transition transition);
	}
}
