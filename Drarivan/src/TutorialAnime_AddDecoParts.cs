/*
 * Tutorial demo for placing a decoration. While a drag is active, each frame turns the hand's
 * offset from its drag start into whole steps on a diagonal grid and moves the decoration by them.
 * The decoration turns red whenever its x and y match the rock's. A lift mode squashes it and
 * shakes it sideways. DragStart has to run before the drag branch in Update because it records
 * both start positions, and ActiveLift sets the base position that LiftAnimation shakes around.
 */
using UnityEngine;

public class TutorialAnime_AddDecoParts : TutorialAnimeBase
{
    /// <summary>
    /// Drag origins recorded by DragStart.
    /// </summary>
    Vector3 handStartPosition = Vector3.zero;
    Vector3 decopartsStartLocalPosition = Vector3.zero;

    Vector3 decopartsLocalPosition = Vector3.zero;

    [SerializeField]
    private GameObject cautionTextPrefab = null;

    [SerializeField]
    private GameObject purchaseParticlePrefab = null;

    [SerializeField]
    private Transform assistButtons = null;
    [SerializeField]
    private Transform assistArrows = null;

    [SerializeField]
    private Transform decoparts = null;
    [SerializeField]
    private exSprite decopartsSprite = null;

    [SerializeField]
    private Transform hand = null;

    [SerializeField]
    private Transform rock = null;

    /// <summary>
    /// dragging is set by DragStart and DragStop. liftAnime is set by ActiveLift and DeactiveLift
    /// and makes Update call LiftAnimation.
    /// </summary>
    private bool dragging = false;
    private bool liftAnime = false;
    /// <summary>
    /// Grows by 0.01 per call, so the lift effect advances per frame, not by elapsed time.
    /// </summary>
    private float m_LiftingDeltaTime = 0.0f;
    private Vector3 m_DefaultPosition = Vector3.zero;

    /// <summary>
    /// Spawns caution text under the assist buttons on the "Nyanko UI" layer, one unit in front
    /// (local z -1) at scale 45. Its string comes from a GameString key.
    /// </summary>
    public void CreateFieldCaution()
    {
        var cautionText = Instantiate(cautionTextPrefab);
        cautionText.layer = LayerMask.NameToLayer("Nyanko UI");
        cautionText.transform.parent = assistButtons;
        cautionText.transform.localPosition = new Vector3(0, 0, -1);
        cautionText.transform.localScale = new Vector3(45, 45, 1);
        cautionText.GetComponent<FieldText>().SetParam(GameString.GetString("FIELDCAUTION4"), Color.black, -1, cautionText.transform.position);
    }

    public void CreatePurchaseParticle()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        // Captured after base.Awake so every reset can return the decoration here.
        decopartsStartLocalPosition = decoparts.localPosition;
    }

    protected override void ResetAnimation()
    {
        base.ResetAnimation();
        decoparts.localPosition = decopartsStartLocalPosition;
        m_LiftingDeltaTime = 0.0f;
        ActiveAssistUINoPlayAnime();
    }

    public void DragStart()
    {
        Tap();
        handStartPosition = hand.localPosition;
        decopartsLocalPosition = decoparts.localPosition;
        dragging = true;
    }


    /// <summary>
    /// Both animations are rewound to the start of "OpenPopUp" and sampled before their active
    /// state changes, so they hold the first frame whether shown or hidden. When playAnime is true,
    /// Play() starts each component's default clip.
    /// </summary>
    private void _SetActiveAssistUI(bool active, bool playAnime = true)
    {
        var animeName = "OpenPopUp";
        Animation[] animes = new Animation[]{assistArrows.GetComponent<Animation>(), assistButtons.GetComponent<Animation>()};
        foreach(var anime in animes)
        {
            var state = anime[animeName];
            state.time = 0;
            state.enabled = true;
            anime.Sample();
        }

        assistArrows.gameObject.SetActive(active);
        assistButtons.gameObject.SetActive(active);
        if(active)
        {
            if(playAnime)
            {
                foreach(var anime in animes)
                {
                    anime.Play();
                }
            }
        }
    }

    public void ActiveAssistUINoPlayAnime()
    {
        _SetActiveAssistUI(true, false);
    }
    public void ActiveAssistUI()
    {
        _SetActiveAssistUI(true);
    }

    public void DeactiveAssistUI()
    {
        _SetActiveAssistUI(false);
    }

    public void TapAndSE()
    {
        Tap();
        SoundManager.GetInstance().Play(SoundManager.SE.CommonTap);
    }

    void Update()
    {
        if(dragging)
        {
            // The hand offset is projected onto two diagonal axes, scaled by unit (0.3125) and
            // rounded to whole steps. For example, with an offset of (2,1): a1 =
            // floor(0*0.3125+0.5) = 0 and a2 = floor(3.2*0.3125+0.5) = 1.
            var delta = hand.localPosition - handStartPosition;
            Vector2 dotPosition = new Vector2(-0.8f, 1.6f);
            Vector2 dotPosition2 = new Vector2(0.8f, 1.6f);
            float unit = 1.0f / 6.4f / 0.5f;
            int a1 = Mathf.FloorToInt(Vector2.Dot(delta, dotPosition) * unit + 0.5f);
            int a2 = Mathf.FloorToInt(Vector2.Dot(delta, dotPosition2) * unit + 0.5f);

            // Each a1 step moves the decoration (-2,1) and each a2 step moves it (2,1), so the
            // offset (2,1) above comes out as (2,1). The z of the hand offset is kept.
            delta.x = -a1 - a1 + a2 + a2;
            delta.y = a1 + a2;

            decoparts.localPosition = decopartsLocalPosition + delta;
        }

        Vector3 decopartsActualPosition = decoparts.transform.localPosition;
        Vector3 rockPosition = rock.localPosition;
        // Z is cleared on both copies so only x and y decide the overlap test.
        decopartsActualPosition.z = rockPosition.z = 0;

        if (decopartsActualPosition == rockPosition)
        {
            decopartsSprite.color = Color.red;
        }
        else
        {
            decopartsSprite.color = Color.white;
        }

        if (true == liftAnime)
        {
            LiftAnimation();
        }
    }

    public void DragStop()
    {
        UnTap();
        dragging = false;
    }

    public void ActiveLift()
    {
        // The position is saved so the shake works around it and DeactiveLift can restore it.
        m_DefaultPosition = decoparts.localPosition;
        liftAnime = true;
    }

    public void DeactiveLift()
    {
        decoparts.localPosition = m_DefaultPosition;
        decoparts.localScale = Vector3.one;
        liftAnime = false;
    }

    /// <summary>
    /// The squash reaches (0.9,0.8,1) after 50 calls (0.01*50*2 = 1) and then stays there, since
    /// Lerp clamps. m_LiftingDeltaTime*50 grows 0.5 per call, so the % 2 &lt; 1 test flips about
    /// every two calls, moving the decoration 0.05 left or right.
    /// </summary>
    public void LiftAnimation()
    {
        m_LiftingDeltaTime += 0.01f;

        decoparts.localScale = Vector3.Lerp(Vector3.one, new Vector3(0.9f, 0.8f, 1.0f), m_LiftingDeltaTime * 2f);
        float offsetX = (m_LiftingDeltaTime * 50f % 2f) < 1f ? -0.05f : 0.05f;
        decoparts.localPosition = new Vector3(m_DefaultPosition.x + offsetX, m_DefaultPosition.y, m_DefaultPosition.z);
    }

}
