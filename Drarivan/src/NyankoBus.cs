/*
 * A bus decoration that seats up to m_MaxEnteringCount characters, with admission handled by a
 * QueueSystem component on the same object. Free seat numbers are kept in a stack filled in Awake.
 * Assign pops a seat, marks its bit in used and fills a RoutineParam from that seat's point
 * arrays; it sets Play when the last seat is taken. ExitDeco pushes a seat back, and Finish clears
 * the seat bit; once every seat is back, it ends Play and reopens admission. Door, light,
 * animation-lock and exit-interval helpers use counters and timestamps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ねこバス
/// </summary>
public class NyankoBus : DecopartsManager
{
	/// <summary>
	/// 遷移時ステートに渡すためのパラメータ
	/// </summary>
	public class RoutineParam
	{
		/// <summary>
		/// Points are turned local positions for one seat; useFlag is the seat bit for Finish, and
		/// entryNo is the seat number for ExitDeco.
		/// </summary>
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 jumpPoint;
		public Vector3 actionPoint;
		public int useFlag = 0;

		/// <summary>
		/// Only seat 0 is a standing place.
		/// </summary>
		public bool standing = false;

		public float stayAnimTime = 0;

		public float actionTime = 0;

		public float actionStartTiming = 0;

		public int minStayCount = 0;
		public int maxStayCount = 0;

		public int entryNo = 0;
	}

	//消費判定制御用

	[SerializeField]
	private bool simultaneousUse = false;

	[SerializeField]
	private float m_StartActionTiming = 0.5f;

	[SerializeField]
	private float m_StayAnimTime = 0.8f;

	[SerializeField]
	private float m_ExitRoomInterval = 1.0f;

	[SerializeField]
	private float m_ActionTime = 0.1f;



	/// <summary>
	/// Each array is indexed by seat number, so each needs at least m_MaxEnteringCount entries.
	/// </summary>
	[SerializeField]
	public Vector3[] entryPoints;
	[SerializeField]
	public Vector3[] middlePoints;
	[SerializeField]
	public Vector3[] jumpPoints;
	[SerializeField]
	public Vector3[] actionPoints;

	[SerializeField]
	private GameObject m_CloseDoorObject;
	[SerializeField]
	private GameObject m_OpenDoorObject;
	[SerializeField]
	private GameObject m_LightObject;

	[SerializeField]
	private int m_MinStayCount = 3;
	[SerializeField]
	private int m_MaxStayCount = 3;
	[SerializeField]
	private int m_MaxEnteringCount = 3;
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_NyankoBus;

	private int m_OpenDoorRequestCount;
	private int m_LockRequestCount;


	private float m_LastExitTime;

	/// <summary>
	/// Fetched in Awake; entry points, per-entry busy checks and IsUsable are all forwarded to it,
	/// so the component has to be present.
	/// </summary>
	private QueueSystem queue;

	/// <summary>
	/// Bit n set means seat n has been assigned and not yet finished.
	/// </summary>
	private int used;

	private bool acceptable = true;

	[SerializeField]
	private TapSound m_actionSound;

	// 空いている座席はここに突っ込まれます
	private Stack<int> m_entryStack = new Stack<int>();

	/// <summary>
	/// 出入り口の位置取得
	/// </summary>
	/// <returns>The entry point.</returns>
	public override Vector3[] GetEntryPoints()
	{
		return this.queue.GetEntryPoints();
	}

	// 特定の出入り口が使えるかどうか
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return this.queue.IsBusyByEntryPoint( entryPointIndex );
	}

	public override bool UsedQueueSystem()
	{
		return true;
	}

	protected override Param IsUsable( Character chara )
	{
		return queue.IsUsable( chara );
	}

	public override bool AcceptableFromQueue()
	{
		return acceptable && !_Full();
	}

	/// <summary>
	/// 使用中かどうかを判定
	/// </summary>
	/// <returns></returns>
	public override bool IsBusy()
	{
		// Busy as soon as one seat is out of the stack: with capacity 3 and 2 seats left, this
		// returns true.
		return m_entryStack.Count < m_MaxEnteringCount;
	}

	/// <summary>
	/// 全ての出入り口が埋まっているかどうかを判定
	/// </summary>
	/// <returns>The all busy.</returns>
	public override bool IsAllBusy()
	{
		// Full when no free seat is left in the stack.
		return m_entryStack.Count <= 0;
	}

	public override bool IsPlayingAnimation()
	{
		return this.IsAllBusy();
	}

	/// <summary>
	/// 後片付けの処理を記述する
	/// </summary>
	public void Finish( int useFlag )
	{
		// Play and acceptable are reset only once the stack is back to full capacity, so ExitDeco
		// needs to have run for every seat before this Finish.
		used &= ~useFlag;

		if( m_entryStack.Count >= m_MaxEnteringCount ) {
			Play = false;
			acceptable = true;
		}

	}

	public bool _Full()
	{
		return used > m_MaxEnteringCount;
	}


	
	/// <summary>
	/// Set by Assign when the last seat is taken, and cleared by Finish once every seat is free
	/// again.
	/// </summary>
	public bool Play{ get; private set; }

	public void PlayRandomSE()
	{
		if (m_actionSound != null)
		{
			m_actionSound.PlayForceRandomSE();
		}
	}

	protected override void Awake()
	{
		base.Awake();


		queue = GetComponent<QueueSystem>();

		used = 0;
		acceptable = true;


		// Pushing from the highest number down leaves 0 on top: with capacity 3, seats 2, 1, 0 are
		// pushed and pops give 0, 1, 2.
		for( int i = m_MaxEnteringCount - 1 ; i >= 0 ; i-- ) {
			m_entryStack.Push( i );
		}

	}


	/// <summary>
	/// 座席の割り当て
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	public RoutineParam Assign( Character chara )
	{
		// Returns null when every seat is taken.
		if( m_entryStack.Count <= 0 ) {
			return ( null );
		}

		// 仮に渡されたパラメータ
		RoutineParam routineParam = new RoutineParam();

		// 空いてる出入り口から一つ取り出す
		int entryNo = m_entryStack.Pop();

		// 割り当て
		int useFlag = ( 1 << entryNo );
		// For example, entryNo 2 gives useFlag 0b100.
		used |= useFlag;

		if( entryNo == 0 ) {
			routineParam.standing = true;
		} else {
			routineParam.standing = false;
		}

		// 選んだ出入り口を適応させる
		routineParam.entryPoint = RevisionTurn( entryPoints[ entryNo ] );
		routineParam.middlePoint = RevisionTurn( middlePoints[ entryNo ] );
		routineParam.jumpPoint = RevisionTurn( jumpPoints[ entryNo ] );
		routineParam.actionPoint = RevisionTurn( actionPoints[ entryNo ] );
		routineParam.stayAnimTime = m_StayAnimTime;
		routineParam.actionTime = m_ActionTime;
		routineParam.actionStartTiming = m_StartActionTiming;		
		routineParam.minStayCount = m_MinStayCount;
		routineParam.maxStayCount = m_MaxStayCount;

		routineParam.useFlag = useFlag;
		routineParam.entryNo = entryNo;

		// 上限いっぱいの場合はパレードを開始する
		if( m_entryStack.Count <= 0 ) {
			// Checked after the pop, so Play starts at the moment the last free seat is handed
			// out.
			Play = true;
		}

		return ( routineParam );
	}
	/// <summary>
	/// Calls are meant to come in true/false pairs; animations stay locked while the count is above
	/// zero.
	/// </summary>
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

	public void OpenDoor()
	{
		m_CloseDoorObject.SetActive(false);
		m_OpenDoorObject.SetActive(true);
		m_OpenDoorRequestCount++;
	}

	public void CloseDoor()
	{
		// The door closes only when every OpenDoor has been matched, and the light is refreshed on
		// each call.
		m_OpenDoorRequestCount--;
		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}

		ToggleLightUp();
	}

	private void ToggleLightUp()
	{
		if( m_LightObject != null ) {
			// The light is on while at least one seat is taken.
			m_LightObject.SetActive( IsBusy() );
		}
	}

	public void ExitDeco( int no )
	{
		// Each Assign is expected to be matched by one ExitDeco with its entryNo, so the seat can
		// be handed out again.
		m_entryStack.Push( no );
	}

	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);
		ToggleLightUp();
	}

	public void ResetParam()
	{
		// Refills the stack in the same order as Awake; used and Play are left as they are.
		m_entryStack.Clear();
		for( int i = m_MaxEnteringCount - 1 ; i >= 0 ; i-- ) {
			m_entryStack.Push( i );
		}
	}

	public bool CanExitRoom()
	{
		// Rate limit: returns true at most once per m_ExitRoomInterval seconds and records that
		// time.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// タップアニメーションの再生
	/// </summary>
	public void PlayTapAnimation()
	{
		if (!IsAnimating() && !IsLockingAnimation())
		{
			if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
			{
				GetComponent<Animation>().Play("DecopartsTap");
			}
			if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
			{
				GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	/// <summary>
	/// アニメーションの再生
	/// </summary>
	public void PlayAnimation()
	{
		if (!IsAnimating() && !IsLockingAnimation())
		{
			// The int Random.Range excludes its upper bound, so with N clips the names run from
			// "DecoHouse0" to "DecoHouse" + (N-2).
			int index = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
			GetComponent<Animation>().Play("DecoHouse" + index);
		}
	}

	/// <summary>
	/// アニメーション状態
	/// </summary>
	/// <returns></returns>
	public bool IsAnimating()
	{
		// A destroyed component compares equal to null in Unity; reporting it as animating stops
		// playback calls.
		if (this == null) return true;
		Animation anim = GetComponent<Animation>();
		if (anim == null) return true;
		return anim.isPlaying;
	}

	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}

}
