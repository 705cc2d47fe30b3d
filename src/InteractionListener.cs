/*
 * MonoBehaviour base that connects itself to an interaction provider on the same GameObject. When
 * enabled it subscribes its start and finish handlers to the provider's start and stop events, and
 * when disabled it unsubscribes them. A handler is connected only if the subclass implements the
 * matching listener interface and the provider implements the matching provider interface. A
 * subclass that overrides OnEnable or OnDisable must call the base, or no subscription changes
 * happen.
 */
using UnityEngine;

public class InteractionListener : MonoBehaviour
{
    /// <summary>
    /// Cached in OnEnable and reused in OnDisable, so removal targets the same provider that
    /// received the listeners.
    /// </summary>
    protected IInteractionInfoProvider interactionInfoProvider;

    protected virtual void OnEnable()
    {
        interactionInfoProvider = GetComponent<IInteractionInfoProvider>();

        if (interactionInfoProvider != null)
        {
            var interactionStartListener = this as IInteractionStartListener;
            var interactionStartInfoProvider = interactionInfoProvider as IInteractionStartInfoProvider;

            if (interactionStartListener != null && interactionStartInfoProvider != null)
            {
                interactionStartInfoProvider.OnStartInteraction.AddListener(interactionStartListener.OnInteractionStart);
            }

            var interactionStopListener = this as IInteractionFinishListener;
            var interactionStopInfoProvider = interactionInfoProvider as IInteractionStopInfoProvider;

            if (interactionStopListener != null && interactionStopInfoProvider != null)
            {
                interactionStopInfoProvider.OnStopInteraction.AddListener(interactionStopListener.OnInteractionFinish);
            }
        }
    }

    protected virtual void OnDisable()
    {
        if (interactionInfoProvider != null)
        {
            var interactionStartListener = this as IInteractionStartListener;
            var interactionStartInfoProvider = interactionInfoProvider as IInteractionStartInfoProvider;

            if (interactionStartListener != null && interactionStartInfoProvider != null)
            {
                interactionStartInfoProvider.OnStartInteraction.RemoveListener(interactionStartListener.OnInteractionStart);
            }

            var interactionStopListener = this as IInteractionFinishListener;
            var interactionStopInfoProvider = interactionInfoProvider as IInteractionStopInfoProvider;

            if (interactionStopListener != null && interactionStopInfoProvider != null)
            {
                interactionStopInfoProvider.OnStopInteraction.RemoveListener(interactionStopListener.OnInteractionFinish);
            }
        }
    }
}
