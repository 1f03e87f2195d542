/*
 * Fountain decoration with one slot per entry point, each tracked as a bit in used. IsUsable takes
 * the first free entry whose turned position is within reach of the character and sets its bit. It
 * copies that entry's world-space entry, middle and action points and its action type, along with
 * the shared timing values, into a RoutineParam for the Decoparts_GachaMukFountain state. Finish
 * with the param's useFlag frees the slot again.
 */
using UnityEngine;

/// <summary>
/// ガチャピン・ムックの噴水: 入口ごとに縁に座るか、噴水の前でランダムにポーズをとる
/// </summary>
public class GachapinMockFountain : DecopartsManager
{
	public enum ActionType
	{
		Sit,
		RandomPose,
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public float actionStartTiming;
		public float actionTime;
		public float minActionTime;
		public float maxActionTime;
		public float minPlayTime;
		public float maxPlayTime;
		public int useFlag;
	}

	[SerializeField] public Vector3[] entryPoints;
	/// <summary>
	/// IsUsable indexes this array, actionPoints and actionTypes by the entry index. Each needs at
	/// least as many elements as entryPoints.
	/// </summary>
	[SerializeField] public Vector3[] middlePoints;
	[SerializeField] public Vector3[] actionPoints;
	[SerializeField] public ActionType[] actionTypes;	// 入口ごとの行動
	[SerializeField] private float actionStartTiming = 0.4f;
	[SerializeField] private float actionTime = 0.65f;
	[SerializeField] private float minActionTime = 5f;
	[SerializeField] private float maxActionTime = 10f;
	[SerializeField] private float minPlayTime = 5f;
	[SerializeField] private float maxPlayTime = 10f;
	private int used;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool IsBusy() { return used != 0; }
	/// <summary>
	/// With three entry points, all slots are busy at used = 7, binary 111.
	/// </summary>
	public override bool IsAllBusy() { return used == (1 << entryPoints.Length) - 1; }
	public override bool IsPlayingAnimation() { return IsAllBusy(); }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return (used & (1 << entryPointIndex)) != 0; }

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i) {
			int useFlag = 1 << i;
			// A taken slot or an entry out of reach is skipped. A character near two free entries
			// therefore gets the lower index.
			if ((useFlag & used) != 0 || (RevisionTurn(entryPoints[i]) - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			used |= useFlag;
			var param = new RoutineParam();
			param.entryPoint = TransformPoint(entryPoints[i]);
			param.middlePoint = TransformPoint(middlePoints[i]);
			param.actionPoint = TransformPoint(actionPoints[i]);
			param.actionType = actionTypes[i];
			param.actionStartTiming = actionStartTiming;
			param.actionTime = actionTime;
			param.minActionTime = minActionTime;
			param.maxActionTime = maxActionTime;
			param.minPlayTime = minPlayTime;
			param.maxPlayTime = maxPlayTime;
			param.useFlag = useFlag;
			return CreateParam(CharacterState.Decoparts_GachaMukFountain, param);
		}
		return null;
	}
}
