// Stand-in for Unity's UnityEngine.Input, KeyCode and Touch: keys are fed by StandIn.PressKey; there is no mouse or touch.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        private static HashSet<KeyCode> s_Queued = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_Up = new HashSet<KeyCode>();

        internal static void Press(KeyCode key) { s_Queued.Add(key); }

        internal static void BeginFrame()
        {
            s_Up = s_Down;
            s_Down = s_Queued;
            s_Queued = new HashSet<KeyCode>();
        }

        internal static void Reset()
        {
            s_Queued = new HashSet<KeyCode>();
            s_Down = new HashSet<KeyCode>();
            s_Up = new HashSet<KeyCode>();
            multiTouchEnabled = true;
        }

        /// <summary>
        /// GetKey and anyKey hold only for the one frame after a press, like GetKeyDown; in Unity
        /// they stay true for as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool anyKey { get { return s_Down.Count > 0; } }
        public static bool anyKeyDown { get { return s_Down.Count > 0; } }

        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }

        public static bool multiTouchEnabled { get; set; } = true;
        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new UnityException("Index out of bounds."); }

        /// <summary>
        /// Every axis name gives 0 here; Unity throws an ArgumentException for an axis not set up
        /// in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }
    }
}
