/*
 * Lets characters enter a snow house up to a capacity of m_MaxEnteringCount plus
 * m_AdditionalPlayableNyanko, counted by m_EnteringCount. Within that capacity, the first
 * m_MaxEnteringCount get the EnteringHouse routine and the extra ones get Sliding. Every house
 * adds itself to a static list in Awake and removes itself in OnDestroy, so GetRandomDecoHouse can
 * choose among fixed houses that are not full. Door visuals, light visuals, the animation lock and
 * the slide lock are held as counters or flags, so each open, lock or slide request must be
 * matched by its release. Route getters convert inspector points with TransformPoint.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SnowBrickHouse : DecopartsManager
{

	public enum AnimeState
	{
		EnteringHouse,
		Sliding,
	}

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
		public AnimeState state;

	}

	[SerializeField]
	Vector3[] m_EntryPoints;

	[SerializeField]
	Vector3[] m_ThresholdPoints;

	[SerializeField]
	Vector3[] m_StayPoints;

	[SerializeField]
	GameObject m_CloseDoorObject;

	[SerializeField]
	GameObject m_OpenDoorObject;

	[SerializeField]
	GameObject m_LightOnObject;
	[SerializeField]
	GameObject m_LightOffObject;

	[SerializeField]
	public Vector3 m_RoofPoint;

	[SerializeField]
	Vector3[] m_RouteToGoBehindTheHouse;

	[SerializeField]
	public Vector3 m_WaitPoint;

	[SerializeField]
	Vector3[] m_SliderRoute;

	[SerializeField]
	float[] m_SlideTime;
	
	[SerializeField]
	Vector3 m_ExitPoint;

	[SerializeField]
	float m_ThresholdPointReachTime = 0.8f;

	[SerializeField]
	float m_StayPointReachTime = 0.8f;

	[SerializeField]
	float m_StayAnimTime = 0.8f;

	[SerializeField]
	int m_MaxEnteringCount = 2;
	
	[SerializeField]
	int m_MinStayCount = 3;
	
	[SerializeField]
	int m_MaxStayCount = 5;
	
	[SerializeField]
	float m_ExitRoomInterval = 1f;

	[SerializeField]
	int m_AdditionalPlayableNyanko = 1;

	[SerializeField]
	CharacterState changeState = CharacterState.Decoparts_SnowBrickHouse;

	int m_OpenDoorRequestCount = 0;

	int m_EnteringCount = 0;

	int m_LockRequestCount = 0;
	
	float m_LastExitTime = 0;

	bool WaitForOtherSlideEnd = false;

	/// <summary>
	/// Every live house, shared across instances; the entries can be destroyed objects, so readers
	/// filter out nulls.
	/// </summary>
	static List<SnowBrickHouse> decoHouses = new List<SnowBrickHouse>();

	//-----------------------------------------------------------------------; GetEntryPoints
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}

	//----------------------------------------------------------------------- IsBusy
	public override bool IsBusy()
	{
		return m_EnteringCount > 0;
	}

	//----------------------------------------------------------------------- IsAllBusy
	public override bool IsAllBusy()
	{
		// With the default 2 plus 1, the house is full at 3 entering characters.
		return m_EnteringCount >= m_MaxEnteringCount + m_AdditionalPlayableNyanko;
	}

	//----------------------------------------------------------------------- IsBusyByEntryPoint
	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}

	//----------------------------------------------------------------------- IsPlayingAnimation
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	//-----------------------------------------------------------------------; Finish
	public void Finish()
	{
		// The light goes out only when this decrement reaches zero, because SetLight(false) checks
		// the count.
		m_EnteringCount--;
		SetLight(false);
	}

	//-----------------------------------------------------------------------; Awake
	protected override void Awake()
	{
		base.Awake();
		m_EnteringCount = 0;
		WaitForOtherSlideEnd = false;

		decoHouses.Add(this);
	}

	void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	#region SLIDE
	public static SnowBrickHouse GetRandomDecoHouse()
	{
		if(decoHouses.Count == 0)
			return null;
		// Only houses whose objManager reports IsFixed and that still have capacity are offered;
		// destroyed houses compare equal to null and drop out.
		var houses = decoHouses.Where(house => house != null && house.objManager != null && house.objManager.IsFixed() && !house.IsAllBusy()).ToArray();
		if(houses.Length == 0)
			return null;
		return houses[UnityEngine.Random.Range(0, houses.Length)];
	}
	#endregion

	protected override Param IsUsable(Character chara)
	{
		if(IsAllBusy())
			return null;

		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

		// The loop skips every index below the current count, so the only index tried is
		// m_EnteringCount itself; with 2 inside, slot 2 is used. The entry, threshold and stay
		// arrays need one element per slot up to the capacity.
		for(int i = 0; i < m_MaxEnteringCount + m_AdditionalPlayableNyanko; ++i)
		{

			if(i < m_EnteringCount)
				continue;

			Vector3 entry = RevisionTurn(m_EntryPoints[i]);
			// If that one slot is out of reach, no other slot is tried.
			if((entry - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				return null;

			m_EnteringCount++;
			
			var routineParam = new RoutineParam();
			routineParam.entryPoint = entry;
			routineParam.thresholdPoint = RevisionTurn(m_ThresholdPoints[i]);
			routineParam.stayPoint = RevisionTurn(m_StayPoints[i]);
			routineParam.thresholdPointReachTime = m_ThresholdPointReachTime;
			routineParam.stayPointReachTime = m_StayPointReachTime;
			routineParam.stayAnimTime = m_StayAnimTime;
			routineParam.minStayCount = m_MinStayCount;
			routineParam.maxStayCount = m_MaxStayCount;

			// With max 2 and 1 additional, slots 0 and 1 enter the house and slot 2 slides.
			if(i < m_MaxEnteringCount) {
				routineParam.state = AnimeState.EnteringHouse;
			} else {
				routineParam.state = AnimeState.Sliding;
			}

			return CreateParam(changeState, routineParam);
		}

		return null;
	}

	public void RequestLockAnimation(bool isLock)
	{
		if(isLock)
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
		// Each call always shows the open door and adds one request, which CloseDoor must balance.
		m_OpenDoorRequestCount++;
	}

	public void CloseDoor()
	{
		m_OpenDoorRequestCount--;
		// The door closes only when the last open request is released.
		if(m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}
	}
	
	public void ResetDoor()
	{
		// Drops all outstanding open requests, whatever their count.
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);
	}

	public void SetLight(bool flag, bool ForceToTurnOff = false)
	{
		if(flag)
		{
			m_LightOnObject.SetActive(true);
			m_LightOffObject.SetActive(false);
		}
		else if(!flag && m_EnteringCount == 0)
		{
			m_LightOnObject.SetActive(false);
			m_LightOffObject.SetActive(true);
		}

		// A forced turn-off also clears the entering count, so IsBusy and IsAllBusy report free
		// afterwards.
		if(ForceToTurnOff)
		{
			m_EnteringCount = 0;
			m_LightOnObject.SetActive(false);
			m_LightOffObject.SetActive(true);
		}
	}

	public bool CanExitRoom()
	{
		// Rate-limits exits, and only a successful call restarts the clock; with interval 1, calls
		// at 5.0, 5.6 and 6.1 give true, false, true.
		if(Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	public void PlayTapAnimation()
	{
		if(IsAnimating() || IsLockingAnimation())
			return;

		if(GetComponent<Animation>().GetClip("DecopartsTap") != null)
		{
			GetComponent<Animation>().Play("DecopartsTap");
		}
		// When both clips exist, both Play calls run and DecopartsTap2 is the one started last.
		if(GetComponent<Animation>().GetClip("DecopartsTap2") != null)
		{
			GetComponent<Animation>().Play("DecopartsTap2");
		}
	}

	public void PlayAnimation()
	{
		if(IsAnimating() || IsLockingAnimation())
			return;

		// The int Range excludes its maximum, so with 4 clips the index is 0, 1 or 2.
		int index = Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
		GetComponent<Animation>().Play("DecoHouse" + index);
	}

	public bool IsAnimating()
	{
		// A destroyed component compares equal to null in Unity; reporting it as animating makes
		// the play methods return early.
		if(this == null)
		{
			return true;
		}
		Animation anim = GetComponent<Animation>();
		if(anim == null)
		{
			return true;
		}
		return anim.isPlaying;
	}

	bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}

	public Vector3[] GetRouteForBehindTheHouse()
	{
		var result = new Vector3[m_RouteToGoBehindTheHouse.Length];
		for(int i = 0; i < result.Length; ++i)
		{
			result[i] = TransformPoint(m_RouteToGoBehindTheHouse[i]);
		}
		return result;
	}
	
	public Vector3 GetRoofPoint()
	{
		return TransformPoint(m_RoofPoint);
	}

	public Vector3 GetWaitPoint()
	{
		return TransformPoint(m_WaitPoint);
	}

	public bool SemaphoreForSlide(bool flag)
	{
		// Passing false always releases the slide lock; passing true takes the lock and returns
		// false while another holder already has it.
		if(!flag)
		{
			WaitForOtherSlideEnd = false;
			return true;
		}
		else if(WaitForOtherSlideEnd)
		{
			return false;
		}
		WaitForOtherSlideEnd = true;
		return true;
	}
	public Vector3[] GetSLideRoute()
	{
		var result = new Vector3[m_SliderRoute.Length];
		for(int i = 0; i < result.Length; ++i)
		{
			result[i] = TransformPoint(m_SliderRoute[i]);
		}
		return result;
	}

	public float[] GetSlideTime()
	{
		// One time is needed per segment between route points, so 4 points need 3 times; on a
		// mismatch the method logs an error and returns null.
		if(m_SlideTime.Length != m_SliderRoute.Length - 1)
		{
			Debug.LogError(" Array Length is not matched");
			return null;
		}
		return m_SlideTime;
	}

	public Vector3 GetExitPoint()
	{
		return TransformPoint(m_ExitPoint);
	}
}
