/*
 * Assigns table seats to characters with no tea or teapot handling. IsUsable finds the first entry
 * point within the distance limit whose route's seat bit in busyBit is clear, sets that bit and
 * returns a RoutineParam with transformed positions; Finish clears the bit named by param.index,
 * so each granted param must be passed back to free its seat.
 */
using UnityEngine;
using System;

public class TableFourNonAction : DecopartsManager
{
	/// <summary>
	/// Entry point i uses routes[i].
	/// </summary>
	[SerializeField] public Vector3[] entryPoints;
	[SerializeField] public Route[] routes;
	[SerializeField] public Vector3[] sitPoints;
	[SerializeField] public Vector3[] sitLookPoints;

	[SerializeField] public float sittingTime = 0.6f;
	[SerializeField] public float minSitTime = 20.0f;
	[SerializeField] public float maxSitTime = 40.0f;

	int busyBit;
	/// <summary>
	/// Every seat bit set, e.g. (1 &lt;&lt; 4) - 1 = 15 for four seats.
	/// </summary>
	int allBusy;


	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return busyBit != 0;
	}

	public override bool IsAllBusy()
	{
		return busyBit == allBusy;
	}

	public override bool IsPlayingAnimation()
	{
		return false;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (((1 << routes[entryPointIndex].sitPointIndex) & busyBit) != 0);
	}

	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		allBusy = (1 << sitPoints.Length) - 1;
	}

	public void Finish(RoutineParam param)
	{
		// Masking with 31 keeps the shift within an int's 32 bits; index 3 clears the bit with
		// value 8.
		busyBit &= ~(1 << (param.index & 31));
	}


	protected override Param IsUsable(Character chara)
	{
		// Character offset from the table, passed through RevisionTurn and compared with the raw
		// entryPoints.
		Vector3 localPos = RevisionTurn(chara.transform.localPosition - transform.localPosition);
		for(int i = 0; i < entryPoints.Length; i++) {
			Vector3 entryPoint = entryPoints[i];
			if ((entryPoint - localPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			Route route = routes[i];

			int sitBit = 1 << route.sitPointIndex;
			if ((busyBit & sitBit) != 0) {
				continue;
			}

			// The seat is claimed before returning, so later calls skip it until Finish runs.
			busyBit |= sitBit;

			RoutineParam param = new RoutineParam ();
			param.entryPoint = TransformPoint(entryPoint);
			param.sitStartPoint = TransformPoint(route.sitStartPoint);
			param.sitPoint = TransformPoint(sitPoints[route.sitPointIndex]);
			param.lookPoint = TransformPoint(sitLookPoints[route.sitPointIndex]);
			param.index = route.sitPointIndex;

			return CreateParam(CharacterState.Decoparts_TableFourNonAction, param);
		}

		// No nearby entry point led to a free seat.
		return null;
	}

	[Serializable]
	public class Route
	{
		public Vector3 sitStartPoint;
		public int sitPointIndex;
	};
	[Serializable]
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 sitStartPoint;
		public Vector3 sitPoint;
		public Vector3 lookPoint;

		public int index;
	};
}
