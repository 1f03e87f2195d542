/*
 * Runs a house decoration that characters enter through one door and occupy up to
 * m_MaxEnteringCount stay slots. IsUsable reserves the lowest free slot bit in used, raises the
 * entering count and packs the inspector tuning into a routine parameter; Finish releases the
 * slot. A static registry of live houses lets GetRandomDecoHouse pick one whose objManager reports
 * IsFixed and that is not full. Door visuals and animation locking are counted through
 * OpenDoor/CloseDoor and RequestLockAnimation, so several characters can share them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

// ドアをあける動作も込み
public class EasterEggHouse : DecopartsManager
{
	// ふみふみ／ドア開けてうろうろ
	// めちゃくちゃ雑なのでインスペクタで数値をいろいろ調整してください
	public class RoutineParam
	{
		public Vector3 entryPoint;          // 入り口
		public Vector3 thresholdPoint;      // ドア前でいったん止まる(1.0sec)
		public Vector3 stayPoint;			// いる位置
		public float thresholdPointReachTime;
		public float stayPointReachTime;    // いる位置に到着するまでの時間
		public float stayAnimTime;          // いる位置で存在するアニメ時間
		public float jumpSpeed;              // ジャンプでいる位置にいく場合は↑の計算が用意でなくなるので
		public float jumpHeight;
		public int useFlag;				// スロットが埋まるないようにチェックする用

		public int minStayCount;	// 恋人が最低とどまる回数
		public int maxStayCount;	// 恋人が最大とどまる回数
	}

	[SerializeField]
	private Vector3 m_EntryPoint;               // 入り口
	[SerializeField]
	private Vector3 m_ThresholdPoint;           // ドアの前
	[SerializeField]
	private Vector3 m_LandingPoint;			// 着地場所
	[SerializeField]
	private Vector3 m_JumpPoint;				// ジャンプ開始場所
	[SerializeField]
	private Vector3[] m_StayPoints;             // いる位置
	[SerializeField]
	private Vector3[] m_Stairs;					// 階段アニメ
	[SerializeField]
	private GameObject m_CloseDoorObject;		// 閉じたドアのオブジェクト
	[SerializeField]
	private GameObject m_OpenDoorObject;		// 空いたドアのオブジェクト
	[SerializeField]
	private float m_ThresholdPointReachTime = 0.8f;
	[SerializeField]
	private float m_StayPointReachTime = 0.8f;
	[SerializeField]
	private float m_StayAnimTime = 0.8f;
	[SerializeField]
	private float m_JumpSpeed = 0.8f;
	[SerializeField]
	private float m_JumpHeight = 0.8f;

	[SerializeField]
	private int m_MaxEnteringCount = 2;
	[SerializeField]
	private int m_MinStayCount = 3;			// 恋人が最低とどまる回数
	[SerializeField]
	private int m_MaxStayCount = 4;			// 恋人が最大とどまる回数
	[SerializeField]
	private float m_ExitRoomInterval = 1.0f;	// 再入場制限
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_EasterEggHouse;
	private int m_OpenDoorRequestCount = 0;	// ドアをけいようしている数
	private int m_EnteringCount = 0;
	private int m_LockRequestCount = 0;	// 排他制御要求

	private float m_LastExitTime;


	/// <summary>
	/// Every house adds itself in Awake and removes itself in OnDestroy.
	/// </summary>
	static private List<EasterEggHouse> decoHouses = new List<EasterEggHouse>();

	public override Vector3[] GetEntryPoints ()
	{
		return RevisionTurn( new Vector3[]{m_EntryPoint} );
	}
	
	public override bool IsBusy ()
	{
		return m_EnteringCount > 0;
	}
	
	public override bool IsAllBusy ()
	{
		return m_EnteringCount >= m_MaxEnteringCount;
	}
	
	public override bool IsBusyByEntryPoint (int i)
	{
		// The index is ignored because all slots share the single entry point.
		return IsAllBusy();
	}
	
	public override bool IsPlayingAnimation ()
	{
		return IsAllBusy();
	}
	
	public void Finish( int useFlag )
	{
		// Must pair with one successful IsUsable; the count and the slot bit are released
		// together.
		m_EnteringCount --;
		used &= ~useFlag;
	}

	// キャラクターがここを使用したとき true でエントリする
	protected override DecopartsManager.Param IsUsable ( Character chara )
	{
		if( this.IsAllBusy() )
		{
			// 定員オーバー
			return null;
		}

		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		Vector3 entryPoint = RevisionTurn( m_EntryPoint );

		// Slot i pairs bit 1 << i with m_StayPoints[i], so m_StayPoints needs at least
		// m_MaxEnteringCount items.
		for( int i = 0; i < m_MaxEnteringCount; i++ )
		{
			int value = 1 << i;
			if( ( value & used ) != 0 )
			{
				continue;
			}
			else
			{
				// このnyankoは入場できない
				if( (entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
				{
					return null;
				}
				
				used |= value;
				
				m_EnteringCount ++;
				
				
				RoutineParam param = new RoutineParam();
				param.entryPoint  					= entryPoint;
				param.thresholdPoint 				= RevisionTurn( m_ThresholdPoint );
				param.stayPoint  					= RevisionTurn( m_StayPoints[i] );
				param.thresholdPointReachTime = m_ThresholdPointReachTime;
				param.stayPointReachTime   	= m_StayPointReachTime;
				param.stayAnimTime		  			= m_StayAnimTime;
				param.jumpSpeed		 					= m_JumpSpeed;
				param.jumpHeight						= m_JumpHeight;
				param.useFlag 								= value;
				param.minStayCount						= m_MinStayCount;
				param.maxStayCount						= m_MaxStayCount;
				
				return CreateParam( changeState, param );
			}
		}
		return null;
	}
	
	protected override void Awake()
	{
		base.Awake();

		// 初期化
		used = 0;
		
		m_EnteringCount = 0;
		decoHouses.Add(this);
	}
	
	/// <summary>
	/// Bit mask of reserved stay slots; with a maximum of 2, value 3 means both are taken.
	/// </summary>
	private int	used = 0;			// 予約に使用しているインデックス


	public Vector3[] getStairsPos()
	{
		Vector3[]	tmpPos = new Vector3[m_Stairs.Length];
		for( int i = 0; i < tmpPos.Length; ++i )
		{
			tmpPos[i] = TransformPoint( m_Stairs[i] );
		}
		return tmpPos;
	}

	public Vector3	getLandingPosition()
	{
		return TransformPoint( m_LandingPoint );
	}

	public Vector3	getJumpPosition()
	{
		return TransformPoint( m_JumpPoint );
	}
	
	void OnDestroy()
	{
		decoHouses.Remove(this);
	}
	
	
	public static EasterEggHouse GetRandomDecoHouse()
	{
		if(decoHouses.Count == 0) return null;
		// Destroyed houses compare equal to null in Unity and are dropped before objManager is
		// touched.
		EasterEggHouse[] ableHouses = decoHouses.Where(house => !(house == null || house.objManager == null) && (house.objManager.IsFixed() && !house.IsAllBusy())).ToArray();	// 使用可能で、かつ、配置終わってる家で絞り込み
		if(ableHouses.Length <= 0) return null;
		return ableHouses[UnityEngine.Random.Range(0, ableHouses.Length)];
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
		m_OpenDoorObject.SetActive( true );
		// Each OpenDoor needs a matching CloseDoor; the door only shows closed again when the
		// count falls back to zero, so two opens and one close leave it open.
		m_OpenDoorRequestCount ++;
	}
	
	public void CloseDoor()
	{
		m_OpenDoorRequestCount--;
		if( m_OpenDoorRequestCount == 0 )
		{
			m_CloseDoorObject.SetActive( true );
			m_OpenDoorObject.SetActive( false );
		}
	}
	
	public void ResetDoor()
	{
		// Forces the closed look and drops all outstanding open requests at once.
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive( true );
		m_OpenDoorObject.SetActive( false );
	}
	
	public bool CanExitRoom()
	{
		// Succeeds at most once per m_ExitRoomInterval seconds, and a success restarts the
		// interval; with 1.0, calls at times 5.0 and 5.5 give true then false.
		if( Time.time - m_LastExitTime > m_ExitRoomInterval )
		{
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}
	
	public void PlayTapAnimation()
	{
		if( !IsAnimating()
		  && !IsLockingAnimation() )
		{
			if( GetComponent<Animation>().GetClip( "DecopartsTap" ) != null )
			{
				GetComponent<Animation>().Play( "DecopartsTap" );
			}
			if( GetComponent<Animation>().GetClip( "DecopartsTap2" ) != null )
			{
				GetComponent<Animation>().Play( "DecopartsTap2" );
			}
		}
	}
	
	public void PlayAnimation()
	{
		if( !IsAnimating()
		  && !IsLockingAnimation() )
		{
			// The int Random.Range excludes its upper bound, so ids run from 0 to clip count minus
			// 2; with three clips only DecoTreeHouse0 and DecoTreeHouse1 can play.
			int animID = UnityEngine.Random.Range( 0, GetComponent<Animation>().GetClipCount()-1 );
			GetComponent<Animation>().Play( "DecoTreeHouse" + animID );
		}
	}
	
	public bool IsAnimating()
	{
		// A destroyed object or a missing Animation counts as animating, which keeps both Play
		// methods from starting a clip.
		if( this == null )
		{
			return true;
		}
		Animation anim = this.GetComponent<Animation>();
		if( anim == null )
		{
			return true;
		}
		return anim.isPlaying;
	}
	
	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
