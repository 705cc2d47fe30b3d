/*
 * Action holder exposing one Action, which can be replaced by type or cleared.
 */
namespace GalteVel
{
    public interface ISingleActionHolder : IActionHolder
    {
        bool HasAction { get;}
        IAction Action { get; }

        IAction ReplaceAction(System.Type type);

        void Clear();
    }
}
