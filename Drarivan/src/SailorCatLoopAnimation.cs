/*
 * Plays the cat body animation and keeps the hat and uniform sprite animations in step with it.
 * Each Start method does nothing if its cat clip is already playing; otherwise it starts all three
 * clips and records the state. Update restarts the looping states, WAIT_FRONT and GLAD_BACK_LOOP,
 * whenever the cat clip stops, while GLAD_BACK and STAY_BACK play once.
 */
using UnityEngine;

public class SailorCatLoopAnimation : MonoBehaviour 
{
    // セーラー服の解説
    // 
    // カットインの時にはフレームアニメーションでアニメすることが多いので、
    // 別でセーラー服をアニメさせる。
    // フレームアニメの制約がネックだが、歩き周りなどでアニメーションさせると、
    // 表情は置いといても、単純な後ろ姿だけで結構表情ができるので、見た目的にも
    // いい感じだと思う。

    enum AnimState
    {
        NONE,
        STAY_BACK,
        WAIT_FRONT,
        GLAD_BACK,
        GLAD_BACK_LOOP,
    }

    // 帽子＆服はこのネームのアニメを持っていること。
    // [Sailor_Fuku_Name]_gladBack_Animation
    // [Sailor_Hat_Name]_gladBack_Animation
    const string GLAD_BACK_ANIM_TAIL = "_gladBack_Animation";
    // [Sailor_Fuku_Name]_waitFront_Animation
    // [Sailor_Hat_Name]_waitFront_Animation
    const string WAIT_FRONT_ANIM_TAIL = "_waitFront_Animation";

    // [Sailor_Fuku_Name]_stayBack_Animation
    // [Sailor_Hat_Name]_stayBack_Animation
    const string STAY_BACK_ANIM_TAIL = "_stayBack_Animation";

    // 猫本体のアニメ
    public exSpriteAnimation    m_CatAnimation = null;
    // 服、帽子はpublicにすると、みんな同じのを使うし、
    // アニメの差し替えもうまくいかないので、プライベートにして、
    // コードを弄って対応した
    [SerializeField]
    exSpriteAnimation           m_SailorFuku = null;
    [SerializeField]
    exSpriteAnimation           m_SailorHat = null;

    /// <summary>
    /// Starts at NONE, so Update restarts nothing until one of the Start methods is called.
    /// </summary>
    AnimState                   m_CurrentState = AnimState.NONE;

    void Update()
    {
        if(m_CurrentState == AnimState.GLAD_BACK_LOOP)
        {
            if (!m_CatAnimation.IsPlaying("glad_back"))
            {
                StartGladBackLoop();
            }
        }
        if(m_CurrentState == AnimState.WAIT_FRONT)
        {
            if (!m_CatAnimation.IsPlaying("waitflont"))
            {
                StartWaitFront();
            }
        }
    }

    public void StartGladBackLoop()
    {
        // If glad_back is already playing, for example from StartGladBack, this call does nothing
        // and the state stays GLAD_BACK, so the loop will not start.
        if (!m_CatAnimation.IsPlaying("glad_back"))
        {
            m_CatAnimation.Play("glad_back");
            // The hat and uniform clips are looked up by GameObject name plus a suffix; a hat
            // object named "Hat" must have a clip named "Hat_gladBack_Animation".
            m_SailorHat.Play(m_SailorHat.name + GLAD_BACK_ANIM_TAIL);
            m_SailorFuku.Play(m_SailorFuku.name + GLAD_BACK_ANIM_TAIL);
            m_CurrentState = AnimState.GLAD_BACK_LOOP;
        }
    }

    public void StartGladBack()
    {
        if (!m_CatAnimation.IsPlaying("glad_back"))
        {
            m_CatAnimation.Play("glad_back");
            m_SailorHat.Play(m_SailorHat.name + GLAD_BACK_ANIM_TAIL);
            m_SailorFuku.Play(m_SailorFuku.name + GLAD_BACK_ANIM_TAIL);
            m_CurrentState = AnimState.GLAD_BACK;
        }
    }

    public void StartStayBack()
    {
        if (!m_CatAnimation.IsPlaying("stayback"))
        {
            m_CatAnimation.Play("stayback");
            m_SailorHat.Play(m_SailorHat.name + STAY_BACK_ANIM_TAIL);
            m_SailorFuku.Play(m_SailorFuku.name + STAY_BACK_ANIM_TAIL);
            m_CurrentState = AnimState.STAY_BACK;
        }
    }

    public void StartWaitFront()
    {
        if (!m_CatAnimation.IsPlaying("waitflont"))
        {
            // The clip name strings must match the animation asset names exactly, including
            // "waitflont" as written.
            m_CatAnimation.Play("waitflont");
            m_SailorHat.Play(m_SailorHat.name + WAIT_FRONT_ANIM_TAIL);
            m_SailorFuku.Play(m_SailorFuku.name + WAIT_FRONT_ANIM_TAIL);
            m_CurrentState = AnimState.WAIT_FRONT;
        }
    }
}
