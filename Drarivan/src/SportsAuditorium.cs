/*
 * Hands out seats and a shared routine on the auditorium part. IsUsable checks capacity and
 * distance to the single entry point, clones the RoutineParam slot at the current entering count,
 * runs its routes, entry point and seat through TransformPoint, and counts the entrant. Finish and
 * KillPlay undo that bookkeeping. Entrants share the entering count, the used bit mask, the
 * m_currentRoutes list and limitTime, which GetLastRouteAction reads to decide when the group
 * moves on.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 運動場
/// </summary>
public class SportsAuditorium : DecopartsManager
{
	public bool Playing{get;set;}
	[SerializeField]
	private CharacterState currentState = CharacterState.Decoparts_SportsAuditorium;
#region 定数/Param
	public Vector3 m_BaseOffset = new Vector3(0, 0, 0.012f);
	
	public Vector3 m_EntryPoint;
	/// <summary>
	/// IsUsable reads the seat at the current entering count, so this needs an entry for every slot
	/// below m_MaxEnteringCount.
	/// </summary>
	public Vector3[] m_SitPoints; // 席
	public float m_JumpSpeed = 7.2f;
	public float m_WaitTimeOnTop = 0.5f;
	public Vector3 m_JumpOffset;
	public Vector3 m_SitOffset;
	public float m_LimitTime = 10f;
	public float m_PlayTime;
	[SerializeField]
	private bool simultaneousUse;
	[SerializeField]
	private float sitPercent = 90f;
	public float m_AnimationInterval = 2f;
	public int m_AnimationCount;
	public float m_AnimationTime;
	[SerializeField]
	private int minActionCount = 5;
	[SerializeField]
	private int maxActionCount = 10;
	float minActionTime = 10f;
	float maxActionTime = 30f;
	public float m_WaitInterval = 0.2f;// ターン中止時の待機
	
	
	public enum ActionType
	{
		RUN, //走る
		JUMP,// 大ジャンプ
		WAIT,// 動きを止める
	}
	
	[System.Serializable]
	public class Route : System.ICloneable
	{
		public Vector3 point;
		public ActionType actionType;
		public float runningSpeed = 1f;
		public bool action;
		public bool end;
		public bool eventHandleInitialize;

		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}
	
	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		public bool used;
		public int index;
		public int useFlag;
		public Route[] routes;
		public Route[] reverse;
		public Vector3 entryPoint;
		public Vector3 sitPoint;
		public float interval = 0.2f;

		public object Clone()
		{
			RoutineParam result = (RoutineParam)this.MemberwiseClone();
			result.routes = RoutesClone(routes);
			result.reverse = RoutesClone(reverse);
			return result;
		}

		static Route[] RoutesClone(Route[] routes)
		{
			Route[] newRoutes = new Route[routes.Length];
			for(int i = 0; i < newRoutes.Length; ++i)
			{
				newRoutes[i] = (Route)routes[i].Clone();
			}
			return newRoutes;
		}
	}
#endregion

#region public static methods
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}
#endregion

#region public methods
	[SerializeField]
	public RoutineParam[] m_param;
	[SerializeField]
	public List<Route> m_currentRoutes;
	[SerializeField]
	private int m_MaxEnteringCount = 8;
	private int m_EnteringCount;
	private float limitTime;
	public override bool IsBusy()
	{
		return used != 0;
	}
	
	public override bool IsAllBusy()
	{
		return m_EnteringCount >= m_MaxEnteringCount || Playing;
	}
	
	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if(simultaneousUse)
		{
			return (((1 << entryPointIndex) & used) != 0);
		}

		return used != 0;
	}
	
	public void Finish( int useFlag, int pIndex)
	{
		// Each leaver decrements the shared count, clamped at zero. The timer and the shared route
		// list are reset on every call, not only for the last leaver.
		used &= ~useFlag;
		--m_EnteringCount;
		if(m_EnteringCount < 0)
			m_EnteringCount = 0;
		if(m_EnteringCount == 0)
			Playing = false;
		limitTime = 0;
		m_currentRoutes.Clear();
		m_param[pIndex].used = false;
	}
	
	public void KillPlay()
	{
		used = 0;
		m_EnteringCount = 0;
		limitTime = 0;
		Playing = false;
		m_currentRoutes.Clear();
		for(int i = 0; i < m_param.Length; i++)
			m_param[i].used = false;
	}
	
	private int used;
	
	protected override void Awake()
	{
		base.Awake();
		
		m_EnteringCount = 0;
		
		used = 0;
		limitTime = 0;
		Playing = false;
		m_currentRoutes = new List<Route>();
	}
	
	void _NormalizeRoutes(Route[] routes)
	{
		for(int i = 0; i < routes.Length; ++i)
		{
			routes[i].point = TransformPoint(routes[i].point);
		}
	}
	
	public void SetCurrentLastRoute(Route route, int index)
	{
		m_currentRoutes.Add(route);
	}
	
	public bool GetLastRouteAction()
	{
		// Until every slot has reported a route, the shared timer decides. Once the list is full,
		// the first route with action set gives true and a null entry gives false.
		if(m_currentRoutes.Count != m_MaxEnteringCount)
			return _GetLimitTimer();
		else if(m_currentRoutes.Count == m_MaxEnteringCount)
		foreach(var point in m_currentRoutes)
		{
			if(point == null)
				return false;
			if(point.action == true)
				return true;
		}
		return false;
	}
	
	private bool _GetLimitTimer()
	{
		while (limitTime < m_LimitTime)
		{
			// Each call adds deltaTime divided by the route count and returns, so the loop body
			// runs once. With four routes, four calls per frame together advance the timer by one
			// frame's time and reach the 10 s limit in about 10 s.
			limitTime += Time.deltaTime / m_currentRoutes.Count;
			return false;
		}
		return true;
	}
	
	public float GetPlayTime()
	{
		return Random.Range(minActionTime, maxActionTime);
	}
	
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy()) 
			return null;

		Vector3 pos = chara.transform.localPosition - transform.localPosition;
		
		Vector3 basePoint = RevisionTurn(m_EntryPoint);
		
		for(int i = 0; i < m_param.Length; i++)
		{
			int flag = 1 << i;
	
			// The slot handed out is always m_EnteringCount, while i only chooses the bit for
			// useFlag. A character out of reach or a taken slot ends the search at once.
			if((basePoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR || m_param[m_EnteringCount].used)
				return null;
		
			if((flag & used) != 0)
				continue;
			
			m_param[m_EnteringCount].used = true;
			
			// These shared values are re-rolled on every entry, so the latest entrant's roll
			// replaces earlier ones.
			m_PlayTime = Random.Range(minActionTime, maxActionTime);
			m_AnimationCount = Random.Range(minActionCount, maxActionCount);
			RoutineParam rparam = (RoutineParam)m_param[m_EnteringCount].Clone();
			_NormalizeRoutes(rparam.routes);
			_NormalizeRoutes(rparam.reverse);

			rparam.entryPoint = TransformPoint(m_EntryPoint);
			rparam.sitPoint = TransformPoint(m_SitPoints[m_EnteringCount]);
			rparam.index = m_EnteringCount;
			rparam.useFlag = flag;
			m_EnteringCount++;
			
			return CreateParam(currentState, rparam);
		}
		return null;
	}
	
	public bool GetSitDownPercent()
	{
		// Range(0, 100) yields 0 to 99, so a sitPercent of 90 gives true for 90 of the 100 values.
		return Random.Range (0, 100) < sitPercent;
	}
	
	public bool IsAnimating()
	{
		// Unity's overloaded null check is true for a destroyed component. That case and a missing
		// Animation both count as still animating.
		if (this == null)
			return true;

		var anim = GetComponent<Animation>();
		if (anim == null)
			return true;

		return anim.isPlaying;
	}
#endregion
}
