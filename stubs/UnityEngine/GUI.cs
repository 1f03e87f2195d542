// Stand-in for the Unity engine: the immediate-mode GUI (draws nothing; the fed mouse presses its buttons and typed text reaches the focused field).
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { normal.textColor = other.normal.textColor; }

        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
        internal float width = -1f, height = -1f;
        internal GUILayoutOption() { }
    }

    // Draws nothing. Each control takes its place on the GUI's screen (GUILayout stacks them in its areas, rows and
    // columns); a button answers the fed mouse released over it, the focused text control the text typed this frame.
    // The places of the last OnGUI pass are kept, so that the host can press a control by its label.
    public static class GUI
    {
        static GUISkin sSkin;
        static string s_NextName, s_Focus;
        static List<KeyValuePair<string, Rect>> s_Pass = new List<KeyValuePair<string, Rect>>();
        internal static List<KeyValuePair<string, Rect>> s_LastPass = new List<KeyValuePair<string, Rect>>();

        public static GUISkin skin { get { return sSkin ?? (sSkin = ScriptableObject.CreateInstance<GUISkin>()); } set { sSkin = value; } }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
        public static Color color { get; set; } = Color.white;

        public static bool Button(Rect position, string text) { return Released(Place(text, position)); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, text); }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, string text) { }
        public static void SetNextControlName(string name) { s_NextName = name; }
        public static void FocusControl(string name) { s_Focus = name; }

        internal static void BeginPass() { s_Pass = new List<KeyValuePair<string, Rect>>(); GUILayout.Reset(); }
        internal static void EndPass() { s_LastPass = s_Pass; }

        // The control's rectangle on the screen (origin top left, as the GUI counts), kept under its label.
        internal static Rect Place(string label, Rect r)
        {
            Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.x, r.y, 0f)), b = matrix.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0f));
            var screen = new Rect(a.x, a.y, b.x - a.x, b.y - a.y);
            s_Pass.Add(new KeyValuePair<string, Rect>(label, screen));
            return screen;
        }

        static bool Over(Rect screen)
        {
            Vector3 m = Input.mousePosition;
            float y = Screen.height - m.y;
            return m.x >= screen.x && m.x <= screen.xMax && y >= screen.y && y <= screen.yMax;
        }

        static bool Released(Rect screen) { return Input.GetMouseButtonUp(0) && Over(screen); }

        // A text control: a press over it focuses it; focused, it takes the text typed this frame ('\b' deletes).
        internal static string Text(string text, Rect screen)
        {
            string name = s_NextName ?? "#" + s_Pass.Count;
            s_NextName = null;
            if (Input.GetMouseButtonDown(0) && Over(screen)) s_Focus = name;
            if (s_Focus != name) return text;
            foreach (char c in Input.inputString) text = c == '\b' ? (text.Length > 0 ? text.Substring(0, text.Length - 1) : text) : text + (c == '\r' ? '\n' : c);
            return text;
        }
    }

    public static class GUILayout
    {
        const float kSpacing = 2f, kLineHeight = 20f;

        // A group lays its controls out from its origin: down a column, or along a row.
        class Group { public float x, y, width, used, extent; public bool row; }
        static readonly Stack<Group> s_Groups = new Stack<Group>();

        internal static void Reset() { s_Groups.Clear(); s_Groups.Push(new Group { width = Screen.width }); }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption { width = width }; }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption { height = height }; }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption { width = maxWidth }; }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption { height = minHeight }; }

        public static void Label(string text, params GUILayoutOption[] options) { Next(text, options); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(Next(text, options), text); }
        public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Text(text, GUI.Place(text, Next(text, options))); }
        public static string TextArea(string text, params GUILayoutOption[] options) { return TextField(text, options); }
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                if (i % xCount == 0) { if (i > 0) EndHorizontal(); BeginHorizontal(); }
                if (Button(texts[i], options)) selected = i;
            }
            if (texts.Length > 0) EndHorizontal();
            return selected;
        }
        public static void Space(float pixels) { Advance(s_Groups.Peek(), pixels, 0f); }
        public static void BeginHorizontal(params GUILayoutOption[] options) { Begin(true); }
        public static void EndHorizontal() { End(); }
        public static void BeginVertical(params GUILayoutOption[] options) { Begin(false); }
        public static void EndVertical() { End(); }
        public static void BeginArea(Rect screenRect) { s_Groups.Push(new Group { x = screenRect.x, y = screenRect.y, width = screenRect.width }); }
        public static void EndArea() { if (s_Groups.Count > 1) s_Groups.Pop(); }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { Begin(false); return scrollPosition; }
        public static void EndScrollView() { End(); }

        static void Begin(bool row)
        {
            Group parent = s_Groups.Peek();
            float x = parent.row ? parent.x + parent.used : parent.x, y = parent.row ? parent.y : parent.y + parent.used;
            s_Groups.Push(new Group { x = x, y = y, width = parent.row ? parent.width - parent.used : parent.width, row = row });
        }

        static void End()
        {
            if (s_Groups.Count < 2) return;
            Group g = s_Groups.Pop();
            Advance(s_Groups.Peek(), g.row ? g.used : g.extent, g.row ? g.extent : g.used);
        }

        // Moves a group on past a control of the given length along it and breadth across it.
        static void Advance(Group g, float along, float across)
        {
            g.used += along + kSpacing;
            g.extent = Mathf.Max(g.extent, across);
        }

        // The next control's place: its own width and height, or a width from its text and a line's height.
        static Rect Next(string text, GUILayoutOption[] options)
        {
            float w = -1f, h = -1f;
            foreach (var o in options) { if (o.width >= 0f) w = o.width; if (o.height >= 0f) h = o.height; }
            Group g = s_Groups.Peek();
            if (w < 0f) w = g.row ? 10f + 8f * (text ?? string.Empty).Length : g.width;
            if (h < 0f) h = kLineHeight;
            var r = g.row ? new Rect(g.x + g.used, g.y, w, h) : new Rect(g.x, g.y + g.used, w, h);
            if (g.row) Advance(g, w, h); else Advance(g, h, w);
            return r;
        }
    }
}
