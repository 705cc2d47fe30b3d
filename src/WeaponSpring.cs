/*
 * Each physics step, a detached helper object's rotation is eased towards the parent's rotation,
 * or towards the point under the crosshair when auto-aim is on and the player is slow. Each frame,
 * the weapon then eases towards that helper at a slower rate, so it trails behind the view. The
 * helper is created on enable and destroyed on disable, and both update loops wait until a start
 * delay has snapped it to the weapon's pose. Zoom events pause the weapon's own rotation.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Creates a small sway to the weapon orientation when the player turns in various directions.
/// Has a second spring object that follows the parent rotation faster, and the weapon eases towards it, which gives the illusion of a 
/// "Lagged" movement to the weapon.
/// </summary>
public class WeaponSpring : MonoBehaviour {
    /// <summary>
    /// Marked DontDestroyOnLoad so a scene load does not remove it while this component still uses
    /// it.
    /// </summary>
    private GameObject springObject;
    private bool isZoomed;
    private float alignThreshold = 4f;
    private Coroutine alignCoroutine;
    private readonly static float accelerationFactor = 10000f;

    //How fast we should sway towards the secondary object
    [SerializeField]
    private float lerpFactor = 10;
    //How long to wait after enabling before the spring starts updating
    [SerializeField]
    private float springStartDelay = 0.2f;
    /// <summary>
    /// At the common 0.02 s fixed step, 0.02 × 50 = 1, so the helper reaches its target in one
    /// physics step.
    /// </summary>
    [SerializeField]
    private float secondaryObjectLerpFactor = 50f;

    private void OnEnable() {
        springObject = new GameObject("Spring object");
        GameObject.DontDestroyOnLoad(springObject);
        EventManager.Instance.OnEnterZoomState += OnEnterZoomState;
        EventManager.Instance.OnExitZoomState += OnExitZoomState;
        EventManager.Instance.OnAimStateChanged += OnAutoAimStateChanged;
        // Only the delay started here can then set isUpdating.
        StopAllCoroutines();
        StartCoroutine(WaitForStartUpdate());
    }

    private IEnumerator WaitForStartUpdate() {
        yield return new WaitForSeconds(springStartDelay);
        springObject.transform.position = transform.position;
        springObject.transform.rotation = transform.rotation;
        // This gates both update loops, so neither moves the weapon before the helper matches its
        // pose.
        isUpdating = true;
    }

    private bool autoAiming;
    private void OnAutoAimStateChanged(bool state) {
        autoAiming = state;
    }

    private bool isUpdating;
    private void OnDisable() {
        Component.Destroy(springObject);
        // Cleared so a later enable waits out the delay again.
        isUpdating = false;
        EventManager.Instance.OnEnterZoomState -= OnEnterZoomState;
        EventManager.Instance.OnExitZoomState -= OnExitZoomState;
        EventManager.Instance.OnAimStateChanged -= OnAutoAimStateChanged;
    }

    private void OnEnterZoomState() {
        isZoomed = true;
        StartCoroutine(Align());
    }

    private void OnExitZoomState() {
        isZoomed = false;
        if (alignCoroutine != null) { StopCoroutine(alignCoroutine); alignCoroutine = null; }
    }

    private IEnumerator Align() {
        while (Quaternion.Angle(transform.rotation, transform.rotation) > alignThreshold) {
            var rotation = Quaternion.SlerpUnclamped(transform.rotation, transform.rotation, Time.deltaTime) * Quaternion.Inverse(transform.rotation);
            transform.rotation = rotation;
            yield return null;
        }
        alignCoroutine = null;
    }

    [SerializeField]
    private Transform aimPoint;
    [SerializeField]
    private float aimMaxSpeed = 3f;
    /// <summary>
    /// Update rotation late, creating the slight trail behind the spring object.
    /// </summary>
    private void LateUpdate() {
        if (!isUpdating) { return; }
        if (isZoomed) { return; }
        // Only the position is copied here; the helper's rotation is driven in FixedUpdate.
        springObject.transform.position = transform.position;
        // At 60 fps, 0.0167 × 10 ≈ 0.17 of the remaining angle is closed each frame, which
        // produces the lag.
        transform.rotation = Quaternion.Slerp(transform.rotation, springObject.transform.rotation, Time.deltaTime * lerpFactor);
        // Zeroing roll keeps the weapon upright.
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, 0f);
    }


    private void FixedUpdate() {
        if (!isUpdating) { return; }
        Quaternion targetRot = transform.parent.rotation;
        if (aimPoint && autoAiming && Singleton<Player>.Instance.FPController.Velocity.magnitude < aimMaxSpeed) {
            RaycastHit hit = new RaycastHit();
            var cam = Singleton<Player>.Instance.FPCamera;
            // If the ray hits nothing, targetRot stays the parent's rotation.
            if (Physics.Raycast(new Ray(cam.transform.position, cam.transform.forward), out hit, float.MaxValue, Singleton<Player>.Instance.HitMaker.HitLayers.value, QueryTriggerInteraction.Ignore)) {
                var dir = hit.point - aimPoint.position;
                // Points from aimPoint to the hit, with world up as the reference.
                targetRot = Quaternion.LookRotation(dir.normalized, Vector3.up);
            }
        }
        springObject.transform.rotation = Quaternion.Lerp(springObject.transform.rotation, targetRot, Time.fixedDeltaTime * secondaryObjectLerpFactor);
        springObject.transform.localEulerAngles = new Vector3(springObject.transform.localEulerAngles.x, springObject.transform.localEulerAngles.y, 0f);
    }
}
