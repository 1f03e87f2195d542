/*
 * Cycles the colour of every target sprite through m_ColorList over time. Update adds frame time
 * to m_TotalTimeNow and picks a phase by comparing it with running sums of the phase durations.
 * When the last phase ends, UpdateColorIndex picks the next entry and the clock returns to zero.
 * With m_IsBaseColorVia set, each cycle fades in from the base colour, holds, fades back out and
 * holds the base colour. Without it, each cycle crossfades from the previous list colour and then
 * holds. m_EnableNext and m_IsRequestingOneShot decide whether a new cycle may start: cycling runs
 * freely at first, Reset halts it, and RequestOneShot allows exactly one more cycle.
 */
using UnityEngine;
using System;

/// <summary> 何秒ごとに入れ替わるか1枚絵FadeChanger </summary>
public class SpriteColorFadeChanger : MonoBehaviour 
{
    //====================================================================================================
    //	メンバ変数
    //----------------------------------------------------------------------------------------------------

    /// <summary> 対象の画像群 </summary>
    [SerializeField]
    public exSprite[] m_TargetSprites;
    /// <summary> カラーリスト </summary>
    [SerializeField]
    public UnityEngine.Color[] m_ColorList;

    /// <summary> ベースのカラー </summary>
    [SerializeField]
    public UnityEngine.Color m_BaseColor = new UnityEngine.Color( 1.0f, 1.0f, 1.0f, 0.0f );
    /// <summary> ベースのカラー経由フラグ </summary>
    [SerializeField]
    public bool	m_IsBaseColorVia;
    /// <summary> ランダム切り替えフラグ </summary>
    [SerializeField]
    public bool	m_IsRamdom;

    /// <summary> イン-キープ時間 </summary>
    [SerializeField]
    public float m_ToMaxTime = 1.0f;
    /// <summary> キープ時間 </summary>
    [SerializeField]
    public float m_InMaxTime = 1.0f;
    /// <summary> キープ-アウト時間 </summary>
    [SerializeField]
    public float m_FromMaxTime = 1.0f;      
    /// <summary> アウト時間 </summary>
    [SerializeField]
    public float m_OutMaxTime = 1.0f;      


    /// <summary>
    /// Start colour of the crossfade when m_IsBaseColorVia is false. Awake and Reset set it to the
    /// base colour.
    /// </summary>
    private UnityEngine.Color m_PrevColor = UnityEngine.Color.white;
    private float m_TotalTimeNow = 0.0f;
    /// <summary>
    /// Index into m_ColorList. Index 0 is read on the first active frame, so the list needs at
    /// least one entry.
    /// </summary>
    private int m_ColorIndex = 0;

    // 1回だけ有効にする
    private bool m_EnableNext = true;
    // 1回だけ行うフラグ
    private bool m_IsRequestingOneShot = false;


    //====================================================================================================
    //	メンバ関数
    //----------------------------------------------------------------------------------------------------

    /// <summary>
    /// 1回だけのリクエストをするメソッドです.
    /// </summary>
    public void RequestOneShot()
    {
        // Update clears both flags at the start of the next cycle. That cycle therefore runs to
        // its end, and the halt check then stops at time zero.
        m_EnableNext = true;
        m_IsRequestingOneShot = true;
    }

    /// <summary>
    /// リセットメソッド.カラーを初期状態にする.
    /// </summary>
    public void Reset()
    {
        m_TotalTimeNow = 0.0f;
        m_ColorIndex = 0;
        m_PrevColor = m_BaseColor;
        ResetColor();

        // With the clock at zero and this flag cleared, Update returns early, leaving the sprites
        // at the base colour until RequestOneShot.
        m_EnableNext = false;
    }

    /// <summary>
    /// カラーリセットメソッド.カラーを初期化.
    /// </summary>
    public void ResetColor()
    {
        for( int i = 0 ; i < m_TargetSprites.Length; ++i )
        {
            m_TargetSprites[ i ].color = m_BaseColor;
        }
    }


    //====================================================================================================
    //	シリアライズ対応
    //----------------------------------------------------------------------------------------------------


    /// <summary>
    /// 初期化処理。
    /// </summary>
    void Awake()
    {
        // Makes the first crossfade start from the base colour rather than white.
        m_PrevColor = this.m_BaseColor;
    }


    //====================================================================================================
    //	フレーム更新
    //----------------------------------------------------------------------------------------------------

