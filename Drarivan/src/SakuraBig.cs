/*
 * Uses the same route-claiming scheme as the pond decoration, but every route is independent.
 * IsUsable takes the first free route whose turned entry point lies within the distance limit,
 * sets its flag and adds one to the count. It then sends turned copies of the route's action and
 * exit points through CreateParam. Finish(index) frees one route, Finish() frees all, and IsBusy,
 * IsAllBusy and IsBusyByEntryPoint read the same count and flags.
 */
using UnityEngine;
using System.Collections.Generic;
public class SakuraBig : DecopartsManager
{
	[System.Serializable]
	public class ActionRoute
	{
		public Vector3 entryPoint;
		public List<Vector3> actionPoint;
		public Vector3 exitPoint;
	}
	public class RoutineParam
	{
		public int entryIndex;
		public Vector3 entryPoint;
		public List<Vector3> actionPoint;
		public Vector3 exitPoint;
	};

	[SerializeField]
	private List<ActionRoute> actionRoute;

    [SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_SakuraBig;

	/// <summary>
	/// Number of claimed routes; it equals actionRoute.Count exactly when every flag is set, as
	/// long as each claim is matched by one Finish(index).
	/// </summary>
	private int enteringCount;
	public float m_ActionTimeJumpStone = 1.0f;

	/// <summary>
	/// Filled with one false per route in Awake; IsBusyByEntryPoint indexes it directly, so an
	/// index outside the route list throws.
	/// </summary>
	private List<bool> isEntry = new List<bool>();

	public enum ActionType
	{
		SIT_UNDER_TREE = 0,
		SIT_TOP_TREE,
		JUMP_TOP_TREE,
		RUNNING,
        END,
	};

	public override Vector3[] GetEntryPoints()
	{
		List<Vector3> entryPoints = new List<Vector3> ();
		foreach (var route in actionRoute) {
			entryPoints.Add (route.entryPoint);
		}

        return RevisionTurn(entryPoints.ToArray());
	}
	public override bool IsBusy()
	{
		// ぶっしー！　使用中だよ！
		return enteringCount > 0;
	}
    public override bool IsAllBusy()
    {
        return enteringCount >= actionRoute.Count;
    }
	
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{

		return isEntry [entryPointIndex];
	}

	public void Finish()
	{
		enteringCount = 0;
		for (int i = 0; i < actionRoute.Count; i++) {
			isEntry [i] = false;
		}
	}
	/// <summary>
	/// Undoes exactly one claim made in IsUsable: one off the count and that route's flag cleared.
	/// </summary>
	public void Finish(int index)
	{
		enteringCount--;
		isEntry [index] = false;
	}
	//---------------------------------
	protected override void Awake()
	{
		base.Awake ();
		enteringCount = 0;
		for (int i = 0; i < actionRoute.Count; i++) {
			isEntry.Add (false);
		}
	}

	protected override Param IsUsable(Character chara)
	{

		// Leaves early when every route is taken, before any distance is measured.
		if(IsAllBusy())
		{
			return null;
		}
		Vector3 pos = chara.transform.localPosition - transform.localPosition;
		for(int  i=0;i<actionRoute.Count;++i)
		{
			// 一個ずつ当たった方が処理が軽くなるけどね・・・・
			// たまには当たらなくてもいいよね・・・・?
			if(isEntry[i])
			{
				continue;
			}

			// Index i matches actionRoute[i] because GetEntryPoints builds its array in route
			// order.
			Vector3 entryPoint = GetEntryPoints()[i];
			List<Vector3> actionPoint = actionRoute [i].actionPoint;
			Vector3 exitPoint = actionRoute [i].exitPoint;


			// ちょっと入り口がちかすぎる
			{
				float d = (entryPoint - pos).sqrMagnitude;

				if(d > ENTRY_DISTANCE_LIMIT_SQR)
				{
					continue;
				}
			}


			// ここをブッシーング
			isEntry [i] = true;
			enteringCount++;
			// けろけろ
			RoutineParam routineParam = new RoutineParam ();
			routineParam.entryIndex = i;
			routineParam.entryPoint = entryPoint;
			// Turned copies keep the serialized route untouched.
			List<Vector3> turnedPoints = new List<Vector3> ();
			for (int p = 0; p < actionPoint.Count; p++) {
				turnedPoints.Add (RevisionTurn (actionPoint[p]));
			}
			routineParam.actionPoint = turnedPoints;
			routineParam.exitPoint = RevisionTurn(exitPoint);

			return CreateParam(changeState,routineParam);

		}
		return null;
	}
	public bool IsAnimating()
    {
        // A destroyed object or a missing Animation component reports as animating.
        if (this == null) return true;
        var animation = GetComponent<Animation>();
        if (animation == null) return true;
        return animation.isPlaying;
    }
}
