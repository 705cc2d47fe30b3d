/*
 * Contract exposing two state machines: StateMachine and a separate RuntimeStateMachine.
 */
namespace GalteVel
{
    public interface IStateMachineOwner
    {
        StateMachine StateMachine { get; }
        StateMachine RuntimeStateMachine { get; }
    }
}
