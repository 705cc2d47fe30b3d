// Namespace GalteVel.Interfaces: named by using directives of the state-machine files; it holds no types.
namespace GalteVel.Interfaces
{
}
