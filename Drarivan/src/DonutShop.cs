/*
 * Seats customers at a donut shop and stores taken seats as bits in sits, indexed by entry point.
 * IsUsable gives a Customer the first free seat while the shop is open, with no distance check,
 * and Finish frees it. IsWaitLine instead offers a queue routine when the
 * ProcessingFacilityManager reports a blank wait line. The shop counts as closed while that
 * facility is wrapping or building.
 */
using UnityEngine;

public class DonutShop : DecopartsManager
{
	[SerializeField]
	private Vector3[]			entryPoints;

	[SerializeField]
	private Vector3[]			sitPoints;

	[SerializeField]
	private Vector3				sleepPoint;

	[SerializeField]
	private CharacterState		changeState		= CharacterState.Decoparts_DonutShop;

	[SerializeField]
	private	float				sitTime			= 0.8f;
	[SerializeField]
	private float				sitStartTimiing	= 0.7f;
	[SerializeField]
	private	float				sideSitTime			= 0.8f;
	[SerializeField]
	private float				sideSitStartTiming	= 0.7f;

	//Actionする秒数
	[SerializeField]
	private	float				minSitTime		= 5.0f;
	[SerializeField]
	private float				maxSitTime		= 10.0f;

	private int					sits			= 0;

	public class RoutineParam
	{
		public Vector3	entryPoint;
		public Vector3	sitPoint;
		public Vector3	sleepPoint;
		public float	sitTime;
		public float	sitStartTiming;
		public bool		sleep;

		public int		useMask;

		//Actionする秒数
		public float					minActionTime;
		public float					maxActionTime;

		public ProcessingFacilityManager facility;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}

	public override bool IsBusy()
	{
		return ( sits != 0 );
	}
	public override bool IsAllBusy()
	{
		int all = ( 1 << sitPoints.Length ) - 1;
		return ( sits & all ) == all;
	}
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return ( sits & ( 1 << entryPointIndex ) ) != 0;
	}
	public override bool IsPlayingAnimation()
	{
		// The part reports as occupied when every seat bit is set or while the shop is closed, so
		// a closed shop looks fully in use.
		if( IsAllBusy() || IsDonutShopClose() ){
			return true;
		}
		return false;
	}

	protected override void Awake()
	{
		base.Awake();
		sits = 0;
	}

	public void Finish( int useMask )
	{
		sits &= ~useMask;
	}

	protected override Param IsWaitLine( Character chara )
	{
		ProcessingFacilityManager manager = GetComponent<ProcessingFacilityManager>();
		// Only the facility reference is filled in: the seat fields keep their defaults and no bit
		// in sits is reserved for a waiting character.
		if( manager.GetBlankWaitLine( -1 ) == -1 ){
			return null;
		}
		RoutineParam param = new RoutineParam();
		param.facility = GetComponent<ProcessingFacilityManager>();

		return CreateParam( changeState, param );
	}

	protected override Param IsUsable( Character chara )
	{
		if( IsDonutShopClose() == true ){
			return null;
		}

		for( int i = 0 ; i < entryPoints.Length ; i++ )
		{
			Vector3 p = RevisionTurn( entryPoints[i] );

			int useMask = (1 << i);
			if( ( sits & useMask ) != 0 ){
				continue;
			}
			// A character without a Customer component is skipped at every index, so the method
			// returns null for it.
			Customer customer = chara.GetComponent<Customer>();
			if( customer == null ){
				continue;
			}

			RoutineParam param = new RoutineParam();
			param.entryPoint = p;
			param.sitStartTiming = sitStartTimiing;
			param.sitTime = sitTime;
			param.sitPoint = RevisionTurn( sitPoints[i] );
			param.useMask = useMask;
			param.sleep = false;
			param.minActionTime = minSitTime;
			param.maxActionTime = maxSitTime;
			param.facility = GetComponent<ProcessingFacilityManager>();

			sits |= param.useMask;
			return CreateParam( changeState, param );
		}

		return null;
	}

	//ドーナツ屋が準備中かどうか
	public bool IsDonutShopClose()
	{
		ProcessingFacilityManager facility = GetComponent<ProcessingFacilityManager>();
		// Without a ProcessingFacilityManager the shop is treated as open.
		if( facility != null ){
			if( facility.IsWrapping() || facility.IsBuilding ){
				return true;
			}
		}

		return false;
	}
}
