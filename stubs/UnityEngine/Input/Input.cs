// Stands in for UnityEngine.Input, Touch, TouchPhase and KeyCode: the pointer and key state of the current
// frame, set only by the host's input (EngineHost.InputFeed); with no input fed, nothing is pressed. The host
// has no keyboard.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        A = 97,
        Q = 113
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly List<Touch> s_Touches = new List<Touch>();
        private static readonly bool[] s_Held = new bool[3];
        private static readonly bool[] s_Down = new bool[3];
        private static readonly bool[] s_Up = new bool[3];

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount
        {
            get { return s_Touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }

        public static bool GetMouseButton(int button)
        {
            return s_Held[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_Down[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return s_Up[button];
        }

        /// <summary>The host feeds no keyboard, so no key ever goes down or up.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return false;
        }

        /// <summary>One finger (also the left mouse button) at a screen point for the coming frame.</summary>
        internal static void SetPointer(Vector2 position, TouchPhase phase, Vector2 delta)
        {
            mousePosition = new Vector3(position.x, position.y, 0f);
            s_Down[0] = phase == TouchPhase.Began;
            s_Up[0] = phase == TouchPhase.Ended;
            s_Held[0] = phase != TouchPhase.Ended;
            s_Touches.Clear();
            s_Touches.Add(new Touch { position = position, deltaPosition = delta, phase = phase });
        }

        /// <summary>No finger down: what a frame after the pointer was lifted sees.</summary>
        internal static void ClearPointer()
        {
            for (int i = 0; i < 3; i++) s_Held[i] = s_Down[i] = s_Up[i] = false;
            s_Touches.Clear();
        }
    }
}
