// Namespace Actions: named by a using directive of the quest holder; it holds no types.
namespace Actions
{
}
