/*
 * Lets characters claim an entry point on this object and receive a RoutineParam for the
 * Decoparts_Xmas16SantaBox state, while driving a santa animation clip and a frame-by-frame box
 * lid. IsUsable claims the first free entry within reach by setting its bit in m_Used. Finish
 * releases that bit and lowers the lid flag. Update then steps the lid frames toward the last
 * frame while SetLidAnim(true) holds and back toward frame 0 otherwise, one frame per 0.1 s. Clear
 * resets claims, lid, sprite position and animation on Awake, on position or turn change, and on
 * each frame while objManager.IsFixed() is false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/*
    サンタさん
*/
public class Xmas16SantaBox : DecopartsManager
{
    public Vector3[]    entryPoints;    //! 入口

    public RouteParam[] routeParam;     //! ルートパラメータ

    public Animation    santaAnim;      //! サンタさんアニメーション
    public exSprite     santaSprite;    //! サンタさんスプライト
    /// <summary>
    /// Lid frames in playback order; exactly one is active at a time, and Clear shows index 0, so
    /// the array needs at least one element.
    /// </summary>
    public exSprite[]   lidSpriteAnimation;  //! 箱蓋スプライト

    private int     m_Used;
    private int     m_PrevUsed;
    private float   m_WaitTime;
    private float   m_WaitTimeMax;

    /// <summary>
    /// Santa sprite's local position captured in Awake, which Clear restores.
    /// </summary>
    private Vector3     m_SantaPos      = Vector3.zero;

    /// <summary>
    /// True steps the lid forward in Update, false steps it back.
    /// </summary>
    private bool    m_LidAnimFlag = false;               //! 蓋アニメーションフラグ
    private float   m_LidAnimTime = 0.0f;                //! 蓋アニメーション時間
    private int     m_LidAnimIndex;                      //! 蓋アニメーションインデックス

    protected override void Awake()
    {
        base.Awake();

        if(santaSprite != null)
        {
            // Captured before Clear runs, because Clear writes m_SantaPos back onto the sprite.
            m_SantaPos = santaSprite.transform.localPosition;
        }

        Clear();
    }

    //! 現在の検索を初期化する
    void Clear()
    {
        m_Used          = 0;
        m_PrevUsed      = 0;
        m_WaitTime      = 0.0f;
        m_WaitTimeMax   = 0.0f;

        m_LidAnimFlag   = false;
        m_LidAnimTime   = 0.0f;
        m_LidAnimIndex  = 0;

        m_CharaList.Clear();

        if(santaSprite != null)
        {
            santaSprite.transform.localPosition = m_SantaPos;
        }
        // Shows frame 0 at once rather than waiting for Update to step back to it.
        LidSpriteAnim(m_LidAnimIndex);

        SantaAnimStop();
    }

    //! 箱蓋アニメーション
    void LidSpriteAnim(int index)
    {
        // Hides every frame first so only the requested one stays visible.
        for(int i=0; i<lidSpriteAnimation.Length; ++i)
        {
            lidSpriteAnimation[i].gameObject.SetActive(false);
        }
        lidSpriteAnimation[index].gameObject.SetActive(true);
    }
    
    //! 箱蓋アニメーションフラグセット
    public void SetLidAnim(bool flag)
    {
        m_LidAnimFlag = flag;
    }

    //! 指定行動タイプのルートパラメータを返します
    public RouteParam GetRouteParam(ActionType type)
    {
        for(int i=0; i<routeParam.Length; ++i)
        {
            if(routeParam[i].type == type)
            {
                return routeParam[i];
            }
        }

        return null;
    }

    //! 指定入口が使用されているか
    public bool IsActive(int index)
    {
        if((m_Used & (1 << index)) != 0)
        {
            return true;
        }

        return false;
    }

    //! サンタさんアニメーション停止
    public void SantaAnimStop()
    {
        // Rewinds the clip to its start and sets speed 0, so Play holds its first frame.
        if(santaAnim != null)
        {
            santaAnim["XMAS16SANTABOX_Santa"].normalizedTime = 0.0f;
            santaAnim["XMAS16SANTABOX_Santa"].time = 0.0f;
            santaAnim["XMAS16SANTABOX_Santa"].speed = 0.0f;
            santaAnim.Play();
        }
    }

    //! サンタさんアニメーション
    public void SantaAnim(bool play)
    {
        if(santaAnim != null)
        {
            if(play)
            {
                // Forward playback always restarts from the beginning, at double speed.
                santaAnim["XMAS16SANTABOX_Santa"].normalizedTime = 0.0f;
                santaAnim["XMAS16SANTABOX_Santa"].time = 0.0f;
                santaAnim["XMAS16SANTABOX_Santa"].speed = 2.0f;
                santaAnim.Play();
            }
            else
            {
                // Reverse playback keeps the current time, so it rewinds from wherever forward
                // playback reached.
                santaAnim["XMAS16SANTABOX_Santa"].speed = -2.0f;
                santaAnim.Play();
            }
        }
    }

