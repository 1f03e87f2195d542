/*
 * Tutorial animation that adds nothing to the base class's setup and reset.
 */
using UnityEngine;

public class TutorialAnime_CDP2 : TutorialAnimeBase
{
    protected override void Awake()
    {
        base.Awake();

    }

    protected override void ResetAnimation()
    {
        base.ResetAnimation();
    }
}
