// Stand-in for the Unity 4 engine (UnityEngine): Input (mouse, keys, touches set by the host), Screen and Time.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    /// <summary>What the host fed in for this frame (see Engine.Press/Release/KeyDown/Touches).</summary>
    public static class Input
    {
        /// <summary>Pointer in screen pixels, bottom-left origin; set by the host.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button) { return button >= 0 && button < Engine.mouseHeld.Length && Engine.mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return Engine.mouseDown.Contains(button); }
        public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
        public static int touchCount { get { return Engine.Touches.Count; } }
        public static Touch GetTouch(int index) { return Engine.Touches[index]; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 800;
        public static bool showCursor { get; set; } = true;
    }

    public static class Time
    {
        static float _timeScale = 1f;

        /// <summary>Seconds of this frame, already scaled by timeScale.</summary>
        public static float deltaTime { get; internal set; }
        /// <summary>The physics step, Unity's default; not scaled.</summary>
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get { return (float)Engine.clock; } }
        public static float timeSinceLevelLoad { get { return (float)Engine.levelClock; } }
        public static float timeScale { get { return _timeScale; } set { _timeScale = value; } }
    }
}