    /// <summary>
    /// 入替え
    /// </summary>
    void Update()
    {
        if( m_ColorList == null )   return;
        // The clock is nonzero inside a cycle, so this check can only halt cycling at a cycle
        // boundary and never mid-fade.
        if( !m_EnableNext && m_TotalTimeNow == 0.0f )   return;

        if( m_IsRequestingOneShot )
        {
            m_EnableNext = false;
            m_IsRequestingOneShot = false;
        }

        // Example with all four durations at 1.0 and the via mode on: in-fade covers 0–1 s, hold
        // 1–2, out-fade 2–3, base hold 3–4, and at 4 s or more the next colour is chosen.
        this.m_TotalTimeNow += Time.deltaTime;

        // ※
        // ※
        // ※ レンダリングタイプに合わせて =これで変更可能=
        // ※		. カラー
        // ※		.. ベースのカラー経由フラグ
        // ※		. ランダム切り替えフラグ
        // ※
        // ※

        // ベースのカラー経由フラグ
        if( this.m_IsBaseColorVia )
        {
            // 色がイン状態～
            if( this.m_TotalTimeNow < this.m_ToMaxTime )
            {
                // Mathf.Lerp clamps the ratio to 0–1. For example, 0.25 s into a 1.0 s in-fade
                // gives 0.25 of the way from the base colour to the list colour.
                var leap = Mathf.Lerp( 0f, 1f, this.m_TotalTimeNow / this.m_ToMaxTime );

                var leapR = Mathf.Lerp( this.m_BaseColor.r, this.m_ColorList[ m_ColorIndex ].r, leap );
                var leapG = Mathf.Lerp( this.m_BaseColor.g, this.m_ColorList[ m_ColorIndex ].g, leap );
                var leapB = Mathf.Lerp( this.m_BaseColor.b, this.m_ColorList[ m_ColorIndex ].b, leap );
                var leapA = Mathf.Lerp( this.m_BaseColor.a, this.m_ColorList[ m_ColorIndex ].a, leap );

                for( int i = 0 ; i < this.m_TargetSprites.Length ; ++i )
                {
                    this.m_TargetSprites[ i ].color = new UnityEngine.Color( leapR, leapG, leapB, leapA );
                }
            }
            // 色がキープ状態～
            else if( this.m_TotalTimeNow < this.m_ToMaxTime + this.m_InMaxTime )
            {
                for( int i = 0 ; i < this.m_TargetSprites.Length ; ++i )
                {
                    this.m_TargetSprites[ i ].color = this.m_ColorList[ m_ColorIndex ];
                }
            }
            // 色がアウト状態～
            else if( this.m_TotalTimeNow < this.m_ToMaxTime + this.m_InMaxTime + this.m_FromMaxTime )
            {
                // Progress is measured from the end of the hold. With durations of 1.0, a time of
                // 2.5 s gives (2.5 − 2) / 1 = 0.5, halfway back to the base colour.
                var leap = Mathf.Lerp( 0f, 1f, ( this.m_TotalTimeNow - ( this.m_ToMaxTime + this.m_InMaxTime ) ) / this.m_FromMaxTime );

                var leapR = Mathf.Lerp(  this.m_ColorList[ m_ColorIndex ].r, this.m_BaseColor.r, leap );
                var leapG = Mathf.Lerp(  this.m_ColorList[ m_ColorIndex ].g, this.m_BaseColor.g, leap );
                var leapB = Mathf.Lerp(  this.m_ColorList[ m_ColorIndex ].b, this.m_BaseColor.b, leap );
                var leapA = Mathf.Lerp(  this.m_ColorList[ m_ColorIndex ].a, this.m_BaseColor.a, leap );

                for( int i = 0 ; i < this.m_TargetSprites.Length ; ++i )
                {
                    this.m_TargetSprites[ i ].color = new UnityEngine.Color( leapR, leapG, leapB, leapA );
                }
            }
            // 色がベースカラー状態～
            else if( this.m_TotalTimeNow < this.m_ToMaxTime + this.m_InMaxTime + this.m_FromMaxTime + this.m_OutMaxTime )
            {
                for( int i = 0 ; i < this.m_TargetSprites.Length ; ++i )
                {
                    this.m_TargetSprites[ i ].color = this.m_BaseColor;
                }
            }
            // 次の色
            else
            {
                // The frame that passes the end only advances the index and resets the clock. The
                // sprites keep last frame's colour until the next Update.
                this.UpdateColorIndex();

                this.m_TotalTimeNow = 0.0f;
            }
        }
        else
        {
            // 色がイン状態～
            if( this.m_TotalTimeNow < this.m_ToMaxTime )
            {
                var leap = Mathf.Lerp( 0f, 1f, this.m_TotalTimeNow / this.m_ToMaxTime );
                // Unlike the via mode, the fade starts from the colour reached in the previous
                // cycle, so consecutive colours blend directly.
                var trans = UnityEngine.Color.Lerp( this.m_PrevColor, this.m_ColorList[ m_ColorIndex ], leap );
                
                for( int i = 0 ; i < this.m_TargetSprites.Length ; ++i )
                {
                    this.m_TargetSprites[ i ].color = trans;
                }
            }
            // 色がキープ状態～
            else if( this.m_TotalTimeNow < this.m_ToMaxTime + this.m_InMaxTime )
            {
                for( int i = 0 ; i < this.m_TargetSprites.Length ; ++i )
                {
                    this.m_TargetSprites[ i ].color = this.m_ColorList[ m_ColorIndex ];
                }
            }
            // 次の色
            else
            {
                // Saves the finished colour as the next fade's start. This mode has no out phases,
                // so m_FromMaxTime and m_OutMaxTime are not used here.
                this.m_PrevColor = this.m_ColorList[ m_ColorIndex ];
                
                this.UpdateColorIndex();

                this.m_TotalTimeNow = 0.0f;
            }
        }

        return;
    }


    /// <summary>
    /// 判定処理。
    /// </summary>
    private void UpdateColorIndex()
    {
        // ランダム切り替えフラグ
        if( this.m_IsRamdom  )
        {
            // The integer overload excludes the upper bound, giving 0 to Length−1. The same colour
            // can be picked twice in a row.
            this.m_ColorIndex = UnityEngine.Random.Range( 0, this.m_ColorList.Length );
        }
        else
        {
            // Steps through the list and wraps around. With three colours the order is 0 → 1 → 2 →
            // 0.
            this.m_ColorIndex = (this.m_ColorList.Length - 1) > m_ColorIndex  ?  m_ColorIndex + 1  :  0;
        }
    }

}
