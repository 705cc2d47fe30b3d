/*
 * Each frame, eases the Animator's movement-speed float toward the player's speed and sets the
 * in-air bool. EventManager fire-state events toggle a flag that pins the speed target at zero,
 * and fall-impact messages may fire the fall trigger.
 */
using UnityEngine;

public class WeaponHolderAnimationController : MonoBehaviour {
  private static readonly int movementHash = Animator.StringToHash("Movement speed");
  private static readonly int isNotInIdle = Animator.StringToHash("Is not in idle");
  private static readonly int jumpHash = Animator.StringToHash("Is in air");
  private static readonly int fallHash = Animator.StringToHash("Fall");

  private RuntimeAnimatorController defaultAnimator;
  private bool isInFireState = false;

  private Animator animator;
  /// <summary>
  /// Looked up on first use and cached afterwards.
  /// </summary>
  private Animator Animator {
    get {
      if (animator == null) {
        animator = GetComponent<Animator>();
      }

      return animator;
    }
  }

  [SerializeField] float fallThreshold = 5.0f;
  [SerializeField] float smoothingFactor = 5.0f;

  private void OnEnterFireState(AnimatorStateInfo state) {
    Animator.SetBool(isNotInIdle, true);
    isInFireState = true;
  }

  private void OnExitFireState() {
    Animator.SetBool(isNotInIdle, false);
    isInFireState = false;
  }

  private void Awake() {
    defaultAnimator = Animator.runtimeAnimatorController;
  }

  private void OnEnable() {
    var handlers = FindObjectsOfType<PlayerEventHandler>();

    foreach (var handler in handlers) {
      if (handler) {
        // The callback is named by a string, so it must stay in step with OnMessage_Fall.
        handler.FallImpact.Register(this, "OnMessage_Fall", 0);
      }
    }

    EventManager.Instance.OnEnterFireState += OnEnterFireState;
    EventManager.Instance.OnExitFireState += OnExitFireState;
  }

  private void OnDisable() {
    var handlers = FindObjectsOfType<PlayerEventHandler>();

    foreach (var handler in handlers) {
      handler.FallImpact.Unregister(this);
    }

    EventManager.Instance.OnEnterFireState -= OnEnterFireState;
    EventManager.Instance.OnExitFireState -= OnExitFireState;
  }

  private void OnMessage_Fall(float amount) {
    // With the default threshold of 5, an impact of 5 or more fires the trigger and 4.9 does not.
    if (amount >= fallThreshold) {
      Animator.SetTrigger(fallHash);
    }
  }

  private void Update() {
    // Lerp clamps its fraction to 0..1. With factor 5 at 0.02 s per frame, each frame covers 10%
    // of the gap, so easing from 0 toward 4 gives 0.4.
    float speed = Mathf.Lerp(
      Animator.GetFloat(movementHash),
      isInFireState ? 
        0.0f : Singleton<Player>.Instance.FPController.Velocity.magnitude,
      smoothingFactor * Time.deltaTime);

    Animator.SetFloat(movementHash, speed);

    Animator.SetBool(jumpHash, !Singleton<Player>.Instance.FPController.Grounded);
  }
}
