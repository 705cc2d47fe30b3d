/*
 * Action contract receiving a named event with optional data, defaulting to null.
 */
namespace GalteVel
{
    public interface IOnEventHandler : IAction
    {
        void OnEvent(string eventName, object eventData = null);
    }
}
