/*
 * Simpler kotatsu where entry index i leads straight to seat i and every character only sits.
 * IsUsable reserves bit i of busyBit for the first nearby free entry and returns its path points
 * converted with TransformPoint. Finish clears that bit, and once no entry is busy it switches the
 * single on/off object pair back to off.
 */
using UnityEngine;
public class KotatsuSingle : DecopartsManager
{
    /// <summary>
    /// 座る動作の種類
    /// </summary>
    public enum ActionType
    {
        Sit = 0,
    }

    [System.Serializable]
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 sitStartPoint;
        public Vector3 sitPoint;
        public Vector3 sitEndPoint;
        public Vector3 lookPoint;
        public int index;
        public ActionType actionType;
    }

    [SerializeField]
    public Vector3[] entryPoints;
    [SerializeField]
    public Vector3[] sitStartPoints;
    [SerializeField]
    public Vector3[] sitPoints;
    [SerializeField]
    public Vector3[] sitEndPoints;
    [SerializeField]
    public Vector3[] sitLookPoints;
    [SerializeField]
    public GameObject m_onObject;
    [SerializeField]
    public GameObject m_offObject;
    /// <summary>
    /// Bit i marks entry and seat i as taken; IsAllBusy compares it with allBusy, which Awake
    /// builds from sitPoints.Length.
    /// </summary>
    private int busyBit;
    private int allBusy;

    [SerializeField]
    public float sittingTime = 0.6f;

    [SerializeField]
    public float minSitTime = 20;

    [SerializeField]
    public float maxSitTime = 40;

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    public override bool IsBusy()
    {
        return (busyBit != 0);
    }

    public override bool IsAllBusy()
    {
        return (busyBit == allBusy);
    }

    public override bool IsPlayingAnimation()
    {
        return false;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return ((busyBit & (1 << entryPointIndex)) != 0);
    }

    public override bool IsAnimationEnable()
    {
        return !IsBusy();
    }

    public void ChangeSprite(bool isOn)
    {
        // true shows m_onObject and hides m_offObject, false does the reverse; unassigned objects
        // are skipped.
        if (m_onObject != null)
        {
            m_onObject.SetActive(isOn);
        }
        if (m_offObject != null)
        {
            m_offObject.SetActive(!isOn);
        }
    }

    public void AllResetKotatsu()
    {
        if (m_onObject != null)
        {
            m_onObject.SetActive(false);
        }

        if (m_offObject != null)
        {
            m_offObject.SetActive(true);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        allBusy = ((1 << sitPoints.Length) - 1);
    }

    public void Finish(RoutineParam param)
    {
        // 0x1F keeps the shift count within the int's 32 bits; the loop then counts free entries,
        // and AllResetKotatsu runs only when every entry is free.
        busyBit &= ~(1 << (param.index & 0x1F));
        int allCount = 0;
        for (int i = 0; i < entryPoints.Length; i++)
        {
            if (IsBusyByEntryPoint(i) == false)
            {
                allCount++;
            }
        }

        if (allCount == entryPoints.Length)
        {
            AllResetKotatsu();
        }
    }

    protected override Param IsUsable(Character chara)
    {
        // The offset goes through RevisionTurn and is compared with the raw entry points; any
        // entry whose squared distance exceeds ENTRY_DISTANCE_LIMIT_SQR is skipped.
        Vector3 charaPosition = RevisionTurn(chara.transform.localPosition - transform.localPosition);
        for (int i = 0; i < entryPoints.Length; ++i)
        {
            Vector3 entryPoint = entryPoints[i];

            if (((entryPoint - charaPosition).sqrMagnitude) > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }
            int useFlag = 1 << i;
            if ((busyBit & useFlag) != 0)
            {
                continue;
            }

            // The seat is reserved before returning so it is not handed out twice; null comes back
            // when no entry qualifies.
            busyBit |= useFlag;

            RoutineParam routineParam = new RoutineParam();
            routineParam.entryPoint = TransformPoint(entryPoint);
            routineParam.sitStartPoint = TransformPoint(sitStartPoints[i]);
            routineParam.sitPoint = TransformPoint(sitPoints[i]);
            routineParam.sitEndPoint = TransformPoint(sitEndPoints[i]);
            routineParam.lookPoint = TransformPoint(sitLookPoints[i]);
            routineParam.index = i;
            routineParam.actionType = ActionType.Sit;

            return CreateParam(CharacterState.Decoparts_KotatsuSingle, routineParam);
        }
        return null;
    }
}
