/*
 * Lets up to m_MaxEnteringCount characters enter a decoration, tracking taken slots as bits in
 * used and occupants in m_EnteringCount. IsUsable clones the serialized per-slot RoutineParam
 * template, fills in rotated points, and converts its route points with TransformPoint. It then
 * claims the slot and wraps the result for changeState; Finish with the useFlag releases it. A
 * static list kept by Awake and OnDestroy feeds GetRandomDecoHouse. The animation helpers play
 * clips only when IsAnimating and the lock count allow it.
 */
using UnityEngine;
using System;
using System.Linq;


public class AutamnMushroomPlayground : DecopartsManager
{
	[Serializable]
	public class RoutineParam : ICloneable
	{
		public ActionRoute[] route;

		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public Vector3 thresholdReversePoint;

		public float thresholdPointReachTime;
		public float stayPointReachTime;

		public float stayAnimTime;
		public int minStayCount;
		public int maxStayCount;
		public int index;
		public int useFlag;

		private static ActionRoute[] RoutesClone(ActionRoute[] routes)
		{
			ActionRoute[] clone = new ActionRoute[routes.Length];
			for (int i = 0; i < clone.Length; ++i)
			{
				clone[i] = (ActionRoute)routes[i].Clone();
			}
			return clone;
		}

		/// <summary>
		/// MemberwiseClone copies the vector and number fields, and RoutesClone replaces the shared
		/// route array with cloned ActionRoute objects. This lets _NormalizeRoutes rewrite points
		/// without touching the template in m_param.
		/// </summary>
		public object Clone()
		{
			RoutineParam clone = (RoutineParam)base.MemberwiseClone();
			clone.route = RoutesClone(this.route);
			return clone;
		}
	}

	[Serializable]
	public class ActionRoute : ICloneable
	{
		public Vector3 point;
		public float minTime;
		public float maxTime;
		public bool front;
		public bool action;

		public object Clone()
		{
			return base.MemberwiseClone();
		}
	}

	[SerializeField]
	protected Vector3[] m_EntryPoint;
	[SerializeField]
	protected Vector3[] m_ThresholdPoint;
	[SerializeField]
	protected Vector3[] m_ThresholdReversePoint;
	[SerializeField]
	protected Vector3[] m_MiddlePoint;
	[SerializeField]
	protected Vector3[] m_StayPoint;
    [SerializeField]
	public float[] m_ThresholdPointReachTime;
    [SerializeField]
	public float[] m_StayPointReachTime;

	[SerializeField]
	private bool simultaneousUse = false;
	private int m_EnteringCount = 0;
	[SerializeField]
	public float m_StayAnimTime = 0.8f;
	[SerializeField]
	public int m_MinStayCount = 3;
	[SerializeField]
	public int m_MaxStayCount = 5;
	[SerializeField]
	public float m_ExitRoomInterval = 1.0f;

	[SerializeField]
	public CharacterState changeState = CharacterState.Decoparts_AutamnMushroomPlayground;

	private int m_LockRequestCount = 0;
	private int m_OpenDoorRequestCount = 0;
	private float m_LastExitTime = 0.0f;

	private int used = 0;
    
	[SerializeField]
	private RoutineParam[] m_param;
	[SerializeField]
	private bool enableBaseRoute;
	[SerializeField]
	private bool enableActionRoute;

	private static System.Collections.Generic.List<AutamnMushroomPlayground> decoHouses = new System.Collections.Generic.List<AutamnMushroomPlayground>();

	[SerializeField]
	protected int m_MaxEnteringCount = 1;

