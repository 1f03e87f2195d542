/*
 * Seats characters in a snow dome, where each entry point is one seat tracked by a bit in sits.
 * IsUsable reserves the first free seat in reach and returns its sit point and timing data. Finish
 * clears the seat's bit and calls OnComplete once no seat is taken. The virtual hooks and
 * protected fields let derived classes change these steps. A tap starts the dome effect when one
 * is assigned.
 */
using UnityEngine;

//-----------------------------------------------------------------------; SnowDome
public class SnowDome : DecopartsManager
{
	/// <summary>
	/// Data for one seated routine; useMask must be passed back to Finish to free the seat.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 sitPoint;
		public int useMask;
		public float minActionTime;
		public float maxActionTime;
		public int sleepPro;
	}

	[SerializeField]
	protected Vector3[] entryPoints;
	
	[SerializeField]
	protected Vector3[] sitPoints;
	
	/// <summary>
	/// Bit i set means seat i is taken.
	/// </summary>
	protected int sits = 0;

	[SerializeField]
	protected SnowDomeEffect snowDomeEffect;
	
	[SerializeField]
	protected CharacterState changeState = CharacterState.Decoparts_SnowDome;
	
	[SerializeField]
	protected float sideSitTime = 0.8f;
	
	[SerializeField]
	protected float sideSitStartTiming = 0.7f;
	
	[SerializeField]
	protected float minSitTime = 5f;
	
	[SerializeField]
	protected float maxSitTime = 10f;

	[SerializeField]
	protected int sleepPro = 50;

	//-----------------------------------------------------------------------; GetEntryPoints
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	//----------------------------------------------------------------------- IsBusy
	public override bool IsBusy()
	{
		return sits != 0;
	}

	//----------------------------------------------------------------------- IsAllBusy
	public override bool IsAllBusy()
	{
		// With 3 sit points, v is 0b111.
		int v = (1 << sitPoints.Length) - 1;
		return (sits & v) == v;
	}

	//----------------------------------------------------------------------- IsBusyByEntryPoint
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (sits & (1 << entryPointIndex)) != 0;
	}

	//----------------------------------------------------------------------- IsPlayingAnimation
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	//-----------------------------------------------------------------------; Awake
	protected override void Awake()
	{
		base.Awake();
		sits = 0;
	}

	//-----------------------------------------------------------------------; Finish
	public virtual void Finish(int useMask)
	{
		sits &= ~useMask;
		// OnComplete fires only when the last seat empties: from 0b011, Finish(1) leaves 0b010,
		// and Finish(2) then reaches zero and fires it.
		if(sits == 0)
		{
			OnComplete();
		}
	}

	//-----------------------------------------------------------------------; IsUsable
	protected override Param IsUsable(Character chara)
	{
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		
		for(int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);

			int m = 1 << i;
			if((sits & m) != 0)
				continue;
			
			// Seats out of reach are skipped and the search continues with the next seat.
			if((entryPoint - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;

			var routineParam = new RoutineParam();
			routineParam.entryPoint = entryPoint;
			// sitPoints is indexed like entryPoints, so it needs an element for each entry index
			// that can be chosen.
			routineParam.sitPoint = RevisionTurn(sitPoints[i]);
			routineParam.useMask = m;
			routineParam.minActionTime =  minSitTime;
			routineParam.maxActionTime =  maxSitTime;
			routineParam.sleepPro = sleepPro;
			// The seat is reserved before the param is returned.
			sits |= routineParam.useMask;

			return CreateParam(changeState, routineParam);
		}
		return null;
	}
	
	public override void TapAction()
	{
		// The effect is optional; without one, a tap does nothing.
		if(snowDomeEffect != null)
		{
			snowDomeEffect.EffectStart();
		}
	}

	public virtual void OnActionStart(){}

	public virtual void OnActionEnd(){}

	protected virtual void OnComplete(){}
}
