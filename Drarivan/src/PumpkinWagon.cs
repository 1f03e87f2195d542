/*
 * Runs a small house that up to m_MaxEnteringCount characters can enter through one entry point.
 * m_EnteringCount goes up in IsUsable and down in Finish, and it drives the busy queries and the
 * lights. Door opening is reference counted through OpenDoor and CloseDoor: an open door turns the
 * lights off, and closing the last request with someone inside turns them back on. Every awake
 * instance sits in a static list, so GetRandomDecoHouse can pick one that is fixed and not full. A
 * lock counter holds back tap and idle animations.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PumpkinWagon : DecopartsManager {
	[SerializeField]
	float m_ThresholdPointReachTime = 0.8f;
	[SerializeField]
	float m_StayPointReachTime = 0.8f;
	[SerializeField]
	float m_StayAnimTime = 0.8f;

	[SerializeField]
	private Vector3 m_EntryPoint;
	[SerializeField]
	private Vector3 m_ThresholdPoint;
	[SerializeField]
	private Vector3 m_LandingPoint;
	[SerializeField]
	private Vector3 m_StayPoint;

	[SerializeField]
	GameObject m_CloseDoorObject;
	[SerializeField]
	GameObject m_OpenDoorObject;

	[SerializeField]
	List<GameObject> m_LightOnObjects;
	[SerializeField]
	List<GameObject> m_LightOffObjects;

	[SerializeField]
	int m_MaxEnteringCount = 2;
	[SerializeField]
	int m_MinStayCount = 3;
	[SerializeField]
	int m_MaxStayCount = 5;
	[SerializeField]
	float m_JumpOffset;
	[SerializeField]
	float m_ExitRoomInterval = 1f;
	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_PumpkinWagon;

	int m_OpenDoorRequestCount;
	int m_EnteringCount;
	int m_LockRequestCount;
	float m_LastExitTime;

	/// <summary>
	/// Shared by all instances: Awake adds each one and OnDestroy removes it.
	/// </summary>
	static List<PumpkinWagon> decoHouses = new List<PumpkinWagon>();

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	public override bool IsBusy()
	{
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy()
	{
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation ()
	{
		return IsAllBusy();
	}

	public void Finish()
	{
		// The lights go out only once the count reaches 0. With two inside, one Finish leaves the
		// count at 1 and the lights on.
		m_EnteringCount--;
		SetLight(false);
	}

	protected override void Awake()
	{
		base.Awake();

		m_EnteringCount = 0;

		decoHouses.Add(this);
	}

	private void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	public static PumpkinWagon GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0) {
			return null;
		}
		var availableDecoHouses = decoHouses.Where(house => 
		house != null &&
		house.objManager != null && house.objManager.IsFixed() &&
		!house.IsAllBusy()).ToArray();

		if (availableDecoHouses.Length > 0)
			return availableDecoHouses[Random.Range(0, availableDecoHouses.Length)];
		return null;
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy()) {
			return null;
		}

		Vector3 localPos = chara.transform.localPosition - transform.localPosition;
		Vector3 entryPoint = RevisionTurn(m_EntryPoint);

		// Every pass through the body returns, so one call admits at most one character. The count
		// is raised before returning, so the next call sees it.
		for (int i = 0; i < m_MaxEnteringCount; ++i) {
			if ((entryPoint - localPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				return null;
			}

			m_EnteringCount++;

			var routineParam = new RoutineParam()
			{
				entryPoint = entryPoint,
				thresholdPoint = RevisionTurn(m_ThresholdPoint),
				landingPoint = RevisionTurn(m_LandingPoint),
				stayPoint = RevisionTurn(m_StayPoint),
				thresholdPointReachTime = m_ThresholdPointReachTime,
				stayPointReachTime = m_StayPointReachTime,
				stayAnimTime = m_StayAnimTime,
				minStayCount = m_MinStayCount,
				maxStayCount = m_MaxStayCount,
				jumpOffset = m_JumpOffset,
			};

			return CreateParam(changeState, routineParam);
		}

		return null;
	}

	public void RequestLockAnimation(bool isLock)
	{
		if (isLock){
			m_LockRequestCount++;
		}
		else{
			m_LockRequestCount--;
		}
	}

	public void OpenDoor()
	{
		SetLightForce(false);
		m_CloseDoorObject.SetActive(false);
		m_OpenDoorObject.SetActive(true);

		m_OpenDoorRequestCount++;
	}

	public void CloseDoor()
	{
		// The door closes only after every OpenDoor has been matched: two opens and one close
		// leave the count at 1 and the door open.
		m_OpenDoorRequestCount--;

		if (m_OpenDoorRequestCount == 0) {
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);

			if (m_EnteringCount > 0) {
				SetLightForce(true);
			}
		}
	}

	public void ResetDoor()
	{
		// Drops any outstanding open requests and forces the lights off, whoever is inside.
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);
		SetLightForce(false);
	}

	public bool CanExitRoom()
	{
		// A true result also stamps the time. With an interval of 1, after a true at 10.0, a call
		// at 10.5 gets false and one at 11.1 gets true.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval) {
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	public void SetLight(bool isEnable)
	{
		if (isEnable) {
			m_LightOnObjects.ForEach(delegate(GameObject o)
			{
				o.SetActive(true);
			});

			m_LightOffObjects.ForEach(delegate(GameObject o)
			{
				o.SetActive(false);
			});
		}
		else if (!isEnable && m_EnteringCount == 0) {
			m_LightOnObjects.ForEach(delegate(GameObject o)
			{
				o.SetActive(false);
			});

			m_LightOffObjects.ForEach(delegate(GameObject o)
			{
				o.SetActive(true);
			});
		}
	}

	/// <summary>
	/// Sets the two light groups opposite to each other without looking at occupancy.
	/// </summary>
	private void SetLightForce(bool isEnable)
	{
		m_LightOnObjects.ForEach(delegate(GameObject o)
		{
			o.SetActive(isEnable);
		});

		m_LightOffObjects.ForEach(delegate(GameObject o)
		{
			o.SetActive(!isEnable);
		});
	}

	public void PlayTapAnimation()
	{
		if (!IsAnimating() && !IsLockingAnimation()){
			if (GetComponent<Animation>().GetClip("DecopartsTap") != null) {
				GetComponent<Animation>().Play("DecopartsTap");
			}

			if (GetComponent<Animation>().GetClip("DecopartsTap2") != null) {
				GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	public void PlayAnimation()
	{
		if (!IsAnimating() && !IsLockingAnimation()){
			// Random.Range with ints excludes the maximum, so with 4 clips the index is 0, 1 or 2
			// and the clip played is DecoHouse0 to DecoHouse2.
			int animIndex = Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
			GetComponent<Animation>().Play("DecoHouse" + animIndex);
		}
	}

	public bool IsAnimating()
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null. That
		// case, and a missing Animation, count as animating, so nothing is played.
		if (this == null){
			return true;
		}

		var animation = GetComponent<Animation>();
		if (animation == null){
			return true;
		}

		return animation.isPlaying;
	}

	bool IsLockingAnimation()
	{
		// Each RequestLockAnimation(true) must be paired with a false call, or animations stay
		// locked.
		return m_LockRequestCount > 0;
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 landingPoint;
		public Vector3 stayPoint;
		public float thresholdPointReachTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public int minStayCount;
		public int maxStayCount;
		public float jumpOffset;
	}
}
