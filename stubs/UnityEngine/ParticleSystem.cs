// Stand-in for the Unity engine: the particle system (keeps settings and play state; simulates nothing).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool m_Playing;

        public bool enableEmission { get; set; } = true;
        public float startSpeed { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;
        public int maxParticles { get; set; } = 1000;
        public float emissionRate { get; set; } = 10f;
        public float time { get; set; }
        public int particleCount { get; private set; }
        // A system that does not loop stops by itself once its duration has passed since Play.
        public bool loop { get; set; } = true;
        public float duration { get; set; } = 5f;
        float m_PlayedAt;
        public bool isPlaying { get { return m_Playing && (loop || Time.time - m_PlayedAt < duration); } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (var p in Family(withChildren)) { p.m_Playing = true; p.m_PlayedAt = Time.time; } }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (var p in Family(withChildren)) p.m_Playing = false; }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (var p in Family(withChildren)) { p.particleCount = 0; p.time = 0f; } }
        public void Emit(int count) { particleCount = Mathf.Min(maxParticles, particleCount + count); }

        ParticleSystem[] Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
    }
}
