/*
 * Beekeeping tutorial demo. Each bee box has three child sprite animations, BEE_A, BEE_B and
 * BEE_C, played together under one shared suffix, and each box is registered as a jump target
 * under its array index. A reset sets the counter back to 4, shows empty box sprites with the
 * hungry animations, and hides the popup and icon. Action harvests box 0 only: it swaps that box's
 * sprite, makes it jump, spawns an item animation and lowers the counter.
 */
using UnityEngine;

public class TutorialAnime_Beekeeping : TutorialAnimeBase
{
    public exSprite[] m_bee;

    private exSpriteAnimation[] m_beeA;
    private exSpriteAnimation[] m_beeB;
    private exSpriteAnimation[] m_beeC;

    public GameObject m_popup;
    public GameObject m_icon;

    public TextMesh m_counter1;
    public TextMesh m_counter2;

    public GameObject m_popupIcon;

    exAtlas atlas;
    int emptySprite;
    int waitSprite;

    /// <summary>
    /// Builds the three clip names from the suffix, for example "bee_a_hungry".
    /// </summary>
    void _SetAnimation(int i, string animeName)
    {
        string animeA = "bee_a_" + animeName;
        string animeB = "bee_b_" + animeName;
        string animeC = "bee_c_" + animeName;
        m_beeA[i].Play(animeA);
        m_beeB[i].Play(animeB);
        m_beeC[i].Play(animeC);
    }

    protected override void Awake()
    {
        base.Awake();
        // The atlas comes from the first box, so m_bee needs at least one entry. Both sprite
        // indices are looked up once by name and reused by the reset and by Action.
        atlas = m_bee[0].atlas;
        emptySprite = atlas.GetIndexByName("tutorial_bee_box_empty");
        waitSprite = atlas.GetIndexByName("tutorial_bee_box");

        int count = m_bee.Length;
        m_beeA = new exSpriteAnimation[count];
        m_beeB = new exSpriteAnimation[count];
        m_beeC = new exSpriteAnimation[count];
        for (int i = 0; i < count; i++)
        {
            var bee = m_bee[i].gameObject.transform;
            // Registered in array order so that JumpAnimal(i) moves m_bee[i].
            AddAnimalJumpTarget(m_bee[i].gameObject);
            m_beeA[i] = bee.FindChild("BEE_A").GetComponent<exSpriteAnimation>();
            m_beeB[i] = bee.FindChild("BEE_B").GetComponent<exSpriteAnimation>();
            m_beeC[i] = bee.FindChild("BEE_C").GetComponent<exSpriteAnimation>();
        }
    }

    int counter = 4;
    protected override void ResetAnimation()
    {
        base.ResetAnimation();
        counter = 4;
        m_counter1.text = m_counter2.text = "4";

        m_popup.SetActive(false);
        m_icon.SetActive(false);

        for (int i = 0; i < m_beeA.Length; i++)
        {
            m_bee[i].SetSprite(atlas, emptySprite);
            m_bee[i].Commit();
            _SetAnimation(i, "hungry");
        }

        m_popupIcon.SetActive(true);
    }

    void Action(int i)
    {
        // Any index other than 0 is ignored.
        if(i != 0)
        {
            return;
        }
        _SetAnimation(i, "harvest");

        JumpAnimal(i);
        CreateUseItemAnimation(m_bee[i].transform.position, ItemList.ASTRAGALUS, transform);

        m_bee[i].SetSprite(atlas, waitSprite);
        m_bee[i].Commit();
        // Pre-decrement, so the first call after a reset shows "3"; both texts always match.
        m_counter1.text = m_counter2.text = string.Empty + --counter;
    }

    /// <summary>
    /// Swaps the popup icon for the main icon and plays the tap sound.
    /// </summary>
    void ActiveIcon()
    {
        m_icon.SetActive(true);
        m_popupIcon.SetActive(false);
        SoundManager.GetInstance().Play(SoundManager.SE.PopUpTap);
    }
}
