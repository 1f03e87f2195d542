// Stand-in for the Unity engine: the legacy particle components (keep settings; simulate nothing).
namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
        public bool enabled { get; set; } = true;
        public bool emit { get; set; } = true;
        public float minEmission { get; set; } = 50f;
        public float maxEmission { get; set; } = 50f;
        public Vector3 localVelocity { get; set; }
        public Vector3 rndVelocity { get; set; }
        public Vector3 worldVelocity { get; set; }
        public float minSize { get; set; } = 0.1f;
        public float maxSize { get; set; } = 0.1f;
        public int particleCount { get; private set; }

        /// <summary>
        /// Only the count grows, and particles never expire here, whereas in Unity legacy particles
        /// die when their energy runs out and particleCount drops again.
        /// </summary>
        public void Emit() { particleCount += Mathf.RoundToInt(Random.Range(minEmission, maxEmission)); }
        public void Emit(int count) { particleCount += count; }
        public void ClearParticles() { particleCount = 0; }
    }

    public class EllipsoidParticleEmitter : ParticleEmitter { }

    public class ParticleAnimator : Component
    {
        public Vector3 force { get; set; }
        public Vector3 rndForce { get; set; }
        public Vector3 worldRotationAxis { get; set; }
    }

    public class ParticleRenderer : Renderer { }
}
