/*
 * Turns drags on a UI rectangle, device gyroscope rotation and gamepad look input into one look
 * vector that InputMobile reads through LookAxisCallback as the "Mouse X" and "Mouse Y" axes. Each
 * Update tracks either touch or mouse, depending on the UIManager setting. It then converts the
 * frame's drag into a delta scaled to the rectangle's size, decays a separate momentum term and
 * samples the gyroscope. Input adds these sources to the gamepad stick, and GetLook returns its
 * components unless a freeze-input event has locked the controller. The component works only on a
 * RectTransform: on any other transform, Update, UpdateTouch and UpdateMouse return at once.
 */
using UnityEngine;

public class RotationController : MonoBehaviour
{
    public bool SimulateWithMouse
    {
        get
        {
            // Without a UIManager instance the controller falls back to touch input.
            if (Singleton<UIManager>.Instance == null) return false;
            else return Singleton<UIManager>.Instance.SimulateTouchWithMouse;
        }
    }
    private bool mouseIsPressed;
    private bool wasDraggingThisFrame;
    private bool locked;
    private GamepadController gamepadController;
    private GamepadController GamepadController
    {
        get
        {
            if (gamepadController == null)
            {
                {
                    // Cached once found; a null result is looked up again on the next access.
                    gamepadController = Singleton<Player>.Instance.GetComponent<GamepadController>();
                }
            }

            return gamepadController;
        }
    }
    public Vector2 Input
    {
        get
        {
            // Sums the scaled drag, the decaying momentum, the gyroscope term and the gamepad
            // stick times sensitivity times 0.01. For example, sensitivity (1,1) and a full stick
            // (1,0) add 0.01 to x.
            return lastDelta + accumulatedAcceleration + gyroscopeValue + Vector2.Scale(sensitivity, GamepadController.LookInput) * 0.01f; ;
        }
    }
    private Vector2 gyroscopeValue = Vector2.zero;
    private Vector2 accumulatedAcceleration = Vector2.zero;
    private Vector3 previousMousePosition = Vector3.zero;
    [SerializeField]
    private Vector2 accelerometerFactor = Vector2.one;
    [SerializeField]
    private float accelerationDumpingSpeed = 5f;
    [SerializeField]
    private Vector2 sensitivity = Vector2.one;
    private Vector2 lastDelta = Vector2.zero;
    /// <summary>
    /// -1 means no finger is tracked; otherwise it holds the fingerId of the touch that began
    /// inside the rectangle.
    /// </summary>
    private int fingerID = -1;
    private void UpdateTouch()
    {
        RectTransform rectTransform = transform as RectTransform;
        if (rectTransform == null) return;
        int i = 0;
        for (; i < UnityEngine.Input.touchCount; i++)
        {
            Touch touch = UnityEngine.Input.GetTouch(i);
            // A touch is adopted only if it begins inside the rectangle while no finger is
            // tracked; touches that start elsewhere are ignored.
            if (fingerID == -1 && touch.phase == TouchPhase.Began && RectTransformUtility.RectangleContainsScreenPoint(rectTransform, touch.position))
            {
                fingerID = touch.fingerId;
                break;
            }
            else
            {
                // Only the tracked finger's end or cancel releases tracking, and lastDelta is cleared so the
                // view stops at once instead of repeating the last drag.
                if (fingerID == touch.fingerId && (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled))
                {
                    fingerID = -1;
                    lastDelta = Vector3.zero;
                    break;
                }
            }
        }
    }
    private void UpdateMouse()
    {
        RectTransform rectTransform = transform as RectTransform;
        if (rectTransform == null) return;
        // A press starts a drag only when it lands inside the rectangle, but the release is
        // accepted anywhere on screen.
        if (UnityEngine.Input.GetMouseButtonDown(0) && RectTransformUtility.RectangleContainsScreenPoint(rectTransform, UnityEngine.Input.mousePosition))
        {
            previousMousePosition = UnityEngine.Input.mousePosition;
            mouseIsPressed = true;
        }
        else
        {
            if (UnityEngine.Input.GetMouseButtonUp(0))
            {
                lastDelta = Vector3.zero;
                mouseIsPressed = false;
            }
        }
    }
    private Vector2 GetTouchDelta()
    {
        if (fingerID == -1) return Vector2.zero;
        // If the tracked finger is not among this frame's touches, the default Touch gives a zero
        // delta.
        Touch touch = new Touch();
        for (int i = 0; i < UnityEngine.Input.touchCount; i++)
        {
            if (fingerID == UnityEngine.Input.GetTouch(i).fingerId)
            {
                touch = UnityEngine.Input.GetTouch(i);
                break;
            }
        }
        return touch.deltaPosition;
    }
    private void OnEnable()
    {
        InputMobile.LookAxisCallback += GetLook;
        EventManager.Instance.OnFreezeInput += SetLock;
    }
    private void OnDisable()
    {
        InputMobile.LookAxisCallback -= GetLook;
        EventManager.Instance.OnFreezeInput -= SetLock;
    }
    private void SetLock(bool isLocked)
    {
        // Momentum is dropped on both lock and unlock, so stored drag speed cannot fling the view
        // when input resumes.
        accumulatedAcceleration = Vector2.zero;
        this.locked = isLocked;
    }
    protected float GetLook(string id)
    {
        // While locked, both axes report zero, but Update keeps tracking touches and the
        // gyroscope.
        if (locked) return 0f;
        switch (id)
        {
            case "Mouse X":
                return this.Input.x;
            case "Mouse Y":
                return this.Input.y;
            default:
                return 0f;
        }
    }
    private Vector2 GetMouseDelta()
    {
        if (!mouseIsPressed) return Vector2.zero;
        // previousMousePosition is refreshed at the end of every Update, so this is the movement
        // since the last frame.
        return UnityEngine.Input.mousePosition - previousMousePosition;
    }
    private void Update()
    {
        RectTransform rectTransform = transform as RectTransform;
        if (rectTransform == null) return;
        if (!SimulateWithMouse)
        {
            UpdateTouch();
        }
        else
        {
            UpdateMouse();
        }
        // Momentum moves toward zero by smoothDeltaTime * accelerationDumpingSpeed of its size
        // each frame; at 5 and 0.02 s it loses 10% per frame.
        accumulatedAcceleration = Vector2.Lerp(accumulatedAcceleration, Vector2.zero, Time.smoothDeltaTime * accelerationDumpingSpeed);
        Vector2 delta = SimulateWithMouse ? GetMouseDelta() : GetTouchDelta();
        if (SystemInfo.supportsGyroscope)
        {
            // On the first frame the gyroscope is only enabled, and readings begin the next frame;
            // until then gyroscopeValue keeps its previous value.
            if (!UnityEngine.Input.gyro.enabled) UnityEngine.Input.gyro.enabled = true;
            else
            {
                Vector3 rot = UnityEngine.Input.gyro.rotationRate;
                // Rotation rate around y drives horizontal look with its sign flipped, and rate
                // around x drives vertical look; both are then scaled by the player's gyroscope
                // sensitivity and 0.0002.
                gyroscopeValue = new Vector2(-rot.y * accelerometerFactor.x, rot.x * accelerometerFactor.y);
                gyroscopeValue = gyroscopeValue * Singleton<Player>.Instance.GyroscopeSensivity * 0.2f * 0.001f;
            }
        }
        // Dividing by the rectangle's size turns the drag into a fraction of the touch area. A
        // 100-pixel drag across an 800-pixel-wide rectangle gives 0.125 * sensitivity.x.
        this.lastDelta = Vector2.Scale(delta, new Vector2(sensitivity.x / rectTransform.rect.width, sensitivity.y / rectTransform.rect.height));
        // Unlike lastDelta, momentum takes the raw pixel delta divided by 60, scaled by player
        // acceleration and frame time, and it keeps decaying over later frames.
        accumulatedAcceleration += (delta / 60) * Singleton<Player>.Instance.Acceleration * Time.deltaTime;
        // Stored every frame for the next mouse delta, even while mouse simulation is off.
        previousMousePosition = UnityEngine.Input.mousePosition;
    }
}
