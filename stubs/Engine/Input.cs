// Stand-in for UnityEngine.Input (Unity engine): keys, named buttons and axes, mouse button 0 and touches, all fed by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1 }

    public struct Touch
    {
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Host-side state: what is held, and what is pressed for the next frame only.
        static readonly HashSet<string> held = new HashSet<string>(), pressNext = new HashSet<string>();
        static HashSet<string> current = new HashSet<string>(), previous = new HashSet<string>(), pressedNow = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] nextTouches = new Touch[0], frameTouches = new Touch[0];

        static string Key(KeyCode k) => "key:" + k;
        static string Button(string b) => "button:" + b;
        const string Mouse0 = "mouse:0";

        // Host API
        public static void PressKey(KeyCode key) { lock (held) pressNext.Add(Key(key)); }
        public static void SetKey(KeyCode key, bool down) { lock (held) { if (down) held.Add(Key(key)); else held.Remove(Key(key)); } }
        public static void PressButton(string name) { lock (held) pressNext.Add(Button(name)); }
        public static void SetAxis(string name, float value) { lock (held) axes[name] = value; }
        public static void Tap() { lock (held) pressNext.Add(Mouse0); }
        public static void SetTouches(params Touch[] touches) { lock (held) nextTouches = touches ?? new Touch[0]; }

        // Called by the engine at the start of each frame.
        internal static void NextFrame()
        {
            lock (held)
            {
                previous = current;
                current = new HashSet<string>(held);
                current.UnionWith(pressNext);
                pressedNow = new HashSet<string>(pressNext);
                pressNext.Clear();
                frameTouches = nextTouches;
                nextTouches = new Touch[0];
            }
        }

        internal static void Clear()
        {
            lock (held)
            {
                held.Clear(); pressNext.Clear(); axes.Clear();
                current = new HashSet<string>(); previous = new HashSet<string>(); pressedNow = new HashSet<string>();
                nextTouches = frameTouches = new Touch[0];
            }
        }

        static bool Down(string id) => pressedNow.Contains(id) || (current.Contains(id) && !previous.Contains(id));

        public static bool GetKey(KeyCode key) => current.Contains(Key(key));
        public static bool GetKeyDown(KeyCode key) => Down(Key(key));
        public static bool GetButton(string buttonName) => current.Contains(Button(buttonName));
        public static bool GetButtonDown(string buttonName) => Down(Button(buttonName));
        public static float GetAxis(string axisName) { lock (held) return axes.TryGetValue(axisName, out var v) ? v : 0f; }
        public static bool GetMouseButtonDown(int button) => button == 0 && Down(Mouse0);
        public static Touch[] touches => (Touch[])frameTouches.Clone();
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9
    }
}
