/*
 * Runs a fountain decoration whose entry points each pair with the routeParam entry at the same
 * index. IsUsable gives a character the first free entry point within reach, sets its bit in
 * m_Used, records the character in m_CharaList and returns the parameters for the
 * Decoparts_CinderellaFountain state; Finish releases the bit and the character. Awake, position
 * and turn changes, and every frame in which objManager reports the decoration not fixed all call
 * Clear, which drops every slot and character.
 */
using UnityEngine;
using System.Collections.Generic;

public class CinderellaFountain : DecopartsManager
{
    public enum ActionType
    {
        LEFT,
        RIGHT,
        NUM
    }
    [System.Serializable]
    public class RouteParam
    {
        public ActionType type;
        public Vector3[] path;
        public int index;
    }
	/// <summary>
	/// Per-use data passed to the state machine; useFlag is the slot bit that Finish expects back.
	/// </summary>
	public class RoutineParam
	{
		public Vector3		entryPoint;
		public Vector3		actionPoint;
		public ActionType	actionType;
		public int			index;
		public int			useFlag;
        public RouteParam   param;
	}

	public Vector3[]					entryPoints;
    public RouteParam[]                 routeParam;
	/// <summary>
	/// Bitmask of entry points in use, with bit i for entryPoints[i].
	/// </summary>
	private int							m_Used;
	private int							m_PrevUsed;
	private float						m_WaitTime;
	private float						m_WaitTimeMax;
    /// <summary>
    /// Characters currently holding a slot, each listed once.
    /// </summary>
    private List<Character> m_CharaList = new List<Character>();

    private void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0;
		m_WaitTimeMax = 0;
        m_CharaList.Clear();
	}

    public RouteParam GetRouteParam(ActionType type)
    {
        // Returns the first entry of that type, or null if none matches.
        for (int i = 0; i < routeParam.Length; i++)
        {
            if (routeParam[i].type == type)
            {
                return routeParam[i];
            }
        }
        return null;
    }

    public bool IsActive(int index)
	{
		if ((m_Used & (1 << index)) != 0) return true;
		return false;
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
    protected override void OnChangePosition()
    {
        Clear();
    }
    protected override void OnChangeTurn()
    {
        Clear();
    }

	public void Finish(int useFlag, Character chara, int index)
	{
		// Clears only the given slot bits and drops the character from m_CharaList; a character
		// that is not in the list is ignored.
		m_Used &= ~useFlag;
        if (m_CharaList.Contains(chara))
        {
            m_CharaList.Remove(chara);
        }
    }


    protected override Param IsUsable(Character chara)
    {
        Vector3 pos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < entryPoints.Length; ++i)
		{
			// Squared limit, so the reach is 2 units, measured on x and y only.
			const float DISTANCE_SQR = 4.0f;

			int index = i;
			Vector3 entry = RevisionTurn(entryPoints[index]);
            int useFlag = 1 << index;

			// 使用中
			if ((useFlag & m_Used) != 0) continue;

			// 長い距離は無理
			Vector2 dir = new Vector2(entry.x - pos.x, (entry - pos).y);
			// z is left out: e.g. entry (1, 0, 5) and character (2.5, 1, 0) give 1.5² + 1² = 3.25,
			// within 4, despite the gap in z.
			float dist = dir.sqrMagnitude;
            

			// Skips this point, so a character out of range of an earlier free
			// point still gets to try later points.
			if (dist > DISTANCE_SQR) continue;

			m_Used |= useFlag;

			RoutineParam param = new RoutineParam();
			// routeParam is read with the same index as entryPoints, so it must be at least as
			// long.
			param.actionType	= routeParam[i].type;
			param.index			= index;
			param.useFlag		= useFlag;
			param.entryPoint	= TransformPoint(entryPoints[i]);
            param.param = routeParam[i];

			// The Contains check keeps a character from being listed twice if it takes another
			// slot.
			if (!m_CharaList.Contains(chara))
			{
				m_CharaList.Add(chara);
			}

			return CreateParam(CharacterState.Decoparts_CinderellaFountain, param);
		}

		return null;
	}

    public override void TapAction()
    {
        base.TapAction();
    }

    protected override void Update()
	{
		base.Update();

		// While objManager reports the decoration not fixed, slots and characters are dropped on
		// every frame.
		if (!objManager.IsFixed())
		{
			Clear();
			return;
		}
    }

}
