/// <summary>
/// Listener contract notified through OnInteractionStart when an interaction begins.
/// </summary>
public interface IInteractionStartListener
{
	void OnInteractionStart();
}
