// Stand-in for the first-person controller package: the player's camera (look angles, zoom, recoil, footstep bob, named states); written from the callers in src/.
using System;
using UnityEngine;

public class FPCamera : FPStateComponent
{
    public float BobStepDistance = 1.6f;
    public float ZoomSpeed = 10f;
    public float RecoilRecovery = 8f;

    // Called once per footstep while the body walks on the ground.
    [NonSerialized] public Action BobStepCallback;

    float baseFieldOfView = -1f;
    bool binocular;
    float stepDistance;
    Vector2 force2; // recoil/shake force, decays back to zero

    public Transform Transform
    {
        get { return transform; }
    }

    // Degrees added to the camera's field of view (a scope's negative offset narrows it); reached gradually, or at once by SnapZoom.
    public float ZoomOffset { get; set; }

    float TargetFieldOfView
    {
        get { return Mathf.Clamp(BaseFieldOfView + ZoomOffset, 1f, 179f); }
    }

    float BaseFieldOfView
    {
        get
        {
            if (baseFieldOfView < 0f)
            {
                Camera cam = GetComponent<Camera>();
                baseFieldOfView = cam != null ? cam.fieldOfView : 60f;
            }
            return baseFieldOfView;
        }
    }

    static float Signed(float angle)
    {
        angle %= 360f;
        if (angle > 180f) angle -= 360f;
        if (angle < -180f) angle += 360f;
        return angle;
    }

    // x = pitch, y = yaw, in degrees.
    public void SetRotation(Vector2 eulerAngles)
    {
        transform.rotation = Quaternion.Euler(Mathf.Clamp(Signed(eulerAngles.x), -89f, 89f), eulerAngles.y, 0f);
        PlayerEventHandler handler = GetComponentInParent<PlayerEventHandler>();
        if (handler != null)
            handler.Rotation.Pending = false;
    }

    // Turns the view by yaw/pitch deltas in degrees (look input).
    internal void Look(float yawDelta, float pitchDelta)
    {
        if (yawDelta == 0f && pitchDelta == 0f)
            return;
        Vector3 e = transform.eulerAngles;
        transform.rotation = Quaternion.Euler(Mathf.Clamp(Signed(e.x) - pitchDelta, -89f, 89f), e.y + yawDelta, 0f);
    }

    public void AddForce2(Vector2 force)
    {
        force2 += force;
    }

    public void SnapZoom()
    {
        Camera cam = GetComponent<Camera>();
        if (cam != null)
            cam.fieldOfView = TargetFieldOfView;
    }

    // Back to the plain camera: no states, no zoom, no pending force.
    public void ResetState()
    {
        foreach (string state in new[] { "Freeze", "Binocular", "Zoom", "Dead" })
            SetOwnState(state, false);
        ZoomOffset = 0f;
        force2 = Vector2.zero;
        stepDistance = 0f;
        SnapZoom();
    }

    // The "Binocular" state opens the view at the binoculars' start zoom and leaves the field of view to the game; its end gives the camera's own view back.
    protected override void OnStatesChanged()
    {
        Camera cam = GetComponent<Camera>();
        if (cam == null || binocular == StateEnabled("Binocular"))
            return;
        float own = TargetFieldOfView;
        binocular = !binocular;
        cam.fieldOfView = binocular ? 30f : own;
    }

    void Update()
    {
        Camera cam = GetComponent<Camera>();
        if (cam != null && !binocular)
            cam.fieldOfView = Mathf.MoveTowards(cam.fieldOfView, TargetFieldOfView, ZoomSpeed * BaseFieldOfView * Time.deltaTime);

        force2 = Vector2.Lerp(force2, Vector2.zero, Mathf.Clamp01(RecoilRecovery * Time.deltaTime));

        FPController controller = GetComponentInParent<FPController>();
        if (controller != null && controller.Grounded)
        {
            Vector3 v = controller.Velocity;
            v.y = 0f;
            stepDistance += v.magnitude * Time.deltaTime;
            if (BobStepDistance > 0f && stepDistance >= BobStepDistance)
            {
                stepDistance -= BobStepDistance;
                if (BobStepCallback != null)
                    BobStepCallback();
            }
        }
    }

    void LateUpdate()
    {
        PlayerEventHandler handler = GetComponentInParent<PlayerEventHandler>();
        if (handler != null && handler.Rotation.Pending)
            SetRotation(handler.Rotation.Get());
    }
}
