/*
 * Fishing tutorial demo that forwards its cat and fishing steps to a TutorialFishingPoint. On each
 * reset it resets that point and reactivates every fish.
 */
using UnityEngine;

public class TutorialAnime_HowToFishing : TutorialAnimeBase
{
    [SerializeField]
    private Transform hand = null;
    [SerializeField]
    private TutorialFishingPoint tutorialFishingPoint = null;
    [SerializeField]
    private GameObject[] tutorialFishes = null;

    protected override void Awake()
    {
        base.Awake();

    }

    protected override void ResetAnimation()
    {
        base.ResetAnimation();

        tutorialFishingPoint.Reset();

        foreach(var fish in tutorialFishes)
        {
            fish.SetActive(true);
        }
    }

    public void SummonCat()
    {
        tutorialFishingPoint.SummonCat();
    }

    public void StartFishing()
    {
        tutorialFishingPoint.StartFishing();
    }

}
