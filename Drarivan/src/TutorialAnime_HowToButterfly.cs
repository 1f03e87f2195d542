/*
 * Butterfly tutorial demo whose ActiveFlowerSeeds briefly shows five flower seeds together, each
 * playing its own appear clip.
 */
using UnityEngine;
using System.Collections;

public class TutorialAnime_HowToButterfly : TutorialAnimeBase
{
    [SerializeField]
    private Transform hand = null;
    [SerializeField]
    private Animation[] tutorialSeeds = null;
    [SerializeField]
    private float seedTimeDistance = 0.2f;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void ResetAnimation()
    {
        base.ResetAnimation();
    }

    public void ActiveFlowerSeeds()
    {
        StartCoroutine(_ActiveFlowerSeeds());
    }
    public IEnumerator _ActiveFlowerSeeds()
    {
        // Uses exactly the first five entries, so tutorialSeeds needs at least five.
        tutorialSeeds[0].gameObject.SetActive(true);
        tutorialSeeds[1].gameObject.SetActive(true);
        tutorialSeeds[2].gameObject.SetActive(true);
        tutorialSeeds[3].gameObject.SetActive(true);
        tutorialSeeds[4].gameObject.SetActive(true);

        tutorialSeeds[0].Play("ApperFlowerSeed1");
        tutorialSeeds[1].Play("ApperFlowerSeed2");
        tutorialSeeds[2].Play("ApperFlowerSeed3");
        tutorialSeeds[3].Play("ApperFlowerSeed4");
        tutorialSeeds[4].Play("ApperFlowerSeed5");
        // The seeds are hidden after seedTimeDistance seconds (0.2 unless set in the inspector),
        // so any part of a clip longer than that is not seen.
        yield return new WaitForSeconds(seedTimeDistance);
        tutorialSeeds[0].gameObject.SetActive(false);
        tutorialSeeds[1].gameObject.SetActive(false);
        tutorialSeeds[2].gameObject.SetActive(false);
        tutorialSeeds[3].gameObject.SetActive(false);
        tutorialSeeds[4].gameObject.SetActive(false);
    }
}
