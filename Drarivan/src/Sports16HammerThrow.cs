/*
 * Manages a decoration whose entry points are handed out to characters through a bitmask, and
 * animates a thrown hammer along a random arc. IsUsable gives a character the first free entry
 * point within reach and sets its bit in m_UsedMask, and Finish clears that bit again. The
 * character registered at index 0 becomes the target, and other code reads its progress through
 * IsTargetStateOver. StartHammerAnimation runs a coroutine that flies the hammer to a randomly
 * chosen end point and then passes the matching end reaction to a callback. While the object
 * manager reports the object as not fixed, Update stops any flight and holds the hammer at rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sports16HammerThrow : DecopartsManager
{
	[Serializable]
	public class HammerParams
	{
		/// <summary>
		/// The hammer sprite. The coroutine moves it, and Resethammer puts it back at
		/// m_EndPoint[0].
		/// </summary>
		public exSprite m_Hammer;

		public ParticleSystem m_Particle;

		public Vector3 m_StartPoint;

		/// <summary>
		/// Holds two values, minimum at index 0 and maximum at index 1, which are passed to
		/// Random.Range.
		/// </summary>
		public List<float> m_HeightRange;

		public List<float> m_AirTimeRange;

		/// <summary>
		/// The same random index selects both an end point and m_EndReaction, so m_EndReaction
		/// needs at least as many entries as this list. Entry 0 is also the hammer's resting
		/// position.
		/// </summary>
		public List<Vector3> m_EndPoint;

		public List<CharaAnime> m_EndReaction;
	}

	[Serializable]
	public class TargetParams
	{
		public int m_TurnCountMin;

		public int m_TurnCountMax;

		public List<Vector3> m_InPointList = new List<Vector3>();

		public List<Vector3> m_OutPointList = new List<Vector3>();

		public float audienceWaitTime = 10f;
	}

	[Serializable]
	public class AudienceParams
	{
		public List<Vector3> m_CheckPointList = new List<Vector3>();

		public List<Vector3> m_WaitPointList = new List<Vector3>();
	}

	/// <summary>
	/// Handed to the character state. useMask is the single bit that must later be passed back to
	/// Finish.
	/// </summary>
	public class RoutineParam
	{
		public Type actionType;

		public int index;

		public int useMask;
	}

	/// <summary>
	/// IsUsable casts the entry point index straight to this enum, so index 0 is TARGET1, index 1
	/// is AUDIENCE1, and so on.
	/// </summary>
	public enum Type
	{
		TARGET1,
		AUDIENCE1,
		AUDIENCE_BACK1,
		AUDIENCE_BACK2,
		AUDIENCE_BACK3
	}

	[SerializeField]
	private HammerParams m_HammerParams;

	[SerializeField]
	public TargetParams m_TargetParams;

	[SerializeField]
	public AudienceParams m_AudienceParams;

	[SerializeField]
	public List<Vector3> m_EntryPointList = new List<Vector3>();

	[SerializeField]
	public List<Vector3> m_ExitPointList = new List<Vector3>();

	/// <summary>
	/// Bit i is set while entry point i is claimed.
	/// </summary>
	private int m_UsedMask;

	[HideInInspector]
	public CharacterState_Decoparts_Sports16HammerThrow m_TargetCharacter;

	private IEnumerator m_HammerAnimation;

	public List<Vector3> EntryPointList => TransformPointList(m_EntryPointList);

	public List<Vector3> ExitPointList => TransformPointList(m_ExitPointList);

	public List<Vector3> InPointList => TransformPointList(m_TargetParams.m_InPointList);

	public List<Vector3> OutPointList => TransformPointList(m_TargetParams.m_OutPointList);

	public List<Vector3> CheckPointList => TransformPointList(m_AudienceParams.m_CheckPointList);

	public List<Vector3> WaitPointList => TransformPointList(m_AudienceParams.m_WaitPointList);

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPointList.ToArray());
	}

	public override bool IsBusy()
	{
		return m_UsedMask != 0;
	}

	public override bool IsAllBusy()
	{
		// With 3 entry points, (1 << 3) - 1 = 7 (0b111). Bits beyond the list length are ignored.
		int allMask = (1 << m_EntryPointList.Count) - 1;
		return (m_UsedMask & allMask) == allMask;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (m_UsedMask & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		// The character's offset from this object, compared below against the turn-adjusted entry
		// points.
		Vector3 charaPos = chara.transform.localPosition - base.transform.localPosition;
		for (int i = 0; i < m_EntryPointList.Count; i++)
		{
			if (IsBusyByEntryPoint(i))
			{
				continue;
			}
			Vector3 entryPoint = RevisionTurn(m_EntryPointList[i]);
			// The first free entry point, in list order, whose squared distance is within
			// ENTRY_DISTANCE_LIMIT_SQR wins.
			if (!((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR))
			{
				RoutineParam routineParam = new RoutineParam();
				routineParam.index = i;
				routineParam.actionType = (Type)i;
				routineParam.useMask = 1 << i;
				// The bit is claimed immediately, so no second character can take this point until
				// Finish clears it.
				m_UsedMask |= routineParam.useMask;
				return CreateParam(CharacterState.Decoparts_Sports16HammerThrow, routineParam);
			}
		}
		return null;
	}

	protected override void Awake()
	{
		base.Awake();
		m_UsedMask = 0;
		Resethammer();
		m_HammerParams.m_Particle.Stop();
	}

	public void Update()
	{
		base.Update();
		if (objManager != null && !objManager.IsFixed())
		{
			StopHammerAnimation();
			Resethammer();
		}
	}

	/// <summary>
	/// Only index 0 is tracked as the target. Registrations at other indices are ignored.
	/// </summary>
	public void RegisterTarget(CharacterState_Decoparts_Sports16HammerThrow chara, int index)
	{
		if (index == 0)
		{
			m_TargetCharacter = chara;
		}
	}

	public void UnregisterTarget(CharacterState_Decoparts_Sports16HammerThrow chara, int index)
	{
		if (index == 0)
		{
			m_TargetCharacter = null;
		}
	}

	public bool IsTargetExist()
	{
		return m_TargetCharacter != null;
	}

	/// <summary>
	/// Returns true when no target is registered, so callers waiting for a state go on. The
	/// comparison relies on the declared order of TargetState.
	/// </summary>
	public bool IsTargetStateOver(CharacterState_Decoparts_Sports16HammerThrow.TargetState state)
	{
		if (m_TargetCharacter == null)
		{
			return true;
		}
		return state <= m_TargetCharacter.m_TargetState;
	}

	/// <summary>
	/// Has no null check, so call it only while IsTargetExist is true.
	/// </summary>
	public Vector3 GetTargetPosition()
	{
		return m_TargetCharacter.character.transform.localPosition;
	}

	public void Finish(int useMask)
	{
		// Clears only the given bits. Other claimed entry points stay busy.
		m_UsedMask &= ~useMask;
	}

	public Vector3 GetHammerPosition()
	{
		// Adds this object's local position, which gives the same parent space that IsUsable
		// measures character positions in.
		return m_HammerParams.m_Hammer.transform.localPosition + base.transform.localPosition;
	}

	public void HideHammer()
	{
		m_HammerParams.m_Hammer.gameObject.SetActive(false);
	}

	public void Resethammer()
	{
		m_HammerParams.m_Hammer.transform.localPosition = RevisionTurn(m_HammerParams.m_EndPoint[0]);
		m_HammerParams.m_Hammer.transform.localRotation = Quaternion.Euler(Vector3.zero);
		m_HammerParams.m_Hammer.gameObject.SetActive(true);
		m_HammerParams.m_Particle.Stop();
	}

	public void StartHammerAnimation(Action<CharaAnime> onComplete)
	{
		// Any running flight is stopped first, so only one coroutine moves the hammer.
		StopHammerAnimation();
		m_HammerAnimation = _HammerAnimation(onComplete);
		StartCoroutine(m_HammerAnimation);
	}

	public void StopHammerAnimation()
	{
		if (m_HammerAnimation != null)
		{
			StopCoroutine(m_HammerAnimation);
			m_HammerAnimation = null;
		}
	}

	private IEnumerator _HammerAnimation(Action<CharaAnime> onComplete)
	{
		exSprite hammer = m_HammerParams.m_Hammer;
		Vector3 startPoint = RevisionTurn(m_HammerParams.m_StartPoint);
		int endPointIndex = UnityEngine.Random.Range(0, m_HammerParams.m_EndPoint.Count);
		Vector3 endPoint = RevisionTurn(m_HammerParams.m_EndPoint[endPointIndex]);
		float height = UnityEngine.Random.Range(m_HammerParams.m_HeightRange[0], m_HammerParams.m_HeightRange[1]);
		float airTime = UnityEngine.Random.Range(m_HammerParams.m_AirTimeRange[0], m_HammerParams.m_AirTimeRange[1]);
		// A quadratic curve whose control point sits above the midpoint by height along
		// Character.JumpVector. For example, start (0,0,0) and end (4,0,0) give the midpoint
		// (2,0,0) plus JumpVector*height.
		Bezier2 bezier = new Bezier2(startPoint, (startPoint + endPoint) * 0.5f + Character.JumpVector * height, endPoint);
		hammer.gameObject.SetActive(true);
		m_HammerParams.m_Particle.Stop();
		hammer.transform.localPosition = startPoint;
		Vector3 before = startPoint;
		float nowTime = 0f;
		float maxTime = airTime;
		while (nowTime < maxTime)
		{
			nowTime += Time.deltaTime;
			// Clamp01 keeps the overshooting last frame, where nowTime exceeds airTime, exactly at
			// t = 1.
			hammer.transform.localPosition = bezier.GetPointAtTime(Mathf.Clamp01(nowTime / maxTime));
			// The hammer tilts 45 degrees one way while falling and the other way while rising.
			// Both signs flip when the object is turned.
			if (hammer.transform.localPosition.y < before.y)
			{
				hammer.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, IsTurned() ? 45 : (-45)));
			}
			else
			{
				hammer.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, IsTurned() ? (-45) : 45));
			}
			before = hammer.transform.localPosition;
			yield return null;
		}
		// On landing the particles play, the hammer snaps flat onto the end point, and the
		// callback receives the reaction tied to that end point.
		m_HammerParams.m_Particle.Play();
		hammer.transform.localPosition = endPoint;
		hammer.transform.localRotation = Quaternion.Euler(Vector3.zero);
		onComplete.Invoke(m_HammerParams.m_EndReaction[endPointIndex]);
		yield return null;
	}
}
