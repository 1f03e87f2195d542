/*
 * A lotus-leaf decoration part that lets characters claim entry points and hands each one a sit,
 * jump or dive routine. Occupancy is one bitmask, `used`, where bit i stands for entry i. IsUsable
 * sets a bit when it gives out an entry, and Finish clears it again with the `useFlag` carried in
 * RoutineParam. The busy queries read that mask, and the rain-drop sprites are stopped as soon as
 * the mask drops back to zero. The dust and rain-drop effects are started through the public
 * methods, and nothing in this class calls them itself.
 */
using UnityEngine;

//-------------------------------------------------------------------
//デコパーツ　くつろぎの部屋　おおきい　はすの葉
public class BigLotus : DecopartsManager
{


    /// <summary>
    /// IsUsable casts the entry index to this enum, so entry 0 maps to Sit, 1 to Jump and 2 to
    /// Dive. Entries 0 and 2 both set up a sit, and only entry 1 chooses between a jump and a dive.
    /// </summary>
    public enum ActionType
    {
        Sit = 0,
        Jump,
        Dive,
    };

    /// <summary>
    /// Only IsBusyByEntryPoint reads this. When it is false, one occupied entry makes every entry
    /// report busy.
    /// </summary>
    [SerializeField]
    private bool simultaneousUse = true;
    [SerializeField]
    private float minSitTime = 5.0f;
    [SerializeField]
    private float maxSitTime = 10.0f;


    [SerializeField]
    public Vector3[] entryPoints;
    [SerializeField]
    public Vector3[] sitPoints;
    [SerializeField]
    public Vector3[] jumpPoints;
    [SerializeField]
    public Vector3[] divePoints;

    [SerializeField]
    private float[] sitTimes;
    [SerializeField]
    private float[] sitStartTimings;
    /// <summary>
    /// IsUsable picks a sit when Random.value &gt;= this, so 0.3 gives a dive on roughly 30% of
    /// uses of an entry that has both a sit point and a dive point.
    /// </summary>
    [SerializeField]
    private float diveParsent;
    [SerializeField]
    private float[] diveTimes;
    [SerializeField]
    private float[] diveStartTimings;
    [SerializeField]
    private float[] diveJumpHeight;
    [SerializeField]
    private float[] diveAnimeSwitchTimings;
    [SerializeField]
    private float[] diveSitupTimes;
    [SerializeField]
    private Vector3[] diveLandingOffset;

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_BigLotus;

    /// <summary>
    /// Bit i is set while entry i is occupied. Awake resets it to 0, IsUsable sets bits and Finish
    /// clears them.
    /// </summary>
    private int used = 0;

    [SerializeField]
    private ParticleSystem dustParticle = null;
    public void EmmitDustParticle()
    {
        if (dustParticle != null)
        {
            dustParticle.Play();
        }
    }




    /// <summary>
    /// 接続ポイント数を返す
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    /// <summary>
    /// 全体で一カ所でも使用されていたらtrueを返す
    /// </summary>
    public override bool IsBusy()
    {
        return (used != 0) ? true : false;
    }

    /// <summary>
    /// 全体で全部が使用されていたらtrueを返す
    /// </summary>
    public override bool IsAllBusy()
    {
        // Builds a mask with one bit per sit point. For example, 3 sit points give (1 << 3) - 1 =
        // 7 (binary 111), and the part is all busy only when those three bits are all set.
        int busyFlag = (1 << sitPoints.Length) - 1;
        return ((used & busyFlag) == busyFlag) ? true : false;
    }

    /// <summary>
    /// アニメーションを再生しているかどうかの判定　デコパーツのインスタンス単位で行う
    /// コンテンツ・デコパーツで対応して下さい
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>
    /// 指定されたポイントが使用されているかを返す
    /// </summary>
    /// <param name="entryPointIndex"></param>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // With simultaneous use, only the entry's own bit counts; otherwise any set bit makes the
        // point busy.
        if (simultaneousUse == true)
        {
            return ((used & (1 << entryPointIndex)) == 0) ? false : true;
        }

