// Stand-in for the Unity engine: touch, mouse, key and typed-text input, fed by the host (EngineLoop.Feed*).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    // No location hardware: the service stays off.
    public class LocationService
    {
        public bool isEnabledByUser { get { return false; } }
        public LocationServiceStatus status { get { return LocationServiceStatus.Stopped; } }
    }

    public static class Input
    {
        internal static Vector3 s_MousePosition;
        internal static bool[] s_Next = new bool[3], s_Now = new bool[3], s_Prev = new bool[3];
        internal static Touch[] s_Touches = new Touch[0], s_FrameTouches = new Touch[0];
        internal static readonly HashSet<KeyCode> s_NextKeys = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_PrevKeys = new HashSet<KeyCode>();
        static readonly LocationService s_Location = new LocationService();
        internal static string s_NextText = string.Empty;
        static string s_Text = string.Empty;

        // Buttons and keys hold until fed again; touches hold for one frame.
        internal static void BeginFrame()
        {
            s_Prev = s_Now; s_Now = (bool[])s_Next.Clone();
            s_PrevKeys = s_Keys; s_Keys = new HashSet<KeyCode>(s_NextKeys);
            s_FrameTouches = s_Touches; s_Touches = new Touch[0];
            s_Text = s_NextText; s_NextText = string.Empty;
        }

        public static Vector3 mousePosition { get { return s_MousePosition; } }
        // The text typed this frame.
        public static string inputString { get { return s_Text; } }
        public static bool GetMouseButton(int button) { return s_Now[button]; }
        public static bool GetMouseButtonDown(int button) { return s_Now[button] && !s_Prev[button]; }
        public static bool GetMouseButtonUp(int button) { return !s_Now[button] && s_Prev[button]; }
        public static int touchCount { get { return s_FrameTouches.Length; } }
        public static Touch GetTouch(int index) { return s_FrameTouches[index]; }
        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key) && !s_PrevKeys.Contains(key); }
        /// <summary>
        /// Names are parsed as KeyCode members, ignoring case, and an unknown name gives false.
        /// Unity reads its own key names instead and throws an ArgumentException for a name it
        /// doesn't know.
        /// </summary>
        public static bool GetKeyDown(string name) { KeyCode k; return System.Enum.TryParse(name, true, out k) && GetKeyDown(k); }
        // The default virtual buttons: Fire1..3 are the mouse buttons.
        public static bool GetButton(string buttonName) { int b = Button(buttonName); return b >= 0 && GetMouseButton(b); }
        public static bool GetButtonUp(string buttonName) { int b = Button(buttonName); return b >= 0 && GetMouseButtonUp(b); }
        /// <summary>
        /// Any other name gives -1, and so false, whereas Unity throws an ArgumentException for a
        /// button that is not set up. The keys that Unity's defaults also bind to Fire1..3 are
        /// never read.
        /// </summary>
        static int Button(string name) { return name == "Fire1" ? 0 : name == "Fire2" ? 1 : name == "Fire3" ? 2 : -1; }
        public static LocationService location { get { return s_Location; } }
    }
}
