/*
 * Lets a character reserve a free entry point within 1 unit of it, measured in x and y only, and
 * returns a routine for the Decoparts_HotSpring16MassageChair state that always uses the IN route.
 * Reservations are bits in m_Used, set in IsUsable and cleared in Finish. Clear wipes them and the
 * character list on Awake, on position or turn change, when the last user finishes, and every
 * frame while the object is not fixed.
 */
using UnityEngine;
using System.Collections.Generic;

public class HotSpring16MassageChair : DecopartsManager
{
	
	public enum ActionType
	{
		IN,
		
		NUM,
	}
	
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
	
	public Vector3[] entryPoints;
	
	public RouteParam[] routeParam;

	int m_Used;
	int m_PrevUsed;
	float m_WaitTime;
	float m_WaitTimeMax;
		
	List<Character> m_CharaList = new List<Character>();
		
	void Clear()
	{		
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		m_CharaList.Clear();
	}
	
	public RouteParam GetRouteParam(ActionType type)
	{
		// Returns the first route whose type matches, or null if none is configured.
		for(int i = 0; i < routeParam.Length; ++i)
		{
			if(routeParam[i].type == type)
			{
				return routeParam[i];
			}
		}
		return null;
	}

	public bool IsActive(int index)
	{
		if((m_Used & (1 << index)) != 0)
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
		// Only this character's bit is cleared; the other reservations stay.
		m_Used &= ~useFlag;
		
		if(m_CharaList.Contains(chara) == true)
		{
			m_CharaList.Remove(chara);
		}

		if(m_Used == 0)
		{
			Clear();
		}
	}
	
	override protected Param IsUsable( Character chara )
	{
		Vector3 pos = chara.transform.localPosition - transform.localPosition;

		for(int i = 0; i < entryPoints.Length; ++i)
		{
			int index = i;
			Vector3 entryPoint = RevisionTurn(entryPoints[index]);
			int useFlag = (1 << index);
			
			if((useFlag & m_Used) != 0)
			{
				continue;
			}

			// Squared x-y distance with a limit of 1, meaning within 1 unit: an offset of (0.6,
			// 0.8) gives exactly 1 and is accepted.
			float dist = Vector2.SqrMagnitude(new Vector2((entryPoint - pos).x,(entryPoint - pos).y));

			//近くのEntryPointがないので飛ばす
			if(dist > 1.0f)
			{
				continue;
			}
						
			// The entry is reserved before returning, so other characters skip it until Finish
			// clears the bit.
			m_Used |= useFlag;
			
			RoutineParam routine = new RoutineParam();

			routine.actionType = ActionType.IN;
			
			routine.index = index;
			routine.useFlag = useFlag;
			routine.entryPoint = TransformPoint(entryPoints[index]);
			
			routine.param = GetRouteParam(routine.actionType);
			if(m_CharaList.Contains(chara) == false)
			{
				m_CharaList.Add(chara);
			}
			return CreateParam(CharacterState.Decoparts_HotSpring16MassageChair, routine);
		}

		return null;
	}	

	public override void TapAction()
	{
		base.TapAction ();
	}

	override protected void Update()
	{
		base.Update ();

		//配置完了していないと動作をストップさせる
		if(!objManager.IsFixed())
		{
			Clear();
			return;
		}
	}
}
