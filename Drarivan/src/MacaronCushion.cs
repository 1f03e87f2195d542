/*
 * Lets characters occupy a cushion decoration, with each entry point acting as one slot stored as
 * a bit in the integer used. IsUsable scans the entry points, skips taken slots and slots too far
 * from the character, claims the first match by setting its bit, and fills a RoutineParam with
 * positions and timings for a sit, jump or dive routine, which it hands to CreateParam. The
 * routine gives the slot back by calling Finish with param.useFlag. IsBusy, IsAllBusy and
 * IsBusyByEntryPoint all read the same bitmask.
 */
using UnityEngine;

public class MacaronCushion : DecopartsManager {
    public enum ActionType {
        Sit, Jump, Dive
    }

    /// <summary>
    /// Data handed to the character routine. Fields that IsUsable does not set keep their default
    /// zero values: jumpPoint stays zero for Sit, and the dive fields stay zero for Sit and Jump.
    /// </summary>
    public class RoutineParam {
        public Vector3 entryPoint;
        public Vector3 jumpPoint;
        public Vector3 actionPoint;
        public ActionType actionType;
        public float actionTime;
        public float situpTime;
        public float actionStartTiming;
        public float action2StartTiming;
        public float diveJumpHeight;
        public Vector3 diveLandingOffset;
        /// <summary>
        /// A single bit, 1 &lt;&lt; entry index, which the routine passes back to Finish to free
        /// the slot.
        /// </summary>
        public int useFlag;

        public float minSitTime;
        public float maxSitTime;
    }

    /// <summary>
    /// エントリーポイント.
    /// </summary>
    [SerializeField]
    public Vector3[] entryPoints;
    /// <summary>
    /// 座りポイント.
    /// </summary>
    [SerializeField]
    public Vector3[] sitPoints;

    /// <summary>
    /// Jump targets, indexed by entry point. Only the Jump case for entry 1 reads them.
    /// </summary>
    [SerializeField]
    public Vector3[] jumpPoints;
    /// <summary>
    /// Dive targets, indexed by entry point. A zero vector at an index means that entry offers no
    /// dive.
    /// </summary>
    [SerializeField]
    public Vector3[] divePoints;
    /// <summary>
    /// 座る時間.
    /// </summary>
    [SerializeField]
    private float[] sitTimes;
    /// <summary>
    /// 座るタイミング.
    /// </summary>
    [SerializeField]
    private float[] sitStartTimings;

    /// <summary>
    /// 飛び込みの確率.
    /// </summary>
    [SerializeField]
    private float diveParsent;

    /// <summary>
    /// 飛び込み時間.
    /// </summary>
    [SerializeField]
    private float[] diveTimes;
    /// <summary>
    /// 飛び込みタイミング.
    /// </summary>
    [SerializeField]
    private float[] diveStartTimings;
    /// <summary>
    /// 飛び込みジャンプの高さ
    /// </summary>
    [SerializeField]
    private float[] diveJumpHeight;
    /// <summary>
    /// 飛び込みアニメを切り替えるまでの時間
    /// </summary>
    [SerializeField]
    private float[] diveAnimeSwitchTimings;
    /// <summary>
    /// 同時に使うかどうか.
    /// </summary>
    [SerializeField]
    private bool simultaneousUse = true;

    /// <summary>
    /// 飛び込み着地からの起き上がり時間.
    /// </summary>
    [SerializeField]
    private float[] diveSitupTimes;

    /// <summary>
    /// 飛び込み着地のオフセット
    /// </summary>
    [SerializeField]
    private Vector3[] diveLandingOffset;

    /// <summary>
    /// minSitTime and maxSitTime are copied unchanged into every RoutineParam.
    /// </summary>
    [SerializeField]
    private float minSitTime = 5f;
    [SerializeField]
    private float maxSitTime = 10f;
    /// <summary>
    /// The character state passed to CreateParam for every routine this cushion starts.
    /// </summary>
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_MacaronCushion;
    
    /// <summary>
    /// 使用中フラグ.
    /// </summary>
    private int used;

    [SerializeField]
    private ParticleSystem dustParticle = null;

