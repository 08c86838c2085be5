// Stand-in for UnityEngine.Input and KeyCode: keys pressed, held and released per frame as the player types them,
// GetAxis from the arrow and WASD keys (raw -1 / 0 / 1), mouse button 0.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Backspace = 8, Return = 13, Space = 32,
        A = 97, D = 100, G = 103, L = 108, Q = 113, S = 115, W = 119,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323
    }

    public class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly List<(KeyCode key, bool press)> queued = new List<(KeyCode, bool)>();
        static readonly List<KeyCode> releaseNext = new List<KeyCode>();

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            queued.Clear();
            releaseNext.Clear();
        }

        // hold / release: the change shows on the next frame. Tap: down for one frame, up on the frame after.
        internal static void Hold(KeyCode key) => queued.Add((key, true));
        internal static void Release(KeyCode key) => queued.Add((key, false));

        internal static void Tap(KeyCode key)
        {
            queued.Add((key, true));
            releaseNext.Add(key);
        }

        internal static void BeginFrame()
        {
            foreach (var (key, press) in queued)
            {
                if (press && held.Add(key)) down.Add(key);
                if (!press && held.Remove(key)) up.Add(key);
            }
            queued.Clear();
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            foreach (KeyCode key in releaseNext) queued.Add((key, false));
            releaseNext.Clear();
        }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        /// <summary>
        /// Only button 0 is tracked here, so any other button number gives false, unlike Unity,
        /// where buttons 1 and 2 are the right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held.Contains(KeyCode.Mouse0);
        public static bool GetMouseButtonUp(int button) => button == 0 && up.Contains(KeyCode.Mouse0);
        /// <summary>
        /// Always 0 in this stub, whereas Unity reports the number of fingers currently touching
        /// the screen.
        /// </summary>
        public static int touchCount => 0;

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Axis(KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A);
                case "Vertical": return Axis(KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S);
                default:
                    // An axis name that is not set up gives an error log and 0 here, unlike Unity,
                    // which throws an ArgumentException.
                    Debug.LogError($"Input Axis {axisName} is not setup.");
                    return 0f;
            }
        }

        static float Axis(KeyCode pos, KeyCode pos2, KeyCode neg, KeyCode neg2) =>
            (held.Contains(pos) || held.Contains(pos2) ? 1f : 0f) - (held.Contains(neg) || held.Contains(neg2) ? 1f : 0f);
    }
}
