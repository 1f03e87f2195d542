// Stand-in for the Unity engine: the screen size, set by the host (EngineLoop.SetScreen).
namespace UnityEngine
{
    public static class Screen
    {
        internal static int s_Width = 1136, s_Height = 640;
        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
    }
}
