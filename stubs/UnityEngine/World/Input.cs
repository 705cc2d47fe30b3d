// Stand-in for Unity's Input with no device attached: nothing is pressed, no touches, a still gyroscope,
// except the key and mouse presses and touches the host gives (HostKeyDown, HostMouseDown, HostTouches).
namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get { return Quaternion.identity; } }
        public Vector3 rotationRate { get { return Vector3.zero; } }
    }

    public static class Input
    {
        static readonly Gyroscope gyroscope = new Gyroscope();

        static int s_MouseDownFrame = -1;
        static int s_MouseDownButton;
        static Vector3 s_MousePosition;

        // Host side: the mouse button pressed at a screen position; GetMouseButtonDown is true during the next frame.
        public static void HostMouseDown(int button, Vector3 position)
        {
            s_MouseDownButton = button;
            s_MousePosition = position;
            s_MouseDownFrame = Time.frameCount + 1;
        }

        static int s_KeyDownFrame = -1;
        static KeyCode s_KeyDown;

        // Host side: the key pressed; GetKeyDown is true for it during the next frame.
        public static void HostKeyDown(KeyCode key)
        {
            // Only one key is kept, so a second call before that frame replaces the first. Unity
            // can report several keys going down in the same frame.
            s_KeyDown = key;
            s_KeyDownFrame = Time.frameCount + 1;
        }

        static Touch[] s_Touches = new Touch[0];

        // Host side: the touches on the screen from now on (none after HostTouches()).
        public static void HostTouches(params Touch[] touches)
        {
            s_Touches = touches ?? new Touch[0];
        }

        internal static void Reset()
        {
            s_Touches = new Touch[0];
            s_MouseDownFrame = -1;
            s_KeyDownFrame = -1;
            s_MousePosition = Vector3.zero;
        }

        public static Vector3 mousePosition { get { return s_MousePosition; } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static Gyroscope gyro { get { return gyroscope; } }
        public static Vector3 acceleration { get { return Vector3.zero; } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Length)
                throw new System.ArgumentException("Index out of bounds.");
            return s_Touches[index];
        }

        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }
        /// <summary>
        /// Always false, even in the frame where GetKeyDown is true for a key from HostKeyDown. In
        /// Unity, a key that went down this frame also counts as held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(KeyCode key) { return key == s_KeyDown && Time.frameCount == s_KeyDownFrame; }
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetKeyUp(string name) { return false; }
        /// <summary>
        /// Always false, even in the frame where GetMouseButtonDown is true after HostMouseDown. In
        /// Unity, a button that went down this frame also counts as held.
        /// </summary>
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return button == s_MouseDownButton && Time.frameCount == s_MouseDownFrame; }
        public static bool GetMouseButtonUp(int button) { return false; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }
}
