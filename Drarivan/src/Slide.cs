/*
 * Lets up to maxUseCount characters use the slide together from its single entry point. When there
 * is room and the character stands near the entry, IsUsable copies every serialized route array
 * with its points put through TransformPoint. It then counts the new user, gives it the lowest
 * free index in isUsingIndex and hands the copies to the Decoparts_Slide state. Finish undoes both
 * the count and the index.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// すべり台: pets climb the steps and come down sliding, tumbling or running (sometimes by a jump
/// path); some turn back at the top. Several can use it at once, each a little offset.
/// </summary>
public class Slide : DecopartsManager
{
	public enum MoveType
	{
		Running,
		Walk,
		Jump,
		Slide,
		Tumble,
	}

	[System.Serializable]
	public class Route
	{
		public Vector3 p;
		public bool front;
		public MoveType moveType;
		public float slideSpeed;
		public float runningSpeed = 1f;
		public bool end;
		public bool reversePoint;
		public bool reverseSuccess;
		public bool reverseLR;
		public float charaRotate;

		/// <summary>
		/// This is a shallow copy, and Route holds only value-type fields. The copy can therefore
		/// have its p replaced without touching the serialized route.
		/// </summary>
		public Route Clone() { return (Route)MemberwiseClone(); }
	}

	[System.Serializable]
	public class RoutineParam
	{
		public Route[] routes;		// 登る経路
		public Route[] slide;		// すべる経路
		public Route[] jumpPath1;
		public Route[] jumpPath2;
		public Route[] reverse;		// 引き返す経路
		public Route[] reverse2;
		public int index;			// 同時に使っている中の番号
	}

	public float jumpSpeed = 7.2f;
	public float endParsent = 30f;
	public float waitTimeOnTop = 0.5f;
	public float reverseParsent = 100f;
	public float slideParsent = 85f;
	public float jumpPath1Parsent = 2.5f;
	public float jumpPath2Parsent = 2.5f;
	public Vector3 entryPoint;
	public Vector3 sitdownOffset;
	public float sitdownTime;
	public Vector3 tumbleOffset;
	public float tumbleTime;
	public int maxUseCount = 3;
	public Vector3 baseOffset = new Vector3(-0.2f, -0.1f, 0.012f);	// 番号ごとのずれ
	[SerializeField] private RoutineParam param;
	[SerializeField] private TapSound m_actionSound;

	/// <summary>
	/// Slot i is true while index i is handed out. The list only grows, and freed slots are reused
	/// before a new one is added.
	/// </summary>
	private List<bool> isUsingIndex = new List<bool>();
	/// <summary>
	/// Every busy check compares this with maxUseCount, so the slide accepts users until this many
	/// are on it.
	/// </summary>
	private int useCount;

	public override Vector3[] GetEntryPoints() { return new Vector3[] { RevisionTurn(entryPoint) }; }
	public override bool IsBusy() { return useCount >= maxUseCount; }
	public override bool IsAllBusy() { return IsBusy(); }
	public override bool IsPlayingAnimation() { return IsBusy(); }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return IsBusy(); }

	public void Finish(RoutineParam routineParam)
	{
		useCount--;
		// This bounds check means an index outside the list is ignored rather than throwing.
		if (routineParam.index < isUsingIndex.Count)
		{
			isUsingIndex[routineParam.index] = false;
		}
	}

	public void PlayRandomSE()
	{
		m_actionSound.PlayForceRandomSE();
	}

	/// <summary>
	/// Returns a new array of cloned routes whose p is TransformPoint of the serialized p. The
	/// param arrays stay as authored, so each call converts from the original points.
	/// </summary>
	Route[] _Normalize(Route[] routes)
	{
		return System.Array.ConvertAll(routes, r =>
		{
			Route c = r.Clone();
			c.p = TransformPoint(r.p);
			return c;
		});
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsBusy())
		{
			return null;
		}
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		if ((RevisionTurn(entryPoint) - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}
		RoutineParam routineParam = new RoutineParam();
		routineParam.routes = _Normalize(param.routes);
		routineParam.slide = _Normalize(param.slide);
		routineParam.jumpPath1 = _Normalize(param.jumpPath1);
		routineParam.jumpPath2 = _Normalize(param.jumpPath2);
		routineParam.reverse = _Normalize(param.reverse);
		routineParam.reverse2 = _Normalize(param.reverse2);
		// The count is raised before the index is chosen, and Finish undoes both together.
		useCount++;
		// The lowest free number is reused first.
		int index = isUsingIndex.IndexOf(false);
		// No free slot, so one is appended. With slots [true, false, true] a new user gets index
		// 1; with [true, true] it gets a new index 2.
		if (index < 0)
		{
			isUsingIndex.Add(true);
			index = isUsingIndex.Count - 1;
		}
		isUsingIndex[index] = true;
		routineParam.index = index;
		return CreateParam(CharacterState.Decoparts_Slide, routineParam);
	}
}
