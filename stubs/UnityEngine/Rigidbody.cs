// Stand-in for the Unity engine: the rigid body (settings only; nothing simulated but the trigger messages, see Physics).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }

        // Every body made, for the trigger pass.
        internal static readonly List<Rigidbody> s_All = new List<Rigidbody>();
        public Rigidbody() { s_All.Add(this); }
    }
}
