/*
 * Lets characters claim one of several entry points on a decoration, each paired by index with a
 * RoutineParam that supplies its action type and path. Each claim is a bit in m_Used: IsUsable
 * sets it and Finish clears it. Moving or turning the object clears all claims.
 */
using UnityEngine;

public class Aniv3rdPilePyramid : DecopartsManager
{
	public Vector3[] entryPoints;
	public RoutineParam[] routineParam;
	int m_Used;
	int m_PrevUsed;

	// キャラの種類
	public enum ActionType
	{
		SLEEP = 0,	// 寝転がる
		SIT,		// 座る

		NUM
	}

	[System.Serializable]
	public class RoutineParam
    {
		public ActionType type;
		public Vector3 entryPoint;
		public Vector3[] path;
		public int index;
    }

	void Clear()
    {
		m_Used = 0;
		m_PrevUsed = 0;
	}

    public override Vector3[] GetEntryPoints()
    {
		return RevisionTurn(entryPoints);
    }

    protected override void Awake()
    {
		base.Awake();
		Clear();
    }

	protected override void OnChangePosition() { Clear(); }
	protected override void OnChangeTurn() { Clear(); }

	public void Finish(int index)
	{
		// Clears the bit for index, so m_Used at 0b101 becomes 0b001 after Finish(2), which frees
		// point 2.
		m_Used &= ~(1 << (index & 31));
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		{
			Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
			for (int i = 0; i < entryPoints.Length; i++)
			{
				int jump = i;
				Vector3 entryPoint = RevisionTurn(entryPoints[jump]);
				int mask = (1 << jump);
				if ((mask & m_Used) != 0) continue;
				Vector3 diff = entryPoint - charaPos;
				// Only x and y count; a point whose squared distance is above 0.3 is skipped.
				float d = new Vector2(diff.x, diff.y).sqrMagnitude;
				if(d > 0.3f) continue;

				// Marks the point as taken, then builds a param with its action type, its index,
				// and its entry point and path converted through TransformPoint, so the first free
				// point in range is the one claimed.
				m_Used |= mask;

				RoutineParam p = new RoutineParam();
				p.type = routineParam[jump].type;
				p.index = jump;
				p.entryPoint = TransformPoint(entryPoints[jump]);
				p.path = TransformPoint(routineParam[jump].path);

				return CreateParam(CharacterState.Decoparts_Aniv3rdPilePyramid, p);
			}
		}
		return null;
	}

    protected override void Update()
    {
        base.Update();
    }
}
