/*
 * Hands out crawl-and-stop routes to characters, one per entry slot, and tracks which slots are
 * taken as bits in used. IsUsable picks the first free entry within the distance limit. It builds
 * a RoutineParam from the same index in the entry, middle, crawl, exit and time arrays, and sets
 * that slot's bit before returning. The bit stays set until Finish is called with the param's
 * useMask, and the busy queries and IsUsable all read this one mask.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// 匍匐停止の動作
/// </summary>
public class Crawl : DecopartsManager {
    /// <summary>
    /// 匍匐が登場する位置
    /// </summary>
    [SerializeField]
    Vector3[] m_EntryPoints = null;
    /// <summary>
    /// 匍匐が通過する位置
    /// </summary>
    [SerializeField]
    Vector3[] m_MiddlePoints = null;
    /// <summary>
    /// 匍匐が停止する位置
    /// </summary>
    [SerializeField]
    Vector3[] m_CrawlPoints = null;
    /// <summary>
    /// 匍匐が退場する位置
    /// </summary>
    [SerializeField]
    Vector3[] m_ExitPoints = null;
    /// <summary>
    /// 匍匐動作の継続時間
    /// </summary>
    [SerializeField]
    private float[] m_CrawlTimes = null;
    /// <summary>
    /// Bit i set means entry slot i is occupied; it is cleared in Awake and by Finish.
    /// </summary>
    private int used = 0;

    public class RoutineParam {
        /// <summary>
        /// このオブジェクトを使用中かどうかを示すビットフラグ 
        /// </summary>
        public int useMask;
        /// <summary>
        /// 匍匐が登場する位置
        /// </summary>
        public Vector3 entryPoint;
        /// <summary>
        /// 匍匐が通過する位置
        /// </summary>
        public Vector3 middlePoint;
        /// <summary>
        /// 匍匐が停止する位置
        /// </summary>
        public Vector3 crawlPoint;
        /// <summary>
        /// 匍匐が退場する位置
        /// </summary>
        public Vector3 exitPoint;
        /// <summary>
        /// 匍匐が停止する継続時間
        /// </summary>
        public float crawlTime;
    }

    public override Vector3[] GetEntryPoints() {
        // ToArray passes RevisionTurn a copy, so the serialized array itself is not handed on.
        return RevisionTurn(m_EntryPoints.ToArray());
    }

    /// <summary>
    /// ビジー状態
    /// </summary>
    /// <returns>trueで使用中</returns>
    public override bool IsBusy()
    {
        return used != 0;
    }

    /// <summary>
    /// ビジー状態
    /// </summary>
    /// <returns>trueですべて使用中</returns>
    public override bool IsAllBusy()
    {
        // Mask with one bit per entry point, e.g. three entries give (1<<3)-1 = 7; everything
        // counts as busy only when all of those bits are set, and higher bits are ignored.
        int allused = (1 << m_EntryPoints.Length)-1;
        return (used & allused) == allused;
    }

    /// <summary>
    /// ビジー状態
    /// </summary>
    /// <returns>true使用</returns>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return (used & (1 << entryPointIndex)) != 0;
    }

    public override bool IsPlayingAnimation()
    {
        // An animation is reported as playing only while every entry slot is occupied.
        return IsAllBusy();
    }

    /// <summary>
    /// ユーザ終了処理
    /// </summary>
    /// <param name="useMask">使用中のビットフラグ</param>
    public void Finish(int useMask)
    {
        // Clears only the bits in useMask, so other occupied slots stay taken; a mask of 0 changes
        // nothing.
        used &= ~useMask;
    }

    protected override void Awake() {
        base.Awake();
        used = 0;
    }

    protected override Param IsUsable(Character chara) {
        if (IsAllBusy()) {
            return null;
        }
        // Character offset from this object, built from both localPositions, compared below
        // against each turned entry point.
        Vector3 charaPosition = chara.transform.localPosition - this.transform.localPosition;
        for (int i = 0; i < m_EntryPoints.Length; ++i) {
            if (IsBusyByEntryPoint(i) == true) {
                continue;
            }
            Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
            if ((entryPoint - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }
            // The middle, crawl, exit and time arrays are read at the same index, so each needs at
            // least as many elements as m_EntryPoints.
            var param = new RoutineParam();
            param.entryPoint = entryPoint;
            param.middlePoint = RevisionTurn(m_MiddlePoints[i]);
            param.crawlPoint = RevisionTurn(m_CrawlPoints[i]);
            param.exitPoint = RevisionTurn(m_ExitPoints[i]);
            param.crawlTime = m_CrawlTimes[i];
            param.useMask = 1 << i;
            // この位置を使用中に
            used |= param.useMask;

            // Returns at the first match, so lower slots win; e.g. with slot 0 busy and slot 1 in
            // range, slot 1 is claimed with mask 2.
            return CreateParam(CharacterState.Decoparts_Crawl, param);
        }
        return null;
    }
}
