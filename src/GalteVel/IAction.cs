// Marker of everything a node or layer runs: the base of the enter, update, exit and event handlers.
namespace GalteVel
{
	public interface IAction
	{
	}
}
