/*
 * Adds two sets of sprite animations to a house. One set is started on Awake and left running. The
 * other follows the house's busy state each time the lights are toggled.
 */
using UnityEngine;

/// <summary>
/// スプライトアニメーションをどっかのタイミングで強制的に止めたり有効にする
/// </summary>
public class DecoHouseWithAnime : DecoHouse
{
    [SerializeField]
    protected SequencialAnime[] m_alwaysSeqAnime;       //常時アニメーションさせる
    [SerializeField]
    protected SequencialAnime[] m_seqAnime; //使われてない時なら消える何かのアニメーション

    protected override void Awake()
    {
        base.Awake();
        if (m_alwaysSeqAnime != null)
        {
            foreach (var ani in m_alwaysSeqAnime)
            {
                ani.Play(0, true);
            }
        }
    }

    /// <summary>
    /// After the base toggle, a busy house starts each of m_seqAnime that is not already playing,
    /// and an idle house stops them all. A null array skips this step.
    /// </summary>
    public override void ToggleLightUp()
    {
        base.ToggleLightUp();
        if (m_seqAnime != null)
        {
            if (IsBusy())
            {
                foreach (var ani in m_seqAnime)
                {
                    if (!ani.IsPlaying())
                    {
                        ani.Play(0, true);
                    }
                }
            }
            else
            {
                foreach (var ani in m_seqAnime)
                {
                    ani.Stop(true);
                }
            }
        }
    }
}
