/*
 * Seats characters at a snow castle, where each entry point is one slot tracked by a bit in sits.
 * IsUsable reserves the first free slot in reach, and the slot's action point is either a sit
 * point or a fixed point. When both points are set, the fixed point is chosen with probability
 * fixedParsent. The fixed-point routine also carries term and action count ranges. Finish clears
 * the bit the routine was given.
 */
using UnityEngine;
using System;

//-----------------------------------------------------------------------; SnowCatsle
public class SnowCatsle : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public int useMask;
		public float minActionTime;
		public float maxActionTime;
		public int sleepPro;
		public int minTermCount;
		public int maxTermCount;
		public int minActionCount;
		public int maxActionCount;
		public bool fixedFlag;
	}

	[SerializeField]
	Vector3[] entryPoints;

	[SerializeField]
	Vector3[] sitPoints;

	[SerializeField]
	Vector3[] fixedPoints;

	/// <summary>
	/// Bit i set means entry slot i is taken.
	/// </summary>
	int sits = 0;

	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_SnowCatsle;

	[SerializeField]
	float sideSitTime = 0.8f;

	[SerializeField]
	float sideSitStartTiming = 0.7f;

	[SerializeField]
	float minSitTime = 5f;

	[SerializeField]
	float maxSitTime = 10f;

	[SerializeField]
	int sleepPro = 50;

	[SerializeField]
	int minTermCount = 2;

	[SerializeField]
	int maxTermCount = 5;

	[SerializeField]
	int minActionCount = 2;

	[SerializeField]
	int maxActionCount = 5;

	[SerializeField]
	float fixedParsent = 0.5f;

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
		// Fullness counts sitPoints slots: with 2 sit points, v is 0b11.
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
	public void Finish(int useMask)
	{
		// Expects the useMask returned in the routine param, so only that slot is freed.
		sits &= ~useMask;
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

			if((entryPoint - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;

			bool isSitPoint = true;

			// A missing array element or a zero vector means the slot has no point of that kind.
			bool hasSitPoint = i < sitPoints.Length && sitPoints[i] != Vector3.zero;
			bool hasFixedPoint = i < fixedPoints.Length && fixedPoints[i] != Vector3.zero;

			if(hasSitPoint && hasFixedPoint) {
				// With fixedParsent 0.5, a random value of 0.3 picks the fixed point and 0.7 picks
				// the sit point.
				isSitPoint = UnityEngine.Random.value < fixedParsent ? false : true;
			} else {
				// Without both points, the sit point is used whenever it exists, and the fixed
				// point otherwise.
				isSitPoint = hasSitPoint;
			}

			var p = new RoutineParam();
			p.entryPoint = entryPoint;
			if(isSitPoint)
			{
				p.actionPoint = RevisionTurn(sitPoints[i]);
				p.useMask = m;
				p.minActionTime =  minSitTime;
				p.maxActionTime =  maxSitTime;
				p.sleepPro = sleepPro;
				p.fixedFlag = false;
			} else {
				// The fixed routine reuses the sit time range and adds the term and action counts
				// for its repeated actions.
				p.actionPoint = RevisionTurn(fixedPoints[i]);
				p.useMask = m;
				p.minActionTime = minSitTime;
				p.maxActionTime = maxSitTime;
				p.minTermCount = minTermCount;
				p.maxTermCount = maxTermCount;
				p.minActionCount = minActionCount;
				p.maxActionCount = maxActionCount;
				p.sleepPro = sleepPro;
				p.fixedFlag = true;
			}
			// The slot is reserved before returning, whichever kind of point was chosen.
			sits |= p.useMask;

			return CreateParam(changeState, p);
		}
		return null;
	}
}
