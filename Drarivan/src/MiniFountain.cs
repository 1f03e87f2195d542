/*
 * Decoration that starts its sequential animation in Awake; its Update only calls the base Update.
 */
using UnityEngine;

/// <summary>
/// ミニ噴水
/// </summary>
public class MiniFountain : DecopartsManager
{
    /// <summary>
    /// アニメーション
    /// </summary>
    [SerializeField] private SequencialAnime m_anime;

    protected override void Awake()
    {
        base.Awake();
        m_anime.Play(0, true, null);
    }

    protected override void Update()
    {
        base.Update();
    }
}
