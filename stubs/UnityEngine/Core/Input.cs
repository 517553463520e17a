// Stand-in for UnityEngine.Input (Unity engine): keys, mouse, axes, buttons and touches set through EngineLoop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float pressure { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>(), s_Pressed = new HashSet<KeyCode>();
        static readonly HashSet<string> s_ButtonsHeld = new HashSet<string>(), s_ButtonsDown = new HashSet<string>(), s_ButtonsUp = new HashSet<string>(), s_ButtonsPressed = new HashSet<string>();
        internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        internal static Vector3 s_MousePosition;
        internal static Vector2 s_ScrollDelta;
        internal static Touch[] s_Touches = new Touch[0];
        static Dictionary<string, KeyCode> s_Names;

        /// <summary>Keys the usual virtual buttons answer to.</summary>
        static readonly Dictionary<string, KeyCode[]> s_ButtonKeys = new Dictionary<string, KeyCode[]>
        {
            ["Fire1"] = new[] { KeyCode.LeftControl, KeyCode.Mouse0 }, ["Fire2"] = new[] { KeyCode.LeftAlt, KeyCode.Mouse1 },
            ["Fire3"] = new[] { KeyCode.LeftShift, KeyCode.Mouse2 }, ["Jump"] = new[] { KeyCode.Space },
            ["Submit"] = new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space }, ["Cancel"] = new[] { KeyCode.Escape },
        };

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetKey(string name) => GetKey(KeyFromName(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
        public static bool GetKeyUp(string name) => GetKeyUp(KeyFromName(name));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static Vector3 mousePosition => s_MousePosition;
        public static Vector2 mouseScrollDelta => s_ScrollDelta;
        public static bool mousePresent => true;
        public static bool anyKey => s_Held.Count > 0 || s_ButtonsHeld.Count > 0;
        public static bool anyKeyDown => s_Down.Count > 0 || s_ButtonsDown.Count > 0;
        /// <summary>
        /// Always empty here, unlike Unity, which returns the characters typed during the frame.
        /// </summary>
        public static string inputString => "";
        /// <summary>
        /// Fixed false here even while touches are fed through SetTouches, unlike Unity, which
        /// reports whether the device supports touch.
        /// </summary>
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static int touchCount => s_Touches.Length;
        public static Touch GetTouch(int index) => s_Touches[index];
        /// <summary>
        /// Always zero here, unlike Unity, which returns the device accelerometer reading.
        /// </summary>
        public static Vector3 acceleration => Vector3.zero;

        /// <summary>
        /// Values change at once, with none of the sensitivity or gravity smoothing Unity applies
        /// to key-driven axes. An axis that is neither set nor known gives 0 here, while Unity
        /// throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out float v) ? v : KeyAxis(axisName);
        /// <summary>
        /// Only the sign of GetAxis is returned here, so a mouse-delta axis set to 3.5 reads 1.
        /// Unity returns the unsmoothed raw value.
        /// </summary>
        public static float GetAxisRaw(string axisName) { float v = GetAxis(axisName); return v > 0f ? 1f : v < 0f ? -1f : 0f; }

        static float KeyAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                case "Mouse ScrollWheel": return s_ScrollDelta.y;
                default: return 0f;
            }
        }

        static bool AnyKey(string button, Func<KeyCode, bool> test)
        {
            if (s_ButtonKeys.TryGetValue(button, out KeyCode[] keys)) foreach (KeyCode k in keys) if (test(k)) return true;
            return false;
        }
        /// <summary>
        /// A button name with no mapping and no held state gives false here, unlike Unity, which
        /// throws for a button that is not set up.
        /// </summary>
        public static bool GetButton(string buttonName) => s_ButtonsHeld.Contains(buttonName) || AnyKey(buttonName, GetKey);
        public static bool GetButtonDown(string buttonName) => s_ButtonsDown.Contains(buttonName) || AnyKey(buttonName, GetKeyDown);
        public static bool GetButtonUp(string buttonName) => s_ButtonsUp.Contains(buttonName) || AnyKey(buttonName, GetKeyUp);
        /// <summary>
        /// Only the axis values set through SetAxis are cleared here, so held keys still drive
        /// Horizontal, Vertical and buttons. Unity resets all axes and buttons to zero for one
        /// frame.
        /// </summary>
        public static void ResetInputAxes() => s_Axes.Clear();

        static KeyCode KeyFromName(string name)
        {
            if (s_Names == null)
            {
                var d = new Dictionary<string, KeyCode>();
                for (char c = 'a'; c <= 'z'; c++) d[c.ToString()] = KeyCode.A + (c - 'a');
                for (int i = 0; i <= 9; i++) { d[i.ToString()] = KeyCode.Alpha0 + i; d["[" + i + "]"] = KeyCode.Keypad0 + i; }
                for (int i = 1; i <= 15; i++) d["f" + i] = KeyCode.F1 + (i - 1);
                for (int i = 0; i <= 6; i++) d["mouse " + i] = KeyCode.Mouse0 + i;
                string[] names = { "space", "return", "enter", "escape", "tab", "backspace", "delete", "insert", "home", "end", "page up", "page down",
                    "up", "down", "left", "right", "left shift", "right shift", "left ctrl", "right ctrl", "left alt", "right alt",
                    "left cmd", "right cmd", "caps lock", "numlock", "scroll lock", "pause", "[+]", "[-]", "[*]", "[/]", "[.]", "[=]",
                    "-", "=", "[", "]", "\\", ";", "'", ",", ".", "/", "`", "help", "print", "menu" };
                KeyCode[] codes = { KeyCode.Space, KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Escape, KeyCode.Tab, KeyCode.Backspace, KeyCode.Delete,
                    KeyCode.Insert, KeyCode.Home, KeyCode.End, KeyCode.PageUp, KeyCode.PageDown, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow,
                    KeyCode.RightArrow, KeyCode.LeftShift, KeyCode.RightShift, KeyCode.LeftControl, KeyCode.RightControl, KeyCode.LeftAlt, KeyCode.RightAlt,
                    KeyCode.LeftCommand, KeyCode.RightCommand, KeyCode.CapsLock, KeyCode.Numlock, KeyCode.ScrollLock, KeyCode.Pause, KeyCode.KeypadPlus,
                    KeyCode.KeypadMinus, KeyCode.KeypadMultiply, KeyCode.KeypadDivide, KeyCode.KeypadPeriod, KeyCode.KeypadEquals,
                    KeyCode.Minus, KeyCode.Equals, KeyCode.LeftBracket, KeyCode.RightBracket, KeyCode.Backslash, KeyCode.Semicolon, KeyCode.Quote,
                    KeyCode.Comma, KeyCode.Period, KeyCode.Slash, KeyCode.BackQuote, KeyCode.Help, KeyCode.Print, KeyCode.Menu };
                for (int i = 0; i < names.Length; i++) d[names[i]] = codes[i];
                s_Names = d;
            }
            if (name != null && s_Names.TryGetValue(name, out KeyCode k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        // ---- set by EngineLoop ----
        internal static void Press(KeyCode key) { Hold(key, true); s_Pressed.Add(key); }
        internal static void Hold(KeyCode key, bool down)
        {
            if (down) { if (s_Held.Add(key)) s_Down.Add(key); }
            else if (s_Held.Remove(key)) s_Up.Add(key);
        }
        internal static void PressButton(string b) { HoldButton(b, true); s_ButtonsPressed.Add(b); }
        internal static void HoldButton(string b, bool down)
        {
            if (down) { if (s_ButtonsHeld.Add(b)) s_ButtonsDown.Add(b); }
            else if (s_ButtonsHeld.Remove(b)) s_ButtonsUp.Add(b);
        }

        /// <summary>End of a frame: "down"/"up" last one frame; pressed keys are released for the next frame.</summary>
        internal static void EndFrame()
        {
            s_Down.Clear(); s_Up.Clear(); s_ButtonsDown.Clear(); s_ButtonsUp.Clear();
            foreach (KeyCode k in s_Pressed) Hold(k, false);
            foreach (string b in s_ButtonsPressed) HoldButton(b, false);
            s_Pressed.Clear(); s_ButtonsPressed.Clear();
            s_ScrollDelta = Vector2.zero;
            s_Touches = new Touch[0];
        }

        internal static void ResetInput()
        {
            s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_Pressed.Clear();
            s_ButtonsHeld.Clear(); s_ButtonsDown.Clear(); s_ButtonsUp.Clear(); s_ButtonsPressed.Clear();
            s_Axes.Clear(); s_MousePosition = Vector3.zero; s_ScrollDelta = Vector2.zero; s_Touches = new Touch[0];
        }
    }
}
