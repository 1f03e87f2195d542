/*
 * Runs a multi-actor obstacle routine. A character near a free entry point claims that point's bit
 * in used and gets a deep copy of the matching RoutineParam, with its entry, end and route points
 * converted through TransformPoint. That same copy is stored in m_HasRoute at the entry index. The
 * state and actor queries scan m_HasRoute, so they see whatever State, Playing and Ctype values
 * are later written into those stored copies. Finish releases one bit and one slot, and OnMove
 * clears them all at once.
 */
using UnityEngine;
using System;

public class AutamnAthleticBig : DecopartsManager
{
	[Serializable]
	public class Route : ICloneable
	{
		public Vector3 point;
		public Vector3 crawlOffset;
		public float slideSpeed = 2.0f;
		public float runningSpeed = 1.0f;
		public ActionType actionType;
		public float jumpHeight;
		public bool slidePoint;
		public bool standBy;
		public bool end;
		public bool interruption;
		public object Clone () { return MemberwiseClone (); }
	}
		
	public enum ActionType
	{
		RUN,
		JUMP,
		SLIDE,
		TUMBLE,
		ROPE,
		CRAWL,
		ACTION,
	}
		
	public enum ActorType
	{
		CRAWL_VISITOR,
		ROPE_VISITOR_LEFT,
		ROPE_VISITOR_RIGHT,
		NONE,
	}
		
	public enum State
	{
		START,
		WAIT,
		ROPE,
		SLIDE,
		END,
	}
		
	public UnityEngine.Vector3[] m_EntryPoints;
	public UnityEngine.Vector3[] m_EndPoints;
	public Vector3 m_BaseOffset = new Vector3(0f, 0f, 0.012f);
	public ActorType[] m_ActorTypes;
			
	public Vector3 m_SitdownOffset;
	public Vector3 m_TumbleOffset;
	public Vector3 m_JumpOffset;
	public Vector3 m_SlideEndOffset;

	public float sitdownTime;
	public float tumbleTime;

	[SerializeField] private RoutineParam[] m_param;
	[SerializeField] private bool simultaneousUse;
	/// <summary>
	/// Rebuilt in Awake and OnMove with one slot per m_param entry; a null slot means no character
	/// holds that route.
	/// </summary>
	[SerializeField] private RoutineParam[] m_HasRoute;

	public float jumpSpeed = 7.2f;
	public float slideSpeed = 2f;
	public float endParsent = 30f;

	public float waitTimeOnTop = 0.5f;
	public float reverseParsent = 100f;

	public float tumblePercent = 50f;

	public float minPlayTime = 10f;
	public float maxPlayTime = 20f;

	public float waitTime = 10f;

	[SerializeField]private CharacterState m_CurrentState = CharacterState.Decoparts_AutamnAthleticBig;

	/// <summary>
	/// Bit i marks entry point i as claimed; without simultaneousUse, any set bit blocks further
	/// entry.
	/// </summary>
	private int used;

	[Serializable]
	public class RoutineParam : ICloneable
	{
		public Route[] routes;
		public Route[] slide;
		public Vector3 entryPoint;
		public Vector3 endPoint;

		public int useFlag;
		public int index;
		public float timer;
		public bool Playing;
		public State State;
		public ActorType Ctype;

		static Route[] RoutesClone(Route[] routes)
		{
			Route[] ret = new Route[routes.Length];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = (Route)routes[i].Clone();
			}

			return ret;
		}

