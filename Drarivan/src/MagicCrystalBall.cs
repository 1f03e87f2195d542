/*
 * Adds a particle effect to SnowDome. The effect is shown and played when an action starts, and
 * hidden when an action ends while at most one bit remains set in sits. It is always hidden when
 * the routine completes.
 */
using UnityEngine;

public class MagicCrystalBall : SnowDome {

    [SerializeField]
    private ParticleSystem m_particle;

    public override void OnActionStart()
    {
        base.OnActionStart();

        this.m_particle.gameObject.SetActive(true);
        this.m_particle.Play();
    }

    public override void OnActionEnd()
    {
        base.OnActionEnd();

        if (Util.GetBitCount(this.sits) <= 1)
        {
            this.m_particle.Stop();
            this.m_particle.gameObject.SetActive(false);
        }
    }

    protected override void OnComplete()
    {
        base.OnComplete();

        this.m_particle.Stop();
        this.m_particle.gameObject.SetActive(false);
    }
}
