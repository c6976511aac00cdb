// Stand-in for the Unity engine's Input (UnityEngine): no device; tests set the state with the Set* hooks. A key or
// mouse button set down counts as pressed this frame, during the next Engine frame, and is cleared after it.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static readonly HashSet<int> s_ButtonsDown = new HashSet<int>();

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount { get; private set; }

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);

        public static bool GetMouseButtonDown(int button) => s_ButtonsDown.Contains(button);

        public static void SetKeyDown(KeyCode key) => s_KeysDown.Add(key);

        public static void SetMouseButtonDown(int button) => s_ButtonsDown.Add(button);

        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        public static void SetTouchCount(int count) => touchCount = count;

        internal static void EndFrame()
        {
            s_KeysDown.Clear();
            s_ButtonsDown.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            mousePosition = default;
            touchCount = 0;
            multiTouchEnabled = true;
        }
    }
}
