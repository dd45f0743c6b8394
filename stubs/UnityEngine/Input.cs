// Stands in for the Unity engine (no engine runs here): Input, touches and key codes. The host queues
// its input through EngineStandIn.Engine; each frame the engine works out the touch phases from it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Touch[] _touches = new Touch[0];
        internal static Vector3 _mousePosition;
        internal static readonly bool[] _mouseDown = new bool[3];
        internal static readonly bool[] _mouseHeld = new bool[3];
        internal static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        internal static float _scroll;

        public static int touchCount { get { return _touches.Length; } }
        public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= _touches.Length) throw new ArgumentException("Index out of bounds.");
            return _touches[index];
        }

        public static Vector3 mousePosition { get { return _mousePosition; } }

        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && _mouseDown[button]; }

        /// <summary>True during the frame the key went down.</summary>
        public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }

        /// <summary>"Mouse ScrollWheel": the wheel during this frame; other axes rest at 0.</summary>
        public static float GetAxis(string axisName)
        {
            if (axisName == "Mouse ScrollWheel") return _scroll;
            return 0f;
        }

        internal static void ClearFrame()
        {
            for (int i = 0; i < 3; i++) _mouseDown[i] = false;
            _keysDown.Clear();
            _scroll = 0f;
        }
    }

    public enum KeyCode
    {
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
    }
}
