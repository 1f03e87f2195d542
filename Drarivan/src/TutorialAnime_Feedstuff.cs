/*
 * Feeding tutorial demo. Chickens are registered as jump targets by index. A reset puts the first
 * chicken in the wait animation and the rest in hungry. Action(i) feeds chicken i with a jump, a
 * wheat item animation and a counter decrement.
 */
using UnityEngine;

public class TutorialAnime_Feedstuff : TutorialAnimeBase
{
    public exSpriteAnimation[] chickens;

    public GameObject wheatIcon;

    public TextMesh counter1;
    public TextMesh counter2;

    public GameObject popupIcon;

    int counter = 8;

    /// <summary>
    /// Clip names played on the chickens' sprite animations.
    /// </summary>
    readonly string hungry = "chicken_hungry";
    readonly string wait   = "chicken_wait";

    protected override void Awake()
    {
        for (int i = 0; i < chickens.Length; i++)
        {
            AddAnimalJumpTarget(chickens[i].gameObject);
        }
    }

    protected override void ResetAnimation()
    {
        base.ResetAnimation();

        // Counting restarts at 4 on every reset, so the first Action shows "3".
        counter = 4;
        counter1.text = counter2.text = "4";

        chickens[0].Play(wait);
        for (int i = 1; i < chickens.Length; i++)
        {
            chickens[i].Play(hungry);
        }

        wheatIcon.SetActive(false);

        popupIcon.SetActive(true);
    }

    void Action(int i)
    {
        chickens[i].Play(wait);

        JumpAnimal(i);

        counter1.text = counter2.text = string.Empty + --counter;
        CreateUseItemAnimation(chickens[i].transform.position, ItemList.WHEAT, transform);
    }

    void ActiveWheatIcon()
    {
        popupIcon.SetActive(false);

        wheatIcon.SetActive(true);

        SoundManager.GetInstance().Play(SoundManager.SE.PopUpTap);
    }
}
