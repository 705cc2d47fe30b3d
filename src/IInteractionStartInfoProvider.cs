using UnityEngine.Events;

/// <summary>
/// Interaction info provider exposing a UnityEvent for the start of an interaction.
/// </summary>
public interface IInteractionStartInfoProvider : IInteractionInfoProvider
{
	UnityEvent OnStartInteraction { get; }
}
