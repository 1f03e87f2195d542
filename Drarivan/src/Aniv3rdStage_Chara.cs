/*
 * Plays idle animations on a stage character at random moments. Init starts four endless
 * coroutines, one per Animation field; each waits 2 to 5 seconds, sets its clip's speed to 1 and
 * plays it. The coroutine handles are kept in m_Coroutine so that Clear can stop them. Clear then
 * stops each Animation and leaves its clip rewound to the start with speed 0. Calling Init after
 * Clear starts the cycle again.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 協力舞台での演出用にキャラクタのhoverオブジェクトを制御するクラス
/// </summary>
public partial class Aniv3rdStage_Chara : MonoBehaviour 
{
    #region Var

    /// <summary>
    /// 強制待機用コルーチン
    /// </summary>
    private Coroutine[] m_Coroutine = new Coroutine[ 5 ];

    #endregion
    //----------------------------
    #region Property

    /// <summary>
    /// Poyoアニメーション
    /// </summary>
    public Animation  poyo;
    public Animation  swing;
    public Animation  dance;
    public Animation  dance_idle;

    #endregion

    #region Setup

    /// <summary>
    /// 全アニメーション停止
    /// </summary>
    public void Clear()
    {
        int i;
        // All five slots are checked, and empty ones are skipped, so Clear can run before Init or
        // twice in a row.
        for (i = 0; i < m_Coroutine.Length; ++i)
        {
            if( m_Coroutine[ i ] != null )
            {
                StopCoroutine( m_Coroutine[ i ] );
                // Nulling the slot keeps a later Clear from stopping a handle that has already
                // been stopped.
                m_Coroutine[ i ] = null;
            }
        }

        // The loops are stopped first, so nothing replays these clips after they are frozen here.
        SwingOff(swing);
        DanceOff(dance);
        DanceIdleOff(dance_idle);
        PoyoOff( poyo );
        PlayJumpAnimation( jump, false );
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init( )
    {
        // Each loop plays its clip at random intervals of 2 to 5 seconds until Clear stops it.
        m_Coroutine[ 0 ] = StartCoroutine( PoyoInit( poyo ) ); // スイングに関係ないポヨ

        m_Coroutine[ 1 ] = StartCoroutine( SwingInit( swing ) ); // スイング

        m_Coroutine[ 2 ] = StartCoroutine(DanceInit(dance)); // 屋根の踊り

        m_Coroutine[ 3 ] = StartCoroutine(DanceIdleInit(dance_idle)); // 屋根の踊り

        m_WaitTime = UnityEngine.Random.Range(2.0f, 5.0f);
    }

    /// <summary>
    /// ポヨアニメーションを一定時間後に再生するコルーチン
    /// </summary>
    IEnumerator PoyoInit(Animation anim)
    {
        while (true)
        {
            //再生タイミングの時間
            float time = UnityEngine.Random.Range(2.0f, 5.0f);

            yield return new WaitForSeconds(time);

            // The null check runs every round, so an unassigned field only skips playback and the
            // loop keeps going.
            if (anim != null)
            {
                // Plays the default clip without rewinding it, unlike the stage's
                // PlayPoyoAnimation. The speed is restored first, since Clear sets it to 0.
                anim[ "ANIV3RDSTAGE_Poyo" ].speed = 1.0f;
                anim.Play();
            }
            // The next wait starts as soon as Play is called, so the interval is timed from one
            // Play call to the next and not from the end of the clip.
            yield return null;
        }
    }

    /// <summary>
    /// スイングアニメーションを一定時間後に再生するコルーチン
    /// </summary>
    IEnumerator SwingInit(Animation anim)
    {
        while (true)
        {
            //再生タイミングの時間
            float time = UnityEngine.Random.Range(2.0f, 5.0f);

            yield return new WaitForSeconds(time);

            if (anim != null)
            {
                // If the component has no clip with this name, the indexer gives null and this
                // line throws, which ends this coroutine.
                anim["ANIV3RDSTAGE_Swing"].speed = 1.0f;
                // Swing is played by name. The other loops call Play() with no name, so those
                // components' default clip must be the one whose speed they reset.
                anim.Play("ANIV3RDSTAGE_Swing");
            }
            yield return null;
        }
    }

    /// <summary>
    /// ダンスアニメーションを一定時間後に再生するコルーチン
    /// </summary>
    IEnumerator DanceInit(Animation anim)
    {
        while (true)
        {
            //再生タイミングの時間
            float time = UnityEngine.Random.Range(2.0f, 5.0f);

            yield return new WaitForSeconds(time);

            if (anim != null)
            {
                anim["ANIV3RDSTAGE_Dance"].speed = 1.0f;
                anim.Play();
            }
            yield return null;
        }
    }

    /// <summary>
    /// 待機アニメーションを一定時間後に再生するコルーチン
    /// </summary>
    IEnumerator DanceIdleInit(Animation anim)
    {
        while (true)
        {
            //再生タイミングの時間
            float time = UnityEngine.Random.Range(2.0f, 5.0f);

            yield return new WaitForSeconds(time);

            if (anim != null)
            {
                anim["ANIV3RDSTAGE_Dance_Idle"].speed = 1.0f;
                anim.Play();
            }
            yield return null;
        }
    }

    /// <summary>
    /// アクティブ状態をフラグから変える
    /// </summary>
    public void PoyoOff( Animation anim)
    {
        if( anim != null )
        {
            // Time and speed 0 freeze the clip on its first frame.
            anim.Stop();
            // A normalizedTime of 0 is the first frame of the clip.
            anim[ "ANIV3RDSTAGE_Poyo" ].normalizedTime = 0.0f;
            anim[ "ANIV3RDSTAGE_Poyo" ].speed = 0.0f;
        }
    }

    /// <summary>
    /// アクティブ状態をフラグから変える
    /// </summary>
    public void SwingOff(Animation anim)
    {
        if (anim != null)
        {
            anim.Stop();
            anim["ANIV3RDSTAGE_Swing"].normalizedTime = 0.0f;
            anim["ANIV3RDSTAGE_Swing"].speed = 0.0f;
        }
    }

    /// <summary>
    /// アクティブ状態をフラグから変える
    /// </summary>
    public void DanceOff(Animation anim)
    {
        if (anim != null)
        {
            anim.Stop();
            anim["ANIV3RDSTAGE_Dance"].normalizedTime = 0.0f;
            anim["ANIV3RDSTAGE_Dance"].speed = 0.0f;
        }
    }

    /// <summary>
    /// アクティブ状態をフラグから変える
    /// </summary>
    public void DanceIdleOff(Animation anim)
    {
        if (anim != null)
        {
            anim.Stop();
            anim["ANIV3RDSTAGE_Dance_Idle"].normalizedTime = 0.0f;
            anim["ANIV3RDSTAGE_Dance_Idle"].speed = 0.0f;
        }
    }

    /// <summary>
    /// アクティブ状態をフラグから変える
    /// </summary>
    public void StairDanceOff(Animation anim)
    {
        if (anim != null)
        {
            anim.Stop();
            // StairDanceOff resets ANIV3RDSTAGE_Dance, the same clip that DanceOff uses. Clear
            // does not call it.
            anim["ANIV3RDSTAGE_Dance"].normalizedTime = 0.0f;
            anim["ANIV3RDSTAGE_Dance"].speed = 0.0f;
        }
    }

    #endregion
}
