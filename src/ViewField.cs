/*
 * Turns its collider into a trigger that raycasts ignore and forwards player-layer enter and exit
 * events to EventManager. It keeps a list of the player colliders inside, so that when it is
 * destroyed it can send the exits still pending.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class ViewField : MonoBehaviour
{
    private const int playerLayer = LayerHelper.PLAYERLAYER;

    private Collider trigger;
    public Collider Trigger {
        get {
            return trigger;
        }
    }

    private List<Collider> player = new List<Collider>();

    private void Awake()
    {
        trigger = GetComponent<Collider>();
        if (!trigger.isTrigger)
        {
            trigger.isTrigger = true;
        }

        // Default raycast masks leave out the Ignore Raycast layer, so raycasts pass through this
        // volume.
        if (gameObject.layer != LayerMask.NameToLayer("Ignore Raycast"))
        {
            gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == playerLayer)
        {
            if (EventManager.Instance.OnViewFieldEnter != null)
            {
                EventManager.Instance.OnViewFieldEnter(other, trigger);
            }

            // Added after notifying; a collider that enters twice is listed twice, and each exit's
            // Remove drops one entry.
            player.Add(other);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == playerLayer)
        {
            if (EventManager.Instance.OnViewFieldExit != null)
            {
                EventManager.Instance.OnViewFieldExit(other, trigger);
            }

            player.Remove(other);
        }
    }

    private void OnDestroy()
    {
        if (player.Count > 0)
        {
            // Sends an exit for each collider still listed, so listeners are not left with an
            // enter that has no matching exit.
            foreach (var collider in player)
            {
                if (EventManager.Instance.OnViewFieldExit != null)
                {
                    EventManager.Instance.OnViewFieldExit(collider, trigger);
                }
            }
        }
    }
}
