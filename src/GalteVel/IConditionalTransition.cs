/*
 * Contract for a transition object exposing a read-only IsSatisfied flag.
 */
namespace GalteVel
{
    public interface IConditionalTransition
    {
        bool IsSatisfied { get; }
    }
}
