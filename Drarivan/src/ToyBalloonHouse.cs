/*
 * Runs a decorative house that characters can use through a fixed set of entry slots, and switches
 * its door, window, light and smoke objects to match. IsUsable picks the first free slot whose
 * entry point is near the character and marks that slot busy in m_UseMask. It then builds a
 * RoutineParam for the slot by cloning the slot's template points, shifting them along z by a
 * per-slot offset and converting them with TransformPoint. Finish frees the slot later, and the
 * light and smoke go off only once no character is still inside. A static list of live houses lets
 * GetRandomDecoHouse pick a placed house that still has a free slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// RevisionTurn, TransformPoint, CreateParam, ENTRY_DISTANCE_LIMIT_SQR and objManager come from
/// DecopartsManager.
/// </summary>
public class ToyBalloonHouse : DecopartsManager
{
	// ================================================================
	// 離着陸ポイントエリア

	[SerializeField]
	List<Vector3> m_EntryPoints;




	// ================================================================
	// アクション定義

	public enum ActionType
	{
		/// <summary>
		/// IsUsable chooses the action by slot index, not by enum order: slot 0 is WINDOW, slot 1
		/// is ENTERING and slot 2 is RIDE.
		/// </summary>
		RIDE,
		WINDOW,
		ENTERING
	}

	// ----------------------------------------------------------------
	// 窓から入場

	[Serializable]
	public class EnteringAndWindow : ICloneable
	{
		/// <summary>
		/// These are local-space template points; each use gets shifted and transformed copies.
		/// </summary>
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public Vector3 stayPoint;
		public Vector3 windowFromPoint;
		public Vector3 windowThresholdPoint;
		public Vector3 windowToPoint;
		public bool isLieProne;

		/// <summary>
		/// These values are only carried inside the clone and are not read in this class.
		/// </summary>
		public int minViewSec = 10;
		public int maxViewSec = 30;

		public object Clone()
		{
			// The clone is shallow, so its lists still point at the template's lists; IsUsable
			// swaps in new lists from AdjustPosList instead of editing them, which leaves the
			// serialized template unchanged.
			return MemberwiseClone();
		}
	}

	[SerializeField]
	static int MAX_ENTERING_AND_WINDOW_COUNT = 1;

	[SerializeField]
	ToyBalloonHouse.EnteringAndWindow m_EnteringAndWindowParam;


	// ----------------------------------------------------------------
	// ドアから入場

	[Serializable]
	public class Entering : ICloneable
	{
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public Vector3 stayPoint;

		public int minStaySec = 3;
		public int maxStaySec = 5;

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	[SerializeField]
	static int MAX_ENTERING_COUNT = 1;

	[SerializeField]
	ToyBalloonHouse.Entering m_EnteringParam;


	// ----------------------------------------------------------------
	// 離着陸ポイントから入場

	[Serializable]
	public class Riding : ICloneable
	{
		/// <summary>
		/// AdjustPosArray returns a new array, so the shallow clone never writes into the
		/// template's array.
		/// </summary>
		public Vector3[] landingPoints;
		public Vector3 sleepPoint;

		public int minSleepSec = 10;
		public int maxSleepSec = 30;

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	[SerializeField]
	static int MAX_RIDING_COUNT = 1;

	[SerializeField]
	ToyBalloonHouse.Riding m_RidingParam;


	// ----------------------------------------------------------------
	// ルーチン

	public class RoutineParam
	{
		public int index;
		/// <summary>
		/// Holds a single bit, 1 &lt;&lt; slot, which the caller hands back to Finish to free that
		/// slot.
		/// </summary>
		public int useMask;
		public Vector3 entryPoint;
		public ActionType actionType;
		public EnteringAndWindow enteringAndWindowParams;
		public Entering enteringParams;
		public Riding ridingParams;
	}

	/// <summary>
	/// Works out to 1 + 1 + 1 = 3; static initializers run in textual order, so the three counts
	/// above are already set at this point.
	/// </summary>
	static int MAX_ACTION_COUNT = MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;



	/// <summary>
	/// One z offset per slot; a slot index past the array length gets an offset of zero in
	/// AdjustPos.
	/// </summary>
	[SerializeField]
	float[] offsetOfEachChara = new float[MAX_ACTION_COUNT];



	// ================================================================
	// スポーンポイント

	public override Vector3[] GetEntryPoints()
	{
		// RevisionTurn is applied to a copy built by ToArray, not to the serialized list.
		return RevisionTurn(m_EntryPoints.ToArray());
	}



	// ================================================================
	// 利用状況

	[SerializeField]
	List<GameObject> m_CloseDoorObjects;

	[SerializeField]
	List<GameObject> m_OpenDoorObjects;

	[SerializeField]
	List<GameObject> m_LightOnObjects;

	[SerializeField]
	List<GameObject> m_LightOffObjects;

	[SerializeField]
	List<ParticleEmitter> m_SmokeParticles;

	[SerializeField]
	List<GameObject> m_CloseWindowObjects;

	[SerializeField]
	List<GameObject> m_OpenWindowObjects;

	/// <summary>
	/// Counts OpenDoor calls not yet matched by CloseDoor; the door closes only when this returns
	/// to zero.
	/// </summary>
	int m_OpenDoorRequestCount;
	/// <summary>
	/// Number of slots currently claimed; while it is above zero, SetLight(false) and
	/// SetSmog(false) do nothing.
	/// </summary>
	int m_EnteringCount;
	int m_LockRequestCount;

	[SerializeField]
	float m_ExitRoomInterval = 1.0f;
	/// <summary>
	/// Starts at zero, so the first CanExitRoom call succeeds once Time.time exceeds the interval.
	/// </summary>
	float m_LastExitTime;

	/// <summary>
	/// Holds one bit per entry slot, with bit i set while slot i is claimed.
	/// </summary>
	int m_UseMask;

	public override bool IsBusy()
	{
		return m_UseMask != 0;
	}

	public override bool IsAllBusy()
	{
		// With three entry points, flags is (1 << 3) - 1 = 0b111, so the house is all busy only
		// when every slot bit is set.
		int flags = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & flags) == flags;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (m_UseMask & (1 << entryPointIndex)) != 0;
	}

	/// <summary>
	/// Reports true only when all slots are claimed, not when a clip is actually playing.
	/// </summary>
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish(int useMask)
	{
		// Clears only the bits passed in; SetLight(false) and SetSmog(false) below take effect
		// only if this decrement brought the count to zero.
		m_UseMask &= ~useMask;
		m_EnteringCount--;

		SetLight(false);
		SetSmog(false);
	}



	// ================================================================
	// 連動

	protected override void Awake()
	{
		base.Awake();

		m_UseMask = 0;
		m_EnteringCount = 0;

		// Registers the house for GetRandomDecoHouse; OnDestroy removes it again.
		decoHouses.Add(this);
	}

	void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	static List<ToyBalloonHouse> decoHouses = new List<ToyBalloonHouse>();

	public static ToyBalloonHouse GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0) 
		{
			return null;
		}

		ToyBalloonHouse[] houses = decoHouses.Where(house =>
		{
			// Skips destroyed houses (Unity objects compare equal to null), houses whose
			// objManager is not fixed, and houses with every slot claimed.
			if (house == null || house.objManager == null || !house.objManager.IsFixed())
			{
				return false;
			}

			return !house.IsAllBusy();
		}).ToArray();

		if (houses.Length > 0)
		{
			// The integer overload of Random.Range excludes its upper bound, so the index runs
			// from 0 to Length - 1.
			return houses[UnityEngine.Random.Range(0, houses.Length)];
		}
		else
		{
			return null;
		}
	}



	// ================================================================
	// デコパーツ

	public void PlayDecoAnimation()
	{
		// Leaves a clip that is already playing alone instead of restarting it.
		if (!decoAnimation.isPlaying)
		{
			decoAnimation.Play();
		}
	}

	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_ToyBalloonHouse;

	[SerializeField]
	Animation decoAnimation;

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}

		// The character's offset from the house, in parent-local space, is compared against each
		// rotated entry point.
		Vector3 toCharaPoint = chara.transform.localPosition - transform.localPosition;

		// The first free slot within reach wins, so lower slots, starting with the window slot,
		// are preferred.
		for (int i = 0; i < MAX_ACTION_COUNT; ++i)
		{
			if (IsBusyByEntryPoint(i))
			{
				continue;
			}

			Vector3 point = RevisionTurn(m_EntryPoints[i]);

			// Comparing squared lengths avoids a square root; the limit constant is already
			// squared.
			if ((point - toCharaPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			RoutineParam routineParam = new RoutineParam();

			routineParam.useMask = 1 << i;
			routineParam.entryPoint = TransformPoint(m_EntryPoints[i]);

			if (i < MAX_ENTERING_AND_WINDOW_COUNT)
			{
				routineParam.actionType = ActionType.WINDOW;
				routineParam.enteringAndWindowParams = (EnteringAndWindow)m_EnteringAndWindowParam.Clone();

				// 次のキャラとの間隔を調整
				routineParam.enteringAndWindowParams.toDoorPoints		= AdjustPosList(routineParam.enteringAndWindowParams.toDoorPoints, i);
				// Offsets are applied to the local template points before TransformPoint converts
				// them below.
				routineParam.enteringAndWindowParams.thresholdPoints	= AdjustPosList(routineParam.enteringAndWindowParams.thresholdPoints, i);
				routineParam.enteringAndWindowParams.stayPoint			= AdjustPos(routineParam.enteringAndWindowParams.stayPoint, i);
				routineParam.enteringAndWindowParams.windowFromPoint			= AdjustPos(routineParam.enteringAndWindowParams.windowFromPoint, i);
				routineParam.enteringAndWindowParams.windowThresholdPoint		= AdjustPos(routineParam.enteringAndWindowParams.windowThresholdPoint, i);
				routineParam.enteringAndWindowParams.windowToPoint		= AdjustPos(routineParam.enteringAndWindowParams.windowToPoint, i);

				routineParam.enteringAndWindowParams.toDoorPoints		= TransformPointList(routineParam.enteringAndWindowParams.toDoorPoints);
				routineParam.enteringAndWindowParams.thresholdPoints	= TransformPointList(routineParam.enteringAndWindowParams.thresholdPoints);
				routineParam.enteringAndWindowParams.stayPoint			= TransformPoint(routineParam.enteringAndWindowParams.stayPoint);
				routineParam.enteringAndWindowParams.windowFromPoint	= TransformPoint(routineParam.enteringAndWindowParams.windowFromPoint);
				routineParam.enteringAndWindowParams.windowThresholdPoint = TransformPoint(routineParam.enteringAndWindowParams.windowThresholdPoint);
				routineParam.enteringAndWindowParams.windowToPoint		= TransformPoint(routineParam.enteringAndWindowParams.windowToPoint);
			}
			else if (i < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT)
			{
				routineParam.actionType = ActionType.ENTERING;
				routineParam.enteringParams = (Entering)m_EnteringParam.Clone();

				// 次のキャラとの間隔を調整
				routineParam.enteringParams.toDoorPoints		= AdjustPosList(routineParam.enteringParams.toDoorPoints, i);
				routineParam.enteringParams.thresholdPoints		= AdjustPosList(routineParam.enteringParams.thresholdPoints, i);
				routineParam.enteringParams.stayPoint			= AdjustPos(routineParam.enteringParams.stayPoint, i);

				routineParam.enteringParams.toDoorPoints	= TransformPointList(routineParam.enteringParams.toDoorPoints);
				routineParam.enteringParams.thresholdPoints = TransformPointList(routineParam.enteringParams.thresholdPoints);
				routineParam.enteringParams.stayPoint		= TransformPoint(routineParam.enteringParams.stayPoint);
			}
			else if (i < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT)
			{
				routineParam.actionType = ActionType.RIDE;
				routineParam.ridingParams = (Riding)m_RidingParam.Clone();

				// 次のキャラとの間隔を調整
				routineParam.ridingParams.landingPoints	=	AdjustPosArray(routineParam.ridingParams.landingPoints, i);
				routineParam.ridingParams.sleepPoint	=	AdjustPos(routineParam.ridingParams.sleepPoint, i);

				routineParam.ridingParams.landingPoints = TransformPoint(routineParam.ridingParams.landingPoints);
				routineParam.ridingParams.sleepPoint	= TransformPoint(routineParam.ridingParams.sleepPoint);
			}

			// The slot is claimed only after its parameters are built, just before the param is
			// returned.
			m_UseMask |= routineParam.useMask;
			m_EnteringCount++;

			return CreateParam(changeState, routineParam);
		}

		// Returns null when no free slot is within reach of the character.
		return null;
	}

	public override bool IsAnimationEnable()
	{
		// Idle animations are allowed only while no slot is claimed.
		return !IsBusy();
	}

	/// <summary>
	/// Acts as a counter, so each lock request needs a matching unlock before animations can play
	/// again.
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

	/// <summary>
	/// Shifts only z; for example, an offset of 0.5 turns (1, 0, 2) into (1, 0, 2.5).
	/// </summary>
	private Vector3 AdjustPos(Vector3 pos, int index)
	{
		float offset = 0;
		if (index < offsetOfEachChara.Length)
		{
			offset = offsetOfEachChara.ElementAtOrDefault(index);	
		}

		pos.z += offset;
		return pos;
	}

	private List<Vector3> AdjustPosList(List<Vector3> posList, int index)
	{
		List<Vector3> result = new List<Vector3>();
		foreach(var pos in posList)
		{
			result.Add(AdjustPos(pos, index));
		}
		return result;
	}

	private Vector3[] AdjustPosArray(Vector3[] array, int index)
	{
		Vector3[] result = new Vector3[array.Length];
		for (var i = 0; i < array.Length; i++ )
		{
			result[i] = (AdjustPos(array[i], index));
		}
		return result;
	}

	public void OpenDoor()
	{
		// Opening always shows the open objects; for example, two OpenDoor calls followed by one
		// CloseDoor leave the count at 1, so the door stays open.
		m_CloseDoorObjects.ForEach(o => o.SetActive(false));
		m_OpenDoorObjects.ForEach(o => o.SetActive(true));
		m_OpenDoorRequestCount++;
	}

	public void CloseDoor()
	{
		m_OpenDoorRequestCount--;

		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObjects.ForEach(o => o.SetActive(true));
			m_OpenDoorObjects.ForEach(o => o.SetActive(false));
		}
	}

	public void ResetDoor()
	{
		// Sets the door counter to zero and uses the force variants, which ignore m_EnteringCount.
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach(o => o.SetActive(true));
		m_OpenDoorObjects.ForEach(o => o.SetActive(false));

		SetLightForce(false);
		SetSmogForce(false);
	}

	public void OpenWindow()
	{
		// The window has no counter; whichever call comes last sets its state.
		m_CloseWindowObjects.ForEach(o => o.SetActive(false));
		m_OpenWindowObjects.ForEach(o => o.SetActive(true));
	}

	public void CloseWindow()
	{
		m_CloseWindowObjects.ForEach(o => o.SetActive(true));
		m_OpenWindowObjects.ForEach(o => o.SetActive(false));
	}

	public void SetLight(bool isEnable)
	{
		// Turning the light on always works; turning it off waits until no character is inside.
		if (isEnable)
		{
			m_LightOnObjects.ForEach(o => o.SetActive(true));
			m_LightOffObjects.ForEach(o => o.SetActive(false));
		}
		else if (isEnable == false && m_EnteringCount == 0)
		{
			m_LightOnObjects.ForEach(o => o.SetActive(false));
			m_LightOffObjects.ForEach(o => o.SetActive(true));
		}
	}

	private void SetLightForce(bool isEnable)
	{
		m_LightOnObjects.ForEach(o => o.SetActive(isEnable));
		m_LightOffObjects.ForEach(o => o.SetActive(!isEnable));
	}

	public void SetSmog(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke =>
		{
			// Uses the same rule as SetLight: emission stops only when m_EntryCount is zero.
			if (isEnable)
			{
				smoke.emit = true;
			}
			else if (isEnable == false && m_EnteringCount == 0)
			{
				smoke.emit = false;
			}
		});
	}

	private void SetSmogForce(bool isEnable)
	{
		// Sets every emitter regardless of m_EnteringCount.
		m_SmokeParticles.ForEach(smoke => smoke.emit = isEnable);
	}

	public bool CanExitRoom()
	{
		// The timestamp moves only on success; with an interval of 1.0, a call 0.5 s after the
		// last exit returns false and a call 1.2 s after returns true.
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

	public void PlayTapAnimation()
	{
		// Tap reactions are dropped while a clip plays or a lock is held.
		if (IsAnimating() || IsLockingAnimation())
		{
			return;
		}

		// Each clip is checked and played on its own, so either or both may be started.
		if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
		{
			GetComponent<Animation>().Play("DecopartsTap");
		}

		if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
		{
			GetComponent<Animation>().Play("DecopartsTap2");
		}
	}

	public void PlayAnimation()
	{
		if (IsAnimating() || IsLockingAnimation())
		{
			return;
		}

		// The integer Random.Range excludes its upper bound; with three clips, clipIdx is 0 or 1.
		int clipIdx = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
		GetComponent<Animation>().Play("DecoHouse" + clipIdx);
	}

	public bool IsAnimating()
	{
		// A destroyed object or a missing Animation counts as animating, so callers skip playing
		// anything.
		if (this == null) return true;

		Animation anim = GetComponent<Animation>();

		if (anim == null)
		{
			return true;
		}

		return anim.isPlaying;
	}

	bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
