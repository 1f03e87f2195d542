/*
 * Seats are tracked in the bit mask sits, where bit i stands for entryPoints[i] and sitPoints[i].
 * IsUsable takes the first free seat, sets its bit and returns a Param carrying a RoutineParam
 * with turned points, and Finish with that useMask clears the bit again. Each seat granted
 * therefore stays taken until Finish is called. Customers may take any free seat. Other characters
 * are turned away unless a ProcessingFacilityManager is present with a positive cooking start time
 * and waiting items, and they must stand within ENTRY_DISTANCE_LIMIT_SQR of the entry point.
 */
using UnityEngine;

/// <summary>
/// 2つ目の島の食べ物屋 (ジェラート屋など): customers sit and eat what they ordered; pets sit there
/// while something is cooking.
/// </summary>
public class SecondFacilityShop : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 sitPoint;
		public Vector3 lookPoint;
		public bool isSitPositionLeft;		// 左側の席か
		public float sitTime;
		public float sitStartTiming;
		public int useMask;
		public float minActionTime;
		public float maxActionTime;
		public ProcessingFacilityManager facility;
	}

	[SerializeField] private Vector3[] entryPoints;
	[SerializeField] private Vector3[] sitPoints;		// entryPoints と同じ並び
	[SerializeField] private Vector3 lookPoint;			// 座って見る位置
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_SecondFacilityShop;
	[SerializeField] private float sitTime = 0.8f;
	[SerializeField] private float sitStartTiming = 0.7f;
	[SerializeField] private float minSitTime = 5.0f;
	[SerializeField] private float maxSitTime = 10.0f;

	private int sits;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy() { return sits != 0; }

	public override bool IsAllBusy()
	{
		// Low bits, one per seat, e.g. three seats give 0b111 = 7, so the shop is full only when
		// all three bits are set.
		int mask = (1 << sitPoints.Length) - 1;
		return (sits & mask) == mask;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) { return (sits & (1 << entryPointIndex)) != 0; }

	public override bool IsPlayingAnimation() { return IsAllBusy() || IsShopClose(); }

	public void Finish(int useMask)
	{
		// Clears only the bits in useMask, so other occupied seats keep their bits.
		sits &= ~useMask;
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsShopClose())
		{
			return null;
		}
		bool isCustomer = chara.GetComponent<Customer>() != null;
		ProcessingFacilityManager facility = GetComponent<ProcessingFacilityManager>();
		// Pets only come while something is cooking or waiting.
		if (!isCustomer && (facility == null || facility.m_CookingStartTime <= 0 || facility.GetWaitItemList().Count == 0))
		{
			return null;
		}
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			int mask = 1 << i;
			Vector3 entry = RevisionTurn(entryPoints[i]);
			// Customers skip the distance test, so they get the first free seat wherever they
			// stand.
			if ((sits & mask) != 0 || (!isCustomer && (entry - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR))
			{
				continue;
			}
			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint = entry;
			routineParam.sitPoint = RevisionTurn(sitPoints[i]);
			routineParam.lookPoint = RevisionTurn(lookPoint);
			// The side is judged from the unturned sitPoints x.
			routineParam.isSitPositionLeft = sitPoints[i].x < 0f;
			routineParam.sitTime = sitTime;
			routineParam.sitStartTiming = sitStartTiming;
			routineParam.useMask = mask;
			routineParam.minActionTime = minSitTime;
			routineParam.maxActionTime = maxSitTime;
			routineParam.facility = facility;
			// The bit is set before returning, so the next caller sees this seat as taken.
			sits |= mask;
			return CreateParam(isCustomer ? CharacterState.Decoparts_Customer_EatSecondFacilityShop : changeState, routineParam);
		}
		return null;
	}

	bool IsShopClose()
	{
		ProcessingFacilityManager manager = GetComponent<ProcessingFacilityManager>();
		// Without a ProcessingFacilityManager the shop never counts as closed.
		return manager != null && (manager.IsWrapping() || manager.IsBuilding);
	}
}