        return (used == 0) ? false : true;
    }



    protected override void Awake()
    {
        base.Awake();
        used = 0;
    }

    public void Finish(int useFlag)
    {
        // useFlag is expected to be the mask IsUsable stored in RoutineParam.useFlag, so only that
        // character's bit is cleared.
        used &= ~useFlag;
        // The rain-drop sprites are stopped only once the last user has finished.
        if (used == 0)
        {
            StopRainDropAnimation();
        }
    }



    //-----------------------------------
    //使えるかどうか
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // Character offset from the part in the shared parent space, compared against the turned
        // entry points below.
        Vector3 target = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < entryPoints.Length; ++i)
        {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);

            int entryPointFlag = 1 << i;

            // Skips entries that are already taken, so two characters never get the same entry.
            if ((entryPointFlag & used) != 0)
            {
                continue;
            }

            // Squared distances are compared, so no square root is needed. An entry outside the
            // limit is skipped and the next one is tried.
            if ((entryPoint - target).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            // The bit is claimed before the routine is built and returned. A second call in the
            // same frame therefore sees this entry as busy.
            used |= entryPointFlag;

            RoutineParam param = new RoutineParam();

            // An entry can only sit if it has a non-zero sit point. If it also has a non-zero dive
            // point, chance decides; with no sit point, isSit is false.
            bool isSit = true;
            if (i < sitPoints.Length && (sitPoints[i] != Vector3.zero))
            {
                if (i < divePoints.Length && divePoints[i] != Vector3.zero)
                {
                    isSit = Random.value >= diveParsent;
                }
            }
            else
            {
                isSit = false;
            }


            // The index decides the routine. Any index above 2 matches no case, so that param
            // keeps its default fields apart from the ones set after the switch.
            switch ((ActionType)i)
            {
                case ActionType.Sit:
                case ActionType.Dive:
                    param.actionStartTiming = sitStartTimings[i];
                    param.actionTime = sitTimes[i];
                    param.situpTime = sitTimes[i];
                    param.actionPoint = RevisionTurn(sitPoints[i]);
                    param.entryPoint = entryPoint;
                    param.actionType = ActionType.Sit;
                    break;
                case ActionType.Jump:
                    if (isSit == true)
                    {
                        param.jumpPoint = RevisionTurn(jumpPoints[i]);

                        param.actionStartTiming = sitStartTimings[i];
                        param.actionTime = sitTimes[i];
                        param.situpTime = sitTimes[i];
                        param.actionPoint = RevisionTurn(sitPoints[i]);
                        param.entryPoint = entryPoint;
                        param.actionType = ActionType.Jump;
                    }
                    else
                    {
                        // The dive branch reads every dive array at index i, so those arrays must
                        // reach index 1 whenever entry 1 can dive.
                        param.actionStartTiming = diveStartTimings[i];
                        param.actionTime = diveTimes[i];
                        param.actionPoint = RevisionTurn(divePoints[i]);
                        param.situpTime = diveSitupTimes[i];
                        param.action2StartTiming = diveAnimeSwitchTimings[i];
                        param.diveJumpHeight = diveJumpHeight[i];
                        param.diveLandingOffset = diveLandingOffset[i];
                        param.entryPoint = entryPoint;
                        param.actionType = ActionType.Dive;
                    }
                    break;
            }

            // Returned to the character so it can pass this bit back to Finish when it leaves.
            param.useFlag = entryPointFlag;
            param.minSitTime = minSitTime;
            param.maxSitTime = maxSitTime;

            return CreateParam(changeState, param);
        }

        // No free entry was within range, so the character gets no routine from this part.
        return null;
    }

    /// <summary>
    /// Per-use data given to the character state through CreateParam. Points are already turned to
    /// match the part's facing.
    /// </summary>
    public class RoutineParam
    {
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
        public int useFlag;
        public float minSitTime;
        public float maxSitTime;
    };

    [SerializeField]
    private System.Collections.Generic.List<exSpriteAnimation> m_RainDropAnimation;

    /// <summary>
    /// Activates each sprite and plays its default animation. A null list is skipped, but a null
    /// element would not be.
    /// </summary>
    public void PlayRainDropAnimation()
    {
        if (m_RainDropAnimation != null)
        {
            foreach (var item in m_RainDropAnimation)
            {
                item.gameObject.SetActive(true);
                item.Play(item.defaultAnimation.name);
            }
        }
    }
    /// <summary>
    /// Called from Finish when `used` reaches zero. It stops each sprite and hides it again.
    /// </summary>
    public void StopRainDropAnimation()
    {
        if (m_RainDropAnimation != null)
        {
            foreach (var item in m_RainDropAnimation)
            {
                item.Stop();
                item.gameObject.SetActive(false);
            }
        }
    }
}
