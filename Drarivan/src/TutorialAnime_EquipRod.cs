/*
 * Tutorial animation that relies entirely on the base class for setup and reset.
 */
using UnityEngine;

public class TutorialAnime_EquipRod : TutorialAnimeBase
{
    [SerializeField]
    private Transform hand = null;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void ResetAnimation()
    {
        base.ResetAnimation();
    }
}
