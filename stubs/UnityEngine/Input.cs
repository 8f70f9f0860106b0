// Stand-in for the Unity engine: Input, Touch and TouchPhase (touches set by the host; the mouse is the first touch).
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Touch(int fingerId, Vector2 position, TouchPhase phase) { this.fingerId = fingerId; this.position = position; this.phase = phase; }
        public int fingerId { get; }
        public Vector2 position { get; }
        public TouchPhase phase { get; }
    }

    public static class Input
    {
        internal static Touch[] current = new Touch[0];
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => multiTouchEnabled ? current.Length : System.Math.Min(current.Length, 1);
        public static Touch[] touches => current[..touchCount];
        public static Touch GetTouch(int index) => touches[index];
        public static Vector3 mousePosition => current.Length > 0 ? current[0].position : Vector2.zero;
        /// <summary>
        /// The button argument is ignored, so every button reads the first touch, unlike Unity,
        /// where 1 and 2 are the right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => current.Length > 0 && current[0].phase == TouchPhase.Began;
        public static bool GetMouseButton(int button) => current.Length > 0 && current[0].phase < TouchPhase.Ended;
        public static bool GetMouseButtonUp(int button) => current.Length > 0 && current[0].phase >= TouchPhase.Ended;
    }
}
