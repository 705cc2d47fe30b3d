/*
 * Works out which interaction object the player is looking at and reports changes through
 * EventManager's OnGetInteractionObject callback. Trigger volumes add and remove colliders in
 * nearItems. While that list is non-empty, a coroutine casts a camera ray against the item layers,
 * then a second ray against blocking and item layers to check that nothing is in front. A hit
 * becomes the selection only if its InteractionObject allows interaction and the Interact activity
 * starts. Turning off inventory access stops new detections.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PlayerEyes
{
	Player m_player;
	FPCamera m_camera;
	FPController m_controller;
	FPPlayerEventHandler m_playerEventHandler;

	Collider selectedItem;
	InteractionObject lookItem;

	LayerMask blockingMask;
	LayerMask itemMask;
	float lookDistance;

	List<Collider> nearItems = new List<Collider>();
	bool canAccessInventory = true;

	public PlayerEyes(Player player, float inLookDistance, LayerMask inBlockingMask, LayerMask inItemMask)
	{
		m_player = player;
		m_camera = player.FPCamera;
		m_controller = player.FPController;
		m_playerEventHandler = player.FPPlayer;
		
		// PlayerEyes is not a MonoBehaviour, so the controller hosts its polling coroutine.
		m_controller.StartCoroutine(CheckItem());
		
		blockingMask = inBlockingMask;
		itemMask = inItemMask;
		lookDistance = inLookDistance;
		
		EventManager.Instance.OnInventoryAccessStateChanged += OnInventoryAccessStateChanged;
	}

	void OnInventoryAccessStateChanged(bool newState)
	{
		canAccessInventory = newState;
	}

	/// <summary>
	/// Only triggers touched by the player's own body collider are tracked; adding the same trigger
	/// twice lists it twice, and each removal takes out one copy.
	/// </summary>
	public void AddInteractionObject(Collider player, Collider trigger)
	{
		if (m_controller != null && m_controller.BodyCollider.Equals(player))
		{
			nearItems.Add(trigger);
		}
	}

	public void RemoveInteractionObject(Collider player, Collider trigger)
	{
		if (m_controller != null && m_controller.BodyCollider.Equals(player))
		{
			nearItems.Remove(trigger);
			
			// Leaving the last nearby trigger clears the selection and notifies listeners with
			// null.
			if (nearItems.Count == 0)
			{
				lookItem = null;
				selectedItem = null;

				if (EventManager.Instance.OnGetInteractionObject != null)
					EventManager.Instance.OnGetInteractionObject(lookItem);
			}
		}
	}

	/// <summary>
	/// Clears the selection only when the given object is the one currently looked at.
	/// </summary>
	public void UpdateLookItem(InteractionObject interactionObject)
	{
		if (lookItem != null && lookItem.Equals(interactionObject))
		{
			lookItem = null;
			selectedItem = null;

			if (EventManager.Instance.OnGetInteractionObject != null)
				EventManager.Instance.OnGetInteractionObject(lookItem);
		}
	}

	public InteractionObject GetLookItem()
	{
		return lookItem;
	}

	IEnumerator CheckItem()
	{
		while (true)
		{
			// Skips the frame while no triggers are near, while zoomed, or while the Freeze state
			// is on.
			if (nearItems.Count == 0)
			{
				yield return null;
				continue;
			}
			
			if (m_playerEventHandler.Zoom.Active)
			{
				yield return null;
				continue;
			}

			if(m_controller.StateEnabled("Freeze"))
			{
				yield return null;
				continue;
			}

			Ray ray = new Ray(m_camera.Transform.position, m_camera.Transform.TransformDirection(Vector3.forward));
			RaycastHit hit;

			if (canAccessInventory && Physics.Raycast(ray, out hit, lookDistance, itemMask.value))
			{
				RaycastHit checkHit;
				// If the wider cast first hits a different collider, something blocks the item,
				// and the frame is skipped with the selection unchanged.
				if (Physics.Raycast(ray, out checkHit, lookDistance, blockingMask.value | itemMask.value) && checkHit.collider != hit.collider)
				{
					yield return null;
					continue;
				}

			    // With a selection, a different hit collider replaces it under the same checks,
			    // and the same collider is dropped once CanInteract turns false.
			    if (selectedItem != null)
			    {
			        if (!selectedItem.Equals(hit.collider))
			        {
			            GameObject hitObject = hit.transform.gameObject;
			            lookItem = hitObject.GetComponent<InteractionObject>();

			            if (lookItem != null)
			            {
			                if (lookItem.CanInteract(m_player) && m_player.FPPlayer.Interact.TryStart())
			                {
								if (EventManager.Instance.OnGetInteractionObject != null)
									EventManager.Instance.OnGetInteractionObject(lookItem);
								selectedItem = hit.collider;
			                }
			                else
			                {
			                    selectedItem = null;

								if (EventManager.Instance.OnGetInteractionObject != null)
									EventManager.Instance.OnGetInteractionObject(null);
			                }
			            }
			            else
			            {
							selectedItem = null;

							if (EventManager.Instance.OnGetInteractionObject != null)
								EventManager.Instance.OnGetInteractionObject(lookItem);
			            }
			        }
			        else if (lookItem != null && !lookItem.CanInteract(m_player))
			        {
						selectedItem = null;
						lookItem = null;

						if (EventManager.Instance.OnGetInteractionObject != null)
							EventManager.Instance.OnGetInteractionObject(lookItem);
			        }
				} 
			    else
			    {
					// With no selection, the hit is selected only when it can be interacted with
					// and Interact.TryStart succeeds; a hit without an InteractionObject reports
					// null.
					GameObject hitObject = hit.transform.gameObject;
					lookItem = hitObject.GetComponent<InteractionObject>();

					if (lookItem != null)
					{
						if (lookItem.CanInteract(m_player) && m_player.FPPlayer.Interact.TryStart())
						{
							if (EventManager.Instance.OnGetInteractionObject != null)
								EventManager.Instance.OnGetInteractionObject(lookItem);
							selectedItem = hit.collider;
						}
					}
			        else
			        {
						if (EventManager.Instance.OnGetInteractionObject != null)
							EventManager.Instance.OnGetInteractionObject(lookItem);
					}
				}
			}
			else if (selectedItem != null || lookItem != null)
			{
				// Nothing interactable is hit, so the selection is cleared and listeners are
				// notified once.
				lookItem = null;
				selectedItem = null;

				if (EventManager.Instance.OnGetInteractionObject != null)
					EventManager.Instance.OnGetInteractionObject(lookItem);
			}
			
			yield return new WaitForEndOfFrame();
		}
	}
}
