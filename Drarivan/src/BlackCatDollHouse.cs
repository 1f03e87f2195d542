/*
 * Manages a decoration where each character takes a randomly drawn routine tied to one bit of
 * m_UseMask, so several characters can use it at once while they hold different bits. IsUsable
 * draws a routine, claims its bit, clones it and converts its entry point and route with
 * TransformPoint before handing it to the character state. Finish clears the bits passed back.
 * Each instance adds itself to a static list on Awake and removes itself on OnDestroy, and
 * GetRandomDecoHouse picks a fixed, not fully busy house from that list. Clear shows the futon,
 * closes the door and turns the light off on Awake, position change and turn change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BlackCatDollHouse : DecopartsManager
{
	private static int MAX_CHAIR_COUNT = 2;
	private static int MAX_BOOK_COUNT = 1;
	private static int MAX_SLEEP_COUNT = 1;
	private static int MAX_ACTION_COUNT = MAX_CHAIR_COUNT + MAX_BOOK_COUNT + MAX_SLEEP_COUNT;
	
	[SerializeField]
	private List<Vector3> m_EntryPoints;
	
	[SerializeField]
	private GameObject m_FutonObj;
	
	[SerializeField]
	private List<RoutineParam> paramList;
	
	[SerializeField]
	private GameObject m_CloseDoorObject;
	
	[SerializeField]
	private GameObject m_OpenDoorObject;
	
	[SerializeField]
	private GameObject m_LightObject;
	
	[SerializeField]
	private List<Animation> tapAnimations;

	/// <summary>
	/// Holds one bit per routine index; a set bit means that routine's slot is taken.
	/// </summary>
	private int m_UseMask;

	private static List<BlackCatDollHouse> decoHouses = new List<BlackCatDollHouse>();

	private Animation decoAnimation;

	public enum ActionType
	{
		CHAIR,
		BOOK,
		BOX,
		SLEEP
	}

	[Serializable]
	public class RoutineParam : ICloneable
	{
		public ActionType actionType;

		public Vector3 entryPoint;

		public List<Vector3> actionRoute;

		public Character.DIRECTION direction;

		public float minActionTime;

		public float maxActionTime;

		public int index;

		public int useMask;

		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}

		public object Clone()
		{
			RoutineParam routineParam = (RoutineParam)MemberwiseClone();
			routineParam.entryPoint = PosClone(entryPoint);
			routineParam.actionRoute = new List<Vector3>(actionRoute);
			routineParam.direction = direction;
			return routineParam;
		}
	}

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
		// Example: with 3 entry points the mask is 0b111, so the house counts as all busy only
		// when bits 0, 1 and 2 are all set.
		int allEntriesMask = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & allEntriesMask) == allEntriesMask;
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
	}

	protected override void Awake()
	{
		base.Awake();
		m_UseMask = 0;
		decoHouses.Add(this);
		decoAnimation = base.transform.GetComponent<Animation>();
		Clear();
	}

	protected override void OnChangePosition()
	{
		Clear();
	}

	protected override void OnChangeTurn()
	{
		Clear();
	}

	private void Clear()
	{
		FutonAct(act: true);
		CloseDoor();
		ActiveLight(act: false);
	}

	public void FutonAct(bool act, bool flag = true)
	{
		if (m_FutonObj != null)
		{
			m_FutonObj.SetActive(act);
			if (flag)
			{
				// With flag true the futon sits at z -0.01, and with flag false at z -0.06.
				m_FutonObj.transform.localPosition = new Vector3(0f, 0f, -0.01f);
			}
			else
			{
				m_FutonObj.transform.localPosition = new Vector3(0f, 0f, -0.06f);
			}
		}
	}

	private void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	public static BlackCatDollHouse GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0)
		{
			return null;
		}
		BlackCatDollHouse[] usableHouses = decoHouses.Where(delegate(BlackCatDollHouse house)
		{
			// Destroyed Unity objects compare equal to null, so stale entries are skipped here
			// rather than removed from the list.
			if (house == null || house.objManager == null)
			{
				return false;
			}
			return house.objManager.IsFixed() && !house.IsAllBusy();
		}).ToArray();
		if (usableHouses.Length <= 0)
		{
			return null;
		}
		return usableHouses[UnityEngine.Random.Range(0, usableHouses.Length)];
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		if (paramList.Count <= 0)
		{
			return null;
		}
		Vector3 localPosition = chara.transform.localPosition;
		// The drawn element's index field serves both as its use bit and as its position in
		// paramList, so each element's index must equal its position. If that bit is already
		// taken, the call fails instead of trying another routine.
		int randomIndex = ArrayUtility_.RandomElement(paramList).index;
		int entryBit = 1 << randomIndex;
		if ((entryBit & m_UseMask) != 0)
		{
			return null;
		}
		// Cloning copies actionRoute into a new list, so the in-place conversion below leaves the
		// serialized routine unchanged.
		RoutineParam param = (RoutineParam)paramList[randomIndex].Clone();
		// Only x and y count here, and the squared distance is compared against 40.
		if (((Vector2)(TransformPoint(param.entryPoint) - localPosition)).sqrMagnitude > 40f)
		{
			return null;
		}
		m_UseMask |= entryBit;
		param.entryPoint = TransformPoint(param.entryPoint);
		_NormalizePositions(param.actionRoute);
		param.useMask = entryBit;
		return CreateParam(CharacterState.Decoparts_BlackCatDollHouse, param);
	}

	private void _NormalizePositions(Vector3 pos)
	{
		pos = TransformPoint(pos);
	}

	private void _NormalizePositions(List<Vector3> poses)
	{
		for (int i = 0; i < poses.Count; i++)
		{
			poses[i] = TransformPoint(poses[i]);
		}
	}

	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}

	public void OpenDoor()
	{
		if (m_CloseDoorObject != null)
		{
			m_CloseDoorObject.SetActive(false);
		}
		if (m_OpenDoorObject != null)
		{
			m_OpenDoorObject.SetActive(true);
		}
	}

	public void CloseDoor()
	{
		if (m_CloseDoorObject != null)
		{
			m_CloseDoorObject.SetActive(true);
		}
		if (m_OpenDoorObject != null)
		{
			m_OpenDoorObject.SetActive(false);
		}
	}

	public void ActiveLight(bool act)
	{
		if (m_LightObject != null)
		{
			m_LightObject.SetActive(act);
		}
	}

	public override void TapAction()
	{
		base.TapAction();
		if (tapAnimations != null && tapAnimations.Count > 0)
		{
			// Each tap animation is stopped if it is playing and then started again, so repeated
			// taps restart it from the beginning.
			for (int i = 0; i < tapAnimations.Count; i++)
			{
				if (tapAnimations[i].isPlaying)
				{
					tapAnimations[i].Stop();
				}
				tapAnimations[i].Play();
			}
		}
	}

	public void PlayTapAnimation()
	{
		if (!IsAnimating())
		{
			if (base.GetComponent<Animation>().GetClip("DecopartsTap") != null)
			{
				GetComponent<Animation>().Play("DecopartsTap");
			}
			if (base.GetComponent<Animation>().GetClip("DecopartsTap2") != null)
			{
				GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	public bool IsAnimating()
	{
		// A destroyed component compares equal to null; reporting it as animating makes
		// PlayTapAnimation skip it.
		if (this == null)
		{
			return true;
		}
		return decoAnimation.isPlaying;
	}
}
