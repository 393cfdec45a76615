// Stand-in for the Unity engine, written for this project so that the game's scripts build and run
// without Unity. It is not Unity's code: only the members the game calls. Input answers from what the
// host set for the current frame (StandIn.Player.MoveMouse / PressMouse / ReleaseMouse / ReleaseKey).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Escape = 27,
        Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56,
        S = 115,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Per mouse button, the presses (true) and releases (false) still to come, one a frame.
        static readonly Dictionary<int, Queue<bool>> mouseQueue = new Dictionary<int, Queue<bool>>();
        static readonly List<KeyCode> keyQueue = new List<KeyCode>();
        static readonly HashSet<int> held = new HashSet<int>();
        static readonly HashSet<int> down = new HashSet<int>();
        static readonly HashSet<int> up = new HashSet<int>();
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButtonDown(int button) { return down.Contains(button); }
        public static bool GetMouseButton(int button) { return held.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(button); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Vector3 acceleration { get { return Vector3.zero; } }

        internal static void Queue(int button, bool press)
        {
            if (!mouseQueue.TryGetValue(button, out Queue<bool> q)) mouseQueue[button] = q = new Queue<bool>();
            q.Enqueue(press);
        }

        internal static void QueueKeyUp(KeyCode key) { keyQueue.Add(key); }

        internal static void BeginFrame()
        {
            foreach (var pair in mouseQueue)
            {
                if (pair.Value.Count == 0) continue;
                if (pair.Value.Dequeue()) { if (held.Add(pair.Key)) down.Add(pair.Key); }
                else if (held.Remove(pair.Key)) up.Add(pair.Key);
            }
            var later = new List<KeyCode>();
            foreach (KeyCode key in keyQueue) if (!keysUp.Add(key)) later.Add(key);
            keyQueue.Clear();
            keyQueue.AddRange(later);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            keysUp.Clear();
        }
    }
}
