// Stand-in for the Unity engine's Input (UnityEngine): no device, so no mouse button; tests set the key and pointer
// state with the Set* hooks. A key set down counts as pressed this frame, during the next Engine frame, and is cleared
// after it. A touch the player makes through EventSystem.Click or Drag counts in touchCount the same way.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        static bool s_Touched;

        public static int touchCount => s_Touched ? 1 : 0;

        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);

        public static bool GetMouseButtonDown(int button) => false;

        public static void SetKeyDown(KeyCode key) => s_KeysDown.Add(key);

        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        internal static void Touch() => s_Touched = true;

        internal static void EndFrame()
        {
            s_KeysDown.Clear();
            s_Touched = false;
        }

        internal static void Reset()
        {
            EndFrame();
            mousePosition = default;
            multiTouchEnabled = true;
        }
    }
}
