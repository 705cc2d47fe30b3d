using UnityEngine.Events;

/// <summary>
/// Interaction info provider exposing a UnityEvent for the stop of an interaction.
/// </summary>
public interface IInteractionStopInfoProvider : IInteractionInfoProvider
{
	UnityEvent OnStopInteraction {get;}
}
