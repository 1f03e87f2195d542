/*
 * Manages a cake decoration whose entry points go to characters one at a time and whose two candle
 * sprites follow the object's turned state. IsUsable scans the entries in list order and reserves
 * the first free one near the character in the bit mask m_Used. It packages the configured time
 * and motivation ranges for the Decoparts_CDP3rdCake state, and Finish clears the bit again.
 * Reservations are dropped whenever the object is moved or turned, and on every frame it is not
 * fixed. OnReadySubObjects collects the candle components, and UpdateCandle repositions them on
 * turn, turn change and fixing.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 3thCake.
/// </summary>
public class CDP3rdCake : CDPDecopartsManager
{
    /// <summary>
    /// ActionType.
    /// </summary>
    public enum ActionType
    {
        IN = 0,             /// <summary>インタラクト開始.</summary>
        NUM                 /// <summary>ENDUM.</summary>
    }
    /// <summary>
    /// RoutineParam.
    /// </summary>
    public class RoutineParam
    {
        /// <summary>入口ポイント.</summary>
        public Vector3 entryPoint;
        /// <summary>アクションポイント.</summary>
        public Vector3 actionPoint;
        /// <summary>ActionType.</summary>
        public ActionType actionType;
        /// <summary>時間の最小値.</summary>
        public float timeMin;
        /// <summary>時間の最大値.</summary>
        public float timeMax;
        /// <summary>やる気の最小値.</summary>
        public int gladMin;
        /// <summary>やる気の最大値.</summary>
        public int gladMax;
        /// <summary>エントリ.</summary>
        public int index;
        /// <summary>使用フラグ.</summary>
        public int useFlag;
        /// <summary>パラメータ.</summary>
        public RouteParam param;
    }
    /// <summary>
    /// RouteParam.
    /// </summary>
    [System.Serializable]
    public class RouteParam
    {
        /// <summary>ActionType.</summary>
        public ActionType type;
        /// <summary>パス.</summary>
        public Vector3[] path;
        /// <summary>index.</summary>
        public int index;
    }
    /// <summary>入口ポイントリスト.</summary>
    public Vector3[] entryPoints;
    /// <summary>アクションデータ.</summary>
    public RouteParam[] routeParam;
    /// <summary>反転フラグ.</summary>
    public bool reversFlag;
    /// <summary>使用フラグ.</summary>
    private int m_Used;
    /// <summary>過去使用フラグ.</summary>
    private int m_PrevUsed;
    /// <summary>待機時間.</summary>
    private float m_WaitTime;
    /// <summary>待機時間のマックス.</summary>
    private float m_WaitTimeMax;

    /// <summary>最小のアニメ時間.</summary>
    public float timeMin = 1.5f;
    /// <summary>最大のアニメ時間.</summary>
    public float timeMax = 2.0f;
    /// <summary>やる気最少.</summary>
    [SerializeField]
    private int gladMin = 1;
    /// <summary>やる気最大.</summary>
    [SerializeField]
    private int gladMax = 3;
    /// <summary>表ろうそく位置リスト.</summary>
    [SerializeField]
    private List<Vector3> m_DefaultCandlePos = new List<Vector3>();
    /// <summary>裏ろうそく位置リスト.</summary>
    [SerializeField]
    private List<Vector3> m_TurnedCandlePos = new List<Vector3>();

    /// <summary>キャラクターリスト.</summary>
    private List<Character> m_CharaList = new List<Character>();
    /// <summary>ろうそくアニメーションリスト.</summary>
    private List<TurnChangeCDPSprite> m_Candles = new List<TurnChangeCDPSprite>();
    
    /// <summary>クリア.</summary>
    private void Clear()
    {
        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0;
        m_WaitTimeMax = 0;
        m_CharaList.Clear();
    }

    /// <summary>
    /// ルートパラメータ取得.
    /// </summary>
    /// <param name="type">取得タイプ.</param>
    /// <returns>パラメータ.</returns>
    public RouteParam GetRouteParam(ActionType type)
    {
        // Returns the first match by type, or null. IsUsable always asks for IN, so a routeParam
        // element of type IN must exist for RoutineParam.param to be set.
        for(int i = 0; i < routeParam.Length; ++i){
            if(routeParam[i].type == type)
                return routeParam[i];
        }
        return null;
    }

    /// <summary>
    /// アクティブかどうか.
    /// </summary>
    /// <param name="index">検査インデックス.</param>
    /// <returns>アクティブ:true.</returns>
    public bool IsActive(int index)
    {
        // Reads the same bit IsUsable sets for that entry, e.g. index 1 tests bit 2.
        if((m_Used & (1 << index)) != 0)
            return true; // 使用中
        return false; // アクティブではない
    }

    /// <summary>
    /// 入口ポイント取得.
    /// </summary>
    /// <returns>入口ポイント.</returns>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    /// <summary>
    /// 起動時処理.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        Clear();
    }

    /// <summary>
    /// 位置操作完了時の処理.
    /// </summary>
    protected override void OnChangePosition()
    {
        Clear();
    }

    /// <summary>
    /// ターン操作完了時の処理.
    /// </summary>
    protected override void OnChangeTurn()
    {
        // Clear runs before UpdateCandle, so reservations made under the old orientation are gone
        // before the candles move.
        Clear();
        UpdateCandle();
    }

    /// <summary>
    /// ターンしたタイミングで呼ばれる処理.
    /// </summary>
    public override void OnObjectTurn()
    {
        UpdateCandle();
    }
    
    /// <summary>
    /// 配置確定時に呼ばれる処理.
    /// </summary>
    public override void OnFixed()
    {
        UpdateCandle();
    }

    /// <summary>
    /// ろうそくの更新.
    /// </summary>
    private void UpdateCandle()
    {
        // m_DefaultCandlePos and m_TurnedCandlePos are indexed in step with m_Candles, so each
        // needs at least as many entries (two after OnReadySubObjects). Before the sub objects are
        // ready the list is empty and the loop does nothing.
        for(int i = 0; i < m_Candles.Count; ++i)
        {
            var candle = m_Candles[i];
            if(objManager.HasTurned)
                candle.transform.localPosition = m_TurnedCandlePos[i];
            else
                candle.transform.localPosition = m_DefaultCandlePos[i];

            // The sprite gets the same HasTurned flag that chose its position, so image and
            // placement agree.
            candle.UpdateSprite(objManager.HasTurned);
        }
    }

    /// <summary>
    /// やる気消費終了.
    /// </summary>
    /// <param name="useFlag">終了フラグ.</param>
    /// <param name="chara">キャラクター.</param>
    /// <param name="index">インデックス.</param>
    public void Finish(int useFlag, Character chara, int index)
    {
        // Clears the entry bit that IsUsable stored in useFlag; a character that is not in the
        // list is left alone.
        m_Used &= ~useFlag;
        if(m_CharaList.Contains(chara))
            m_CharaList.Remove(chara);
    }

    /// <summary>
    /// 利用可能かどうか.
    /// </summary>
    /// <param name="chara">利用キャラクター情報.</param>
    /// <returns>利用可能:true.</returns>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

        // Entries are tried in list order, so lower indexes are taken first when several are in
        // reach.
        for (int i = 0; i < entryPoints.Length; ++i) {
            int index = i;
            Vector3 entryPoint = RevisionTurn(entryPoints[index]);
            int useFlag = 1 << index;

            // 使われてるかどうか
            if((useFlag & m_Used) != 0)
                continue;

            // 距離が遠い
            float distance = new Vector2((entryPoint - charaPos).x, (entryPoint - charaPos).y).sqrMagnitude;
            // Like a used slot, a far entry is skipped, so later entries are still tried if they
            // are close; squared 4.0 means 2 units on the floor
            // plane.
            if(distance > 4.0f)
                continue;

            // Reserving before the parameter is built keeps a second character in the same frame
            // off this entry.
            m_Used |= useFlag;

            var param = new RoutineParam();
            param.actionType = ActionType.IN;
            param.index = index;
            param.useFlag = useFlag;
            param.timeMin = this.timeMin;
            param.gladMin = this.gladMin;
            param.gladMax = this.gladMax;
            param.timeMax = this.timeMax;
            // The distance test used the turn-corrected point, but the point handed on is built by
            // TransformPoint from the raw entry.
            param.entryPoint = TransformPoint(entryPoints[index]);
            param.param = GetRouteParam(param.actionType);
            
            if(!m_CharaList.Contains(chara))
                m_CharaList.Add(chara);
        
            return CreateParam(CharacterState.Decoparts_CDP3rdCake, param);
        }
        
        //使えそうな入り口がなかったので終わり。
        return null;
    }
    
    /// <summary>
    /// インタラクト時の挙動.
    /// </summary>
    public override void TapAction()
    {
        base.TapAction();
    }
    
    /// <summary>
    /// アップデート.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        // On every frame the object is not fixed, this clears all reservations and the character
        // list, so nothing stays reserved until it is fixed again.
        if (!objManager.IsFixed()) {
            Clear();
        }
    }

    /// <summary>
    /// サブオブジェクト生成完了時の処理.
    /// </summary>
    public override void OnReadySubObjects()
    {
        // Clearing first means repeated calls don't append duplicates. Sub objects 1 and 2 must
        // each have a Base child with a TurnChangeCDPSprite, and this order decides which
        // position-list index each candle uses.
        m_Candles.Clear();

        m_Candles.Add(m_CDPObject.GetSubObject(1).transform.FindChild("Base").gameObject.GetComponent<TurnChangeCDPSprite>());
        m_Candles.Add(m_CDPObject.GetSubObject(2).transform.FindChild("Base").gameObject.GetComponent<TurnChangeCDPSprite>());
    }
}
