/*
 * Hands out seats at a soup shop to customers. Each seat index has one bit in sits: the bit is set
 * when IsUsable gives a Customer a RoutineParam, and cleared when Finish is called with that
 * param's useMask. No seat is offered while the attached ProcessingFacilityManager reports
 * wrapping or building.
 */
using UnityEngine;

public class SoupShop : DecopartsManager {
	public class RoutineParam{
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
	
	[SerializeField]
	private Vector3[] entryPoints;
	[SerializeField]
	private Vector3[] sitPoints;
	[SerializeField]
	private Vector3 sleepPoint;
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_SoupShop;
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
	/// Bit i set means that seat i, and the entry point with the same index, is occupied.
	/// </summary>
	private int sits;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy(){
		return (sits != 0);
	}

	public override bool IsAllBusy(){
		// With three sit points the mask is 7, and the shop is full when all three bits are set.
		int mask = (1 << sitPoints.Length) - 1;
		return ((sits & mask) == mask);
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex){
		return ((sits & (1 << entryPointIndex)) != 0);
	}
	
	public override bool IsPlayingAnimation(){
		// Reports an animation whenever the shop cannot take anyone, whether it is full or closed.
		if(IsAllBusy() == true || IsSoupShopClose() == true){
			return true;
		}
		
		return false;
	}

	protected override void Awake(){
		base.Awake();		
		sits = 0;
	}
	
	public void Finish(int useMask){
		sits &= ~useMask;
	}
	
	protected override Param IsUsable(Character chara){
		if(IsSoupShopClose() == true){
			return null;
		}
		
		// Takes the first free seat in index order, with no distance check. sitPoints is read with
		// the same index, so it must be at least as long as entryPoints.
		for(int i=0; i<entryPoints.Length; ++i){
			Vector3 entry = RevisionTurn(entryPoints[i]);
			
			int mask = 1 << i;
			if((sits & mask) != 0){
				continue;
			}
			
			Customer cus = chara.GetComponent<Customer>();
			// Characters without a Customer component are never seated, whichever seat is free.
			if (cus == null) {
				continue;
			}
			
			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint = entry;
			routineParam.sitStartTiming = sitStartTimiing;
			routineParam.sitTime = sitTime;
			routineParam.sitPoint = RevisionTurn(sitPoints[i]);
			routineParam.useMask = mask;
			routineParam.sleep = false;
			routineParam.minActionTime = minSitTime;
			routineParam.maxActionTime = maxSitTime;
			routineParam.facility = GetComponent<ProcessingFacilityManager>();
			
			// The seat is claimed before the routine starts, and the same useMask must be passed
			// to Finish to free it.
			sits |= routineParam.useMask;
			
			return CreateParam(changeState, routineParam);
		}
		
		return null;
	}
	
	public bool IsSoupShopClose()
	{
		ProcessingFacilityManager manager = GetComponent<ProcessingFacilityManager>();
		if(manager != null)
		{
			if(manager.IsWrapping() || manager.IsBuilding)
			{
				return true;
			}
		}
		return false;
	}
}
