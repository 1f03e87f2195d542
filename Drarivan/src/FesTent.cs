/*
 * Runs a tent that characters walk into and stay in for a while. Entries are tracked by the used
 * bitmask and by m_EnteringCount, which is capped at m_MaxEnteringCount. IsUsable reserves a
 * nearby free entry and returns its path through CreateParam, and Finish undoes both. A static
 * list of live tents lets GetRandomDecoHouse pick a placed tent with room. The door and animation
 * locks are reference counts, and CanExitRoom spaces out exits by m_ExitRoomInterval.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FesTent : DecopartsManager
{
	public new class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public Vector3 middlePoint;
		public float thresholdPointReachTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public int minStayCount;
		public int maxStayCount;
		public int index;
		public int useFlag;
	}

	//---------------------------------------------------------
	// inspector set parameters

	[SerializeField] public float m_StayAnimTime = 0.8f;
	[SerializeField] public int m_MinStayCount = 3;
	[SerializeField] public int m_MaxStayCount = 5;

	/// <summary>
	/// Also bounds the loop in IsUsable, so every per-entry array needs at least this many
	/// elements.
	/// </summary>
	[SerializeField] protected int m_MaxEnteringCount = 3;

	[SerializeField] public float m_ExitRoomInterval = 1f;
	[SerializeField] public CharacterState changeState = CharacterState.Decoparts_FesTent;

	[SerializeField] protected Vector3[] m_EntryPoint = default;
	[SerializeField] protected Vector3[] m_ThresholdPoint = default;
	[SerializeField] protected Vector3[] m_MiddlePoint = default;
	[SerializeField] protected Vector3[] m_StayPoint = default;

	[SerializeField] protected GameObject m_CloseDoorObject = default;
	[SerializeField] protected GameObject[] m_OpenDoorObject = default;

	[SerializeField] public float[] m_ThresholdPointReachTime = default;
	[SerializeField] public float[] m_StayPointReachTime = default;

	[SerializeField] private bool simultaneousUse;
	//---------------------------------------------------------

	static List<FesTent> decoHouses = new List<FesTent>();

	//---------------------------------------------------------
	// local parameter

	private int	m_EnteringCount;
	private int m_LockRequestCount;
	private int m_OpenDoorRequestCount;
	private float m_LastExitTime;
	private int used;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoint );
	}

	public override bool IsBusy()
	{
		return ( used != 0 );
	}

	public override bool IsAllBusy()
	{
		// Busy by head count rather than by bits, so IsAllBusy can stay false while single bits
		// are set.
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return simultaneousUse ? ((1 << entryPointIndex & used) != 0) : (used != 0);
	}

	//---------------------------------------------------------

	public void Finish( int pIndex )
	{
		// Takes the useFlag bits from the routine param. The counter is clamped at 0, so a Finish
		// after ResetDoor cannot leave it negative.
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

		// Kept in a static list shared by all tents. OnDestroy removes the entry, and Unity's null
		// check in GetRandomDecoHouse skips destroyed objects.
		decoHouses.Add( this );
	}

	void OnDestroy()
	{
		decoHouses.Remove( this );
	}

	//---------------------------------------------------------

	public static FesTent GetRandomDecoHouse()
	{
		if ( decoHouses.Count == 0 )
		{
			return	null;
		}

		// A tent qualifies only if it and its objManager exist, it is fixed, and it is not full.
		FesTent[] free_decohouses = decoHouses.Where( house => { if ( house == null || house.objManager == null )	{	return false;}
																 if ( !house.objManager.IsFixed() )				{	return	false;	}	return !house.IsAllBusy(); } ).ToArray();
		if ( free_decohouses.Length <= 0 )
		{
			return	null;
		}

		return	free_decohouses[ Random.Range( 0, free_decohouses.Length ) ];
	}

	//---------------------------------------------------------

	protected override Param IsUsable( Character chara )
	{
		// Returns null early at the head-count cap, before any distance work.
		if ( IsAllBusy() )		return	null;

		Vector3 local_posiiton = chara.transform.localPosition - transform.localPosition;

		for (var i = 0; i < m_MaxEnteringCount; i++)
		{
			Vector3 entry_point = RevisionTurn(m_EntryPoint[i]);

			// 他が使用中か
			int use_flag = 1 << i;
			if ((use_flag & used) != 0) continue;

			// 入り口に一定以上離れているか
			if ((entry_point - local_posiiton).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;
		
			// ここまできたら、条件を満たしているのでテント内に誘導
			RoutineParam routine_param = new RoutineParam();
			// The path is taken from the matched entry i, whose use bit stays set until Finish.
			routine_param.entryPoint = RevisionTurn( m_EntryPoint[ i ] );
			routine_param.thresholdPoint = RevisionTurn( m_ThresholdPoint[ i ] );
			routine_param.stayPoint = RevisionTurn( m_StayPoint[ i ] );
			routine_param.middlePoint = RevisionTurn(m_MiddlePoint[i]);

			routine_param.stayAnimTime = m_StayAnimTime;
			routine_param.minStayCount = m_MinStayCount;
			routine_param.maxStayCount = m_MaxStayCount;
			routine_param.index = i;
			routine_param.useFlag = use_flag;
			used |= use_flag;

			routine_param.thresholdPointReachTime = m_ThresholdPointReachTime[i];
			routine_param.stayPointReachTime = m_StayPointReachTime[i];

			// Increments together with the bit, so each successful IsUsable needs exactly one
			// Finish.
			m_EnteringCount++;

			return	CreateParam( changeState, routine_param );
		}

		return	null;
	}

	//---------------------------------------------------------

	public void RequestLockAnimation( bool isLock )
	{
		if ( isLock )
		{
			// The count has no floor, so extra false calls leave it negative and need more true
			// calls before a lock takes effect.
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}

	public void OpenDoor()
	{
		// Every open shows the open objects; only the counter decides when they hide again.
		m_CloseDoorObject.SetActive( false );
		
		_TentDoorEvent(true);
		m_OpenDoorRequestCount ++;
	}
	
	public void CloseDoor()
	{
		m_OpenDoorRequestCount--;
		// The door closes only when the last opener closes: two OpenDoor calls and one CloseDoor
		// leave it open.
		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObject.SetActive(true);
			
			_TentDoorEvent(false);
		}
	}

	public void ResetDoor()
	{
		// Zeroes both counters and shows the closed door, but leaves used bits set.
		m_EnteringCount = 0;
		m_CloseDoorObject.SetActive(true);
		m_OpenDoorRequestCount = 0;

		_TentDoorEvent(false);
	}
	
	private void _TentDoorEvent(bool visible)
	{
		for (var i = 0; i < m_OpenDoorObject.Length; i++)
		{
			m_OpenDoorObject[i].SetActive(visible);
		}
	}

	public bool CanExitRoom()
	{
		// Calling this consumes the slot. With an interval of 1 and the last exit at 10.0, a call
		// at 10.5 returns false, and a call at 11.2 returns true and records 11.2.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}
	
	public void PlayTapAnimation()
	{
		if ( IsAnimating() == false && IsLockingAnimation() == false )
		{
			if ( GetComponent<Animation>().GetClip( "DecopartsTap" ) != null )
			{
				GetComponent<Animation>().Play( "DecopartsTap" );
			}
			// With Unity's default play mode, the second Play stops clips on the same layer, so
			// DecopartsTap2 wins when both exist.
			if ( GetComponent<Animation>().GetClip( "DecopartsTap2" ) != null )
			{
				GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	public virtual void PlayAnimation()
	{		
		if ( IsAnimating() == false && IsLockingAnimation() == false )
		{
			// The int Random.Range excludes its maximum, so with 4 clips index runs 0 to 2, giving
			// DecoHouse0 to DecoHouse2.
			int index = UnityEngine.Random.Range( 0, GetComponent<Animation>().GetClipCount() - 1 );
			GetComponent<Animation>().Play( "DecoHouse" + index );
		}
	}

	public virtual void ToggleLightUp()
	{ }

	public bool IsAnimating()
	{
		// Unity's overloaded equality makes a destroyed object compare equal to null, and it is
		// then reported as animating so callers skip playing.
		if ( this == null )
		{
			return	true;
		}

		Animation	animation = GetComponent<Animation>();
		if ( animation == null )
		{
			return	true;
		}

		return	animation.isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return	m_LockRequestCount > 0;
	}
}
