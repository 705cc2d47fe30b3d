// Marks an object that reports the start and stop of interactions with it.
public interface IInteractionInfoProvider
{
}
