/*
 * Contract for an action reporting through IsReady whether it is ready.
 */
namespace GalteVel
{
    public interface IContinuousAction
    {
        bool IsReady { get; }
    }
}
