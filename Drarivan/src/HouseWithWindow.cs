/*
 * A placed decoration house that hands out a fixed set of action slots (watching through the
 * window, going inside, or riding on it) to nearby characters, and shows the door, light, window
 * and smoke state that goes with them. Each slot is one bit of m_UseMask, and its bit position is
 * also its index into m_EntryPoints. IsUsable claims the first free slot in range and builds a
 * RoutineParam from a copy of the matching template; Finish clears the slot's bit again. The door,
 * light and smoke each use counters, so the visuals turn off only when the last user is done. A
 * static list of live instances lets GetRandomDecoHouse pick one at random.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HouseWithWindow : DecopartsManager
{
	/*! イベント状態. */
	public enum ActionType
	{
		RIDE,		/*!< 何かに乗る. */
		WINDOW,		/*!< 窓. */
		ENTERING	/*!< 入る. */
	}


	//! ウィンドウイベントパラメータクラス.
	[System.Serializable]
	public class EnteringAndWindow : System.ICloneable
	{
		// Vector3を渡すとリファレンスでわたってくるのでクローンを使います

		public Vector3	thresholdPoint;		//!< 入るポイント
		public Vector3	stayPoint;			//!< いるポイント
		public Vector3	windowFromPoint;	//!< 窓外
		public Vector3	windowThresholdPoint;//!< 入った時のライティングが正しくできている場所
		public Vector3	windowToPoint;		//!< 窓内
		public int 		minViewSec = 10;	//!< 見れる最短時間
		public int 		maxViewSec = 30;	//!< 見れる最長時間

		/// <summary>
		/// MemberwiseClone copies the Vector3 and int fields by value, so IsUsable can pass the
		/// copy through TransformPoint without changing the serialized template.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	//! 入るイベントパラメータクラス.
	[System.Serializable]
	public class Entering : System.ICloneable
	{
		// Vector3を渡すとリファレンスでわたってくるのでクローンを使います
		public Vector3	thresholdPoint;	//!< 入るポイント
		public Vector3	stayPoint;		//!< いるポイント
		public int 		minStaySec = 3;	//!< いる最短感覚
		public int 		maxStaySec = 5;	//!< いる最長感覚

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	//! 何かに乗るイベントパラメータクラス.
	[System.Serializable]
	public class Riding : System.ICloneable
	{
		// Vector3を渡すとリファレンスでわたってくるのでクローンを使います
		public Vector3[]	landingPoints;	//!< 乗るポイント
		/// <summary>
		/// The shallow copy shares the landingPoints array with the template until IsUsable assigns
		/// the result of TransformPoint to the copy's field.
		/// </summary>
		public Vector3		sleepPoint;		//!< 寝るポイント
		public int 			minSleepSec = 10;	//!< 寝る最低時間
		public int 			maxSleepSec = 30;	//!< 寝れる最長時間

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	//! 行動実行パラメータクラス.
	public class RoutineParam
	{
		/// <summary>
		/// This is not assigned in IsUsable. The caller's slot is identified by useMask, which has
		/// exactly one bit set, 1 &lt;&lt; slot index.
		/// </summary>
		public int			index;				//!< [in] 行動パラメータを渡すインデックス
		public int			useMask;			//!< [out] 使用中マスク
		public Vector3		entryPoint;			//!<  行動開始ポイント
		public ActionType	actionType;			//!< 行動タイプ

		public EnteringAndWindow	enteringAndWindowParams;	//!< ウィンドウイベントパラメータ
		public Entering				enteringParams;		//!< 入るイベントパラメータ
		public Riding				ridingParams;		//!< 何かに乗るイベントパラメータ
	}

	[SerializeField]
	// ウィンドウイベントの数
	private static int MAX_ENTERING_AND_WINDOW_COUNT = 1;

	[SerializeField]
	// 入るイベントの数
	private static int MAX_ENTERING_COUNT = 3;

	[SerializeField]
	// 何かに乗るイベントの数
	private static int MAX_RIDING_COUNT = 1;

	/// <summary>
	/// Static initializers run in declaration order, so this is 1 + 3 + 1 = 5 slots. Slot 0 is
	/// WINDOW, slots 1 to 3 are ENTERING, and slot 4 is RIDE.
	/// </summary>
	private static int MAX_ACTION_COUNT = MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;		//!< 合計行動数

	[SerializeField, Tooltip("人がこのハウスに再度入れるようになるまでの待機時間")]
	private float m_ExitRoomInterval = 1.0f;//!< 帰ってきてすぐに入られないように待機時間を挟む.

	// init設定項目
	[SerializeField]
	private List<Vector3> m_EntryPoints;					//!< アクションを開始するポイント
	[SerializeField]
	private EnteringAndWindow m_EnteringAndWindowParam;
	[SerializeField]
	private Entering m_EnteringParam;
	[SerializeField]
	private Riding m_RidingParam;
	[SerializeField]
	private List<GameObject> m_CloseDoorObjects;			//!< 閉じた状態のオブジェクト
	[SerializeField]
	private List<GameObject> m_OpenDoorObjects;				//!< 開いた状態のオブジェクト
	[SerializeField]
	private List<GameObject> m_LightOnObjects;				//!< ライトがオンの時オンになるオブジェクト
	[SerializeField]
	private List<GameObject> m_LightOffObjects;				//!< ライトがオンの時オフになるオブジェクト
	[SerializeField]
	private List<ParticleEmitter> m_SmokeParticles;			//!< 煙
	[SerializeField]
	private List<GameObject> m_CloseWindowObjects;			//!< 窓が閉まっているオブジェクト
	[SerializeField]
	private List<GameObject> m_OpenWindowObjects;			//!< 窓が開いているオブジェクト

	/// <summary>
	/// This is a reference count, so the door stays open while any OpenDoor call is still unmatched
	/// by CloseDoor.
	/// </summary>
	private int			m_OpenDoorRequestCount;		//!< 扉を開けているよリクエストカウント
	/// <summary>
	/// This counts claimed slots not yet finished. SetLight(false) and SetSmog(false) act only when
	/// it is zero.
	/// </summary>
	private int			m_EnteringCount;			//!< エンターしてるリクエストカウント
	private int			m_LockRequestCount;			//!< アニメーションロックリクエストカウント
	private float		m_LastExitTime;				//!< 帰ってきたタイム
	/// <summary>
	/// Bit i set means entry point i is occupied.
	/// </summary>
	private int			m_UseMask;					//!< 使用中マスク

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	public override bool IsBusy()
	{
		return m_UseMask != 0;
	}

	public override bool IsAllBusy()
	{
		// With 5 entry points this is (1 << 5) - 1 = 31 (binary 11111). The house counts as fully
		// busy only when every entry point's bit is set.
		int maskALL = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & maskALL) == maskALL; 
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (m_UseMask & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/**
	 * @brief	終了通知
	 * @param	useMask [in] 使用中マスク
	 */
	public void Finish(int useMask)
	{
		// The count must drop before the SetLight and SetSmog calls. Otherwise the last finishing
		// character would still be counted, and the light and smoke would stay on.
		m_UseMask &= ~useMask;
		m_EnteringCount--;
		SetLight(false);
		SetSmog(false);
	}

	protected override void Awake()
	{
		base.Awake();

		m_UseMask = 0;
		m_EnteringCount = 0;

		// Instances register themselves here and unregister in OnDestroy, so the static list
		// tracks live houses.
		decoHouses.Add(this);
	}

	private void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	private static List<HouseWithWindow> decoHouses = new List<HouseWithWindow>();

	/**
	 * @brief	クエスト発生対象デコハウスをとってくる
	 */
	public static HouseWithWindow GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0)
		{
			return null;
		}

		HouseWithWindow[] result = decoHouses
			.Where(house =>
				{
					// This skips destroyed entries, houses whose objManager is not fixed, and
					// houses with every slot taken.
					return house != null && house.objManager != null && house.objManager.IsFixed() && !house.IsAllBusy();
				})
			.ToArray();
		if (result.Length > 0)
		{
			// The integer Random.Range excludes its upper bound, so each candidate is equally
			// likely.
			return result[Random.Range(0, result.Length)];
		}
		return null;
	}

	/**
	 * @brief	利用できるか
	 * @param	chara	キャラクター
	 */
	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}

		// The character's offset is measured in the parent's local space, matching the
		// RevisionTurn-adjusted entry points it is compared against.
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		// The loop indexes m_EntryPoints up to MAX_ACTION_COUNT, so that list needs at least that
		// many entries. The first free slot within range wins, and only one slot is claimed per
		// call.
		for (int index = 0; index < MAX_ACTION_COUNT; index++)
		{
			if (IsBusyByEntryPoint(index))
			{
				continue;
			}

			// 距離が遠すぎる場合は無視
			Vector3 revisedEntryPoint = RevisionTurn(m_EntryPoints[index]);
			// Squared lengths are compared against the squared limit, which avoids a square root.
			if ((revisedEntryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			RoutineParam routine		= new RoutineParam();
			routine.useMask				= 1 << index;
			routine.entryPoint			= TransformPoint(m_EntryPoints[index]);

			// ウィンドウ
			if (index < MAX_ENTERING_AND_WINDOW_COUNT)
			{
				// Every point in the cloned parameters is passed through TransformPoint, so the
				// routine gets them in the converted frame while the template keeps its authored
				// values.
				routine.actionType					= ActionType.WINDOW;
				routine.enteringAndWindowParams		= (EnteringAndWindow)m_EnteringAndWindowParam.Clone();
				routine.enteringAndWindowParams.thresholdPoint	= TransformPoint(routine.enteringAndWindowParams.thresholdPoint);
				routine.enteringAndWindowParams.stayPoint		= TransformPoint(routine.enteringAndWindowParams.stayPoint);
				routine.enteringAndWindowParams.windowFromPoint	= TransformPoint(routine.enteringAndWindowParams.windowFromPoint);
				routine.enteringAndWindowParams.windowThresholdPoint	= TransformPoint(routine.enteringAndWindowParams.windowThresholdPoint);
				routine.enteringAndWindowParams.windowToPoint	= TransformPoint(routine.enteringAndWindowParams.windowToPoint);
			}
			// 入る
			else if (index < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT)
			{
				routine.actionType					= ActionType.ENTERING;
				routine.enteringParams				= (Entering)m_EnteringParam.Clone();
				routine.enteringParams.thresholdPoint			= TransformPoint(routine.enteringParams.thresholdPoint);
				routine.enteringParams.stayPoint				= TransformPoint(routine.enteringParams.stayPoint);
			}
			// 乗る
			else if (index < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT)
			{
				routine.actionType					= ActionType.RIDE;
				routine.ridingParams				= (Riding)m_RidingParam.Clone();
				routine.ridingParams.landingPoints				= TransformPoint(routine.ridingParams.landingPoints);
				routine.ridingParams.sleepPoint					= TransformPoint(routine.ridingParams.sleepPoint);
			}

			// The slot is marked taken before the parameters are returned, so another character
			// cannot claim it until Finish is called with this useMask.
			m_UseMask |= routine.useMask;
			m_EnteringCount++;

			return CreateParam(CharacterState.Decoparts_HouseWithWindow, routine);
		}
		return null;
	}

	/**
	 * @brief	アニメーション出来るか
	 */
	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}
	
	/**
	 * @brief	アニメーションをロックするか
	 * @param	isLock true でロック.
	 */
	public void RequestLockAnimation(bool isLock)
	{
		// Locks nest. The animation stays locked until each lock request has been matched by an
		// unlock.
		if (isLock)	{ m_LockRequestCount++; }
		else		{ m_LockRequestCount--; }
	}

	/** ドアを開ける. */
	public void OpenDoor()
	{
		// 閉じたオブジェクト非表示
		m_CloseDoorObjects.ForEach(o => o.SetActive(false));

		// 開いたオブジェクト表示
		m_OpenDoorObjects.ForEach(o => o.SetActive(true));

		// Example: two characters call OpenDoor; the first CloseDoor brings the count to 1 and the
		// door stays open, and the second brings it to 0 and closes it.
		m_OpenDoorRequestCount++;
	}

	/** ドアを閉じる. */
	public void CloseDoor()
	{
		m_OpenDoorRequestCount--;

		// リクエストなかったら
		if (m_OpenDoorRequestCount == 0)
		{
			// 閉じたオブジェクト表示
			m_CloseDoorObjects.ForEach(o => o.SetActive(true));

			// 開いたオブジェクト非表示
			m_OpenDoorObjects.ForEach(o => o.SetActive(false));
		}
	}

	/** ドアを強制的に閉じる. */
	public void ResetDoor()
	{
		// This drops every pending open request. Later CloseDoor calls then take the count below
		// zero, where the check for zero no longer matches.
		m_OpenDoorRequestCount = 0;

		// 閉じたオブジェクト表示
		m_CloseDoorObjects.ForEach(o => o.SetActive(true));

		// 開いたオブジェクト非表示
		m_OpenDoorObjects.ForEach(o => o.SetActive(false));

		// ライト強制オフ（サーバのイベントでライトをオンにしたまま、ポイントでバトルすると終了時爆発する.
		SetLightForce(false);
		// The forced versions ignore m_EnteringCount and switch the light and smoke off even while
		// slots are still claimed.
		SetSmogForce(false);
	}

	/** 窓を開ける. */
	public void OpenWindow()
	{
		// 閉じた窓非表示
		m_CloseWindowObjects.ForEach(o => o.SetActive(false));

		// 開いた窓表示
		m_OpenWindowObjects.ForEach(o => o.SetActive(true));
	}

	/** 窓を閉じる. */
	public void CloseWindow()
	{
		// 閉じた窓表示
		m_CloseWindowObjects.ForEach(o => o.SetActive(true));

		// 開いた窓非表示
		m_OpenWindowObjects.ForEach(o => o.SetActive(false));
	}

	/** ライト.
		@param	isEnable	オンするか */
	public void SetLight(bool isEnable)
	{
		// Turning on always applies. Turning off is skipped while m_EnteringCount is above zero,
		// so one character leaving does not darken the house for another still inside.
		if (isEnable)
		{
			// ライトがオンのオブジェクトを表示
			m_LightOnObjects.ForEach(o => o.SetActive(true));
			// ライトがオフのオブジェクトを非表示
			m_LightOffObjects.ForEach(o => o.SetActive(false));
		}
		else if ( !isEnable && m_EnteringCount == 0 )
		{
			// ライトがオンのオブジェクトを非表示
			m_LightOnObjects.ForEach(o => o.SetActive(false));
			// ライトがオフのオブジェクトを表示
			m_LightOffObjects.ForEach(o => o.SetActive(true));
		}
	}
	/** ライトコントロール.
		@param	isEnable	オンするか */
	private void SetLightForce(bool isEnable)
	{
		// This applies the state directly, with no check of m_EnteringCount.
		m_LightOnObjects.ForEach(o => o.SetActive(isEnable));
		m_LightOffObjects.ForEach(o => o.SetActive(!isEnable));
	}

	/** 煙.
		@param	isEnable	オンするか */
	public void SetSmog(bool isEnable)
	{
		// This follows the same rule as SetLight: emission always starts, and stops only once
		// nobody is counted as entering.
		m_SmokeParticles.ForEach(smoke =>
		{
			if (isEnable)
			{
				smoke.emit = true;
			}
			else if (!isEnable && m_EnteringCount == 0)
			{
				smoke.emit = false;
			}
		});
	}
	/** 煙.
		@param	isEnable	オンするか */
	private void SetSmogForce(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke => smoke.emit = isEnable);
	}

	/** ハウスから帰ってきて規定時間経過済みか.  */
	public bool CanExitRoom()
	{
		// A successful check also stamps the time, so it consumes the interval. Example: with a
		// 1.0 interval and the last stamp at 10.0, a call at 10.5 returns false, while a call at
		// 11.2 returns true and stamps 11.2.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}

		return false;
	}

	/**
	 *　タップアニメーション開始
	 */
	public void PlayTapAnimation()
	{
		if (!(IsAnimating() || IsLockingAnimation()))
		{
			// Unity's Animation.Play stops other clips on the same layer by default, so if both
			// tap clips exist the second one takes over.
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

	/**
	 * @brief	アニメーション再生
	 */
	public void PlayAnimation()
	{
		if (!(IsAnimating() || IsLockingAnimation()))
		{
			// The integer upper bound is exclusive. With 3 clips the index is 0 or 1, giving
			// "DecoHouse0" or "DecoHouse1".
			int index = Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
			GetComponent<Animation>().Play("DecoHouse" + index);
		}
	}

	/**
	 * @brief	アニメーション中か
	 */
	public bool IsAnimating()
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null. Reporting
		// "animating" then makes the Play methods skip it, and a missing Animation component is
		// handled the same way.
		if (this == null)
		{
			return true;
		}

		var anim = GetComponent<Animation>();

		if (anim == null)
		{
			return true;
		}

		return anim.isPlaying;
	}

	/**
	 * @brief	アニメーションを固定しているか
	 * @return	true : ロック中
	 */
	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
