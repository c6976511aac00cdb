// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine GUI, GUILayout, GUISkin, GUIStyle): draws nothing;
// a button returns true once when a test has set GUI.PressedButton to its text.
namespace UnityEngine
{
    public class GUI
    {
        static GUISkin s_Skin;

        static GUI() { Engine.Resetting += () => { PressedButton = null; s_Skin = null; contentColor = Color.white; }; }

        // Hook for tests and the host: the text of the button that the player presses next.
        public static string PressedButton;

        public static Color contentColor = Color.white;

        public static GUISkin skin => s_Skin ?? (s_Skin = new GUISkin());

        public delegate void WindowFunction(int id);

        public static bool Button(Rect position, string text) => Pressed(text);

        /// <summary>
        /// Empty in this stub, while in Unity it lets the player drag the window by that area.
        /// </summary>
        public static void DragWindow(Rect position) { }

        internal static bool Pressed(string text)
        {
            if (text == null || text != PressedButton) return false;
            PressedButton = null;
            return true;
        }
    }

    public class GUILayout
    {
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            func(id);
            return screenRect;
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Pressed(text);
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        /// <summary>
        /// Gives back the position it was given, while Unity returns the position after the
        /// player's scrolling.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style) => scrollPosition;
        public static void EndScrollView() { }
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
    }

    public sealed class GUILayoutOption
    {
    }

    public sealed class GUISkin
    {
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle scrollView { get; set; } = new GUIStyle();
        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle();
        public GUIStyle verticalScrollbarThumb { get; set; } = new GUIStyle();
    }

    public sealed class GUIStyle
    {
        public GUIStyle() { }
        /// <summary>
        /// Copies only these three settings, while Unity's copy constructor copies every setting of
        /// the style.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            fixedWidth = other.fixedWidth;
            fontSize = other.fontSize;
            normal = new GUIStyleState { background = other.normal.background };
        }

        public float fixedWidth { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public sealed class GUIStyleState
    {
        public Texture2D background { get; set; }
    }
}
