/// <summary>
/// Contract for objects that begin an interaction on StartInteraction.
/// </summary>
public interface IInteractable
{ 
	void StartInteraction();
}
