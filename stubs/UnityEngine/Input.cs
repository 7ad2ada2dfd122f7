// Stand-in for the Unity engine (plain replacement so the game's scripts run without Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Input state set by the host: the pointer, mouse buttons (a change shows as Down/Up for the
    /// next frame) and key presses (Down and Up in the next frame). There is no touch device.
    /// </summary>
    public static class Input
    {
        static readonly bool[] held = new bool[3], wentDown = new bool[3], wentUp = new bool[3];
        internal static readonly List<KeyCode> keysThisFrame = new List<KeyCode>();

        /// <summary>Screen pixels, (0,0) at the bottom left.</summary>
        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException(nameof(index), "no touch device"); }

        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return wentDown[button]; }
        public static bool GetMouseButtonUp(int button) { return wentUp[button]; }
        public static bool GetKey(KeyCode key) { return keysThisFrame.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysThisFrame.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysThisFrame.Contains(key); }

        public static void SetMouseButton(int button, bool down)
        {
            if (down && !held[button]) wentDown[button] = true;
            if (!down && held[button]) wentUp[button] = true;
            held[button] = down;
        }

        /// <summary>A key pressed and released: seen by the next frame (and its OnGUI as a KeyDown event).</summary>
        public static void PressKey(KeyCode key) { keysThisFrame.Add(key); }

        internal static void EndFrame()
        {
            Array.Clear(wentDown, 0, 3);
            Array.Clear(wentUp, 0, 3);
            keysThisFrame.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            Array.Clear(held, 0, 3);
            mousePosition = Vector3.zero;
        }
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Menu = 319
    }
}
