/*
 * Hands out seats at a stand to characters, one seat per entry point, with occupied seats kept as
 * bits in sits. IsUsable claims the first free entry point near the character and packs the
 * matching sit point and timings into a RoutineParam. Finish with that param's useMask frees the
 * seat again. The busy queries read the same bits, and the stand also counts as animating when its
 * ProcessingFacilityManager is wrapping, or has no cooking start time and no waiting items.
 */
using UnityEngine;

public class OdenStand : DecopartsManager
{
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_OdenStand;

    [SerializeField]
    private Vector3[] entryPoints;

    [SerializeField]
    private Vector3[] sitPoints;

    [SerializeField]
    private Vector3 sleepPoint;

	[SerializeField]
	private float sitTime = 0.8f;

	[SerializeField]
	private float sitStartTimiing = 0.7f;

	[SerializeField]
	private float sideSitTime = 0.8f;

	[SerializeField]
	private float sideSitStartTiming = 0.7f;

	[SerializeField]
	private float minSitTime = 5.0f;

	[SerializeField]
	private float maxSitTime = 10.0f;

    /// <summary>
    /// Bit i set means seat i is occupied; IsUsable takes entryPoints[i] and sitPoints[i] for the
    /// same i.
    /// </summary>
    private int sits = 0;

	public bool closeOdenStand = false;

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 sitPoint;
		public Vector3 sleepPoint;
		public float sitTime;
		public float sitStartTiming;
		public bool sleep;
		public int useMask;
		public float minActionTime;
		public float maxActionTime;
		public ProcessingFacilityManager facility;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return sits != 0;
	}

	public override bool IsAllBusy ()
	{
		// One bit per sit point, e.g. three sit points give (1 << 3) - 1 = 7.
		int checkValue = (1 << sitPoints.Length) - 1;
		return (sits & checkValue) == checkValue;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (sits & (1 << entryPointIndex)) != 0;
	}
	
	public override bool IsPlayingAnimation ()
	{
		if(IsAllBusy() || IsOdenStandClose())
		{
			return true;
		}

		return false;
	}
	
	protected override void Awake()
	{
		base.Awake ();
		sits = 0;
	}

	public void Finish(int useMask)
	{
		// Clears only the bits in useMask, so other occupied seats stay taken; freeing an already
		// free seat changes nothing.
		sits &= ~(useMask);
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// The character's offset from the stand is compared with each entry point after
		// RevisionTurn.
		Vector3 diff = chara.transform.localPosition - transform.localPosition;
		for(int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);

			//使われていたら
			int mask = 1 << i;
			if ((sits & mask) != 0)
			{
				continue;
			}

			if((entryPoint - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			ProcessingFacilityManager facility = GetComponent<ProcessingFacilityManager> ();
			if(facility != null)
			{
				if(facility.IsWrapping() || (facility.m_CookingStartTime == 0 && facility.GetWaitItemList().Count == 0))
				{
					closeOdenStand = true;
				}
			}

			RoutineParam param = new RoutineParam();
			param.entryPoint = entryPoint;
			param.sitStartTiming = sitStartTimiing;
			param.sitTime = sitTime;
			param.sitPoint = RevisionTurn(sitPoints[i]);
			param.useMask = mask;
			param.sleep = false;
			param.minActionTime = minSitTime;
			param.maxActionTime = maxSitTime;
			param.facility = GetComponent<ProcessingFacilityManager> ();

			// The seat bit is set before the param is returned, so later calls skip this seat
			// until Finish clears it.
			sits = (sits | param.useMask);

			return CreateParam(changeState, param);
		}
		
		return null;
	}
	
	public bool IsOdenStandClose()
	{
		ProcessingFacilityManager facility = GetComponent<ProcessingFacilityManager> ();
		if(facility != null)
		{
			if(facility.IsWrapping() || (facility.m_CookingStartTime == 0 && facility.GetWaitItemList().Count == 0))
			{
				return true;
			}
		}

		return false;
	}
}
