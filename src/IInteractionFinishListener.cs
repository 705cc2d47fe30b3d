/// <summary>
/// Listener contract notified through OnInteractionFinish when an interaction ends.
/// </summary>
public interface IInteractionFinishListener
{
	void OnInteractionFinish();
}
