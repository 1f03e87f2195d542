/*
 * Shows a star particle effect in short random bursts while the object is near the screen, and
 * hides it otherwise. OnEnable caches the emitter and renderer and starts a single looping
 * coroutine only when both components exist; OnDisable stops that coroutine. Each cycle waits
 * 0.5–1.5 s, then either emits for 3 s or, after padding the cycle out, switches both components
 * off.
 */
using UnityEngine;
using System.Collections;

public class HarvestStarManager : MonoBehaviour
{
    ParticleEmitter m_StarEmitter;
    ParticleRenderer m_Renderer;

    Coroutine m_EmitRoutine;

    /// <summary>
    /// Chance per cycle of emitting when on screen; 0.5 gives about one burst in two cycles, and 0
    /// or below means the effect never emits.
    /// </summary>
    public float m_ParticleRate = 0.5f;

    void OnEnable()
    {
        m_StarEmitter = GetComponent<ParticleEmitter>();
        m_Renderer    = GetComponent<ParticleRenderer>();

        if(m_StarEmitter != null && m_Renderer != null)
        {
            m_EmitRoutine = StartCoroutine(EmitRoutine());
        }
    }

    void OnDisable()
    {
        StopCoroutine(m_EmitRoutine);
        m_EmitRoutine = null;
    }

    IEnumerator EmitRoutine()
    {
        while(true)
        {
            float wait = Random.Range(0.5f, 1.5f);
            yield return new WaitForSeconds(wait);

            // Emits only when GameCamera.OutOfScreen reports the position as on screen with the
            // 7.5 margin and a random roll falls below m_ParticleRate.
            if(!GameCamera.OutOfScreen(transform.position, 7.5f) && Random.value < m_ParticleRate)
            {
                if (m_Renderer.enabled == false)
                {
                    m_StarEmitter.enabled   = true;
                    m_Renderer.enabled      = true;
                }

                m_StarEmitter.emit = true;
                yield return new WaitForSeconds(3f);

                m_StarEmitter.emit = false;
                // The padding makes an emitting cycle last 5 s in total whatever the first wait
                // was; with wait 0.8 that is 0.8 + 3 + 1.2.
                yield return new WaitForSeconds(2f - wait);
            }
            else
            {
                // A skipped cycle lasts 2 s in total, and the effect is switched off only after
                // that padding.
                yield return new WaitForSeconds(2f - wait);
                
                if (m_Renderer.enabled == true)
                {
                    m_StarEmitter.enabled   = false;
                    m_Renderer.enabled      = false;
                }
            }
        }
    }
}
