/*
 * Lets characters reserve an action point at a dharma decoration and plays its strike, break and
 * repair animations. sits holds one bit per entry index. IsUsable gives the first free entry
 * within reach, filling a RoutineParam with the turn-adjusted action point, the timing and success
 * values and the dharma type, and Finish releases the bit. Animation clip names are built from
 * ANIM_PREFIX.
 */
using UnityEngine;


public class DroppedDharma : DecopartsManager
{
	public enum DroppedDharmaType
	{
		DEFAULT,
	}

	[SerializeField]
	private Vector3[]			entryPoints;

	[SerializeField]
	private Vector3[]			actionPoints;

	[SerializeField]
	private GameObject			stableObject;

	[SerializeField]
	private Animation			dharmaAnimation;

	[SerializeField]
	private DroppedDharmaType	droppedDharmaType;

	[SerializeField]
	private CharacterState		changeState		= CharacterState.Decoparts_DroppedDharma;

	[SerializeField]
	private	string				ANIM_PREFIX		= string.Empty;

	//壊す・直すの(行動時間の)合計値の最小値
	[SerializeField]
	private float				minActionTime	= 5.0f;
	//壊す・直すの(行動時間の)合計値の最大値
	[SerializeField]
	private float				maxActionTime	= 10.0f;
	//壊す(/直す)が成功する確率
	[SerializeField]
	private float				succeedActionRate = 0.7f;
	//休息の時間
	[SerializeField]
	private float				restRate	= 0.1f;

	private int					sits		= 0;

	public class RoutineParam
	{
		public Vector3		entryPoint;
		public Vector3		actionPoint;
		public int			useMask;

		//壊す・直すの(行動時間の)合計値の最小値
		public float		minActionTime;
		//壊す・直すの(行動時間の)合計値の最大値
		public float		maxActionTime;
		//壊す(/直す)が成功する確率
		public float		succeedRate;
		//休息の時間
		public float		restRate;

		//dharmaの種別(何に作用するか)
		public DroppedDharmaType type;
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
		// All-busy is judged over as many bits as there are action points; for example, two action
		// points need 0b11.
		int all = ( 1 << actionPoints.Length ) - 1;
		return ( sits & all ) == all;
	}
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return ( sits & ( 1 << entryPointIndex ) ) != 0;
	}
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void PlayStrikeAnimation( int index )
	{
		// Each play method does nothing unless the stable object, the Animation and a non-empty
		// prefix are all set. Stop runs first, so the new clip replaces any clip already playing.
		if( stableObject == null || dharmaAnimation == null || ANIM_PREFIX == string.Empty ){ return; }

		dharmaAnimation.Stop();
		// With prefix "Hit" and index 2 this plays "Hit2___turn" when turned and "Hit2" otherwise.
		if( IsTurned() ){
			//反転している時はアニメーションのNameに___turnを付ける
			dharmaAnimation.Play( ANIM_PREFIX + index.ToString() + "___turn" );
		}else{
			dharmaAnimation.Play( ANIM_PREFIX + index.ToString() );
		}
	}
	public void PlayBreakAllAnimation()
	{
		if( stableObject == null || dharmaAnimation == null || ANIM_PREFIX == string.Empty ){ return; }

		dharmaAnimation.Stop();
		if( IsTurned() ){
			//反転している時はアニメーションのNameに___turnを付ける
			dharmaAnimation.Play( ANIM_PREFIX + "All" + "___turn" );
		}else{
			dharmaAnimation.Play( ANIM_PREFIX + "All" );
		}
	}

	public void PlayRepairAnimation( bool success )
	{
		if( stableObject == null || dharmaAnimation == null || ANIM_PREFIX == string.Empty ){ return; }

		dharmaAnimation.Stop();
		// The repair clips have no turned variant: success plays prefix plus "Repair", failure
		// plays prefix plus "RepairAll".
		if( success ){
			dharmaAnimation.Play( ANIM_PREFIX + "Repair" );
		}
		else{
			dharmaAnimation.Play( ANIM_PREFIX + "RepairAll" );
		}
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

	protected override Param IsUsable( Character chara )
	{
		// The character's offset from this object is checked against the squared limit through
		// sqrMagnitude.
		Vector3 localPosition = chara.transform.localPosition - transform.localPosition;

		for( int i = 0 ; i < entryPoints.Length ; i++ )
		{
			Vector3 p = RevisionTurn( entryPoints[i] );

			int useMask = (1 << i);
			if( ( sits & useMask ) != 0 ){
				continue;
			}
			if( ( p - localPosition ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ){
				continue;
			}

			RoutineParam param = new RoutineParam();
			param.entryPoint = p;
			param.actionPoint = RevisionTurn( actionPoints[i] );
			param.useMask = useMask;

			param.minActionTime = minActionTime;
			param.maxActionTime = maxActionTime;
			param.succeedRate = succeedActionRate;
			param.restRate = restRate;
			//type
			param.type = droppedDharmaType;

			// The bit is set before returning, so later callers skip this entry until Finish
			// clears it.
			sits |= param.useMask;
			return CreateParam( changeState, param );
		}

		return null;
	}

}
