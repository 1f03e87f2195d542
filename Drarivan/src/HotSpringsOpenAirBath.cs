/*
 * Tracks which bath slots in paramList are taken, using a bitmask with one bit per slot index plus
 * a running count of users. IsUsable picks the first free slot whose turned entry point is close
 * enough to the character. It sets that slot's bit, increments the count, and passes a deep copy
 * of the slot's routine, converted by TransformPoint, to CreateParam. Finish later clears the bits
 * and decrements the count, and the busy queries read the bitmask. The bell animation helpers and
 * CreateParticle give visual and sound feedback while the bath is used.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 温泉ツクール 露天風呂装飾パーツ
/// </summary>
public class HotSpringsOpenAirBath : DecopartsManager {
    // Animation状態
    public enum MoveState {
        WAIT,	// 待機
        ACTION,	// 行動中
        FINISH,	// 正常終了
        ABORT,	// 中断
    }

    // 行動パターン用変数一式
    [Serializable]
    public class ActionParam : ICloneable
    {
        // 移動目的地座標
        public Vector3 p;

        // 移動中の他キャラクターとの状態を決定する
        public CharaAnime anime;

        // 同じ目的地に移動する場合
        public bool isFront;
        public bool isRight;

        // その場で静止モーションの場合
        public bool isStay;

        // ジャンプする場合
        public bool isJump;

        // 波紋を可視化させる
        public bool isSplashBegin;
        public bool isSplashEnd;

        // 移動終了
        public bool isEnd;

        // キャラクターの生成場所で利用する
        // 向き(度)
        public float charaRotate;

        // 移動速度
        public float speed = 1.0f;

        // 行動率(行動回数に行動率分は確定で行動回数を増やす。以下は確率)
        public float actionRate = 1.0f;

        // 連続で実行する回数
        public int actionCount = 1;

        /// <summary>
        /// MemberwiseClone copies each field, and p is a struct, so _NormalizeActionParams can
        /// rewrite the clone's p without touching the template in paramList.
        /// </summary>
        public object Clone() {
            return MemberwiseClone();
        }
    }

    // 露天風呂利用用パラメータ
    [Serializable]
    public class RoutineParam : ICloneable
    {
        // 入場場所(追加パラメータ)
        public Vector3 entryPoint;

        // 移動先座標（滞在場所）
        public Vector3 endPoint;

        // 退場場所(追加パラメータ)
        public Vector3 exitPoint;

        // 行動パターン
        public List<ActionParam> actions;

        // 利用開始する主体キャラクターのIndex
        public int index;

        // 露天風呂利用する主体キャラクターのマスク(0/10/01/11)
        public int useMask;

        /// <summary>
        /// Clones each element so that later edits to the returned entries never reach the source
        /// actions; a null array would throw.
        /// </summary>
        static private ActionParam[] ActionClone(ActionParam[] actions) {
            ActionParam[] ret = new ActionParam[actions.Length];
            for (int i = 0; i < ret.Length; i++) {
                ret[i] = (ActionParam)actions[i].Clone();
            }
            return ret;
        }

        /// <summary>
        /// Builds the same copy that plain Vector3 assignment would give, since Vector3 is a
        /// struct.
        /// </summary>
        static private Vector3 PosClone(Vector3 pos) {
            return new Vector3(pos.x, pos.y, pos.z);
        }

        /// <summary>
        /// MemberwiseClone alone would share the actions list with paramList, and IsUsable rewrites
        /// every action's p, so the list and its elements are copied as well; a null actions list
        /// would throw here.
        /// </summary>
        public object Clone() {
            RoutineParam ret = (RoutineParam)MemberwiseClone();
            ret.entryPoint = PosClone(this.entryPoint);
            ret.endPoint = PosClone(this.endPoint);
            ret.exitPoint = PosClone(this.exitPoint);
            ret.actions = new List<ActionParam>(ActionClone(this.actions.ToArray()));
            return ret;
        }
    }

    // 主体キャラクターのビット
    private int m_Used;
    // 利用されている総数（Routine開始からEntryPoint検索前から主体キャラクターのビットの状態もあるので、それを監視するために必要だった）
    private int m_UseCount;

    // リフレッシュ場のアニメーション
    [SerializeField]
    private Animation bellAnimation;

    // アニメーション開始フレーム名
    [SerializeField]
    private string beginAnimName = string.Empty;
    // アニメーション終了フレーム名
    [SerializeField]
    private string endAnimName = string.Empty;

    
    /// <summary>
    /// CreateParticle reads its isVisible before spawning a ripple.
    /// </summary>
    [SerializeField]
    private Renderer decoRenderer = null;

    // 波紋生成パーティクル
    [SerializeField]
    private GameObject particle;

    /// <summary>
    /// Entry i owns bit 1 &lt;&lt; i in m_Used, so IsAllBusy only works with at most 31 entries.
    /// </summary>
    [SerializeField]
    public RoutineParam[] paramList;

    // 利用最小回数
    [SerializeField]
    public int minTermCount = 2;

    // 利用最大回数
    [SerializeField]
    public int maxTermCount = 5;

    // ジャンプ最小回数
    [SerializeField]
    public int minJumpCount = 3;

    // ジャンプ最大回数
    [SerializeField]
    public int maxJumpCount = 5;

    /// <summary>
    /// 入場位置のリストを返す
    /// </summary>
    public override Vector3[] GetEntryPoints() {
        // Keeps paramList order, so position i here is the entryPointIndex that IsBusyByEntryPoint
        // takes.
        List<Vector3> entryPoints = new List<Vector3>();
        for (int i = 0; i < paramList.Length; ++i) {
            entryPoints.Add(paramList[i].entryPoint);
        }

        // RevisionTurn is the same adjustment IsUsable applies before its distance test.
        return RevisionTurn(entryPoints.ToArray());
    }

    /// <summary>
    /// ユーザ利用されているかどうかを返す
    /// </summary>
    public override bool IsBusy() {
        // Any set bit means at least one slot is occupied.
        return m_Used != 0;
    }

    /// <summary>
    /// 全てのビットが有効になっているか
    /// </summary>
    public override bool IsAllBusy() {
        // With 3 entries, (1 << 3) - 1 = 7 (binary 111), so this is true only when all three bits
        // are set; an empty paramList gives 0, which is true whenever m_Used is 0.
        return m_Used == (1 << paramList.Length) - 1;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex) {
        // For example, index 2 tests mask 4.
        return ((1 << entryPointIndex) & m_Used) != 0;
    }

    /// <summary>
    /// アニメーションが実行中
    /// </summary>
    public override bool IsPlayingAnimation() {
        // Reports animating only while every slot is taken.
        return IsAllBusy();
    }

    protected override void Awake()
    {
        base.Awake();

        // m_Used keeps its default of 0, so both kinds of tracking start empty.
        m_UseCount = 0;
    }

    /// <summary>
    /// 利用状態終了時、用途をなくした役割ジョブのビット情報をクリーンアップするルーチン
    /// </summary>
    /// <param name="useFlag">役割ジョブのビット情報</param>
    public void Finish(int useFlag)
    {
        // Each call decrements once, so each call should pair with one successful IsUsable.
        --m_UseCount;   // 使用総数の減算処理

        // useFlag is the useMask that IsUsable stored; & ~ clears only those bits and leaves other
        // slots' bits as they are.
        m_Used &= ~(useFlag);
    }

    /// <summary>
    /// 最大使用総数以上か
    /// </summary>
    private bool _Full()
    {
        // True once m_UseCount reaches paramList.Length, for example 3 users with 3 slots.
        return m_UseCount > paramList.Length - 1;
    }

    /// <summary>
    /// リフレッシュ場のアニメーション開始
    /// </summary>
    public void PlayBellAnimation() {
        if (bellAnimation == null)
        {
            return;
        }

        // Both clip names must be set even though only the begin clip plays here, so begin and end
        // always work as a pair.
        if (beginAnimName == string.Empty || endAnimName == string.Empty)
        {
            return;
        }

        // 一度停止してから開始アニメーションを再生する
        bellAnimation.Stop();
        bellAnimation.Play(beginAnimName);
    }

    /// <summary>
    /// リフレッシュ場のアニメーション終了指示
    /// </summary>
    public void StopBellAnimation() {
        if (bellAnimation == null)
        {
            return;
        }

        if (beginAnimName == string.Empty || endAnimName == string.Empty)
        {
            return;
        }

        // Stopping first lets the end clip take over at once from a begin clip that is still
        // running.
        bellAnimation.Stop();
        bellAnimation.Play(endAnimName);
    }

    // 波紋生成
    public void CreateParticle(Vector3 pos)
    {
        // 不可視の場合は描画をしない
        if (!decoRenderer.isVisible)
        {
            return;
        }
        
        // The copy stays inactive until it has been parented and placed, so it starts at pos.
        GameObject go = Instantiate(particle);
        go.SetParent(transform);

        go.transform.position = pos;

        Vector3 t = go.transform.localPosition;
        go.transform.localPosition = new Vector3(t.x, t.y, t.z);

        go.SetActive(true);

        // The ripple sound plays once per particle, and only when the renderer is visible.
        SoundManager.GetInstance().Play(SoundManager.SE.Ripple);
    }

    /// <summary>
    /// 利用パターン作成
    /// </summary>
    /// <param name="chara">当たり判定を受けたキャラクター</param>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // Difference of local positions, compared below against the turned entry points.
        Vector3 pos = chara.transform.localPosition - this.transform.localPosition;
        // Slots are scanned in order, so the first free slot in range wins.
        for (int i = 0; i < paramList.Length; ++i)
        {
            Vector3 entryPoint = RevisionTurn(paramList[i].entryPoint);
            int mask = 1 << i;

            // 使用中
            if ((mask & m_Used) != 0)
            {
                continue;   
            }

            // 一定距離以上離れている
            if ((entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;   
            }

            RoutineParam param = (RoutineParam)paramList[i].Clone();    // Paramはコピーしないと上記の使用有無の判定に支障がでる

            // ビットを立てておくそして、パターン作成時に設定したマスクを取得しておく
            m_Used |= mask;    

            // 座標正規化
            param.entryPoint = TransformPoint(param.entryPoint);
            // Only the clone is converted, so paramList keeps its raw values for later calls.
            param.endPoint   = TransformPoint(param.endPoint);
            param.exitPoint  = TransformPoint(param.exitPoint);

            // Finish receives this mask back to free the slot.
            param.useMask = mask;
            // ToArray copies the list but not its elements, so converting the array entries
            // changes the ActionParam objects held by the clone's list.
            _NormalizeActionParams(param.actions.ToArray());

            ++m_UseCount;

            return CreateParam(CharacterState.Decoparts_HotSpringsOpenAirBath, param);
        }

        // Null when every slot is taken or every free entry point is too far away.
        return null;    
    }

    // 正規化
    private void _NormalizeActionParams(ActionParam[] actions)
    {
        for (int i = 0; i < actions.Length; i++) {
            actions[i].p = TransformPoint(actions[i].p);
        }
    }

    // 正規化
    private void _NormalizePositions(Vector3 pos)
    {
        pos = TransformPoint(pos);
    }

    // 正規化
    private void _NormalizePositions(List<Vector3> poses)
    {
        for (int i = 0; i < poses.Count; i++) {
            // Writes back by index, because reading a List element gives a copy of the struct.
            poses[i] = TransformPoint(poses[i]);
        }
    }
}
