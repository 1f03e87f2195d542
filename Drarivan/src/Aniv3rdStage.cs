/*
 * Runs a stage decoration that characters gather at and then perform on across a series of pages.
 * IsUsable gives each nearby character a free entry slot, records it as a bit in m_Used, and
 * raises a lock count that holds back state changes until it returns to zero. Update steps a state
 * machine every frame. Once every slot is taken, or four seconds pass with no change in slots, it
 * starts idle animations, lights, music and random fireworks, then switches from the cover page to
 * the first page. Each IN→OUT→CHANGE1→CHANGE2 cycle then advances SEASON by one and tells every
 * registered character's state about the new page, until the last page wraps back to the cover and
 * END waits for all slots to be released before Clear resets everything; moving, turning or
 * unfixing the object also calls Clear.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pages are indexed by SEASON: seasonObjs, m_SeasonSpriteList and SetPageActive all use the enum
/// value as an array index. The state machine advances pages by adding one to m_Season, so the
/// SEASON order is the order in which pages are shown.
/// </summary>
public class Aniv3rdStage : DecopartsManager
{
    #region define

    /// <summary>
    /// 花火開始時間
    /// </summary>
    private const float FireStartTime = 0.2f;

    /// <summary>
    /// 大きい花火開始時間
    /// </summary>
    private const float FireBigStartTime = 0.25f;

    /// <summary>
    /// 花火終了時間
    /// </summary>
    private const float FireStopTime = 1.0f;

    #endregion
    //----------------------------


    //----------------------------
    #region protected member

    /// <summary>
    /// 入口場所
    /// </summary>
    public Vector3[] entryPoints;

    /// <summary>
    /// 行動パラメータ
    /// </summary>
    public RouteParam[] routeParam;

    /// <summary>
    /// 季節オブジェクト
    /// </summary>
    public GameObject[] seasonObjs;

    /// <summary>
    /// シーズンごとのメインのパーティクル
    /// </summary>
    public ParticleEmitter smokeParticle;

    /// <summary>
    /// 背景時間
    /// </summary>
    public float seasonAlphaTime;

    /// <summary>
    /// 電球スプライト
    /// </summary>
    public exSprite[] lightSprites;

    /// <summary>
    /// 花火オブジェクト
    /// </summary>
    [SerializeField]
    public FireWorksDefine fireWorksDefine;


    /// <summary>
    /// 左花火オブジェクト
    /// </summary>
    public ParticleSystem subFireWorkLeft;

    /// <summary>
    /// 右花火オブジェクト
    /// </summary>
    public ParticleSystem subFireWorkRight;

    //アニメーション用配列
    public exSpriteAnimation cowSpriteAnimation;
    public exSpriteAnimation pigSpriteAnimation;
    public exSpriteAnimation cockSpriteAnimation;
    public exSpriteAnimation daikunyanSpriteAnimation;
    public exSpriteAnimation seranyanSpriteAnimation;
    public exSpriteAnimation tabinyanSpriteAnimation;
    public exSpriteAnimation epunyanSpriteAnimation;
    public exSpriteAnimation nyasSpriteAnimation;
    public exSpriteAnimation nyaskoSpriteAnimation;

    /// <summary>
    /// Each of these must hold a clip named ANIV3RDSTAGE_Poyo, because PlayPoyoAnimation looks that
    /// clip up by name after playing; a null field is simply skipped.
    /// </summary>
    public Animation cowPoyoAnimation;
    public Animation pigPoyoAnimation;
    public Animation cockPoyoAnimation;
    public Animation daikunyanPoyoAnimation;
    public Animation seranyanPoyoAnimation;
    public Animation tabinyanPoyoAnimation;
    public Animation crabPoyoAnimation;
    public Animation epunyanPoyoAnimation;
    public Animation nyasPoyoAnimation;
    public Animation nyaskoPoyoAnimation;

    /// <summary>
    /// Both jump animations are driven by PlayJumpAnimation, so each must contain a clip named
    /// ANIV3RDSTAGE_Jump.
    /// </summary>
    public Animation bagJumpAnimation;

    public Animation registerJumpAnimation;

    /// <summary>
    /// 協力舞台上での演出に用いるアニメーションコントローラー配列
    /// </summary>
    [SerializeField]
    public Aniv3rdStage_Chara[] charaAnimController;

    /// <summary>
    /// アニメーションコルーチン
    /// </summary>
    private Coroutine[] m_AnimationCoroutine = new Coroutine[ 6 ];

    /// <summary>
    /// 屋根の踊りモーションのキャラ役者リスト(入場順)
    /// </summary>
    private List< int >       m_RoofCharaId = new List< int >();

    /// <summary>
    /// パーティクル原点
    /// </summary>
    public GameObject particleRoot;

    /// <summary>
    /// 花吹雪パーティクル
    /// </summary>
    private List< ParticleEmitter > m_SeasonParticleList = new List<ParticleEmitter>();

    /// <summary>
    /// 季節背景白燈色
    /// </summary>
    private Color FireDefColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

    /// <summary>
    /// 季節背景白燈色(白色)
    /// </summary>
    private Color FireColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    #endregion
    //----------------------------
    #region Private member


    /// <summary>
    /// 状態
    /// </summary>
    private STATE m_State;

    /// <summary>
    /// ページ状態
    /// </summary>
    private SEASON m_Season;

    /// <summary>
    /// 古いページ状態
    /// </summary>
    private SEASON m_OldSeason;

    /// <summary>
    /// 受付フラグ
    /// </summary>
    private int m_Used;

    /// <summary>
    /// 前回のフラグ状態の記憶
    /// </summary>
    private int m_PrevUsed;

    /// <summary>
    /// 時間
    /// </summary>
    private float m_WaitTime;

    /// <summary>
    /// 時間(最大値)
    /// </summary>
    private float m_WaitTimeMax;

    /// <summary>
    /// 現在の画像グループ
    /// </summary>
    private List<exSprite> m_NowSeasonList;

    /// <summary>
    /// 古い画像グループ
    /// </summary>
    private List<exSprite> m_OldSeasonList;

    /// <summary>
    /// 画像のリスト
    /// </summary>
    private List< exSprite >[] m_SeasonSpriteList = new List< exSprite >[ 5 ];

    /// <summary>
    /// 画像のリスト
    /// </summary>
    private List< exSpriteAnimation > m_SmokeList = new List< exSpriteAnimation >();

    /// <summary>
    /// ロック要求のカウント
    /// </summary>
    private int m_LockRefCount;

    /// <summary>
    /// 煙効果時間
    /// </summary>
    private float m_SmokeTime;


    /// <summary>
    /// キャラのリスト
    /// </summary>
    private List< Character > m_CharaList = new List< Character >();

    /// <summary>
    /// 切り替わり演出中のフラグ
    /// </summary>
    private bool m_EffectWaitFlag;

    /// <summary>
    /// 階段の踊りフラグ(とりあえず保存用)
    /// </summary>
    private bool m_StairFlag;

    /// <summary>
    /// 常時花火フラグ
    /// </summary>
    private bool m_MainFireWorkEnable;

    /// <summary>
    /// 彩雲パーティクル用の格納配列
    /// </summary>
    private ParticleEmitter[] m_ParticleArray;

    /// <summary>
    /// 彩雲パーティクル切り替え演出用の時間
    /// </summary>
    private float m_ParticleTime;


    /// <summary>
    /// 最大花火プレハブ生成数
    /// </summary>
    private static int FIREWORKS_COUNT = 2;

    /// <summary>
    /// サウンド再生中フラグ
    /// </summary>
    private bool m_playBGM;

    #endregion

    #region Setup

    //=========================================================
    // クリア
    //=========================================================
    private void Clear()
    {
        // StopBGM is only called when m_playBGM shows that ExecStateWait1 started the music, so
        // repeated Clear calls do not stop music twice.
        if( m_playBGM )
        {
            m_playBGM = false;
            StopBGM();
        }

        // READY makes the next Update move straight to WAIT1, where slots can be claimed again;
        // COVER is the page shown while waiting, and NUM in m_OldSeason means there is no previous
        // page yet.
        m_State     = STATE.READY;
        m_Season    = SEASON.COVER;
        m_OldSeason = SEASON.NUM;
        m_Used      = 0;
        m_PrevUsed  = 0;
        m_WaitTime  = 0.0f;
        m_WaitTimeMax = 0.0f;
        m_NowSeasonList = null;
        m_OldSeasonList = null;
        m_LockRefCount = 0;
        m_EffectWaitFlag = false;
        m_StairFlag = false;
        m_MainFireWorkEnable = false;
        // Time and flags go back to their starting values here, so a reset part-way through a show
        // leaves nothing half-finished for the next run.
        m_ParticleTime = 2.0f;

        //キャラの場所リセット
        for (int i = 0; i < m_CharaList.Count; ++i)
        {
            // Every character still registered is moved to the cell one step along x from the
            // object's coordinate. This must happen before m_CharaList is emptied below, because
            // after that the characters can no longer be reached from here.
            m_CharaList[i].SetPositionByCoord(objManager.m_Coord + new Vector2Int(1, 0));
        }

        // m_Used was zeroed above, so every slot is free again once these lists are emptied.
        m_SmokeList.Clear();
        m_CharaList.Clear();

        // Roof slot order starts over empty, so IsRoofCharaNow only sees characters that arrive
        // after this reset.
        m_RoofCharaId.Clear();

        // All pages are hidden first, and only the cover is switched back on after the particles
        // and lights are reset.
        for( int i = 0; i < ( int )SEASON.NUM; i++ )
        {
            SetPageActive( false, ( SEASON )i );
        }

        // m_ParticleArray stays null until Awake assigns it, and Awake calls Clear only after that
        // assignment, so this check matters only for earlier callers.
        if(m_ParticleArray != null)
        {
            for(int i = 0;i < m_ParticleArray.Length;i++)
            {
                m_ParticleArray[i].ClearParticles();
            }
        }

        SetLightActive( false );
        SetPageActive( true, SEASON.COVER );
        SetSubFireWorkActive( false );

        // Pointing m_NowSeasonList at the cover's sprites lets the first ChangePage call restore
        // the cover's alpha and record it as the old page.
        m_NowSeasonList = m_SeasonSpriteList[ ( int )m_Season ];

        ClearAnim();

        // Particle directions are re-mirrored here, and Clear runs on every turn change through
        // OnChangeTurn.
        SeasonParticleActive();
    }

    /// <summary>
    /// アニメーションのリセット
    /// </summary>
    private void ClearAnim()
    {
        //スプライトアニメーション
        PlayCowSpriteAnimation( false );
        // Passing false plays each character's base clip rather than its jump or swing clip, which
        // returns the sprites to their resting loop.
        PlayCockSpriteAnimation( false );
        PlayPigSpriteAnimation( false);
        PlayDaikunyanSpriteAnimation( false );
        PlaySeranyanSpriteAnimation( false );
        PlayTabinyanSpriteAnimation( false );
        PlayEpunyanSpriteAnimation( false );
        PlayNyasSpriteAnimation( false );
        PlayNyaskoSpriteAnimation( false );

        //Poyoアニメーション
        PlayPoyoAnimation(cowPoyoAnimation, false);
        PlayPoyoAnimation(pigPoyoAnimation, false);
        PlayPoyoAnimation(cockPoyoAnimation, false);
        PlayPoyoAnimation(daikunyanPoyoAnimation, false);
        PlayPoyoAnimation(seranyanPoyoAnimation, false);
        PlayPoyoAnimation(tabinyanPoyoAnimation, false);
        PlayPoyoAnimation(crabPoyoAnimation, false);
        PlayPoyoAnimation(epunyanPoyoAnimation, false);
        PlayPoyoAnimation(nyasPoyoAnimation, false);
        PlayPoyoAnimation(nyaskoPoyoAnimation, false);

        //ジャンプアニメーション
        PlayJumpAnimation(bagJumpAnimation, false);
        PlayJumpAnimation(registerJumpAnimation, false);

        // Each coroutine started by InitAnim is stopped and its slot nulled, so a later InitAnim
        // starts from empty slots and no handle is stopped twice.
        if (m_AnimationCoroutine != null)
        {
            for (int i = 0; i < m_AnimationCoroutine.Length; ++i)
            {
                if (m_AnimationCoroutine[i] != null)
                {
                    StopCoroutine(m_AnimationCoroutine[i]);
                    m_AnimationCoroutine[i] = null;
                }
            }
        }

        // Every charaAnimController entry is used without a null check, so the array must not
        // contain empty slots.
        for (int i = 0; i < charaAnimController.Length; ++i)
        {
            charaAnimController[i].Clear();
        }
    }

    /// <summary>
    /// アニメーションの初期化
    /// </summary>
    private void InitAnim()
    {
        if (m_AnimationCoroutine != null)
        {
            // The six coroutines fill the six slots of m_AnimationCoroutine in a fixed order.
            // ClearAnim must run before InitAnim is called again, because overwriting a slot loses
            // the handle to a coroutine that is still running.
            m_AnimationCoroutine[0] = StartCoroutine(AnimationCoroutine1(cowSpriteAnimation, "ANIV3RDSTAGE_Cow", cowPoyoAnimation));
            m_AnimationCoroutine[1] = StartCoroutine(AnimationCoroutine1(pigSpriteAnimation, "ANIV3RDSTAGE_Pig", pigPoyoAnimation));
            m_AnimationCoroutine[2] = StartCoroutine(AnimationCoroutine1(cockSpriteAnimation, "ANIV3RDSTAGE_Cock", cockPoyoAnimation));
            m_AnimationCoroutine[3] = StartCoroutine(AnimationCoroutine4(crabPoyoAnimation));
            m_AnimationCoroutine[4] = StartCoroutine(AnimationCoroutine3(bagJumpAnimation));
            m_AnimationCoroutine[5] = StartCoroutine(AnimationCoroutine3(registerJumpAnimation));
        }

        //キャラクター用初期化
        for (int i = 0; i < charaAnimController.Length; ++i)
        {
            // Character controllers are started in the same step that the scenery coroutines
            // begin.
            charaAnimController[i].Init();
        }
    }

    /// <summary>
    /// 普通の初語アニメーション用コルーチン
    /// </summary>
    private IEnumerator AnimationCoroutine1(exSpriteAnimation spriteAnim, string animeName ,Animation anim)
    {
        // The loop never ends on its own; it runs until ClearAnim stops it with StopCoroutine.
        while( true )
        {
            //再生タイミングの時間
            float time = UnityEngine.Random.Range(2.0f, 5.0f);

            yield return new WaitForSeconds( time );

            //乱数
            if( UnityEngine.Random.Range( 0, 100 ) <= 50 )
            {
                if( spriteAnim != null)
                {
                    PlayJumpSpriteAnimation( spriteAnim, animeName, true );
                }
            }
            else
            {
                if( anim != null)
                {
                    PlayPoyoAnimation( anim, true );
                }
            }

            // After playing, the loop waits one extra frame before choosing the next random gap.
            yield return null;
        }
    }

    /// <summary>
    /// 摘む摘むで使う初語アニメーション用コルーチン
    /// </summary>
    private IEnumerator AnimationCoroutine2(exSpriteAnimation spriteAnim, string animeName, Animation anim)
    {
        while (true)
        {
            //再生タイミングの時間
            float time = UnityEngine.Random.Range(2.0f, 5.0f);

            yield return new WaitForSeconds(time);

            //乱数
            if (UnityEngine.Random.Range(0, 100) <= 50)
            {
                if (spriteAnim != null)
                {
                    // This is the same random choice as AnimationCoroutine1, except that the
                    // sprite branch plays the _Swing variant instead of _Jump.
                    PlaySwingSpriteAnimation(spriteAnim, animeName, true);
                }
            }
            else
            {
                if (anim != null)
                {
                    PlayPoyoAnimation(anim, true);
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// ジャンプ初語アニメーション用関数
    /// </summary>
    private IEnumerator AnimationCoroutine3(Animation anim)
    {
        while( true )
        {
            //再生タイミングの時間
            float time = UnityEngine.Random.Range(2.0f, 5.0f);

            yield return new WaitForSeconds( time );

            if( anim != null )
            {
                // Each loop restarts the jump clip from its first frame after a 2 to 5 second gap.
                PlayJumpAnimation( anim, true );
            }

            yield return null;
        }
    }

    /// <summary>
    /// 初語アニメーション用関数
    /// </summary>
    private IEnumerator AnimationCoroutine4( Animation anim )
    {
        while( true )
        {
            //再生タイミングの時間
            float time = UnityEngine.Random.Range(2.0f, 5.0f);

            yield return new WaitForSeconds( time );

            if( anim != null )
            {
                // Only the poyo animation is used here; the crab has no sprite animation to choose
                // from.
                PlayPoyoAnimation( anim, true );
            }

            yield return null;
        }
    }

    /// <summary>
    /// スプライトアニメーションの再生
    /// </summary>
    public void PlayJumpSpriteAnimation( exSpriteAnimation sprite, string animName, bool jump )
    {
        if( sprite != null )
        {
            // false plays the clip by its base name. true appends _Jump, so ANIV3RDSTAGE_Cow
            // becomes ANIV3RDSTAGE_Cow_Jump.
            if( jump == false )
            {
                sprite.Play( animName );
            }
            else
            {
                sprite.Play( animName + "_Jump" );
            }
        }
    }

    /// <summary>
    /// スプライトアニメーションの再生
    /// </summary>
    public void PlaySwingSpriteAnimation(exSpriteAnimation sprite, string animName, bool jump)
    {
        if (sprite != null)
        {
            if (jump == false)
            {
                // The naming rule matches PlayJumpSpriteAnimation, but true appends _Swing instead
                // of _Jump.
                sprite.Play(animName);
            }
            else
            {
                sprite.Play(animName + "_Swing");
            }
        }
    }

    /// <summary>
    /// 牛のスプライトアニメーションの再生
    /// </summary>
    public void PlayCowSpriteAnimation( bool jump)
    {
        // The cow, cock and pig helpers match PlayJumpSpriteAnimation with fixed clip names.
        // ClearAnim calls them with false to return to the base loop.
        if( cowSpriteAnimation != null)
        {
            if( jump == false)
            {
                cowSpriteAnimation.Play("ANIV3RDSTAGE_Cow");
            }
            else
            {
                cowSpriteAnimation.Play("ANIV3RDSTAGE_Cow_Jump" );
            }
        }
    }

    /// <summary>
    /// 鶏のスプライトアニメーションの再生
    /// </summary>
    public void PlayCockSpriteAnimation(bool jump)
    {
        if( cockSpriteAnimation != null)
        {
            if( jump == false)
            {
                cockSpriteAnimation.Play("ANIV3RDSTAGE_Cock");
            }
            else
            {
                cockSpriteAnimation.Play("ANIV3RDSTAGE_Cock_Jump" );
            }
        }
    }

    /// <summary>
    /// 豚のスプライトアニメーションの再生
    /// </summary>
    public void PlayPigSpriteAnimation(bool jump)
    {
        if( pigSpriteAnimation != null)
        {
            if( jump == false)
            {
                pigSpriteAnimation.Play("ANIV3RDSTAGE_Pig");
            }
            else
            {
                pigSpriteAnimation.Play("ANIV3RDSTAGE_Pig_Jump");
            }
        }
    }

    /// <summary>
    /// ダイクニャンのスプライトアニメーションの再生
    /// </summary>
    public void PlayDaikunyanSpriteAnimation(bool swing)
    {
        // In the cat character helpers below, the flag selects the _Swing clip instead of the
        // _Jump clip.
        if (daikunyanSpriteAnimation != null)
        {
            if (swing == false)
            {
                daikunyanSpriteAnimation.Play("ANIV3RDSTAGE_Daikunyan");
            }
            else
            {
                daikunyanSpriteAnimation.Play("ANIV3RDSTAGE_Daikunyan_Swing");
            }
        }
    }

    /// <summary>
    /// セラニャンのスプライトアニメーションの再生
    /// </summary>
    public void PlaySeranyanSpriteAnimation(bool swing)
    {
        if (seranyanSpriteAnimation != null)
        {
            if (swing == false)
            {
                seranyanSpriteAnimation.Play("ANIV3RDSTAGE_Seranyan");
            }
            else
            {
                seranyanSpriteAnimation.Play("ANIV3RDSTAGE_Seranyan_Swing");
            }
        }
    }

    /// <summary>
    /// タビニャンのスプライトアニメーションの再生
    /// </summary>
    public void PlayTabinyanSpriteAnimation(bool swing)
    {
        if (tabinyanSpriteAnimation != null)
        {
            if (swing == false)
            {
                tabinyanSpriteAnimation.Play("ANIV3RDSTAGE_Tabinyan");
            }
            else
            {
                tabinyanSpriteAnimation.Play("ANIV3RDSTAGE_Tabinyan_Swing");
            }
        }
    }

    /// <summary>
    /// エプニャンのスプライトアニメーションの再生
    /// </summary>
    public void PlayEpunyanSpriteAnimation(bool swing)
    {
        if (epunyanSpriteAnimation != null)
        {
            if (swing == false)
            {
                epunyanSpriteAnimation.Play("ANIV3RDSTAGE_Epunyan");
            }
            else
            {
                epunyanSpriteAnimation.Play("ANIV3RDSTAGE_Epunyan_Swing");
            }
        }
    }

    /// <summary>
    /// ナスのスプライトアニメーションの再生
    /// </summary>
    public void PlayNyasSpriteAnimation(bool swing)
    {
        if (nyasSpriteAnimation != null)
        {
            if (swing == false)
            {
                nyasSpriteAnimation.Play("ANIV3RDSTAGE_Nyas");
            }
            else
            {
                nyasSpriteAnimation.Play("ANIV3RDSTAGE_Nyas_Swing");
            }
        }
    }

    /// <summary>
    /// なす子のスプライトアニメーションの再生
    /// </summary>
    public void PlayNyaskoSpriteAnimation(bool swing)
    {
        if (nyaskoSpriteAnimation != null)
        {
            if (swing == false)
            {
                nyaskoSpriteAnimation.Play("ANIV3RDSTAGE_Nyasko");
            }
            else
            {
                nyaskoSpriteAnimation.Play("ANIV3RDSTAGE_Nyasko_Swing");
            }
        }
    }

    /// <summary>
    /// pyアニメーションの再生
    /// </summary>
    public void PlayPoyoAnimation( Animation anim, bool play )
    {
        if( anim != null)
        {
            if( play == true)
            {
                // After Play, the ANIV3RDSTAGE_Poyo state is rewound to time 0 and given speed 1,
                // so triggering it again restarts it from the beginning.
                anim.Play();
                anim[ "ANIV3RDSTAGE_Poyo" ].normalizedTime = 0.0f;
                anim[ "ANIV3RDSTAGE_Poyo" ].speed = 1.0f;
            }
            else
            {
                // Stopping also rewinds the clip and sets its speed to 0, leaving it at its first
                // frame.
                anim.Stop();
                anim[ "ANIV3RDSTAGE_Poyo" ].normalizedTime = 0.0f;
                anim[ "ANIV3RDSTAGE_Poyo" ].speed = 0.0f;
            }
        }
    }

    /// <summary>
    /// jumpアニメーションの再生
    /// </summary>
    public void PlayJumpAnimation(Animation anim, bool play)
    {
        if (anim != null)
        {
            if (play == true)
            {
                // The jump clip is played by name, then rewound and given normal speed, so
                // repeated triggers always start from the first frame.
                anim.Play("ANIV3RDSTAGE_Jump");
                anim["ANIV3RDSTAGE_Jump"].normalizedTime = 0.0f;
                anim["ANIV3RDSTAGE_Jump"].speed = 1.0f;
            }
            else
            {
                // This mirrors the stop branch of PlayPoyoAnimation: the clip is stopped, rewound
                // and set to speed 0.
                anim.Stop("ANIV3RDSTAGE_Jump");
                anim["ANIV3RDSTAGE_Jump"].normalizedTime = 0.0f;
                anim["ANIV3RDSTAGE_Jump"].speed = 0.0f;
            }
        }
    }

    //=========================================================
    // サブ花火オブジェクトのアクティブ化
    //=========================================================
    public void SetSubFireWorkActive( bool act )
    {
        if( subFireWorkLeft != null )
        {
            // Turning emission off stops new particles but leaves live ones to finish. Play is
            // only called when switching on; ChangePage switches on when ISLAND2 is reached, and
            // ExecStateIn and Clear switch off.
            subFireWorkLeft.enableEmission = act;
            if( act == true )
            {
                subFireWorkLeft.Play();
            }
        }

        if( subFireWorkRight != null )
        {
            subFireWorkRight.enableEmission = act;
            if( act == true )
            {
                subFireWorkRight.Play();
            }
        }
    }

    //=========================================================
    // ライトオブジェクトのアクティブ化
    //=========================================================
    public void SetLightActive( bool act )
    {
        // lightSprites itself must be assigned, but individual null entries are skipped.
        for( int i = 0; i < lightSprites.Length; i++ )
        {
            if( lightSprites[ i ] != null )
            {
                lightSprites[ i ].gameObject.SetActive( act );
            }
        }
    }

    //=========================================================
    // 演出中フラグ
    //=========================================================
    public bool IsEffectWaitFlag()
    {
        // This is true from ExecStateChange1 until a page other than the cover is reached, and it
        // stays true after the final wrap to the cover until Clear runs.
        return( m_EffectWaitFlag );
    }

    //=========================================================
    // パーティクルの挙動設定
    //=========================================================
    private void SeasonParticleActive()
    {
        // Each x-axis velocity and force, and the z rotation axis, is forced negative when
        // IsTurned is true and positive otherwise. For example, an rndVelocity.x of 0.5 becomes
        // -0.5 when turned, and -0.5 becomes 0.5 when not turned. Because Mathf.Abs is applied
        // first, calling this repeatedly gives the same result.
        foreach( var particle in m_SeasonParticleList )
        {
            var anim = particle.GetComponent<ParticleAnimator>();

            if(particle != null)
            {
                var velocity = particle.rndVelocity;
                if( IsTurned() == true )
                {
                    velocity.x = -Mathf.Abs(velocity.x);
                }
                else
                {
                    velocity.x = Mathf.Abs(velocity.x);
                }
                particle.rndVelocity = velocity;

                velocity = particle.localVelocity;
                if( IsTurned() == true )
                {
                    velocity.x = -Mathf.Abs( velocity.x );
                }
                else
                {
                    velocity.x = Mathf.Abs( velocity.x );
                }
                particle.localVelocity = velocity;
            }

            if(anim != null)
            {
                // The spin axis uses z rather than x, so mirroring reverses the direction of
                // rotation.
                var axis = anim.worldRotationAxis;
                if( IsTurned() == true )
                {
                    axis.z = -Mathf.Abs( axis.z );
                }
                else
                {
                    axis.z = Mathf.Abs( axis.z );
                }
                anim.worldRotationAxis = axis;

                axis = anim.rndForce;
                if( IsTurned() == true )
                {
                    axis.x = -Mathf.Abs( axis.x );
                }
                else
                {
                    axis.x = Mathf.Abs( axis.x );
                }
                anim.rndForce = axis;

                axis = anim.force;
                if( IsTurned() == true )
                {
                    axis.x = -Mathf.Abs( axis.x );
                }
                else
                {
                    axis.x = Mathf.Abs( axis.x );
                }
                anim.force = axis;
            }
        }
    }

    /// <summary>
    /// 行動パラメータの取得
    /// </summary>
    public RouteParam GetRouteParam( ActionType type, int index = -1 )
    {
        // With index -1, the first entry of the given type is returned whatever its index.
        // Otherwise both type and index must match. For entries (WAIT,0) and (WAIT,1),
        // GetRouteParam(WAIT) returns the first, GetRouteParam(WAIT,1) returns the second, and
        // GetRouteParam(WAIT,2) returns null.
        for( int i = 0; i < routeParam.Length; i++ )
        {
            if( routeParam[ i ].type == type )
            {
                if( routeParam[ i ].index == index && index != -1)
                {
                    return( routeParam[ i ]);
                }
                else if( index == -1 )
                {
                    return( routeParam[ i ]);
                }
            }
        }

        return( null );
    }


    //=========================================================
    // エントリーポイント取得
    //=========================================================
    public override Vector3[] GetEntryPoints()
    {
        // The same RevisionTurn adjustment is applied to each entry point when IsUsable measures
        // distances, so both see the same positions.
        return( RevisionTurn( entryPoints ) );
    }

    //=========================================================
    // Awake
    //=========================================================
    protected override void Awake()
    {
        // The base setup runs before any of this object's own state is built.
        base.Awake();

        //---------------------------------
        // 走査
        //---------------------------------
        for( int i = 0; i < seasonObjs.Length; i++ )
        {
            // m_SeasonSpriteList has five slots, one per SEASON page, so seasonObjs must not hold
            // more than five objects.
            m_SeasonSpriteList[ i ] = new List< exSprite >();

            List< exSprite > list = new List< exSprite >();

            // Sprites are collected from every descendant of the page object, but not from the
            // page object itself.
            GetSprite( list, seasonObjs[ i ].transform );

            if( list != null )
            {
                for( int k = 0; k < list.Count; k++ )
                {
                    m_SeasonSpriteList[ i ].Add( list[ k ]);
                }
            }

            // Only the first page starts visible; Clear then hides all pages and reactivates the
            // cover.
            if( i == 0 )
            {
                seasonObjs[ i ].SetActive( true );
            }
            else
            {
                seasonObjs[ i ].SetActive( false );
            }
        }

        if(particleRoot != null)
        {
            // GetComponentsInChildren without arguments skips inactive objects, so only emitters
            // that are active at Awake join the direction mirroring.
            var particles = particleRoot.GetComponentsInChildren<ParticleEmitter>();
            m_SeasonParticleList = new List<ParticleEmitter>(particles);
        }

        //彩雲周りの初期化処理
        m_ParticleArray = transform.FindChild("SpriteRoot/Base/Particle").GetComponentsInChildren<ParticleEmitter>();
        m_ParticleTime = 2.0f;

        // Clear runs last because it relies on the sprite lists and particle arrays built above.
        Clear();
    }

    /// <summary>
    /// The walk is depth-first and recursive, so a child's sprite is added before the sprites of
    /// that child's own children.
    /// </summary>
    private void GetSprite( List<exSprite> list , Transform trans )
    {
        Transform tran  = null;
        exSprite  sprite = null;

        for( int i = 0; i < trans.childCount; i++ )
        {
            tran = trans.GetChild( i );

            if( tran != null )
            {
                 sprite = tran.GetComponent< exSprite >();
            }

            if( sprite != null )
            {
                list.Add( sprite );
            }

            GetSprite( list, tran );
        }
    }

    //=========================================================
    // ページアクティブ切り替え
    //=========================================================
    public void SetPageActive( bool act, SEASON season )
    {
        // Any season index beyond the configured pages, including SEASON.NUM, is ignored. This is
        // what lets Clear and ExecStateWait2 pass any page value without a range check.
        if( seasonObjs.Length <= ( int )season )
        {
            return;
        }

        seasonObjs[ ( int )season ].SetActive( act );
    }

    //=========================================================
    // ページアルファ
    //=========================================================
    private void SetSeasonAlpha( List< exSprite > list, float val )
    {
        // A null list is ignored, which covers m_OldSeasonList right after Clear.
        if( list == null )
        {
            return;
        }

        Color color = Color.white;

        // val is clamped to the 0 to 1 range, so 1.3 becomes 1 and -0.2 becomes 0. Only alpha is
        // changed; each sprite keeps its own RGB.
        if( val > 1.0f )
        {
            val = 1.0f;
        }
        if( val < 0.0f )
        {
            val = 0.0f;
        }

        for( int i = 0; i < list.Count; i++ )
        {
            color = list[ i ].color;
            color.a = val;
            list[ i ].color = color;
        }
    }

    //=========================================================
    // 移動
    //=========================================================
    public void ChangePage( SEASON season )
    {
        // The outgoing page is restored to full alpha before it is recorded as the old page.
        SetSeasonAlpha( m_NowSeasonList, 1.0f );

        m_OldSeason     = m_Season;
        // The old sprite list is read through m_Season, which still holds the outgoing page
        // because m_Season is only updated at the end.
        m_OldSeasonList = m_SeasonSpriteList[ ( int )m_Season ];

        m_NowSeasonList = m_SeasonSpriteList[ ( int )season ];

        SetPageActive( true, season );
        // The incoming page is activated but fully transparent. Both callers then set the old page
        // to 0 and the new page to 1 straight away, so the switch happens in one frame.
        SetSeasonAlpha( m_NowSeasonList, 0.0f );

        //2nd Shop→3rd 1st Island
        if (season == SEASON.ISLAND2)
        {
            // The side fireworks start on entering ISLAND2 and stop when ExecStateIn leaves that
            // page.
            SetSubFireWorkActive(true);
        }

        m_Season    = season;
    }

    #endregion

    #region Callback

    //=========================================================
    // 場所を変更
    //=========================================================
    protected override void OnChangePosition()
    {
        Clear();
    }

    //=========================================================
    // ターン
    //=========================================================
    protected override void OnChangeTurn()
    {
        Clear();
    }

    //=========================================================
    //
    //=========================================================
    public void Finish( int useFlag, Character chara, int index )
    {
        // Only the finishing character's bit is cleared. For example, a useFlag of 0b010 with
        // m_Used 0b111 leaves 0b101. Once m_Used reaches 0, ExecStateEnd can reset the stage.
        m_Used &= ~useFlag;

        if( m_CharaList.Contains( chara ) == true )
        {
            m_CharaList.Remove( chara );
        }
    }

    //=========================================================
    //
    //=========================================================
    public bool IsState( STATE check )
    {
        if( m_State == check )
        {
            return( true );
        }

        return( false );
    }

    /// <summary>
    /// 利用可能な場合にはtrueを返す
    /// </summary>
    protected override DecopartsManager.Param IsUsable( Character chara )
    {
        //---------------------------------
        // ステートが待機の時のみ使用可能
        //---------------------------------
        if( IsState( STATE.WAIT1 ) == false)
        {
            // Characters can join only while the stage is in WAIT1; once the show starts, no new
            // slots are given out.
            return( null );
        }

        //---------------------------------
        // キャラクタの判定
        //---------------------------------
        Vector3 local_pos = chara.transform.localPosition - transform.localPosition;

        for( int i = 0; i < entryPoints.Length; i++ )
        {
            int           index = i;
            Vector3 check_point = RevisionTurn( entryPoints[ index ]);
            // Each slot owns one bit, so slot 2 uses the mask 4.
            int           check = 1 << index;

            //既に選択されているか
            if( ( check & m_Used ) != 0 )
            {
                continue;
            }

            {
                // Distance is measured on x and y only. A squared limit of 11 means a character
                // must be within about 3.32 units of the slot.
                float len_sqr = (check_point - local_pos).xy().sqrMagnitude;

                if( len_sqr > 11 ) // 配置可能距離
                {
                    // This break ends the search at the first free slot that is too far away,
                    // returning null without checking any later slots.
                    break;
                }

                // The slot bit is claimed before the parameters are built, so another character
                // cannot take the same slot.
                m_Used |= check;

                var param = new RoutineParam();

                param.season = SEASON.COVER;
                param.index = index;
                param.useFlag = check;
                // entryPoint is filled from the original entry point through TransformPoint, while
                // the distance check above used RevisionTurn.
                param.entryPoint = TransformPoint(entryPoints[index]);
                // routeParam is indexed by slot number, so it needs at least as many entries as
                // entryPoints; the full route is then looked up again by type and index.
                param.actionType = routeParam[index].type;
                param.param = GetRouteParam(param.actionType, index);

                if ( m_CharaList.Contains(chara) == false )
                {
                    m_CharaList.Add( chara );
                }

                // Roof slot indices are stored in the order characters arrive.
                if( param.actionType == ActionType.ROOF_DANCE_WAIT )
                {
                    //屋根の踊りは入場順
                    m_RoofCharaId.Add(index);
                }

                // Each accepted character raises the lock count. WAIT1, WAIT3, IN and OUT all wait
                // for it to return to zero before moving on.
                AddLockRefCount();
                
                return CreateParam(CharacterState.Decoparts_Aniv3rdStage, param);
            }
        }

        return( null );
    }

    public void AddLockRefCount()
    {
        m_LockRefCount++;
    }

    public void DecLockRefCount()
    {
        // The count never goes below zero, so an extra decrement does nothing.
        if( m_LockRefCount > 0 )
        {
            m_LockRefCount--;
        }
    }

    //=========================================================
    // 決定
    //=========================================================
    public override void TapAction()
    {
        base.TapAction();
    }

    //=========================================================
    // アップデート
    //=========================================================
    protected override void Update()
    {
        base.Update();

        // While the object is not fixed, the stage is cleared every frame and the state machine
        // does not run.
        if( objManager.IsFixed() == false )
        {
            Clear();
            return;
        }

        switch( m_State )
        {
            case STATE.READY:   ExecStateReady();   break;
            case STATE.WAIT1:   ExecStateWait1();   break;
            case STATE.WAIT2:   ExecStateWait2();   break;
            case STATE.WAIT3:   ExecStateWait3();   break;
            case STATE.IN:      ExecStateIn();      break;
            case STATE.OUT:     ExecStateOut();     break;
            case STATE.CHANGE0: ExecStateChange0(); break;
            case STATE.CHANGE1: ExecStateChange1(); break;
            case STATE.CHANGE2: ExecStateChange2(); break;
            case STATE.END:     ExecStateEnd();     break;
        }

        // 花火エフェクト
        if(m_MainFireWorkEnable == true)
        {
            // Random fireworks are rolled once per frame, from the start of the show until the
            // ISLAND2 exit turns them off.
            PlayFireworksRandome();
        }
    }

    /// <summary>
    /// 待機
    /// </summary>
    private void ExecStateReady()
    {
        // READY lasts a single frame and then opens the stage for characters in WAIT1.
        m_State = STATE.WAIT1;
    }

    /// <summary>
    /// 待機
    /// </summary>
    private void ExecStateWait1()
    {
        // The timer only runs once at least one slot is claimed.
        if( m_Used != 0 )
        {
            // Whenever the set of claimed slots changes, the timer restarts, so the four seconds
            // count from the most recent arrival or departure.
            if( m_PrevUsed != m_Used )
            {
                m_WaitTime = 0.0f;
            }
            m_PrevUsed = m_Used;

            m_WaitTime += Time.deltaTime;

            int mask = 0;

            // This builds a mask with one bit per entry point, for example 0b111 = 7 for three
            // points; i & 31 keeps the shift inside an int.
            for( int i = 0; i < entryPoints.Length; i++ )
            {
                mask |= ( 1 << ( i & 31 ) );
            }

            // The show starts when every slot is filled or four quiet seconds have passed, but
            // only once no locks remain. If locks remain, the check repeats next frame with the
            // timer still running.
            if( m_WaitTime >= 4.0f || m_Used == mask )
            {
                if( m_LockRefCount <= 0 )
                {
                    InitAnim();

                    m_MainFireWorkEnable = true;
                    SetLightActive( true );
                    if( smokeParticle != null )
                    {
                        smokeParticle.Emit();
                    }

                    // Adding one to COVER gives ISLAND1, the first real page.
                    var season = ( SEASON )( m_Season + 1 );

                    ChangePage( season );
                    // The old page is hidden and the new one shown at once, without a fade.
                    SetSeasonAlpha( m_OldSeasonList, 0.0f );
                    SetSeasonAlpha( m_NowSeasonList, 1.0f );

                    PlayBGM( true );
                    m_playBGM = true;

                    m_WaitTime = 0.0f;

                    m_State = STATE.WAIT2;
                }
            }
        }
    }

    //=========================================================
    //
    //=========================================================
    private void ExecStateWait2()
    {
        m_WaitTime += Time.deltaTime;

        // One second after the first page appears, fireworks and the cloud particles burst, the
        // cover is hidden and each character is told the current page.
        if( m_WaitTime >= 1.0f )
        {
            //演出ボタンの押下演出
            UpdateAnimation();
            SetPageActive( false, m_OldSeason );

            // ActionType.NUM is sent together with the page, which is how characters learn that
            // the page has changed.
            ChangePrivateState(ActionType.NUM, m_Season);

            m_WaitTime = 0.0f;
            m_State    = STATE.WAIT3;
        }
    }

    /// <summary>
    /// 待機
    /// </summary>
    private void ExecStateWait3()
    {
        // The stage waits until no locks remain before entering IN.
        if( m_LockRefCount <= 0 )
        {
            m_State = STATE.IN;
        }
    }

    //=========================================================
    //
    //=========================================================
    private void ExecStateIn()
    {
        if( m_Used != 0 )
        {
            // The timer restarts when the claimed slots change, as in ExecStateWait1.
            if( m_PrevUsed != m_Used )
            {
                m_WaitTime = 0.0f;
            }
            m_PrevUsed = m_Used;

            m_WaitTime += Time.deltaTime;

            // After four seconds with no slot changes and no locks, the page ends.
            if( m_WaitTime >= 4.0f && m_LockRefCount <= 0 )
            {
                // Only on the final page are the music, fireworks, lights and side fireworks
                // turned off and characters sent EXIT. Earlier pages go straight on to the next
                // change.
                if( m_Season == SEASON.ISLAND2 )
                {
                    StopBGM();
                    m_playBGM = false;
                    m_MainFireWorkEnable = false;

                    SetLightActive( false );
                    SetSubFireWorkActive( false );

                    ChangePrivateState(ActionType.EXIT);
                }

                m_ParticleTime = 2.0f;
                m_WaitTime = 0.0f;
                m_State = STATE.OUT;
            }
        }
    }

    //=========================================================
    //
    //=========================================================
    private void ExecStateOut()
    {
        // Leaving the page waits until the lock count returns to zero.
        if( m_LockRefCount <= 0 )
        {
             m_State = STATE.CHANGE1;
        }
    }

    //=========================================================
    //
    //=========================================================
    private void ExecStateChange0()
    {
        // CHANGE0 leads straight into CHANGE1.
        m_State = STATE.CHANGE1;
    }

    //=========================================================
    //
    //=========================================================
    private void ExecStateChange1()
    {
        // The smoke burst covers the page switch that CHANGE2 performs 0.5 seconds later.
        if( smokeParticle != null )
        {
            smokeParticle.Emit();
        }

        m_EffectWaitFlag = true;

        // m_WaitTime was reset to 0 when IN ended, so CHANGE2 counts 0.5 seconds from here.
        m_WaitTimeMax = 0.5f;

        m_State = STATE.CHANGE2;
    }

    private void ExecStateChange2()
    {
        // The timer is clamped at m_WaitTimeMax, so the check below passes exactly once.
        m_WaitTime += Time.deltaTime;

        if( m_WaitTime >= m_WaitTimeMax )
        {
            m_WaitTime = m_WaitTimeMax;
        }

        if( m_WaitTime >= m_WaitTimeMax )
        {
            //演出ボタンの押下演出
            if( m_Season != SEASON.ISLAND2 )
            {
                // The burst is skipped when leaving ISLAND2, because the show is ending.
                UpdateAnimation();
            }

            m_WaitTime = 0.0f;

            //ページはリミットまで変遷したが、演出はリセットしないで終了する
            bool is_reset = true;

            // For example, SHOP (3) + 1 gives ISLAND2 (4). ISLAND2 + 1 gives NUM, which wraps to
            // COVER and sets is_reset to false.
            var nextSeason = ( SEASON )( m_Season + 1 );

            if( nextSeason >= SEASON.NUM )
            {
                is_reset = false;
                nextSeason = SEASON.COVER;
            }

            ChangePage(nextSeason);

            // Characters get a page change only for real pages, not for the wrap back to the
            // cover.
            if ( (is_reset == true) && (nextSeason != SEASON.COVER))
            {
                ChangePrivateState(ActionType.NUM, nextSeason);
            }

            SetSeasonAlpha( m_OldSeasonList, 0.0f );
            SetSeasonAlpha( m_NowSeasonList, 1.0f );
            SetPageActive( false, m_OldSeason );

            // Reaching the cover ends the cycle: characters get END, and m_EffectWaitFlag stays
            // set until Clear runs.
            if( m_Season != SEASON.COVER )
            {
                m_EffectWaitFlag = false;

                m_State = STATE.IN;
            }
            else
            {
                ChangePrivateState( ActionType.END );

                m_State = STATE.END;
            }
        }
    }

    //=========================================================
    //
    //=========================================================
    private void ExecStateEnd()
    {
        // END waits until every character has called Finish, then Clear returns the stage to
        // READY.
        if( m_Used == 0 )
        {
            Clear();
        }
    }

    //=========================================================
    //
    //=========================================================
    private void ChangePrivateState( ActionType type,  SEASON season = SEASON.NUM)
    {
        CharacterState_Decoparts_Aniv3rdStage cs = null;

        for( int i = 0; i < m_CharaList.Count; i++ )
        {
            // Characters whose current state is some other type are skipped.
            cs = ( m_CharaList[ i ].CurrentState as CharacterState_Decoparts_Aniv3rdStage );

            if( cs != null )
            {
                cs.ChangePrivateState( type, season );
            }
        }
    }

    //=========================================================
    //
    //=========================================================
    private void UpdateAnimation()
    {
        // Each burst launches FIREWORKS_COUNT fireworks and re-emits every cloud emitter from
        // empty.
        PlayFireworks();

        if(m_ParticleArray != null)
        {
            for(int i = 0; i < m_ParticleArray.Length;i++)
            {
                m_ParticleArray[i].ClearParticles();
                m_ParticleArray[i].Emit();
            }
        }
    }

    /// <summary>
    /// 屋根の演技位置に自分以上の参加要素があるか
    /// </summary>
    public bool IsRoofCharaNow( int index )
    {
        // This is true only when no listed slot has a lower index than the given one, and an empty
        // list gives true. For example, with [2, 0], index 0 gives true and index 2 gives false.
        for (int i = 0; i < m_RoofCharaId.Count; ++i)
        {
            if (m_RoofCharaId[i] < index)
            {
                return (false);
            }
        }

        return (true);
    }

    /// <summary>
    /// リストから自分を除く
    /// </summary>
    public void RemoveRoofChara(int index)
    {
        // List.Remove deletes only the first matching entry.
        if (m_RoofCharaId.Contains(index) == true)
        {
            m_RoofCharaId.Remove(index);
        }
    }

    //=========================================================
    // 遠花火
    //=========================================================
    public void PlayFireworks()
    {
        // With FIREWORKS_COUNT at 2, each burst creates two fireworks.
        for( int i = 0; i < FIREWORKS_COUNT; ++i )
        {
            GenerateFireworks();
        }
    }

    //=========================================================
    // でたらめ花火
    //=========================================================
    private void PlayFireworksRandome()
    {
        // This is a chance per frame: a RandomPercent of 5 fires about 5% of frames, roughly three
        // times a second at 60 fps. A value of 0 never fires, and 100 or more fires every frame.
        var random = UnityEngine.Random.Range(0, 100);//確率からして一回づつ計算
        if (random < fireWorksDefine.RandomPercent)
        {
            GenerateFireworks();
        }
    }

    //=========================================================
    // 花火生成
    //=========================================================
    private void GenerateFireworks()
    {
        // The int overload of Random.Range excludes the upper bound, so the index runs from 0 to
        // Count-1. PositionList needs at least one entry.
        var positionIndex = UnityEngine.Random.Range(0, fireWorksDefine.PositionList.Count);

        var fireworks = Instantiate(fireWorksDefine.Prefab);
        fireworks.transform.parent = transform.FindChild("SpriteRoot/Base/Fireworks");
        // The position is set after parenting, so it is local to the Fireworks container and
        // mirrored by RevisionTurn.
        fireworks.transform.localPosition = RevisionTurn(fireWorksDefine.PositionList[positionIndex]);
        fireworks.gameObject.SetActive(true);
    }

    //=========================================================
    // 階段ステートのセット
    //=========================================================
    public void SetStairFlag( bool act )
    {
        // The flag is only stored here; CheckStairFlag reads it back.
        m_StairFlag = act;
    }

    //=========================================================
    // 階段のステートが入っているかチェック
    //=========================================================
    public bool CheckStairFlag()
    {
        return( m_StairFlag );
    }

    #endregion

    #region define

    /// <summary>
    /// NUM is sent together with a page when pages change, while EXIT and END are sent without one.
    /// </summary>
    public enum ActionType
    {
        WAIT,
        IN,
        OUT,
        GUEST_WAIT,
        GUEST,
        ROOF_DANCE_WAIT,
        ROOF_DANCE,
        STAIRS_DANCE_WAIT,
        STAIRS_DANCE,
        EXIT,
        ROOF_EXIT,
        GUEST_EXIT,
        STAGE_WAIT,
        STAIRS_DANCE_LEFT,
        STAIRS_DANCE_RIGHT,
        ISLAND1_LEFT,
        ISLAND1_RIGHT,
        SEA_SHIP,
        SEA_BEACH1,
        SHOP_GUEST,
        SHOP_DANCE,
        ISLAND2_HOUSE,
        ISLAND2_GLAD,
        END,
        NUM,
    }

    /// <summary>
    /// One RoutineParam is built for each accepted character in IsUsable.
    /// </summary>
    public class RoutineParam
    {
        public SEASON   season;
        public Vector3  entryPoint;
        public Vector3  actionPoint;
        public ActionType actionType;
        public int        index;
        /// <summary>
        /// This single bit, 1 &lt;&lt; index, is the value Finish clears from m_Used.
        /// </summary>
        public int        useFlag;
        public RouteParam param;
    }

    /// <summary>
    /// The usual run is READY→WAIT1→WAIT2→WAIT3→IN→OUT→CHANGE1→CHANGE2, then back to IN for each
    /// page, and finally END.
    /// </summary>
    public enum STATE
    {
        READY = 0,  //開始
        WAIT1,      //初期
        WAIT2,      //旗
        WAIT3,      //入場待機
        IN,         //入場
        OUT,        //退場
        CHANGE0,    //初動
        CHANGE1,    //変更
        CHANGE2,    //変更待機
        END,        //終了

        NUM,
    }

    /// <summary>
    /// NUM is the page count, and it marks both "no page" and the wrap point back to COVER.
    /// </summary>
    public enum SEASON
    {
        COVER,
        ISLAND1,
        SEA,
        SHOP,
        ISLAND2,

        NUM,
    }

    /// <summary>
    /// 行動パラメータ
    /// </summary>
    [ System.Serializable ]
    public class RouteParam
    {
        /// <summary>
        /// type and index are matched by GetRouteParam; useRefCount is not read here.
        /// </summary>
        public ActionType type;
        public Vector3[]  path;
        public int        index;
        public bool       useRefCount;
    }

    /// <summary>
    /// RandomPercent is the percent chance per frame used by PlayFireworksRandome, and PositionList
    /// must not be empty.
    /// </summary>
    [System.Serializable]
    public class FireWorksDefine
    {
        //花火の生成に使うエフェクトのプレハブ
        public Fireworks          Prefab;

        //何回の一回寄与抽選に当選できるか。
        public int                RandomPercent;

        //花火の打ち上げられる位置の集合
        public List<Vector3>      PositionList;
    }

    #endregion
}
