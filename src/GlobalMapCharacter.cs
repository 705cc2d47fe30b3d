/*
 * Drives the character on the global map. A left click on walkable geometry sets its navigation
 * agent's destination, and the same agent is warped to a transfer point when the scene changes.
 * Each frame it feeds the agent's speed to the animator and switches child lights on at night.
 * Entry points lock and unlock the character through OnEnterEntryPoint and RestoreMovement, which
 * block click input in between.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System.Collections.Generic;

public class GlobalMapCharacter : MonoBehaviour 
{
    private Light[] lights;

    private static readonly int MovementSpeedHash = Animator.StringToHash("Movement speed");

    private Animator animator;

    private bool isLocked;

    private NavMeshAgent agent;

    [SerializeField]
    private LayerMask mask;
		
    [SerializeField]
    private float speedFactor = 4;

    private AudioSource footstepSource;

    private TimeCounter counter;

    void Start ()
    {
        lights = GetComponentsInChildren<Light>();

        animator = GetComponentInChildren<Animator>();

        counter = FindObjectOfType<TimeCounter>();
    }

    public void OnEnterEntryPoint()
    {
        agent.Stop();
        isLocked = true;
    }

    public void RestoreMovement()
    {
        agent.Resume();
        isLocked = false;
    }

    private void OnEnable()
    {
        // The agent is cached in OnEnable, which runs before Start, so it is ready before the
        // first scene-change event or Update uses it.
        agent = GetComponent<NavMeshAgent>();

        EventManager.Instance.OnSceneChanged += OnSceneChanged;
    }

    private void OnDisable()
    {
        EventManager.Instance.OnSceneChanged -= OnSceneChanged;
    }

    private void OnSceneChanged(Transfer point)
    {
        if(Player.Instance)
        {
            Vector3 position = point.Position;

            NavMeshHit hit;
            // With unlimited search distance, the nearest navmesh point to the transfer position
            // is used, so a target placed off the mesh still lands on it.
            if(NavMesh.SamplePosition(position, out hit, float.MaxValue, NavMesh.AllAreas))
            {
                agent.Warp(hit.position);
                transform.rotation = point.Rotation;
            }
        }
    }

    void Update ()
    {
        // The parameter is the fraction of full agent speed times speedFactor; at full speed with
        // a speedFactor of 4 it reads 4.
        animator.SetFloat(MovementSpeedHash, agent.velocity.magnitude / agent.speed * speedFactor);

        bool isNight = counter.IsNight;
        for (int i = 0; i < lights.Length; i++) 
        {
            lights[i].enabled = isNight;
        }

        if(isLocked)
            return;

        if(Input.GetMouseButtonDown(0))
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.position = Input.mousePosition;

            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(data, results);

            // A click that lands on any UI element is not used to move the character.
            if(results.Count > 0)
                return;

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            RaycastHit hit;
            // Trigger colliders are ignored, and only layers in the mask can become destinations.
            if(!Physics.Raycast(ray, out hit, float.MaxValue, mask.value, QueryTriggerInteraction.Ignore))
                return;

            agent.destination = hit.point;
        }
    }
}
