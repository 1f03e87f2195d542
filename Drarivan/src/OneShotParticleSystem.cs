/*
 * Plays the child particle system on Awake and destroys this object in the first frame the system
 * reports it is no longer playing.
 */
using UnityEngine;

public class OneShotParticleSystem : MonoBehaviour
{
    private ParticleSystem m_CacheParticleSystem;

    private ParticleSystem m_ParticleSystem
    {
        get
        {
            if (m_CacheParticleSystem == null)
            {
                // The child named "Particle" is looked up once and cached; a missing child makes
                // FindChild return null, and the GetComponent call on it then fails.
                m_CacheParticleSystem = transform.FindChild("Particle").GetComponent<ParticleSystem>();
            }

            return m_CacheParticleSystem;
        }
    }

    private void Awake()
    {
        m_ParticleSystem.Play();
    }

    private void Update()
    {
        // Checked every frame, so the object lives exactly as long as the child system keeps
        // playing.
        if (m_ParticleSystem.isPlaying == false)
        {
            Destroy(gameObject);
        }
    }
}