		/// <summary>
		/// Both route arrays are copied Route by Route, so normalizing points in IsUsable leaves
		/// the serialized m_param untouched.
		/// </summary>
		public object Clone()
		{
			RoutineParam clone = (RoutineParam)MemberwiseClone();
			clone.routes = RoutesClone(routes);
			clone.slide = RoutesClone(slide);
			return clone;
		}
	}

	public override Vector3[] GetEntryPoints() { return RevisionTurn(m_EntryPoints); }
	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy() { return !simultaneousUse && used != 0 || simultaneousUse && used == (1 << m_EntryPoints.Length) - 1; }
	public override bool IsPlayingAnimation() { return !simultaneousUse ? IsBusy() : IsAllBusy(); }
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
		{
			return ((1 << entryPointIndex & used) != 0);
		}
		else
		{
			return used != 0;
		}
	}

	/// <summary>
	/// True when at least one held route is in State.SLIDE; null slots are skipped.
	/// </summary>
	public bool CanStateSlide()
	{
		int CanSlideCount = 0;
		for (int i = 0; i < m_HasRoute.Length; ++i)
		{
			if (m_HasRoute [i] != null)
			{
				if (m_HasRoute [i].State == State.SLIDE)
				{
					++CanSlideCount;
				}
			}
		}
		return CanSlideCount > 0;
	}

	public bool CanStateWait()
	{
		int CanWiteCount = 0;
		for (int i = 0; i < m_HasRoute.Length; ++i)
		{
			if (m_HasRoute [i] != null)
			{
				if (m_HasRoute [i].State == State.WAIT)
				{
					++CanWiteCount;
				}
			}
		}
		return CanWiteCount != 0;
	}

	/// <summary>
	/// Counts only routes with Playing set and Ctype ROPE_VISITOR_LEFT, and returns true only for
	/// two or more of them; the right-rope and crawl checks follow the same rule.
	/// </summary>
	public bool HasStateRopeLeft()
	{
		int RopeLeft = 0;
		for (int i = 0; i < m_HasRoute.Length; ++i)
		{
			if (m_HasRoute [i] != null)
			{
				if (m_HasRoute [i].Playing == true)
				{
					if (m_HasRoute [i].Ctype == ActorType.ROPE_VISITOR_LEFT)
					{
						++RopeLeft;
					}
				}
			}
		}
		return RopeLeft > 1;
	}

	public bool HasStateRopeRight()
	{
		int RopeRight = 0;
		for (int i = 0; i < m_HasRoute.Length; ++i)
		{
			if (m_HasRoute [i] != null)
			{
				if (m_HasRoute [i].Playing == true)
				{
					if (m_HasRoute [i].Ctype == ActorType.ROPE_VISITOR_RIGHT)
					{
						++RopeRight;
					}
				}
			}
		}
		return RopeRight > 1;
	}

	public bool HasStateCrawl()
	{
		int RunCount = 0;
		for (int i = 0; i < m_HasRoute.Length; ++i)
		{
			if (m_HasRoute [i] != null)
			{
				if (m_HasRoute [i].Playing == true)
				{
					if (m_HasRoute [i].Ctype == ActorType.CRAWL_VISITOR)
					{
						++RunCount;
					}
				}
			}
		}
		return RunCount > 1;
	}

	/// <summary>
	/// Counts every held route in State.WAIT, giving 0 when all slots are null.
	/// </summary>
	public int GetWaitCharacterCount()
	{
		int WaitCount = 0;
		for (int i = 0; i < m_HasRoute.Length; ++i)
		{
			if (m_HasRoute[i] != null)
			{
				if (m_HasRoute[i].State == State.WAIT)
				{
					++WaitCount;
				}
			}
		}
		return WaitCount;
	}

	public bool CanTumble()
	{
		// Integer Range excludes the upper bound, giving 0 to 99, so a tumblePercent of 50
		// succeeds for the 50 values 0 to 49, which is half the time.
		int ran = UnityEngine.Random.Range (0, 100);
		return ran < tumblePercent;
	}

	protected override  void Awake()
	{
		base.Awake();
		// Replaces any serialized m_HasRoute so that the slots always match m_param in length.
		m_HasRoute = new RoutineParam[m_param.Length];
		used = 0;
	}
		
	public void Finish(int pUseFlag, int pIndex)
	{
		used &= ~pUseFlag;
		// The bits in pUseFlag are always released, but only slot pIndex is cleared; an index
		// outside the array clears no slot.
		for (int i = 0; i < m_HasRoute.Length; ++i)
		{
			if (i == pIndex)
			{
				m_HasRoute [i] = null;
			}
		}
	}
		
	/// <summary>
	/// Drops every claimed route and bit at once, without a Finish call per character.
	/// </summary>
	public void OnMove()
	{
		m_HasRoute = new RoutineParam[m_param.Length];
		used = 0;
	}
		
	private void _NormalizeRoutes(Route[] routes)
	{
		for (int i = 0; i < routes.Length; i++)
		{
			routes[i].point = TransformPoint(routes[i].point);
		}
	}

	protected override  DecopartsManager.Param IsUsable(Character chara)
	{
		if (!simultaneousUse && used != 0) { return null; }

		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);

			int flag =  1 << i;
			if ((flag & used) != 0) { continue; }
			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) { continue; }
			used |= flag;

			// m_param, m_EndPoints and m_ActorTypes are all read at entry index i, so each needs
			// at least as many elements as m_EntryPoints.
			var p = ((RoutineParam)m_param[i].Clone());
			p.State = State.START;
			p.useFlag = flag;
			p.index = i;
			// GetEntryPoints and the distance check use RevisionTurn, but the stored entry and end
			// points go through TransformPoint, as the routes do.
			p.entryPoint = TransformPoint(m_EntryPoints[i]);
			p.endPoint = TransformPoint(m_EndPoints[i]);
			p.Ctype = m_ActorTypes[i];

			_NormalizeRoutes(p.routes);
			_NormalizeRoutes(p.slide);

			// The stored reference is the same object passed to CreateParam, so changes made to
			// that object show up in the state queries.
			m_HasRoute[i] = p;

			return CreateParam(m_CurrentState, p);
		}

		return null;
	}
}
