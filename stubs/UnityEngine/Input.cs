// Stand-in for Unity's Input (touches, keys, axes, accelerometer). The host fills the feed
// (SetTouches, SetKey, SetAxis, SetAcceleration) before a frame; PlayerLoop.RunFrame clears the
// frame's touches and key-down/up events at its end.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    public struct Touch
    {
        public Touch(TouchPhase phase, Vector2 position, int fingerId = 0)
        {
            this.phase = phase;
            this.position = position;
            this.fingerId = fingerId;
        }

        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public int fingerId { get; set; }
    }

    public static class Input
    {
        static Touch[] touches = new Touch[0];
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> downs = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> ups = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return downs.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return ups.Contains(key); }

        /// <summary>
        /// An axis that was never set reads 0 here, while Unity throws an ArgumentException for an
        /// axis name that is not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float v;
            return axisName != null && axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static Vector3 acceleration { get; private set; }

        // The host's feed.
        public static void SetTouches(params Touch[] frameTouches) { touches = frameTouches == null ? new Touch[0] : (Touch[])frameTouches.Clone(); }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) { downs.Add(key); held.Add(key); }
            else { ups.Add(key); held.Remove(key); }
        }

        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetAcceleration(Vector3 value) { acceleration = value; }

        internal static void EndFrame()
        {
            touches = new Touch[0];
            downs.Clear();
            ups.Clear();
        }

        internal static void ResetAll()
        {
            EndFrame();
            held.Clear();
            axes.Clear();
            acceleration = Vector3.zero;
        }
    }
}
