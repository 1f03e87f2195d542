/*
 * Lets characters grab and ride a deco float, either one at a time or one per entry slot depending
 * on simultaneousUse. Occupancy is kept as bits in used. IsUsable sets the bit for the first free
 * entry within the distance limit and returns a RoutineParam built from that index across the
 * per-entry arrays. Finish with the param's useFlag clears the bit. The busy queries read the same
 * bits, but in single-use mode any set bit counts as the whole float being taken.
 */
using UnityEngine;

/// <summary>
/// デコフロートの動作
/// </summary>
public class DecoFloat : DecopartsManager {
    /// <summary>
    /// デコフロートのアクションタイプ
    /// </summary>
    public enum ActionType {
        Pull,
        Cheer,
        Jump
    }

    public class RoutineParam {
        /// <summary>
        /// キャラクターが登場する位置
        /// </summary>
        public Vector3 entryPoint;
        /// <summary>
        /// デコフロートに摑まる位置
        /// </summary>
        public Vector3 actionPoint;
        /// <summary>
        /// デコフロートのアクションタイプ
        /// </summary>
        public ActionType actionType;
        /// <summary>
        /// このオブジェクトを使用中かどうかを示すビットフラグ 
        /// </summary>
        public int useFlag;
        public float minActionTime;
        public float maxActionTime;
        public int minActionCount;
        public int maxActionCount;
    }

    [SerializeField]
    public float sitDownTime = 0.4f;
    /// <summary>
    /// 複数のキャラクターが同時に使用できる
    /// </summary>
    [SerializeField]
    private bool simultaneousUse = false;
    /// <summary>
    /// エントリー地点
    /// </summary>
    [SerializeField]
    public Vector3[] entryPoints;

    /// <summary>
    /// 変更するステート
    /// </summary>
    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_DecoFloat;
    /// <summary>
    /// デコフロートに摑まる位置
    /// </summary>
    [SerializeField]
    public Vector3[] actionPoints;
    /// <summary>
    /// デコフロートのアクションタイプ
    /// </summary>
    [SerializeField]
    public ActionType[] actionTypes;
    /// <summary>
    /// 座りの開始オフセット
    /// </summary>
    [SerializeField]
    public Vector3 sitOffset;
    [SerializeField]
    private float[] minActionTimes = null;
    [SerializeField]
    private float[] maxActionTimes = null;
    [SerializeField]
    private int[] minActionCounts = null;
    [SerializeField]
    private int[] maxActionCounts = null;

    private int used = 0;
    [SerializeField]
    private ParticleSystem dustParticle = null;

    /// <summary>
    /// パーティクル放出
    /// </summary>
    public void EmmitDustParticle() {
        if (dustParticle != null) {
            // Does nothing when no particle system is assigned.
            dustParticle.Play();
        }
    }

    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(entryPoints);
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
        // Single use: busy as soon as any bit is set. Shared use: busy only when every entry bit
        // is set, e.g. three entries need used == 7.
        return !simultaneousUse && (used != 0)
            || simultaneousUse && (used == (1 << entryPoints.Length) - 1);
    }

    public override bool IsPlayingAnimation()
    {
        // In single-use mode one rider already counts as playing; in shared mode only a full float
        // does.
        return (!simultaneousUse) ? IsBusy() : IsAllBusy();
    }

    /// <summary>
    /// ビジー状態
    /// </summary>
    /// <returns>true使用</returns>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        if (simultaneousUse) {
            return ((1 << entryPointIndex) & used) != 0;
        }
        // In single-use mode every slot reports busy while anyone rides.
        return used != 0;
    }

    protected override void Awake() {
        base.Awake();
        used = 0;
    }

    /// <summary>
    /// ユーザ終了処理
    /// </summary>
    /// <param name="useFlag">使用中のビットフラグ</param>
    public void Finish(int useFlag) {
        // Clears only the given bits; other riders keep their slots.
        used &= ~useFlag;
    }

    protected override Param IsUsable(Character chara) {
        // A single-use float that already has a rider returns null before any slot is examined.
        if ( !simultaneousUse && used != 0 )
            return null;

		Vector3 charaPosition = chara.transform.localPosition - this.transform.localPosition;
        for (int i = 0; i < entryPoints.Length; ++i) {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);

            int useFlag = 1 << i;
            if ((useFlag & used) != 0) {
                continue;
            }

            // Occupied slots are skipped before the distance test, and the first free slot in
            // range wins.
            if ((entryPoint - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }

            // この位置を使用中に
            used |= useFlag;

            var param = new RoutineParam();
            // Every per-entry array is read at index i, so actionPoints, actionTypes and the four
            // min/max arrays each need at least as many elements as entryPoints.
            param.actionPoint = RevisionTurn(actionPoints[i]);
            param.entryPoint = entryPoint;
            param.actionType = actionTypes[i];
            param.minActionTime = minActionTimes[i];
            param.maxActionTime = maxActionTimes[i];
            param.minActionCount = minActionCounts[i];
            param.maxActionCount = maxActionCounts[i];
            // Finish must receive this same flag to free the slot.
            param.useFlag = useFlag;

            return CreateParam(changeState, param);
        }
        return null;
    }
}
