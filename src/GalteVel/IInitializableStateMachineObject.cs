/*
 * Contract for state machine objects needing a parameterless Initialize call.
 */
namespace GalteVel
{
    public interface IInitializableStateMachineObject
    {
        void Initialize();
    }
}
