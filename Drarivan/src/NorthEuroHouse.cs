/*
 * A house decoration that lets up to m_MaxEnteringCount characters inside at once through a single
 * entry point. IsUsable admits a nearby character, raises the entering count and passes the
 * changeState state a RoutineParam with turned points and timings; Finish lowers the count. Door
 * and window visuals follow counters: OpenDoor and CloseDoor nest, and each CloseDoor sets the
 * window light from the busy state. A static list of live houses lets GetRandomDecoHouse pick a
 * fixed house that is not full. Tap and idle animations play only when nothing is playing and no
 * lock requests are outstanding.
 */
using System.Linq;

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 北欧用のお家デコパーツです
/// </summary>
public class NorthEuroHouse : DecopartsManager
{
	/// <summary>
	/// Points are turned local positions; the times and stay counts are copied from the serialized
	/// fields at admission.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public float thresholdPointReachTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public int minStayCount;
		public int maxStayCount;
	}

	//消費判定制御用
	[SerializeField]
	protected Vector3 m_EntryPoint;
	[SerializeField]
	protected Vector3 m_ThresholdPoint;
	[SerializeField]
	protected Vector3 m_StayPoint;

	[SerializeField]
	protected GameObject m_CloseDoorObject;
	[SerializeField]
	protected GameObject m_OpenDoorObject;
	[SerializeField]
	protected GameObject m_LightUpWindow;
	[SerializeField]
	protected GameObject m_LightDownWindow;

	[SerializeField]
	protected float m_ThresholdPointReachTime = 0.8f;
	[SerializeField]
	protected float m_StayPointReachTime = 0.8f;
	[SerializeField]
	protected float m_StayAnimTime = 0.8f;
	/// <summary>
	/// Capacity; when 0 or less, IsUsable admits nobody.
	/// </summary>
	[SerializeField]
	protected int m_MaxEnteringCount = 2;
	[SerializeField]
	protected int m_MinStayCount = 3;
	[SerializeField]
	protected int m_MaxStayCount = 5;
	[SerializeField]
	protected float m_ExitRoomInterval = 1.0f;
	[SerializeField]
	protected CharacterState changeState = CharacterState.Decoparts_DecoHouse;

	/// <summary>
	/// Raised in IsUsable and lowered in Finish, so each admission needs exactly one Finish or the
	/// house stays busy.
	/// </summary>
	protected int m_EnteringCount;

	/// <summary>
	/// Number of OpenDoor calls not yet matched by CloseDoor.
	/// </summary>
	private int m_OpenDoorRequestCount;
	private int m_LockRequestCount;

	/// <summary>
	/// Starts at 0 and holds the Time.time of the last exit that CanExitRoom allowed.
	/// </summary>
	private float m_LastExitTime;

	/// <summary>
	/// 出入口のポイントを取得
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}


	/// <summary>
	/// 使用中かどうか
	/// </summary>
	/// <returns></returns>
	public override bool IsBusy()
	{
		return this.m_EnteringCount > 0;
	}

	/// <summary>
	/// 全ての出入り口が埋まっているかどうか
	/// </summary>
	/// <returns></returns>
	public override bool IsAllBusy()
	{
		return this.m_EnteringCount >= this.m_MaxEnteringCount;
	}

	/// <summary>
	/// The index is ignored because there is a single entry, which counts as busy only when the
	/// house is full.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i)
	{
		return this.IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return this.IsAllBusy();
	}

	/// <summary>
	/// 後片付けの処理を記述する
	/// </summary>
	public void Finish()
	{
		m_EnteringCount--;
	}

	protected override void Awake()
	{
		base.Awake();

		m_EnteringCount = 0;

		// Registration in the shared list; OnDestroy removes it again.
		decoHouses.Add(this);
	}

	void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	/// <summary>
	/// Shared by every instance and used as the pool for GetRandomDecoHouse.
	/// </summary>
	private static List<NorthEuroHouse> decoHouses = new List<NorthEuroHouse>();
	public static NorthEuroHouse GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0) { return null; }

		// Skips destroyed entries (Unity null), houses whose objManager is missing or not fixed,
		// and full houses; the int Random.Range excludes its upper bound, so any free index can
		// come out.
		var freeDecoHouses = decoHouses
			.Where(house => house != null && house.objManager != null && house.objManager.IsFixed() && !house.IsAllBusy())
			.ToArray();

		if (freeDecoHouses.Length > 0)
		{
			return freeDecoHouses[UnityEngine.Random.Range(0, freeDecoHouses.Length)];
		}

		return null;
	}

	/// <summary>
	/// 使用可能かどうかを判定
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	protected override Param IsUsable( Character chara )
	{
		// 全ての出入り口が埋まっているかどうか
		if( this.IsAllBusy() )
			return ( null );

		// 擬似的に現在の距離を計算
		Vector3 distance = chara.transform.localPosition - this.transform.localPosition;

		// 入り口取得
		Vector3 entryPoint = RevisionTurn( this.m_EntryPoint );

		// 入場できるかどうか
		if( 0 < this.m_MaxEnteringCount )
		{
			// Unlike the bitmask decorations, this checks the full 3D squared distance against the
			// base class limit.
			if( ( entryPoint - distance ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
				return ( null );

			// The count is raised before returning, so a character arriving in the same frame can
			// see the house as full.
			m_EnteringCount ++;

			// 遷移パラメータ作成
			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint = entryPoint;
			routineParam.thresholdPoint = RevisionTurn( this.m_ThresholdPoint );
			routineParam.stayPoint = RevisionTurn( this.m_StayPoint );
			routineParam.thresholdPointReachTime = m_ThresholdPointReachTime;
			routineParam.stayPointReachTime = m_StayPointReachTime;
			routineParam.stayAnimTime = m_StayAnimTime;
			routineParam.minStayCount = m_MinStayCount;
			routineParam.maxStayCount = m_MaxStayCount;

			return ( CreateParam( this.changeState, routineParam ) );
		}

		return ( null );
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
		// For example, after two OpenDoor calls and one CloseDoor the count is 1 and the door
		// stays open; the light is refreshed on every call regardless.
		m_OpenDoorRequestCount--;
		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}

		ToggleLightUp();
	}

	public void ResetDoor()
	{
		// Forces the counter to zero, so earlier unmatched OpenDoor calls no longer hold the door
		// open.
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);
		if( m_LightDownWindow != null && m_LightUpWindow != null ) {
			m_LightUpWindow.SetActive( false );
			m_LightDownWindow.SetActive( true );
		}
	}

	public bool CanExitRoom()
	{
		// Rate limit: with an interval of 1.0 and a last exit at 10.0, a call at 10.5 returns
		// false and a call at 11.2 returns true and records 11.2.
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
		// Play stops other clips on the same layer by default, so when both tap clips exist, the
		// second one is the one left playing.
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
	public virtual void PlayAnimation()
	{
		if (!IsAnimating() && !IsLockingAnimation())
		{
			// The int Random.Range excludes its upper bound: with 4 clips the index is 0, 1 or 2,
			// playing "DecoTreeHouse0" to "DecoTreeHouse2".
			int index = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
			GetComponent<Animation>().Play("DecoTreeHouse" + index);
		}
	}


	/// <summary>
	/// 窓の明かりの切り替え
	/// </summary>
	public virtual void ToggleLightUp()
	{
		if( m_LightDownWindow != null && m_LightUpWindow != null ) {
			// The lit window shows while anyone is inside and the dark one shows when the house is
			// empty.
			this.m_LightUpWindow.SetActive( IsBusy() );
			this.m_LightDownWindow.SetActive( !IsBusy() );
		}
	}

	/// <summary>
	/// アニメーション状態
	/// </summary>
	/// <returns></returns>
	public bool IsAnimating()
	{
		// A destroyed component compares equal to null in Unity; reporting it as animating keeps
		// the play methods from touching it.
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
