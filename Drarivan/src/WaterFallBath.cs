/*
 * Hands out fall slots one pet at a time. IsUsable picks the first free slot whose turned entry
 * point lies within ENTRY_DISTANCE_LIMIT_SQR of the pet, sets that slot's bit in used and returns
 * a param with the slot's points, bath type, index and action time range. The index selects the
 * fall for PlayHeadAnimation and SetSplashEnable. useMask goes back to Finish to free the slot.
 */
using UnityEngine;

/// <summary>
/// 滝湯: a pet jumps in, walks under one of the falls and stands in it while the fall's head
/// animation and splash play.
/// </summary>
public class WaterFallBath : DecopartsManager
{
	public enum WaterFallBathType
	{
		SMALL,	// 小さい滝
		LARGE,	// 大きい滝
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public WaterFallBathType bathType;
		public int headAnimation;		// 滝の番号
		public int useMask;
		public float minActionTime;
		public float maxActionTime;
	}

	[SerializeField] private Vector3[] entryPoints;
	[SerializeField] private Vector3[] middlePoints;
	[SerializeField] private Vector3[] actionPoints;
	[SerializeField] private WaterFallBathType[] bathTypes;
	[SerializeField] private Animation[] headAnimations;	// actionPoints と同じ並び
	[SerializeField] private GameObject[] splashes;			// actionPoints と同じ並び
	[SerializeField] private GameObject ripplePrefab;		// 飛び込んだ時の波紋
	[SerializeField] private float minActionTime = 5.0f;
	[SerializeField] private float maxActionTime = 10.0f;

	/// <summary>
	/// Bit i set means slot i is taken. IsAllBusy compares against the all-ones mask; for example,
	/// three slots need 0b111.
	/// </summary>
	private int used;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy() { return used == (1 << entryPoints.Length) - 1; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return (used & (1 << entryPointIndex)) != 0; }

	public void Finish(int useMask)
	{
		used &= ~useMask;
	}

	public void SetSplashEnable(int index, bool enable)
	{
		splashes[index].SetActive(enable);
	}

	public void PlayHeadAnimation(int index)
	{
		headAnimations[index].Play();
	}

	/// <summary>
	/// 波紋を出す (position is in map coordinates).
	/// </summary>
	public void CreateParticle(Vector3 position)
	{
		GameObject ripple = Instantiate(ripplePrefab);
		ripple.transform.parent = transform.parent;
		ripple.transform.localPosition = position;
		ripple.SetActive(true);
		// Each ripple destroys itself two seconds after it is created.
		Destroy(ripple, 2f);
	}

	protected override Param IsUsable(Character chara)
	{
		// The pet's offset from the bath in their shared parent space, compared below against each
		// entry point after RevisionTurn.
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			int mask = 1 << i;
			Vector3 entry = RevisionTurn(entryPoints[i]);
			if ((used & mask) != 0 || (entry - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			used |= mask;
			RoutineParam param = new RoutineParam();
			param.entryPoint = entry;
			param.middlePoint = RevisionTurn(middlePoints[i]);
			param.actionPoint = RevisionTurn(actionPoints[i]);
			param.bathType = bathTypes[i];
			param.headAnimation = i;
			param.useMask = mask;
			param.minActionTime = minActionTime;
			param.maxActionTime = maxActionTime;
			return CreateParam(CharacterState.Decoparts_WaterFallBath, param);
		}
		return null;
	}
}
