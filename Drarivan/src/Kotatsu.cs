/*
 * Manages a multi-seat kotatsu whose entry points each lead, through a Route, to a seat, with one
 * busyBit bit per seat. IsUsable takes the first nearby entry whose seat is free and reserves that
 * seat bit. It converts the seat's points with TransformPoint and randomly picks Sit, Lay or Sleep
 * before returning the param via CreateParam. IsIntoKotatsu switches the left or right on/off
 * objects while someone is inside. Finish frees the seat, and once no entry maps to a busy seat,
 * AllResetKotatsu puts every object back to its off state.
 */
using UnityEngine;

public class Kotatsu : DecopartsManager
{
    /// <summary>
    /// 座る動作の種類
    /// </summary>
    public enum ActionType
    {
        Sit = 0,
        Lay,
        Sleep,
    }

    /// <summary>
    /// 左右入り口と座る場所
    /// </summary>
    [System.Serializable]
    public class Route
    {
        public Vector3 sitStartPoint;
        /// <summary>
        /// Index into sitPoints and the other per-seat arrays, and the bit number used in busyBit;
        /// entries that share a seat index share one bit.
        /// </summary>
        public int sitPointIndex;
    }

    [System.Serializable]
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 sitStartPoint;
        public Vector3 sitPoint;
        public Vector3 sitEndPoint;
        public Vector3 lookPoint;
        public Vector3 layPoint;
        public Vector3 sleepPoint;
        public int index;
        public ActionType actionType;
    }

    [SerializeField]
    public Vector3[] entryPoints;
    [SerializeField]
    public Route[] routes;
    [SerializeField]
    public Vector3[] sitPoints;
    [SerializeField]
    public Vector3[] sitEndPoints;
    [SerializeField]
    public Vector3[] sitLookPoints;
    [SerializeField]
    public Vector3[] sleepPoints;
    [SerializeField]
    public Vector3[] layPoints;
	[SerializeField]
    public GameObject onObjectR;
	[SerializeField]
    public GameObject onObjectL;
	[SerializeField]
    public GameObject offObjectR;
	[SerializeField]
    public GameObject offObjectL;

    private int busyBit;
    /// <summary>
    /// Every seat bit set, computed in Awake from sitPoints.Length, so 4 seats give 15.
    /// </summary>
    private int allBusy;

    [SerializeField]
    private bool m_IsRascal;
	
    [SerializeField]
    public float sittingTime = 0.6f;

    [SerializeField]
    public float minSitTime = 20;

    [SerializeField]
    public float maxSitTime = 40;

    /// <summary>
    /// layParsent and sleepParsent are compared against Random.value in IsUsable as consecutive
    /// ranges; Sit takes the rest, so 0.2 and 0.2 leave 0.6 for Sit.
    /// </summary>
    [SerializeField]
    public float layParsent = 0.2f;

    [SerializeField]
    public float sleepParsent =0.2f;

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
        // Translates the entry index into its seat through routes, so entries sharing a seat
        // report busy together.
        return ((busyBit & (1 << routes[entryPointIndex].sitPointIndex)) != 0);
    }

    public override bool IsAnimationEnable()
    {
        return !IsBusy();
    }

    public bool IsRascal
    {
        get
        {
            return m_IsRascal;
        }
    }

    public bool HasHeadSpriteDisableFlag { get; set; }
	
	
	/// <summary>
	/// 呼び出された時にオンオフの切り替わるアイテム
	/// </summary>
	public void IsIntoKotatsu(bool isOn, bool isRight)
	{
		// true shows the on object and hides the off object on the chosen side, false does the
		// reverse, and unassigned objects are skipped.
		if(isOn)
		{
			if(isRight)
			{
				if(onObjectR != null)
				{
					onObjectR.SetActive(true);
				}
				if(offObjectR != null)
				{
					offObjectR.SetActive(false);
				}
			}
			else
			{
				if(onObjectL != null)
				{
					onObjectL.SetActive(true);
				}
				if(offObjectL != null)
				{
					offObjectL.SetActive(false);
				}
			}
		}
		else
		{
			if(isRight)
			{
				if(onObjectR != null)
				{
					onObjectR.SetActive(false);
				}
				if(offObjectR != null)
				{
					offObjectR.SetActive(true);
				}				
			}
			else
			{
				if(onObjectL != null)
				{
					onObjectL.SetActive(false);
				}
				if(offObjectL != null)
				{
					offObjectL.SetActive(true);
				}				
			}			
		}
	}

    public void AllResetKotatsu()
    {
        if (onObjectR != null)
        {
            onObjectR.SetActive(false);
        }

        if (onObjectL != null)
        {
            onObjectL.SetActive(false);
        }

        if (offObjectR != null)
        {
            offObjectR.SetActive(true);
        }

        if (offObjectL != null)
        {
            offObjectL.SetActive(true);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        allBusy = ((1 << sitPoints.Length) - 1);
    }

    public void Finish(RoutineParam param)
    {
        // Masking with 0x1F keeps the shift count between 0 and 31, the width of the int mask.
        busyBit &= ~(1 << (param.index & 0x1F));
        // Counts entries whose seat is free; the objects are reset only when all entries are free,
        // so a remaining occupant keeps the kotatsu shown as in use.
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
        // Here the offset goes through RevisionTurn and is compared with the raw entry points,
        // while the points stored in the param go through TransformPoint.
        Vector3 charaPosition = RevisionTurn(chara.transform.localPosition - transform.localPosition);
        for (int i = 0; i < entryPoints.Length; ++i)
        {
            Vector3 entryPoint = entryPoints[i];

            if (((entryPoint - charaPosition).sqrMagnitude) > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }
            Route route = routes[i];
            int useFlag = 1 << route.sitPointIndex;
            if ((busyBit & useFlag) != 0)
            {
                continue;
            }

            busyBit |= useFlag;

            RoutineParam routineParam = new RoutineParam();
            routineParam.entryPoint = TransformPoint(entryPoint);
            routineParam.sitStartPoint = TransformPoint(route.sitStartPoint);
            routineParam.sitPoint = TransformPoint(sitPoints[route.sitPointIndex]);
            routineParam.lookPoint = TransformPoint(sitLookPoints[route.sitPointIndex]);
            routineParam.sitEndPoint = TransformPoint(sitEndPoints[route.sitPointIndex]);
            routineParam.layPoint = TransformPoint(layPoints[route.sitPointIndex]);
            routineParam.sleepPoint = TransformPoint(sleepPoints[route.sitPointIndex]);
            routineParam.index = route.sitPointIndex;

			// With layParsent 0.2 and sleepParsent 0.2, a roll of 0.1 gives Lay, 0.3 gives Sleep
			// and 0.5 gives Sit; Lay and Sleep are allowed only for seats 0 and 3, and other seats
			// fall back to Sit.
			var pro = Random.value;
			
			if(pro < layParsent)
			{
				if( (routineParam.index == 0) || (routineParam.index == 3) )
				{
	                routineParam.actionType = ActionType.Lay;
	
	                if (m_IsRascal)
	                {
	                    // When a rascal kotatsu gets a Lay, HasHeadSpriteDisableFlag is raised;
	                    // nothing in this class clears it.
	                    HasHeadSpriteDisableFlag = true;
	                }
				}
				else
				{
					routineParam.actionType = ActionType.Sit;
				}
			}
			else if(pro< (layParsent+sleepParsent) )
			{
				if( (routineParam.index == 0) || (routineParam.index == 3) )
				{
					routineParam.actionType = ActionType.Sleep;
				}
				else
				{
					routineParam.actionType = ActionType.Sit;
				}
			}
			else
			{
				routineParam.actionType = ActionType.Sit;
			}

            return CreateParam(CharacterState.Decoparts_Kotatsu, routineParam);
        }
        // Null when no entry is close enough or every reachable seat is taken.
        return null;
    }
}