	[SerializeField]
	public float jumpHeight = 2.0f;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoint);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}
	public override bool IsAllBusy()
	{
		// Counts occupants against m_MaxEnteringCount instead of checking bits; with a maximum of
		// 2, two entries fill it.
		return ( m_EnteringCount >= m_MaxEnteringCount );
	}
	public override bool IsPlayingAnimation()
	{
		return ( simultaneousUse ? IsAllBusy() : IsBusy() );
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
		{
			return (1 << entryPointIndex & used) != 0;
		}
		return used != 0;
	}

	/// <summary>
	/// pIndex is the useFlag bit. The count is clamped at zero, so an extra call leaves it at 0.
	/// </summary>
	public void Finish(int pIndex)
	{
		used &= ~pIndex;
		m_EnteringCount--;
		if (m_EnteringCount < 0)
		{
			m_EnteringCount = 0;
		}
	}


	protected override void Awake()
	{
		base.Awake();
		AutamnMushroomPlayground.decoHouses.Add(this);
	}
	void OnDestroy()
	{
		AutamnMushroomPlayground.decoHouses.Remove(this);
	}
	public static AutamnMushroomPlayground GetRandomDecoHouse()
	{
		if (AutamnMushroomPlayground.decoHouses.Count == 0)
		{
			return null;
		}
		AutamnMushroomPlayground[] houses = AutamnMushroomPlayground.decoHouses.Where(house =>
		{
			if (house == null || house.objManager == null) return false;
			return (house.objManager.IsFixed() && !house.IsAllBusy());
		}).ToArray();
		if (houses.Length == 0)
		{
			return null;
		}
		return houses[UnityEngine.Random.Range(0, houses.Length)];
	}
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}

		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		// Only the first m_MaxEnteringCount slots are scanned, so m_param and every per-slot array
		// need at least that many entries.
		for (int i = 0; i < m_MaxEnteringCount; ++i)
		{
			Vector3 thresholdPoint = RevisionTurn(m_EntryPoint[i]);
			int flag = (1 << i);
			if ((flag & used) != 0)
			{
				continue;
			}

			if ((thresholdPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// A fresh clone is needed because _NormalizeRoutes rewrites route points in place.
			// Working on m_param[i] itself would convert the stored points again on every use.
			RoutineParam param = (RoutineParam)m_param[i].Clone();
			param.entryPoint = RevisionTurn(m_EntryPoint[i]);
			param.thresholdPoint = RevisionTurn(m_ThresholdPoint[i]);
			param.stayPoint = RevisionTurn(m_StayPoint[i]);
			param.middlePoint = RevisionTurn(m_MiddlePoint[i]);
			param.stayAnimTime = m_StayAnimTime;
			param.minStayCount = m_MinStayCount;
			param.maxStayCount = m_MaxStayCount;
			// index holds the occupant count before this entry, not the slot number i: a second
			// occupant gets 1 whichever slot it took.
			param.index = m_EnteringCount;
			param.useFlag = flag;
			param.thresholdReversePoint = RevisionTurn(m_ThresholdReversePoint[i]);
			param.thresholdPointReachTime = m_ThresholdPointReachTime[i];
			param.stayPointReachTime = m_StayPointReachTime[i];

			_NormalizeRoutes(param.route);
			
			used |= flag;
			m_EnteringCount++;
			
			return CreateParam(changeState, param);
		}

		return null;
	}

	private void _NormalizeRoutes( ActionRoute[] routes )
	{
		for ( int i = 0; i < routes.Length; i ++ )
		{
			routes[i].point = TransformPoint( routes[i].point );
		}
	}

	public void RequestLockAnimation(bool isLock)
	{
		if (isLock)
		{
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}

	/// <summary>
	/// Returns true at most once per m_ExitRoomInterval and records the time. With an interval of
	/// 1.0 and a last exit at 5.0, a call at 5.5 fails; one at 6.2 succeeds and moves the mark to
	/// 6.2.
	/// </summary>
	public bool CanExitRoom()
	{
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	public void PlayTapAnimation()
	{
		if (IsAnimating() == false && IsLockingAnimation() == false)
		{
			// Each clip plays only if it exists; when both exist, DecopartsTap2 is started last.
			if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
				GetComponent<Animation>().Play("DecopartsTap");

			if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
				GetComponent<Animation>().Play("DecopartsTap2");
		}
	}

	public virtual void PlayAnimation()
	{
		if (IsAnimating() == false && IsLockingAnimation() == false)
		{
			Animation animation = GetComponent<Animation>();
			// The int Random.Range excludes its upper bound, so with 4 clips the index is 0 to 2,
			// naming DecoHouse0 to DecoHouse2.
			int index = UnityEngine.Random.Range(0, animation.GetClipCount() - 1);
			animation.Play("DecoHouse" + index);
		}
	}

	public virtual void ToggleLightUp()
	{
	}

	public bool IsAnimating()
	{
		// Unity's overloaded null test is true for a destroyed object. That case, like a missing
		// Animation component, counts as animating, so the play methods do nothing.
		if (this == null)
		{
			return true;
		}
		Animation animation = GetComponent<Animation>();
		if (animation == null)
		{
			return true;
		}

		return animation.isPlaying;
	}

	/// <summary>
	/// True while any RequestLockAnimation(true) has not yet been matched by a false.
	/// </summary>
	private bool IsLockingAnimation()
	{
		return (m_LockRequestCount > 0);
	}
}
