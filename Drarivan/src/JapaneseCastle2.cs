/*
 * Manages a house-shaped decoration that up to four characters can use at once, each slot being
 * one bit of m_UseMask. Slots 0 and 1 send a character inside (ENTERING) and slots 2 and 3 send it
 * onto the building (RIDE). IsUsable claims a free, nearby slot and packs world-space points into
 * a RoutineParam, and the character later hands the same bit to Finish. Entering characters are
 * counted so lights and smoke stay on until the last one leaves, and the open door is
 * reference-counted across OpenDoor and CloseDoor. A static list holds each instance from Awake
 * until OnDestroy for random selection.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// 和風のお屋敷
public class JapaneseCastle2 : DecopartsManager
{
	public enum ActionType {
		RIDE,
		ENTERING,
	}

	private readonly string DOOR_ANIME_NAME = "_door";

	private readonly string DOOR_OPEN = "_open";
	private readonly string DOOR_CLOSE = "_close";

	private readonly string DOOR_TURN = "___turn";

	[System.Serializable]
	public class EnteringParams
	{
		public List<Vector3> m_ThresholdPoints;
		public Vector3 m_StayPoint;
		public int m_MinStayCount = 3;
		public int m_MaxStayCount = 5;
		public float stayAnimTime = 0.8f;
	};
	[SerializeField]
	private List<Vector3> m_EntryPoints;
	[SerializeField]
	private EnteringParams m_EnteringParam;

	[System.Serializable]
	public class RideParams
	{
		public List<Vector3> m_LandingPoints;
		public Vector3 m_SleepPoint;
		public int m_MinSleepSec = 10;
		public int m_MaxSleepSec = 30;
	};
	[SerializeField]
	private List<RideParams> m_RideParams;

	[SerializeField]
	private List<GameObject> m_CloseDoorObjects;
	[SerializeField]
	private List<GameObject> m_OpenDoorObjects;

	[SerializeField]
	private List<GameObject> m_LightOnObjects;

	[SerializeField]
	private List<GameObject> m_LightOffObjects;

	[SerializeField]
	private List<ParticleEmitter> m_SmokeParticles;

	/// <summary>
	/// Counts OpenDoor calls not yet matched by CloseDoor; the closed-door objects come back only
	/// when it returns to zero.
	/// </summary>
	private int m_OpenDoorRequestCount = 0;
	/// <summary>
	/// Number of characters holding slot 0 or 1: IsUsable increments it, Finish decrements it, and
	/// SetLight and SetSmog check it before switching off.
	/// </summary>
	private int m_EnteringCount = 0;
	private int m_LockRequestCount = 0;

	private float m_LastExitTime = 0.0f;

	[SerializeField]
	private float m_ExitRoomInterval = 1.0f;

	/// <summary>
	/// Handed to the character through CreateParam; only the fields for the chosen action type are
	/// filled, and every point is already converted with TransformPoint.
	/// </summary>
	public class RoutineParam
	{
		public JapaneseCastle2.ActionType	actionType;
		public int								useMask;
		public Vector3							entryPoint;

		public Vector3[]						thresholdPoints;
		public Vector3							stayPoint;
		public int								minStayCount;
		public int								maxStayCount;
		public float							stayAnimTime;

		public Vector3[]						landingPoints;
		public Vector3							sleepPoint;
		public int								minSleepSec = 10;
		public int								maxSleepSec = 30;
	}

	// このパーツを使用しているか
	private int m_UseMask;

	/// <summary>
	/// Slots below MAX_ENTERING_COUNT are entering slots and the rest, up to MAX_ACTION_COUNT (4),
	/// are ride slots; IsUsable and Finish both rely on this split.
	/// </summary>
	static readonly int MAX_ENTERING_COUNT = 2;
	static readonly int MAX_RIDE_COUNT = 2;
	static readonly int MAX_ACTION_COUNT = MAX_ENTERING_COUNT + MAX_RIDE_COUNT;

	/// <summary>
	/// Shared by all instances; the null check in GetRandomDecoHouse also drops entries whose
	/// objects Unity has destroyed.
	/// </summary>
	static  List<JapaneseCastle2> decoHouses = new List<JapaneseCastle2>();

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
		// With four entry points useAll is 0b1111 (15), and every bit must be set for the house to
		// count as fully busy.
		int useAll = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & useAll) == useAll;
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (m_UseMask & (1 << entryPointIndex)) != 0;
	}
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish(int useMask)
	{
		m_UseMask &= ~useMask;
		// The low MAX_ENTERING_COUNT bits (mask 0b11) mark entering slots, so useMask 0b0010
		// decrements the count and 0b0100 (ride slot 2) does not.
		if ((useMask & ((1 << MAX_ENTERING_COUNT) - 1)) != 0) {
			m_EnteringCount--;
		}

		// Runs after the decrement so the last entering character to finish switches lights and
		// smoke off; while others remain inside, these calls do nothing.
		SetLight(false);

		SetSmog(false);
	}

	protected override void Awake()
	{
		base.Awake();

		m_UseMask = 0;
		m_EnteringCount = 0;

		decoHouses.Add(this);
	}

	void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	public static JapaneseCastle2 GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0) {
			return null;
		}

		JapaneseCastle2[] houses = decoHouses.Where(house => {
			if (house == null || house.objManager == null) {
				return false;
			}
			return house.objManager.IsFixed() && !house.IsAllBusy();
		}).ToArray();

		// 使用できる家が見つからなかった
		if (houses.Length <= 0) {
			return null;
		}

		// Range(int,int) excludes its upper bound, so the result is always a valid index into
		// houses.
		return houses[UnityEngine.Random.Range(0, houses.Length)];
	}

	protected override Param IsUsable(Character chara)
	{
		// 全て使用中
		if (IsAllBusy()) {
			return null;
		}

		// Both positions are local, so the distance is measured relative to this part within their
		// shared parent.
		Vector3 localCharaPos = chara.transform.localPosition - transform.localPosition;

		// Slots are tried in order 0..3 and the first free entry point within
		// ENTRY_DISTANCE_LIMIT_SQR wins; m_EntryPoints needs at least four entries.
		for (int i =  0; i < MAX_ACTION_COUNT; i++) {
			if (IsBusyByEntryPoint(i)) {
				continue;
			}

			Vector3 myEntryPoint = RevisionTurn(m_EntryPoints[i]);
			if ((myEntryPoint - localCharaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			RoutineParam retval_param = new RoutineParam();

			retval_param.entryPoint = TransformPoint(m_EntryPoints[i]);

			switch (i) {
			// エントリー
			case 0:
			case 1:
				// Counted at reservation time so the lights stay on until Finish releases this
				// slot.
				m_EnteringCount++;

				retval_param.actionType = ActionType.ENTERING;
				retval_param.thresholdPoints = TransformPoint(m_EnteringParam.m_ThresholdPoints);
				retval_param.stayPoint = TransformPoint(m_EnteringParam.m_StayPoint);
				retval_param.stayAnimTime = m_EnteringParam.stayAnimTime;
				retval_param.minStayCount = m_EnteringParam.m_MinStayCount;
				retval_param.maxStayCount = m_EnteringParam.m_MaxStayCount;
				break;

			// 部屋移動
			case 2:
			case 3:
				retval_param.actionType = ActionType.RIDE;
				// Ride slots map onto m_RideParams by subtracting MAX_ENTERING_COUNT: slot 2 uses
				// element 0 and slot 3 uses element 1.
				retval_param.landingPoints = TransformPoint(m_RideParams[i-MAX_ENTERING_COUNT].m_LandingPoints);
				retval_param.sleepPoint = TransformPoint(m_RideParams[i-MAX_ENTERING_COUNT].m_SleepPoint);
				retval_param.minSleepSec = m_RideParams[i-MAX_ENTERING_COUNT].m_MinSleepSec;
				retval_param.maxSleepSec = m_RideParams[i-MAX_ENTERING_COUNT].m_MaxSleepSec;
				break;
			}

			// The slot bit is stored in m_UseMask and also given to the character, which must pass
			// it back to Finish to free the slot.
			retval_param.useMask = (1 << i);
			m_UseMask |= retval_param.useMask;

			return CreateParam(CharacterState.Decoparts_JapaneseCastle2, retval_param);
		}

		return null;
	}

	/// <summary>
	/// Each true call must be paired with a false call; IsLockingAnimation reports true while the
	/// count is above zero.
	/// </summary>
	public void RequestLockAnimation(bool isLock)
	{
		if (isLock) {
			m_LockRequestCount++;
		}
		else {
			m_LockRequestCount--;
		}
	}

	/// <summary>
	/// Always shows the open door; each call must be balanced by one CloseDoor.
	/// </summary>
	public void OpenDoor()
	{
		m_CloseDoorObjects.ForEach(o => o.SetActive(false));
		m_OpenDoorObjects.ForEach(o => o.SetActive(true));

		m_OpenDoorRequestCount ++;
	}

	public void CloseDoor()
	{
		m_OpenDoorRequestCount --;

		if (m_OpenDoorRequestCount == 0) {
			m_CloseDoorObjects.ForEach(o => o.SetActive(true));
			m_OpenDoorObjects.ForEach(o => o.SetActive(false));
		}
	}

	/// <summary>
	/// Drops any outstanding open requests and forces door, lights and smoke off, however many
	/// characters are inside.
	/// </summary>
	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach(o => o.SetActive(true));
		m_OpenDoorObjects.ForEach(o => o.SetActive(false));

		SetLightForce(false);
		SetSmogForce(false);
	}

	public void SetLight(bool isEnable)
	{
		if (isEnable) {
			m_LightOnObjects.ForEach(o => o.SetActive(true));
			m_LightOffObjects.ForEach(o => o.SetActive(false));
		}
		else {
			// Turning off is skipped while any character still holds an entering slot.
			if (isEnable == false && m_EnteringCount == 0) {
				m_LightOnObjects.ForEach(o => o.SetActive(false));
				m_LightOffObjects.ForEach(o => o.SetActive(true));
			}
		}
	}
	private void SetLightForce(bool isEnable)
	{
		m_LightOnObjects.ForEach(o => o.SetActive(isEnable));
		m_LightOffObjects.ForEach(o => o.SetActive(!isEnable));
	}

	public void SetSmog(bool isEnable)
	{
		// Same rule as SetLight: emission stops only when no entering slot is held.
		m_SmokeParticles.ForEach(smoke => { if (isEnable) { smoke.emit = true;} else { if (isEnable == false && m_EnteringCount == 0) { smoke.emit = false;}} });
	}
	private void SetSmogForce(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke => { smoke.emit = isEnable;});
	}

	/// <summary>
	/// Returns true at most once per m_ExitRoomInterval seconds and restarts the timer when it
	/// does; with the default 1.0, a call 1.5 s after the last allowed exit succeeds, while one
	/// exactly 1.0 s after fails because the comparison is strict.
	/// </summary>
	public bool CanExitRoom()
	{
		if (Time.time - m_LastExitTime > m_ExitRoomInterval) {
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	public void PlayTapAnimation()
	{
	}
	public void PlayAnimation()
	{
	}
	public bool IsAnimating()
	{
		return false;
	}
	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