    //! 入口位置の取得
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    protected override void OnChangePosition()
    {
        Clear();
    }

    protected override void OnChangeTurn()
    {
        Clear();
    }

    //! 行動終了
    public void Finish(int useFlag, Character chara, int index)
    {
        // Releases every bit in useFlag, normally the 1 << index issued by IsUsable.
        m_Used &= ~useFlag;

        if(m_CharaList.Contains(chara))
        {
            m_CharaList.Remove(chara);
        }
        // Lowering the flag makes Update close the lid one frame per 0.1 s.
        SetLidAnim(false);
    }

    //! 使用可能かどうかを判定して、使用可能であれば何かしら値を返します
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        //! 入口判定
        for(int i=0; i<entryPoints.Length; ++i)
        {
            var index    = i;
            var entPoint = RevisionTurn(entryPoints[index]);                                    //! 入口地点
            var chaPos   = chara.transform.localPosition - transform.localPosition;             //! キャラの位置

            if((1 << index & m_Used) != 0)
            {
                continue;
            }

            //! 範囲判定
            var range = (entPoint - chaPos).x * (entPoint - chaPos).x + (entPoint - chaPos).y * (entPoint - chaPos).y;
            if(range > 4.0f)
            {
                continue;
            }

            //! 初期設定
            m_Used |= 1 << index;

            //! 行動パラメータ
            RoutineParam ret    = new RoutineParam();
            ret.actionType      = ActionType.IN;
            ret.index           = index;
            ret.useFlag         = 1 << index;
            // Built from the raw stored point, not the turn-corrected entPoint used in the range
            // test.
            ret.entryPoint      = TransformPoint(entryPoints[index]);
            ret.param           = GetRouteParam(ret.actionType);
            
            if(!m_CharaList.Contains(chara))
            {
                m_CharaList.Add(chara);
            }
            
            return CreateParam(CharacterState.Decoparts_Xmas16SantaBox, ret);
        }

        return null;
    }

    public override void TapAction()
    {
        base.TapAction();
    }

    protected override void Update()
    {
        base.Update();

        // While not fixed, claims, lid and animation are reset on every frame and no lid stepping
        // happens.
        if(!objManager.IsFixed())
        {
            Clear();
            return;
        }

        if(!m_LidAnimFlag)
        {
            //! 逆再生
            m_LidAnimTime += Time.deltaTime;
            // The timer is reset to zero, not reduced by 0.1, so leftover time is dropped and a
            // frame can last slightly longer than 0.1 s.
            if (m_LidAnimTime >= 0.1f)
            {
                m_LidAnimTime = 0.0f;

                m_LidAnimIndex--;
                // Clamped at frame 0; LidSpriteAnim is still called every 0.1 s, re-showing the
                // same frame.
                if(m_LidAnimIndex < 0)m_LidAnimIndex = 0;
                
                LidSpriteAnim(m_LidAnimIndex);
            }
        }
        else
        {
            //! 通常再生
            m_LidAnimTime += Time.deltaTime;
            if (m_LidAnimTime >= 0.1f)
            {
                m_LidAnimTime = 0.0f;

                // With four frames and the flag held, frames 1, 2 and 3 appear after about 0.1,
                // 0.2 and 0.3 s, and frame 3 then stays.
                m_LidAnimIndex++;
                if(m_LidAnimIndex >= lidSpriteAnimation.Length)m_LidAnimIndex = lidSpriteAnimation.Length - 1;
                
                LidSpriteAnim(m_LidAnimIndex);
            }

        }
    }

    //! 行動タイプ
    public enum ActionType
    {
        IN = 0, //! 飛び出ながら消える
        NUM
    }

    /*
        ルート情報
    */
    [Serializable]
    public class RouteParam
    {
        public ActionType   type;   //! 行動タイプ
        public Vector3[]    path;   //! 経路
        public int          index;  //! 入口の選択
    }

    /*
        行動情報
    */
    public class RoutineParam
    {
        public Vector3      entryPoint;     //! 入口位置
        public Vector3      actionPoint;    //! 行動位置
        public ActionType   actionType;     //! 行動タイプ
        public int          index;          //! 入口ポイント
        public int          useFlag;        //! 入口使用フラグ
        public RouteParam   param;          //! ルートパラメータ
    }

    /// <summary>
    /// The field initializer runs before Awake, so Clear can call m_CharaList.Clear() from there.
    /// </summary>
    private List<Character> m_CharaList = new List<Character>(); //! 行動をしているキャラリスト
}
