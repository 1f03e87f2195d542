/*
 * Runs a tree house decoration with one entrance shared by up to m_MaxEnteringCount characters,
 * plus fruit tips that hop off and regrow when it is tapped. IsUsable counts a nearby character in
 * and returns turned path points, and Finish counts it out. Awake records each tip's resting and
 * landing positions in normal and mirrored form. TapAction starts one coroutine per chosen tip
 * that arcs it out, spins it and fades it, then _WaitOnFruitsTips regrows it at rest.
 * DecopartsMoved stops those coroutines and puts the tips and the door back for the current turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FruitsTreeHouse : DecopartsManager
{
	[Serializable]
	public class FruitsTip
	{
		public GameObject tips;

		public Vector3 defaultPosition;

		public Vector3 flippedPosition;

		/// <summary>
		/// Authored landing spot for the hop, and flipBouncePosition is derived from it in Awake.
		/// </summary>
		public Vector3 bouncePosition;

		public Vector3 flipBouncePosition;

		public float bounceTime = 2f;

		public Vector3 bezierOffset;

		/// <summary>
		/// True while a tip's coroutines run, so a tap never starts a second action on the same
		/// tip.
		/// </summary>
		public bool jumped;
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
	}

	[SerializeField]
	protected Vector3 m_EntryPoint;

	[SerializeField]
	protected Vector3 m_ThresholdPoint;

	[SerializeField]
	protected Vector3 m_StayPoint;

	[SerializeField]
	protected float m_ThresholdPointReachTime = 0.8f;

	[SerializeField]
	protected float m_StayPointReachTime = 0.8f;

	[SerializeField]
	protected float m_StayAnimTime = 0.8f;

	[SerializeField]
	protected int m_MaxEnteringCount = 2;

	[SerializeField]
	protected int m_MinStayCount = 3;

	[SerializeField]
	protected int m_MaxStayCount = 5;

	[SerializeField]
	protected float m_ExitRoomInterval = 1f;

	[SerializeField]
	protected CharacterState changeState = CharacterState.Decoparts_FruitsTreeHouse;

	[SerializeField]
	protected GameObject m_CloseDoorObject;

	[SerializeField]
	protected GameObject m_OpenDoorObject;

	/// <summary>
	/// Characters counted in by IsUsable and not yet counted out by Finish.
	/// </summary>
	protected int m_EnteringCount;

	private int m_OpenDoorRequestCount;

	private int m_LockRequestCount;

	private float m_LastExitTime;

	[SerializeField]
	private Transform m_FruitsTipRoot;

	[SerializeField]
	private float m_TipsAliveAtTime = 6f;

	[SerializeField]
	private FruitsTip[] tips;

	[SerializeField]
	private bool m_EditFruitsTipPath;

	/// <summary>
	/// Filled in Awake and emptied in OnDestroy, so it lists the tree houses that currently exist.
	/// </summary>
	private static List<FruitsTreeHouse> decoHouses = new List<FruitsTreeHouse>();

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[1] { m_EntryPoint });
	}

	public override bool IsBusy()
	{
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy()
	{
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	/// <summary>
	/// The index is ignored because every character shares the single entrance.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish()
	{
		m_EnteringCount--;
	}

	protected override void Awake()
	{
		base.Awake();
		m_EnteringCount = 0;
		decoHouses.Add(this);
		for (int i = 0; i < tips.Length; i++)
		{
			// Negating only x matches the -1 x scale used for a turned house, so both layouts are
			// worked out once here. Each tip's tips object must be assigned or this throws.
			tips[i].defaultPosition = tips[i].tips.transform.localPosition;
			Vector3 flippedPosition = tips[i].defaultPosition;
			flippedPosition.x *= -1f;
			tips[i].flippedPosition = flippedPosition;
			Vector3 flipBouncePosition = tips[i].bouncePosition;
			flipBouncePosition.x *= -1f;
			tips[i].flipBouncePosition = flipBouncePosition;
		}
	}

	public void DecopartsMoved()
	{
		_InitTips();
		ResetDoor();
	}

	private void _InitTips()
	{
		for (int i = 0; i < tips.Length; i++)
		{
			// Stops every coroutine on this component, so no running tip action can move a tip
			// after it has been reset.
			StopAllCoroutines();
			exSprite tipSprite = tips[i].tips.GetComponent<exSprite>();
			tipSprite.color = new Color(1f, 1f, 1f, 1f);
			tips[i].tips.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
			tips[i].tips.transform.localScale = (IsTurned() ? new Vector3(-1f, 1f, 1f) : Vector3.one);
			tips[i].tips.transform.localPosition = (IsTurned() ? tips[i].flippedPosition : tips[i].defaultPosition);
			tips[i].jumped = false;
		}
	}

	public override void TapAction()
	{
		if (tips.Length == 0)
		{
			return;
		}
		// Picks between 0 and tips.Length tips inclusive, always starting from the first. With
		// three tips a roll of 2 starts tips 0 and 1, delayed by 0 and 0.01 seconds.
		int tipCount = UnityEngine.Random.Range(0, tips.Length + 1);
		for (int i = 0; i < tipCount; i++)
		{
			if (!tips[i].jumped)
			{
				StartCoroutine(_RandomFruitsTipAction(tips[i], (float)i / 100f));
			}
		}
	}

	private IEnumerator _RandomFruitsTipAction(FruitsTip tips, float interval = 0f)
	{
		tips.jumped = true;
		yield return new WaitForSeconds(interval);
		exSprite sprite = tips.tips.GetComponent<exSprite>();
		Vector3 offset = tips.bezierOffset;
		Vector3 startPosition = (IsTurned() ? tips.flippedPosition : tips.defaultPosition);
		Vector3 targetPosition = (IsTurned() ? tips.flipBouncePosition : tips.bouncePosition);
		// The control point is scaled by bounceTime/4. With the default of 2 that is half of
		// start+target+offset, which is the midpoint plus half the offset.
		Bezier2 curveBezier = new Bezier2(startPosition, (startPosition + targetPosition + offset) * tips.bounceTime / 4f, targetPosition);
		float t = 0f;
		// Once a third of span has passed, t advances at double speed. With span 0.5 the flight
		// takes about 0.17 + 0.17 = 0.33 seconds.
		float span = tips.bounceTime / 4f;
		while (t < span)
		{
			float value = Mathf.Clamp01(t / span);
			tips.tips.transform.localPosition = curveBezier.GetPointAtTime(value);
			if (t > span / 3f)
			{
				t += Time.deltaTime * 2f;
			}
			else
			{
				t += Time.deltaTime;
			}
			yield return null;
		}
		// Snaps to the exact target because the loop ends before value reaches 1.
		tips.tips.transform.localPosition = targetPosition;
		yield return null;
		float rotateStart = 0f;
		// The angle counter grows by 100 per second up to a value from 10 to 359, so the spin
		// lasts 0.1 to 3.59 seconds. Tip 0 has an interval of 0 and so does not rotate.
		float fruitsJumptime = (float)UnityEngine.Random.Range(10, 360);
		while (rotateStart < fruitsJumptime)
		{
			rotateStart += Time.deltaTime * 100f;
			tips.tips.transform.rotation = Quaternion.Euler(0f - rotateStart * interval / 2f, 0f, 0f + rotateStart * interval);
			yield return null;
		}
		// With the default of 6 seconds the tip rests for 1.5 seconds, then alpha falls linearly
		// to 0 over 3 seconds, because tt2/alive*2 reaches 1 at alive/2.
		yield return new WaitForSeconds(m_TipsAliveAtTime / 4f);
		for (float tt2 = 0f; tt2 < m_TipsAliveAtTime / 2f; tt2 += Time.deltaTime)
		{
			sprite.color = new Color(1f, 1f, 1f, 1f - Mathf.Clamp01(tt2 / m_TipsAliveAtTime * 2f));
			yield return null;
		}
		// Waiting on the nested coroutine keeps jumped true until the regrow has finished.
		yield return StartCoroutine(_WaitOnFruitsTips(tips));
	}

	private IEnumerator _WaitOnFruitsTips(FruitsTip tips)
	{
		tips.tips.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		tips.tips.transform.localPosition = (IsTurned() ? tips.flippedPosition : tips.defaultPosition);
		tips.tips.transform.localScale = Vector3.zero;
		exSprite sprite = tips.tips.GetComponent<exSprite>();
		yield return null;
		for (float t = 0f; t < m_TipsAliveAtTime / 2f; t += Time.deltaTime)
		{
			// Grows from nothing to full size and full alpha in alive/15 seconds (0.4 by default),
			// then holds for the rest of the alive/2 window. The x scale is negated when the house
			// is turned so the tip stays mirrored.
			float value = 0f + Mathf.Clamp01(t / m_TipsAliveAtTime * 15f);
			sprite.color = new Color(1f, 1f, 1f, value);
			tips.tips.transform.localScale = new Vector3(IsTurned() ? (0f - value) : value, value, value);
			yield return null;
		}
		yield return null;
		sprite.color = new Color(1f, 1f, 1f, 1f);
		tips.tips.transform.localScale = (IsTurned() ? new Vector3(-1f, 1f, 1f) : Vector3.one);
		yield return null;
		// Cleared last, so the tip can only be picked again once it is fully restored.
		tips.jumped = false;
	}

	private void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	public static FruitsTreeHouse GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0)
		{
			return null;
		}
		// Unity's null comparison drops destroyed houses, and only fixed houses with a free place
		// are kept before one is picked uniformly.
		FruitsTreeHouse[] availableHouses = decoHouses.Where((FruitsTreeHouse house) => house != null && house.objManager != null && house.objManager.IsFixed() && !house.IsAllBusy()).ToArray();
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
		Vector3 entryPoint = RevisionTurn(m_EntryPoint);
		if (0 < m_MaxEnteringCount)
		{
			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				return null;
			}
			// The count rises as soon as a route is handed out, so Finish must be called once for
			// each successful call to free the place.
			m_EnteringCount++;
			RoutineParam routineParam = new RoutineParam();
			routineParam.entryPoint = entryPoint;
			routineParam.thresholdPoint = RevisionTurn(m_ThresholdPoint);
			routineParam.stayPoint = RevisionTurn(m_StayPoint);
			routineParam.stayAnimTime = m_StayAnimTime;
			routineParam.minStayCount = m_MinStayCount;
			routineParam.maxStayCount = m_MaxStayCount;
			routineParam.thresholdPointReachTime = m_ThresholdPointReachTime;
			routineParam.stayPointReachTime = m_StayPointReachTime;
			return CreateParam(changeState, routineParam);
		}
		return null;
	}

	/// <summary>
	/// Lock and unlock calls must pair, because any surplus of locks blocks PlayTapAnimation.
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
		// The door stays open until every OpenDoor has a matching CloseDoor. ToggleLightUp runs on
		// every close and is empty in this class.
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
		// Forces the door shut and drops any outstanding open requests, as DecopartsMoved does
		// after a move.
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);
	}

	public bool CanExitRoom()
	{
		// Returns true at most once per m_ExitRoomInterval seconds and records the time only when
		// it returns true.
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
	}

	public virtual void ToggleLightUp()
	{
	}

	public bool IsAnimating()
	{
		// Treats a destroyed object or a missing Animation as busy, so PlayTapAnimation does
		// nothing in that case.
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
