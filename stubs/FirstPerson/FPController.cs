// Stand-in for the first-person controller package: the player's body controller (movement from MoveDirection, measured velocity, ground, named states); written from the callers in src/.
using UnityEngine;

public class FPController : FPStateComponent
{
    public float WalkSpeed = 3f;
    public float RunSpeedMultiplier = 2f;
    public float CrouchSpeedMultiplier = 0.5f;

    Vector3 lastPosition;
    bool hasLastPosition;
    bool grounded = true;
    float fallSpeed;

    // Wished move direction in the body's local space (x strafe, z forward), length 0..1; set by input or the host.
    public Vector3 MoveDirection { get; set; }

    // Measured from how far the body moved during the last frame.
    public Vector3 Velocity { get; private set; }

    // On the ground; going from false to true sends FallImpact with the fastest fall speed seen in the air.
    public bool Grounded
    {
        get { return grounded; }
        set
        {
            if (value && !grounded)
            {
                PlayerEventHandler handler = GetComponent<PlayerEventHandler>();
                float speed = Mathf.Max(fallSpeed, -Velocity.y);
                fallSpeed = 0f;
                grounded = true;
                if (handler != null)
                    handler.FallImpact.Send(speed);
                return;
            }
            grounded = value;
        }
    }

    // The terrain under the body, or null.
    public Terrain Terrain
    {
        get
        {
            RaycastHit hit;
            if (Physics.Raycast(transform.position + Vector3.up * 0.5f, Vector3.down, out hit, 3f) && hit.collider != null)
                return hit.collider.GetComponent<Terrain>();
            return null;
        }
    }

    public Collider BodyCollider
    {
        get { return GetComponent<Collider>(); }
    }

    void OnEnable()
    {
        PlayerEventHandler handler = GetComponent<PlayerEventHandler>();
        if (handler != null)
            handler.Stop.Register(Stop);
    }

    void OnDisable()
    {
        PlayerEventHandler handler = GetComponent<PlayerEventHandler>();
        if (handler != null)
            handler.Stop.Unregister(Stop);
    }

    void Update()
    {
        Vector3 move = MoveDirection;
        if (move.sqrMagnitude > 0f && !StateEnabled("Freeze") && !StateEnabled("Stuck"))
        {
            float speed = WalkSpeed;
            FPPlayerEventHandler handler = GetComponent<FPPlayerEventHandler>();
            if (handler != null && handler.Run.Active)
                speed *= RunSpeedMultiplier;
            if (StateEnabled("Crouch"))
                speed *= CrouchSpeedMultiplier;
            if (move.sqrMagnitude > 1f)
                move.Normalize();
            Vector3 world = transform.TransformDirection(move);
            world.y = 0f;
            transform.position += world * speed * Time.deltaTime;
        }

        Vector3 position = transform.position;
        if (hasLastPosition && Time.deltaTime > 0f)
            Velocity = (position - lastPosition) / Time.deltaTime;
        lastPosition = position;
        hasLastPosition = true;
        if (!grounded)
            fallSpeed = Mathf.Max(fallSpeed, -Velocity.y);
    }

    // Teleports the body; the move does not count as velocity.
    public void SetPosition(Vector3 position)
    {
        transform.position = position;
        lastPosition = position;
        hasLastPosition = true;
        Velocity = Vector3.zero;
    }

    public void Stop()
    {
        MoveDirection = Vector3.zero;
        Velocity = Vector3.zero;
        lastPosition = transform.position;
        hasLastPosition = true;
    }
}
