// Stand-in for the Unity engine: the download cache, always ready.
namespace UnityEngine
{
    public static class Caching
    {
        public static bool ready { get { return true; } }
    }
}
