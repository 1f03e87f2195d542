/*
 * Runs a house decoration with up to m_MaxEnteringCount entrances that characters can walk into.
 * IsUsable finds the entrance a nearby character stands at, marks that entrance's bit in used and
 * counts the character in. It hands out a RoutineParam of turned path points taken from the arrays
 * at the index given by how many characters are already inside, and Finish clears the bit and
 * lowers the count. Callers drive the door objects, an exit rate limit and the tap or idle
 * animations, and a static registry lets GetRandomDecoHouse pick a fixed house with room.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FruitsDecoHouse15 : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;

		public Vector3 thresholdPoint;

		public Vector3 thresholdReversePoint;

		public Vector3 stayPoint;

		public Vector3 middlePointOne;

		public Vector3 middlePointTwo;

		public Vector3 exitPoint;

		public float thresholdPointReachTime;

		public float stayPointReachTime;

		public float stayAnimTime;

		public int minStayCount;

		public int maxStayCount;

		public int index;

		public int useFlag;
	}

	[SerializeField]
	protected Vector3[] m_EntryPoint;

	[SerializeField]
	protected Vector3[] m_ThresholdPoint;

	[SerializeField]
	protected Vector3[] m_ThresholdReversePoint;

	[SerializeField]
	protected Vector3[] m_MiddlePointOne;

	[SerializeField]
	protected Vector3[] m_MiddlePointTwo;

	[SerializeField]
	protected Vector3[] m_StayPoint;

	[SerializeField]
	protected Vector3[] m_ExitPoint;

	[SerializeField]
	public float m_ThresholdPointReachTime = 0.8f;

	[SerializeField]
	public float m_StayPointReachTime = 0.8f;

	[SerializeField]
	public float m_StayAnimTime = 0.8f;

	[SerializeField]
	protected int m_MaxEnteringCount = 2;

	[SerializeField]
	public int m_MinStayCount = 3;

	[SerializeField]
	public int m_MaxStayCount = 5;

	[SerializeField]
	public float m_ExitRoomInterval = 1f;

	[SerializeField]
	public CharacterState changeState = CharacterState.Decoparts_FruitsDecoHouse15;

	[SerializeField]
	protected GameObject[] m_CloseDoorObject;

	[SerializeField]
	protected GameObject[] m_OpenDoorObject;

	[SerializeField]
	private bool simultaneousUse;

	private int m_EnteringCount;

	/// <summary>
	/// Per-door count of open requests, sized for two doors, so door indices passed to OpenDoor and
	/// CloseDoor must be 0 or 1.
	/// </summary>
	private int[] m_OpenDoorRequestCount = new int[2];

	private int m_LockRequestCount;

	private float m_LastExitTime;

	/// <summary>
	/// Bit mask of taken entrances, where bit i stands for entry point i.
	/// </summary>
	private int used;

	/// <summary>
	/// Filled in Awake and emptied in OnDestroy, so it lists the houses that currently exist.
	/// </summary>
	private static List<FruitsDecoHouse15> decoHouses = new List<FruitsDecoHouse15>();

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoint);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	public override bool IsPlayingAnimation()
	{
		if (simultaneousUse)
		{
			return IsAllBusy();
		}
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
		{
			// Example: used 0b10 means entrance 1 is taken, so index 1 reports busy and index 0
			// does not.
			return (1 << entryPointIndex & used) != 0;
		}
		return used != 0;
	}

	public void Finish(int pIndex)
	{
		// pIndex is treated as a bit mask, matching the useFlag handed out in RoutineParam, not as
		// an entrance number. The count is clamped so that extra calls cannot push it below zero.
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
		decoHouses.Add(this);
	}

	private void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	public static FruitsDecoHouse15 GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0)
		{
			return null;
		}
		// Unity's null comparison also drops destroyed houses. Only houses whose objManager
		// reports fixed and that still have a free place remain, and one is picked uniformly at
		// random.
		FruitsDecoHouse15[] availableHouses = decoHouses.Where((FruitsDecoHouse15 house) => house != null && house.objManager != null && house.objManager.IsFixed() && !house.IsAllBusy()).ToArray();
		if (availableHouses.Length > 0)
		{
			return availableHouses[UnityEngine.Random.Range(0, availableHouses.Length)];
		}
		return null;
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		Vector3 charaPos = chara.transform.localPosition - base.transform.localPosition;
		for (int i = 0; i < m_MaxEnteringCount; i++)
		{
			Vector3 entryPoint = RevisionTurn(m_EntryPoint[i]);
			int useBit = 1 << i;
			// An entrance is skipped if its bit is already set or if the character's squared
			// distance from it exceeds ENTRY_DISTANCE_LIMIT_SQR.
			if ((useBit & used) != 0 || (entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			RoutineParam routineParam = new RoutineParam();
			// Path points are read at index m_EnteringCount rather than i, so each point array
			// needs at least m_MaxEnteringCount entries. For example, the first character in
			// always gets element 0.
			routineParam.entryPoint = RevisionTurn(m_EntryPoint[m_EnteringCount]);
			routineParam.thresholdPoint = RevisionTurn(m_ThresholdPoint[m_EnteringCount]);
			routineParam.stayPoint = RevisionTurn(m_StayPoint[m_EnteringCount]);
			routineParam.middlePointOne = RevisionTurn(m_MiddlePointOne[m_EnteringCount]);
			routineParam.middlePointTwo = RevisionTurn(m_MiddlePointTwo[m_EnteringCount]);
			routineParam.exitPoint = RevisionTurn(m_ExitPoint[m_EnteringCount]);
			routineParam.stayAnimTime = m_StayAnimTime;
			routineParam.minStayCount = m_MinStayCount;
			routineParam.maxStayCount = m_MaxStayCount;
			routineParam.index = m_EnteringCount;
			routineParam.useFlag = useBit;
			used |= useBit;
			routineParam.thresholdReversePoint = RevisionTurn(m_ThresholdReversePoint[m_EnteringCount]);
			routineParam.thresholdPointReachTime = m_ThresholdPointReachTime;
			routineParam.stayPointReachTime = m_StayPointReachTime;
			m_EnteringCount++;
			return CreateParam(changeState, routineParam);
		}
		return null;
	}

	/// <summary>
	/// Calls must pair: while locks outnumber unlocks, the tap animation and the random animation
	/// are skipped.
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

	public void OpenDoor(int pIndex)
	{
		m_CloseDoorObject[pIndex].SetActive(false);
		m_OpenDoorObject[pIndex].SetActive(true);
		m_OpenDoorRequestCount[pIndex]++;
	}

	public void CloseDoor(int pIndex)
	{
		// The door shows as closed only when every OpenDoor call has been matched, so two opens
		// and one close leave it open.
		m_OpenDoorRequestCount[pIndex]--;
		if (m_OpenDoorRequestCount[pIndex] == 0)
		{
			m_CloseDoorObject[pIndex].SetActive(true);
			m_OpenDoorObject[pIndex].SetActive(false);
		}
	}

	public void ResetDoor()
	{
		// Sets the entering count and every door counter to zero and shows each door as closed.
		m_EnteringCount = 0;
		for (int i = 0; i < m_OpenDoorRequestCount.Length; i++)
		{
			m_OpenDoorRequestCount[i] = 0;
		}
		for (int j = 0; j < m_CloseDoorObject.Length; j++)
		{
			m_CloseDoorObject[j].SetActive(true);
		}
		for (int k = 0; k < m_OpenDoorObject.Length; k++)
		{
			m_OpenDoorObject[k].SetActive(false);
		}
	}

	public bool CanExitRoom()
	{
		// Allows one exit per interval and stamps the time only on success. With an interval of 1
		// and an exit at 10.0, every call returns false until after 11.0.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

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

	public virtual void PlayAnimation()
	{
		if (!IsAnimating() && !IsLockingAnimation())
		{
			// Range with int arguments excludes its upper bound, so with three clips only
			// DecoHouse0 or DecoHouse1 can be chosen.
			int clipIndex = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
			GetComponent<Animation>().Play("DecoHouse" + clipIndex);
		}
	}

	public virtual void ToggleLightUp()
	{
	}

	public bool IsAnimating()
	{
		// A destroyed component or a missing Animation counts as animating, which keeps the play
		// methods from touching it.
		if (this == null)
		{
			return true;
		}
		Animation anim = GetComponent<Animation>();
		if (anim == null)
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
