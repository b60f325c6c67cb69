// Stand-in for UnityEngine.Input (Unity engine): keys, named buttons and axes, mouse button 0 and touches, all fed by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only Began and Moved exist here; Unity's TouchPhase also has Stationary, Ended and Canceled.
    /// </summary>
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
        /// <summary>
        /// An unknown button name gives false in this stub, unlike Unity, which throws for a button
        /// not set up in the input settings.
        /// </summary>
        public static bool GetButton(string buttonName) => current.Contains(Button(buttonName));
        public static bool GetButtonDown(string buttonName) => Down(Button(buttonName));
        /// <summary>
        /// The stored value comes back unsmoothed, and an unknown axis gives 0, unlike Unity, which
        /// smooths GetAxis and throws for an axis not set up.
        /// </summary>
        public static float GetAxis(string axisName) { lock (held) return axes.TryGetValue(axisName, out var v) ? v : 0f; }
        /// <summary>
        /// Any button other than 0 always gives false in this stub, while Unity also reports the
        /// right, middle and further mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && Down(Mouse0);
        public static Touch[] touches => (Touch[])frameTouches.Clone();
    }

    // The keys the scripts, the README and the tests press, with Unity's values.
    public enum KeyCode
    {
        Escape = 27, P = 112, Keypad1 = 257, Keypad2, Keypad3, Keypad4, Keypad5,
        Home = 278, End, PageUp, PageDown, F1 = 282, F2, F5 = 286, F8 = 289, F10 = 291
    }
}
