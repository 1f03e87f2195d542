/*
 * Tracks which of several entry points on this object are claimed by characters, and hands a
 * claiming character a RoutineParam for the Decoparts_Xmas16Block state. IsUsable picks the first
 * free entry within reach of the character, sets that entry's bit in the m_Used mask, records the
 * character and returns the parameters. Finish later releases the bit and forgets the character.
 * Every claim is wiped by Clear on Awake, on position or turn change, and on each Update while
 * objManager.IsFixed() is false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/*
    逆たぬき
*/
public class Xmas16Block : DecopartsManager
{
    /// <summary>
    /// Stored relative to this object and unturned; GetEntryPoints and IsUsable pass them through
    /// RevisionTurn before comparing or returning them, and entry i owns bit 1 &lt;&lt; i of
    /// m_Used.
    /// </summary>
    public Vector3[] entryPoints;       //! 入口

    public RouteParam[] routeParam;     //! ルートパラメータ

    /// <summary>
    /// Bitmask of claimed entries: set in IsUsable, cleared per flag in Finish and wholesale in
    /// Clear.
    /// </summary>
    private int     m_Used;
    private int     m_PrevUsed;
    private float   m_WaitTime;
    private float   m_WaitTimeMax;

    public float    timeMin = 1.5f;     //! 消える時間の下限
    public float    timeMax = 2.0f;     //! 消える時間の上限

    protected override void Awake()
    {
        base.Awake();

        Clear();
    }

    //! 現在の検索を初期化する
    void Clear()
    {
        m_Used          = 0;
        m_PrevUsed      = 0;
        m_WaitTime      = 0.0f;
        m_WaitTimeMax   = 0.0f;

        m_CharaList.Clear();
    }

    //! 指定行動タイプのルートパラメータを返します
    public RouteParam GetRouteParam(ActionType type)
    {
        // Returns the first element whose type matches, or null when none does, so
        // RoutineParam.param can be null.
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
        // C# masks an int shift count to its low five bits, so only indices 0 to 31 are distinct;
        // index 32 tests the same bit as index 0.
        if((m_Used & (1 << index)) != 0)
        {
            return true;
        }

        return false;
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
        // Clears every bit set in useFlag, normally the single 1 << index that IsUsable issued.
        m_Used &= ~useFlag;

        if(m_CharaList.Contains(chara))
        {
            m_CharaList.Remove(chara);
        }
    }

    //! 使用可能かどうかを判定して、使用可能であれば何かしら値を返します
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        //! 入口判定
        for(int i=0; i<entryPoints.Length; ++i)
        {
            var index    = i;
            var entPoint = RevisionTurn(entryPoints[index]);                                    //! 入口地点
            // Character position is taken in this object's local frame, the same frame as the
            // stored entry points.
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
            RoutineParam ret  = new RoutineParam();
            ret.actionType    = ActionType.IN;
            ret.index         = index;
            ret.useFlag       = 1 << index;
            ret.timeMin       = timeMin;
            ret.timeMax       = timeMax;
            // Built from the raw stored point, not from the turn-corrected entPoint used in the
            // range test.
            ret.entryPoint    = TransformPoint(entryPoints[index]);
            ret.param         = GetRouteParam(ret.actionType);
            
            if(!m_CharaList.Contains(chara))
            {
                m_CharaList.Add(chara);
            }
            
            return CreateParam(CharacterState.Decoparts_Xmas16Block, ret);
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

        // While not fixed, all claims and tracked characters are dropped on every frame.
        if(!objManager.IsFixed())
        {
            Clear();
            return;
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
        public float        timeMin;        //! 消える時間の下限
        public float        timeMax;        //! 消える時間の上限
        public int          index;          //! 入口ポイント
        public int          useFlag;        //! 入口使用フラグ
        public RouteParam   param;          //! ルートパラメータ
    }

    /// <summary>
    /// The field initializer runs at construction, before Awake, so Clear can already call
    /// m_CharaList.Clear() there.
    /// </summary>
    private List<Character> m_CharaList = new List<Character>(); //! 行動をしているキャラリスト
}
