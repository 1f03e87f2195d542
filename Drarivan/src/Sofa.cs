/*
 * Runs a seat decoration with one entry point and one sit point per seat, and tracks occupied
 * seats as bits in used. Without simultaneousUse, any occupied seat blocks the whole sofa. With
 * it, each seat is claimed on its own. IsUsable claims the first free seat whose entry point is
 * near the character, and Finish clears the bits handed back.
 */
using UnityEngine;

public class Sofa : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public float actionTime;
		public float situpTime;
		public float actionStartTiming;
		public float action2StartTiming;
		public int useFlag;
		public float minSitTime;
		public float maxSitTime;
	};
	
	public enum ActionType
	{
		Sit
	};

	[SerializeField] private bool simultaneousUse = false;
	[SerializeField] public Vector3[] entryPoints;
	[SerializeField] public Vector3[] sitPoints;
	[SerializeField] private float[] sitTimes;
	[SerializeField] private float[] sitStartTimings;

	int used = 0;
	
	[SerializeField] private float minSitTime = 5.0f;
	[SerializeField] private float maxSitTime = 10.0f;

	[SerializeField] private ParticleSystem dustParticle;

	[SerializeField] private TapSound m_actionSound;
	
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_Sofa;

	public void EmmitDustParticle()
	{
		if(dustParticle != null)
		{
			dustParticle.Play();
		}
	}

	// ふかふかアニメーション時のSE.
	public void FluffyBound()
	{

	}
	
	// ふかふかアニメーション時のSE.
	public void PlayFluffySE()
	{
		PlayRandomSE();
	}

	// SEをランダムで.
	private void PlayRandomSE()
	{
		if(m_actionSound != null)
		{
			m_actionSound.PlayForceRandomSE();
		}
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}
	
	public override bool IsBusy()
	{
		return used != 0;
	}
	
	public override bool IsAllBusy()
	{
		// With simultaneousUse and three entry points, the sofa is fully busy only when used
		// equals (1 << 3) - 1, which is 7.
		return (!simultaneousUse && used != 0) || (simultaneousUse && used == ((1 << entryPoints.Length) - 1));
	}
	
	public override bool IsPlayingAnimation()
	{
		return !simultaneousUse ? this.IsBusy() : this.IsAllBusy();
	}
	
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		if( simultaneousUse )
		{
			return (1 << entryPointIndex & used) != 0;
		}
		else
		{
			return used != 0;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;	
	}
	
	public void Finish( int useFlag )
	{
		// useFlag is the bit handed out in the RoutineParam. Clearing bits that are not set
		// changes nothing.
		used &= ~useFlag;
	}
	
	protected override Param IsUsable( Character chara )
	{
		if( !simultaneousUse && used != 0 ) return null;

		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;

		for( int i = 0; i < entryPoints.Length; i++ )
		{
			var entry = RevisionTurn(entryPoints[ i ]);
			// Seats map to bits by index, so seat 2 uses the bit value 4.
			int index = 1 << i;
			if ( (index & used) != 0 ) continue;
			if ( (entry - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) continue;
			
			used |= index;
			
			var route = new RoutineParam();
			// sitStartTimings, sitTimes and sitPoints are read by the same index, so each needs at
			// least as many elements as entryPoints. sitTimes feeds both actionTime and situpTime.
			route.actionStartTiming = sitStartTimings[ i ];
			route.actionTime = sitTimes[ i ];
			route.situpTime = sitTimes[ i ];
			// Both points stay as turn-corrected local offsets rather than being converted to
			// world positions.
			route.actionPoint = RevisionTurn( sitPoints[ i ] );
			route.entryPoint = entry;
			route.actionType = ActionType.Sit;
			route.useFlag = index;
			route.minSitTime = minSitTime;
			route.maxSitTime = maxSitTime;

			return CreateParam( this.changeState, route );
		}
		return null;
	}
}
