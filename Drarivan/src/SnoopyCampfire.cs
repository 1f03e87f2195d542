/*
 * Seats one character per entry point around the fire, each entry fixing its own middle point,
 * action point and action type through arrays indexed alike. IsUsable claims the first free entry
 * the character is near by setting its bit in used. It then returns a Decoparts_SnoopyCampfire
 * param with those points put through TransformPoint, the entry's type and bit, and the sit-time
 * range. Finish clears whatever bits it is given.
 */
using UnityEngine;

/// <summary>
/// キャンプファイヤー: pets sit around it, grill on it or wait by it (sometimes sleeping or singing).
/// </summary>
public class SnoopyCampfire : DecopartsManager
{
	public enum ActionType
	{
		Sitting,
		Cooking,
		Waiting,
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public int useFlag;
		public float minSitTime;
		public float maxSitTime;
	}

	[SerializeField] public int SURPRISE_PERCENT = 10;	// 座っている時に驚く確率
	[SerializeField] public int WAIT_PERCENT = 50;		// 待つ時にしゃがむ確率 (残りは寝るか歌う)
	[SerializeField] private Vector3[] entryPoints;
	/// <summary>
	/// These arrays each need at least as many items as entryPoints, because IsUsable reads them at
	/// the same index i.
	/// </summary>
	[SerializeField] private Vector3[] middlePoints;		// entryPoints と同じ並び
	[SerializeField] private Vector3[] actionPoints;		// entryPoints と同じ並び
	[SerializeField] private ActionType[] actionTypes;	// entryPoints と同じ並び
	[SerializeField] private float minSitTime = 5.0f;
	[SerializeField] private float maxSitTime = 10.0f;

	/// <summary>
	/// Bit i is set while entry i is taken, and all three busy checks read it.
	/// </summary>
	private int used;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy() { return used == (1 << entryPoints.Length) - 1; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return (used & (1 << entryPointIndex)) != 0; }

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			int flag = 1 << i;
			// The distance test uses the RevisionTurn form of the entry, while the param below
			// carries TransformPoint forms.
			if ((used & flag) != 0 || (RevisionTurn(entryPoints[i]) - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			used |= flag;
			RoutineParam param = new RoutineParam();
			param.entryPoint = TransformPoint(entryPoints[i]);
			param.middlePoint = TransformPoint(middlePoints[i]);
			param.actionPoint = TransformPoint(actionPoints[i]);
			param.actionType = actionTypes[i];
			// This is the bit itself, e.g. 4 for entry 2, so Finish(useFlag) frees exactly this
			// seat.
			param.useFlag = flag;
			param.minSitTime = minSitTime;
			param.maxSitTime = maxSitTime;
			return CreateParam(CharacterState.Decoparts_SnoopyCampfire, param);
		}
		return null;
	}
}
