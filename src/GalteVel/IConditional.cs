/*
 * Contract for an object exposing a read-only IsSatisfied condition flag.
 */
namespace GalteVel
{
    public interface IConditional
    {
        bool IsSatisfied { get; }
    }
}
