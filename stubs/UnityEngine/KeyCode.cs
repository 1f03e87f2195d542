// Stand-in for the Unity engine: key codes.
namespace UnityEngine
{
    public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32 }
}
