/*
 * Lets several characters use one house-shaped decoration at once, up to a capacity, and drives
 * its door and idle animations. Each instance joins a shared static list in Awake and leaves it in
 * OnDestroy, and GetRandomDecoHouse picks among the fixed, not-full ones. IsUsable admits a nearby
 * character, raising an occupancy count that only Finish lowers, and passes the turned route
 * points and timings on through CreateParam. The door and the animation lock are request counters
 * that callers must raise and lower in pairs, while exit pacing is kept by a timestamp.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AppleHouse : DecopartsManager
{
	[SerializeField]
	private	Vector3	m_EntryPoint;			//	入口

	[SerializeField]
	private	Vector3	m_ThresholdPoint;		//	敷居

	[SerializeField]
	private	Vector3	m_StayPoint;			//	滞在場所

	[SerializeField]
	private	float	m_ThresholdPointReachTime	= 0.8f;	//	敷居到達時間

	[SerializeField]
	private	float	m_StayPointReachTime		= 0.8f;		//	部屋到達時間

	[SerializeField]
	private	float	m_StayAnimTime				= 0.8f;		//	滞在アニメーション時間

	[SerializeField]
	private	int		m_MaxEnteringCount	= 2;	//	最大滞在人数

	[SerializeField]
	private	int		m_MinStayCount	= 3;		//	最小滞在回数

	[SerializeField]
	private	int		m_MaxStayCount	= 5;		//	最大滞在回数

	[SerializeField]
	private	float	m_ExitRoomInterval	= 1f;	//	退室間隔

	[SerializeField]
	private	GameObject				m_CloseDoorObject;
	[SerializeField]
	private	GameObject				m_OpenDoorObject;
	/// <summary>
	/// Number of outstanding OpenDoor calls; the closed door is shown again only when CloseDoor
	/// brings this back to zero, so with two characters inside, the first one to leave keeps it
	/// open.
	/// </summary>
	private	int						m_OpenDoorRequestCount	= 0;

	/// <summary>
	/// Characters admitted by IsUsable and not yet released by Finish; IsAllBusy compares it with
	/// m_MaxEnteringCount.
	/// </summary>
	private	int		m_EnteringCount;
	private	int		m_LockRequestCount;
	private	float	m_LastExitTime;

	[SerializeField]
	private	CharacterState	changeState = CharacterState.Decoparts_AppleHouse;

	/// <summary>
	/// 使用情報
	/// </summary>
	public class RoutineParam
	{
		public	Vector3		entryPoint;			//	進入場所
		public	Vector3		thresholdPoint;		//	敷居
		public	Vector3		stayPoint;			//	滞在場所

		public	float		thresholdPointReachTime;
		public	float		stayPointReachTime;
		public  float		stayAnimTime;

		public	int			minStayCount;
		public	int			maxStayCount;
	}

	//	管理対象
	private	static	List<AppleHouse>	decoHouses = new List<AppleHouse>();

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( new Vector3[] { m_EntryPoint } );
	}

	//	ビジー判定
	public override bool IsBusy()
	{
		return ( m_EnteringCount > 0 );
	}

	//	ビジー判定
	public override bool IsAllBusy()
	{
		return ( m_EnteringCount >= m_MaxEnteringCount );
	}

	/// <summary>
	/// The house has a single entry point, so the index is ignored and the answer is the
	/// whole-house full check.
	/// </summary>
	public override bool IsBusyByEntryPoint( int i )
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish()
	{
		m_EnteringCount --;	
	}

	//	初期化処理
	protected override void Awake()
	{
		base.Awake();
		m_EnteringCount = 0;
		decoHouses.Add( this );
	}

	private void OnDestroy()
	{
		decoHouses.Remove( this );
	}

	public static AppleHouse GetRandomDecoHouse()
	{
		if( decoHouses.Count == 0 ) { return null; }

		// A house qualifies only when it still exists, has an objManager reporting fixed, and has
		// room; Unity makes destroyed objects compare equal to null here.
		var	usableHouses = decoHouses.Where( house =>
		{
			if( house == null || house.objManager == null ) { return false; }
			if( house.objManager.IsFixed() )
			{
				return house.IsAllBusy() == false;
			}
			return false;
		} ).ToArray();

		if( usableHouses.Length > 0 )
		{
			return usableHouses[ Random.Range( 0, usableHouses.Length ) ];
		}
		return null;
	}

	//	使用可否判定
	protected override Param IsUsable( Character chara )
	{
		//	満室
		if( IsAllBusy() ) { return null; }
		
		//	入口までの距離
		Vector3	distance	= chara.transform.localPosition - this.transform.localPosition;

		// The character offset and the turned entry point are both in the parent's local space, so
		// their difference is how far the character is from the entrance.
		Vector3	entry	= RevisionTurn( m_EntryPoint );
		if( 0 < m_MaxEnteringCount )
		{
			//	遠すぎる
			if( ( entry - distance ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				return null;
			}

			// The house counts the character as soon as it is admitted; each admitted character
			// must later call Finish, or the house stays counted as occupied.
			m_EnteringCount ++;

			//	使用情報の作成
			RoutineParam	p = new RoutineParam();
			p.entryPoint	= entry;
			p.thresholdPoint	= RevisionTurn( m_ThresholdPoint );
			p.stayPoint			= RevisionTurn( m_StayPoint );
			p.thresholdPointReachTime	= m_ThresholdPointReachTime;
			p.stayPointReachTime		= m_StayPointReachTime;
			p.stayAnimTime				= m_StayAnimTime;
			p.minStayCount				= m_MinStayCount;
			p.maxStayCount				= m_MaxStayCount;

			return	CreateParam( changeState, p );
		}
		return	null;
	}

	public void RequestLockAnimation( bool isLock )
	{
		if( isLock )
		{
			m_LockRequestCount ++;
		}
		else
		{
			m_LockRequestCount --;
		}
	}
	
	
	public void OpenDoor()
	{
		m_CloseDoorObject.SetActive( false );
		m_OpenDoorObject .SetActive( true );
		m_OpenDoorRequestCount ++;
	}
	
	public void CloseDoor()
	{
		m_OpenDoorRequestCount --;
		if( m_OpenDoorRequestCount == 0 )
		{
			m_CloseDoorObject.SetActive( true );
			m_OpenDoorObject .SetActive( false );
		}
	}
	
	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive( true );
		m_OpenDoorObject .SetActive( false );
	}

	/// <summary>
	/// Rate-limits exits across all occupants, and a true result records the time. With the default
	/// 1 second interval, calls at 5.0 and 5.4 seconds return true then false, and a call at 6.1
	/// returns true again.
	/// </summary>
	public bool CanExitRoom()
	{
		if( Time.time - m_LastExitTime > m_ExitRoomInterval )
		{
			m_LastExitTime	= Time.time;
			return(	true );
		}
		return( false );
	}

	
	//	タップ時のアニメーション
	public void PlayTapAnimation()
	{
		if( IsAnimating() || IsLockingAnimation() ) { return; }

		//	tapアニメーションを再生
		//	プレイヤータップ時専用アニメーション
		if( GetComponent<Animation>().GetClip( "DecopartsTap" ) != null )
		{
			GetComponent<Animation>().Play("DecopartsTap"  );
		}
		
		
		if( GetComponent<Animation>().GetClip( "DecopartsTap2" ) != null )
		{
			GetComponent<Animation>().Play("DecopartsTap2"  );
		}
		
	}

	public void PlayAnimation()
	{
		if( IsAnimating() || IsLockingAnimation() ) { return; }

		// Clips are named DecoHouse0, DecoHouse1 and so on. With 3 clips, clipLength is 2 and the
		// integer Random.Range picks 0 or 1, so DecoHouse2 is never requested.
		var clipLength = GetComponent<Animation>().GetClipCount() - 1;
		var clipNum = Random.Range(0, clipLength);

		GetComponent<Animation>().Play("DecoHouse" + clipNum);
	}

	public bool IsAnimating()
	{
		// Treating a destroyed object or a missing Animation as busy keeps both play methods from
		// touching it.
		if( this == null ) { return true; }
		Animation anim = GetComponent<Animation>();
		if( anim == null ) { return true; }
		if( anim.isPlaying ) { return true;  }
		return false;
	}

	private	bool	IsLockingAnimation()
	{
		return	( m_LockRequestCount > 0 );
	}
}
