// Stand-in for Unity's Input, a plain device stand-in: keys, axes, touches and joystick names are set by the
// host through setters of the stand-in's own (SetKey, SetAxis, SetTouches, SetJoystickNames, touchSupported);
// "down" and "up" hold for the one frame in which the state changed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Comma = 44,
        Period = 46,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Joystick1Button0 = 350,
        Joystick1Button1 = 351,
        Joystick2Button0 = 370,
        Joystick2Button1 = 371,
        Joystick3Button0 = 390,
        Joystick3Button1 = 391,
        Joystick4Button0 = 410,
        Joystick4Button1 = 411,
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] m_Touches = new Touch[0];
        static string[] m_JoystickNames = new string[0];

        /// <summary>Stand-in's own: presses (true) or releases (false) a key; GetKeyDown/GetKeyUp report it in the next frame.</summary>
        public static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown && held.Add(key)) down.Add(key);
            if (!isDown && held.Remove(key)) up.Add(key);
        }

        /// <summary>Stand-in's own: the value GetAxis(name) answers until set again.</summary>
        public static void SetAxis(string name, float value) { axes[name] = value; }

        /// <summary>Stand-in's own: the touches answered until set again.</summary>
        public static void SetTouches(Touch[] touches) { m_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone(); }

        /// <summary>Stand-in's own: the names GetJoystickNames() answers.</summary>
        public static void SetJoystickNames(string[] names) { m_JoystickNames = names == null ? new string[0] : (string[])names.Clone(); }

        public static bool touchSupported { get; set; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }

        public static Touch[] touches { get { return (Touch[])m_Touches.Clone(); } }
        public static int touchCount { get { return m_Touches.Length; } }

        public static string[] GetJoystickNames() { return (string[])m_JoystickNames.Clone(); }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void ResetState()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            axes.Clear();
            m_Touches = new Touch[0];
            m_JoystickNames = new string[0];
            touchSupported = false;
        }
    }
}
