/*
 * A statue decoration that hands its entry points out to nearby characters, one character per
 * point, and returns a look routine for the claimed point. Ownership lives in the bit mask m_Used,
 * one bit per entry index: IsUsable sets a bit, Finish clears it and IsActive reads it. Clear
 * drops every claim on Awake, on a position or turn change, and on each Update while the object
 * manager reports the layout as not fixed.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatueLook : DecopartsManager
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
		
		public float timeMin;
		public float timeMax;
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
	public bool reversFlag;

	private int m_Used;
	private int m_PrevUsed;

	private float m_WaitTime;
	private float m_WaitTimeMax;
	
	public float timeMin = 1.5f;
	public float timeMax = 2.0f;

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
				// First match by type wins; null when no entry has that type.
				return routeParam[i];
			}
		}
		
		return null;
	}

	public bool IsActive(int index)
	{
		// One bit per entry index, so an int mask keeps indices 0–31 apart.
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
		// useFlag must be the flag handed out in the routine; clearing a different bit would free
		// a point that is still occupied.
		m_Used &= ~useFlag;
		
		if (m_CharaList.Contains(chara))
		{
			m_CharaList.Remove(chara);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		// Character offset from the statue in local space, compared below against turned entry
		// points.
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
			// Squared planar distance with Z ignored; the limit of 4 means within 2 units. E.g.
			// entry (1, 1), offset (2, 2.5): 1 + 2.25 = 3.25, so the point is claimed.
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
				routine.timeMin = timeMin;
				routine.timeMax = timeMax;
				// The routine gets the unturned entry point passed through TransformPoint, not the
				// turned one used for the distance test.
				routine.entryPoint = TransformPoint(entryPoints[index]);
				// Null when no routeParam has type IN.
				routine.param = GetRouteParam(routine.actionType);
				
				if (!m_CharaList.Contains(chara))
				{
					m_CharaList.Add(chara);
				}

				return CreateParam(CharacterState.Decoparts_StatueLook, routine);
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
			// Runs every frame while unfixed, so no claim survives placement editing.
			Clear();

			return;
		}
	}
}
