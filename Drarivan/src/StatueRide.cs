/*
 * A ride statue that gives each nearby character its own free entry point and a ride routine.
 * Claims are bits in m_Used indexed by entry position: IsUsable sets the bit for the first free
 * point within reach, Finish clears it, and IsActive tests it. Awake, position or turn changes,
 * and every Update while the layout is not fixed all call Clear, which drops all claims and the
 * character list.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatueRide : DecopartsManager
{
	[System.Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;
		public int index;
	}
	
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		
		public int index;
		public int useFlag;
		public RouteParam param;
	}
	
	public enum ActionType
	{
		IN,

		NUM,
	}

	public Vector3[] entryPoints;
	public RouteParam[] routeParam;

	private int m_Used;
	private int m_PrevUsed;

	private float m_WaitTime;
	private float m_WaitTimeMax;

	private List<Character> m_CharaList = new List<Character>();

	private void Clear()
	{
		m_Used = 0x00000000;
		m_PrevUsed = 0x00000000;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;

		m_CharaList.Clear();
	}

	public RouteParam GetRouteParam(ActionType type)
	{
		for (int i=0; i<routeParam.Length; i ++)
		{
			if (routeParam[i].type == type)
			{
				// Returns the first element whose type matches, or null if none does.
				return routeParam[i];
			}
		}
		return null;
	}

	public bool IsActive(int index)
	{
		// Bit 1 << index per entry, so indices beyond 31 cannot be told apart in the int mask.
		if ((m_Used & (1 << index)) != 0)
		{
			return true;
		}
		return false;
	}

	override public Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	protected override void Awake()
	{
		base.Awake();

		Clear();
	}

	// ポジションが変更された
	protected override void OnChangePosition()
	{
		Clear();
	}

	// ターンが変更された
	protected override void OnChangeTurn()
	{
		Clear();
	}

	public void Finish(int useFlag, Character chara, int index)
	{
		// Only the bit passed in is released, so callers must pass back the routine's useFlag.
		m_Used &= ~useFlag;
		
		if (m_CharaList.Contains(chara))
		{
			m_CharaList.Remove(chara);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		
		for (int i=0; i<entryPoints.Length; i ++)
		{
			int index = i;
			Vector3 entryPoint = RevisionTurn(entryPoints[index]);
			
			int usedFlag = 1 << index;
			
			// 使用されてるなら(誰かが待とうとしている)
			if ((usedFlag & m_Used) != 0)
			{
				continue;
			}

			Vector3 v = entryPoint - charaPos;
			// Squared XY distance; 4 means a radius of 2. Offset (0, 0) against entry (1.5, 1.5)
			// gives 4.5, so that point is skipped.
			float distance = new Vector2(v.x, (entryPoint - charaPos).y).sqrMagnitude;

			// 近かったら
			if (distance <= 4.0f)
			{
				// 使用
				m_Used |= usedFlag;

				RoutineParam routine = new RoutineParam();
				routine.actionType = ActionType.IN;
				routine.index = index;
				routine.useFlag = usedFlag;
				// Stored as the unturned point through TransformPoint, while the test above used
				// the turned point.
				routine.entryPoint = TransformPoint(entryPoints[index]);
				routine.param = GetRouteParam(routine.actionType);
				
				if (!m_CharaList.Contains(chara))
				{
					m_CharaList.Add(chara);
				}

				return CreateParam(CharacterState.Decoparts_StatueRide, routine);
			}
			else
			{
				continue;
			}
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

		// 配置状態が固定されてない場合、処理しない
		if (objManager.IsFixed() == false)
		{
			// Repeats each frame while unfixed, keeping every point free until the layout settles.
			Clear();

			return;
		}
	}
}
