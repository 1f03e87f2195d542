// Stand-in for the Unity engine: the rigid body (settings only; nothing simulated).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
    }
}
