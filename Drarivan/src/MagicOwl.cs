/*
 * Starts its sequential animation as soon as the component wakes.
 */
using UnityEngine;

public class MagicOwl : MonoBehaviour {

    [SerializeField]
    private SequencialAnime m_anime;

    void Awake()
    {
        this.m_anime.Play(0, true, null);
    }
}
