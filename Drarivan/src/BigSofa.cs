/*
 * A sofa decoration part that seats characters on randomly ordered entry points. Each entry is
 * paired by index with a RouteParam describing how the character sits or lies. m_Used holds one
 * bit per occupied entry, and m_CharaList holds the seated characters. All of this state is wiped
 * by Clear when the part is moved or turned, on every frame in which objManager reports the part
 * as not fixed, and when the last user finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class BigSofa : DecopartsManager
{
    /// <summary>
    /// Declared new, so inside this class ActionType means these values rather than an inherited
    /// member of the same name. NUM is the count of real values.
    /// </summary>
    public new enum ActionType
    {
        SIT_FRONT = 0,//前を向いて座る
        SIT_BACK,//後ろを向いて座る
        LAG,//寝る

        NUM
    };

    /// <summary>
    /// Edited per entry in the inspector. routeParam[i] belongs to entryPoints[i], so the two
    /// arrays need the same length.
    /// </summary>
    [System.Serializable]
    public class RouteParam//可動域
    {
        public ActionType type = ActionType.SIT_FRONT;
        public Vector3[] path;//移動経路
        public int index = 0;
    };
    public Vector3[] entryPoints;//接続点
    public RouteParam[] routeParam;//行動パラメータ

    private int m_Used;//使用フラグ
    private int m_PrevUsed;
    private float m_WaitTime;//インスタンス間遅延処理用
    private float m_WaitTimeMax;

    /// <summary>
    /// Characters currently using the sofa. IsUsable adds each one once and Finish removes it.
    /// </summary>
    private List<Character> m_CharaList = new List<Character>();//ソファに接続キャラ

    //--------------------------------------------------------
    //ルート情報
    public class RoutineParam
    {
        public Vector3 entryPoint;                     //接続点
        public Vector3 actionPoint;                    //キャラ行動座標（次ここに向かう）
        public ActionType actionType;
        public int index;                   //ルートポイントインデックス
        public int useFlag;                   //使用ビットフラグ
        public RouteParam param;
    };
    //--------------------------------------------------------


    //ソファ情報のクリア
    void Clear()
    {
        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0.0f;
        m_WaitTimeMax = 0.0f;
        m_CharaList.Clear();
    }

    public bool IsActive(int index)
    {
        if ((m_Used & (1 << index)) != 0)
        {
            return true;
        }
        return false;
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    protected override void Awake()
    {
        base.Awake();
        Clear();
    }

    //デコパーツの新規配置開始
    protected override void OnChangePosition()
    {
        Clear();
    }

    //デコパーツの回りだし開始
    protected override void OnChangeTurn()
    {
        Clear();
    }

    //関数の意味：キャラクターの行動を終了する
    public void Finish(int useFlag, Character chara, int index)
    {
        // The character's bit is cleared first. The full Clear follows only when no bit remains.
        m_Used &= ~useFlag;//指定のビットフラグを下ろす
        if (m_CharaList.Contains(chara))
        {
            m_CharaList.Remove(chara);
        }

        //関数の意味： 全員の処理が終了したときだけ座る方向のフラグをクリアする
        if (m_Used == 0)
        {
            Clear();
        }
    }

    //-----------------------------------
    //デコパーツ再生前に呼ばれる関数
    //
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        Vector3 target = chara.transform.localPosition - transform.localPosition;

        // Entry indices are swapped with random positions so the free entry chosen is not always
        // the lowest index. For example, with 3 entries, [0,1,2] becomes [2,1,0] when j = 0 draws
        // 2.
        int[] ids = new int[entryPoints.Length];
        for (int j = 0; j < entryPoints.Length; j++)
        {
            ids[j] = j;
        }

        for (int j = 0; j < entryPoints.Length; j++)
        {
            int random = Random.Range(0, entryPoints.Length);
            int buf = ids[j];
            ids[j] = ids[random];
            ids[random] = buf;
        }

        for (int j = 0; j < entryPoints.Length; j++)
        {
            int i = ids[j];

            Vector3 entryPoint = RevisionTurn(entryPoints[i]);

            int entryPointFlag = 1 << i;
            // Occupied entries are skipped in shuffled order.
            if ((entryPointFlag & m_Used) != 0)
            {
                continue;
            }


            float sqrDistance;
            // The distance check uses only x and y. A squared limit of 4.0 means within 2 units,
            // and a too-far entry is skipped so the next entry is tried.
            Vector3 diff = entryPoint - target;
            Vector2 diff2 = new Vector2(diff.x, (entryPoint - target).y);
            sqrDistance = diff2.sqrMagnitude;
            //十分近い
            if (sqrDistance > 4.0f)continue;

            // Claims the entry before building the route, so concurrent calls pick other entries.
            m_Used |= entryPointFlag;
            //------------ ルート情報初期化
            RoutineParam param = new RoutineParam();

            param.actionType = routeParam[i].type;
            param.index = i;
            param.useFlag = entryPointFlag;                                //開始使用ビットフラグ
            // The start point is stored through TransformPoint, while the distance check above
            // used the RevisionTurn value.
            param.entryPoint = TransformPoint(entryPoints[i]);        //開始場所
            param.param = routeParam[i];    //遷移情報

            // Prevents the same character from being listed twice if it is given a second entry.
            if (!m_CharaList.Contains(chara))
            {
                m_CharaList.Add(chara);
            }

            return CreateParam(CharacterState.Decoparts_BigSofa, param);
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

        // Clears the sofa on every frame in which objManager reports the part as not fixed.
        if (!objManager.IsFixed())
        {
            Clear();
            return;
        }
    }
}