    /// <summary>
    /// Does nothing when no particle system is assigned.
    /// </summary>
    public void EmmitDustParticle()
    {
        if (dustParticle != null)
            dustParticle.Play();
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    /// <summary>
    /// 使用中かどうか.
    /// </summary>
    /// <returns></returns>
    public override bool IsBusy()
    {
        // Any set bit counts as busy. For example, used = 0b10 (only entry 1 taken) returns true.
        return used != 0;
    }

    /// <summary>
    /// すべての席がBusyかどうか.
    /// </summary>
    /// <returns></returns>
    public override bool IsAllBusy()
    {
        // The mask has one bit per sit point. With 2 sit points it is 0b11, so the result is true
        // only when both low bits are set, and bits above the mask are ignored.
        int BitPatternMask = (1 << this.sitPoints.Length) - 1;
        return ((this.used & BitPatternMask) == BitPatternMask);
    }

    /// <summary>
    /// 使用中かどうか.
    /// </summary>
    /// <returns></returns>
    public override bool IsPlayingAnimation()
    {
        // Reuses IsAllBusy, so this reports true only when every seat is taken.
        return this.IsAllBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // With simultaneous use, each entry point checks its own bit. Otherwise any occupant
        // blocks every entry point.
        if (this.simultaneousUse)
        {
            return (used & (1 << entryPointIndex)) != 0;
        }
        else
        {
            return used != 0;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Starts with no slot occupied.
        used = 0;
    }

    public void Finish(int useFlag)
    {
        // Clears only the bits in useFlag. Passing 0 changes nothing, and a bit that is already
        // clear stays clear.
        used &= ~useFlag;
    }
    protected override Param IsUsable(Character chara)
    {
        // Character position relative to this decoration, in the same space as the turned entry
        // points.
        Vector3 charaLocalPos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < entryPoints.Length; i++) {
            Vector3 pos = RevisionTurn(entryPoints[i]);
            int useIndex = 1 << i;
            if ((used & useIndex) != 0) {
                continue;
            }
            // Compares squared lengths, so no square root is needed.
            if ((pos - charaLocalPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) // 判定するキャラの距離が,edgePointsよりはなれていたら はじく
            {
                continue;
            }

            // The slot is claimed before the param is built, so another character checked later in
            // the same frame cannot take it.
            used |= useIndex;
            RoutineParam param = new RoutineParam();
            bool isSit = true;
            // An option counts as present only when its array covers index i and the point is not
            // a zero vector.
            bool hasJump = i < this.sitPoints.Length && this.sitPoints[i] != Vector3.zero;
            bool hasDive = i < this.divePoints.Length && this.divePoints[i] != Vector3.zero;
            if (hasJump && hasDive)
            {
                // When both options exist, diveParsent is the chance of a dive. For example, 0.3
                // means a Random.value below 0.3 (about 30% of calls) makes isSit false.
                isSit = (UnityEngine.Random.value >= this.diveParsent);
            }
            else
            {
                // With only one option, isSit follows whether the sit-side point exists; otherwise
                // the dive path is taken.
                isSit = hasJump;
            }
            // Only indexes 0 and 1 have cases. For higher indexes the param carries only useFlag
            // and the sit-time limits.
            switch (i)
            {
                // Entry 0 always sits, whatever isSit says. sitTimes supplies both actionTime and
                // situpTime.
                case 0:
                    param.actionStartTiming = this.sitStartTimings[i];
                    param.actionTime = this.sitTimes[i];
                    param.situpTime = this.sitTimes[i];
                    param.actionPoint = RevisionTurn(this.sitPoints[i]);
                    param.entryPoint = pos;
                    param.actionType = ActionType.Sit;
                    break;
                case 1:
                    // Entry 1 jumps onto its sit point when isSit is true, and dives otherwise.
                    // jumpPoint is stored as authored, without RevisionTurn.
                    if (isSit)
                    {
                        param.jumpPoint = this.jumpPoints[i];
                        param.actionStartTiming = this.sitStartTimings[i];
                        param.actionTime = this.sitTimes[i];
                        param.situpTime = this.sitTimes[i];
                        param.actionPoint = RevisionTurn(this.sitPoints[i]);
                        param.entryPoint = pos;
                        param.actionType = ActionType.Jump;
                    }
                    else
                    {
                        // The dive reads index 1 of every dive array, so each of those arrays
                        // needs at least two elements.
                        param.actionStartTiming = this.diveStartTimings[i];
                        param.actionTime = this.diveTimes[i];
                        param.actionPoint = RevisionTurn(this.divePoints[i]);
                        param.situpTime = this.diveSitupTimes[i];
                        param.action2StartTiming = this.diveAnimeSwitchTimings[i];
                        param.diveJumpHeight = this.diveJumpHeight[i];
                        param.diveLandingOffset = this.diveLandingOffset[i];
                        param.entryPoint = pos;
                        param.actionType = ActionType.Dive;
                    }
                    break;
            }
            param.useFlag = useIndex;

            param.minSitTime = this.minSitTime;
            param.maxSitTime = this.maxSitTime;

            // Returns on the first usable entry; later entries are not examined.
            return CreateParam(changeState, param);
        }

        // Reached when every entry is occupied or out of range.
        return null;
    }

}
