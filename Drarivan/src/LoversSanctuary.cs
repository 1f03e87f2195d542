/*
 * Runs a two-seat decoration that plays a bell and star effect once two characters have sat down,
 * or one in stand-alone mode. IsUsable hands out seats by setting bits in m_UsingBits, characters
 * report sitting through SetSitDown into m_SitChair, and Finish releases their seat bit. Update
 * drives a state machine from READY through SITWAIT and SELECT to LIGHT1 and LIGHT2, and it locks
 * new claims once the seats fill. Clear runs on Awake, position change and turn change. It resets
 * the cycle and destroys tracked hearts but leaves m_UsingBits as it is.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoversSanctuary : DecopartsManager
{
	public class RoutineParam
	{
		public int index;

		public int useMask;

		public Vector3 entryPoint;

		public Vector3 sitStartPoint;

		public Vector3 sitPoint;

		public float sitSpeedTime;

		public float teaWaitTime;

		public float minSittingTime;

		public float maxSittingTime;

		public int continuancePercent;
	}

	/// <summary>
	/// The cycle runs READY, SITWAIT, SELECT, LIGHT1, LIGHT2 and returns to READY through Clear;
	/// Update has no case for NUM.
	/// </summary>
	public enum STATE
	{
		READY,
		SITWAIT,
		SELECT,
		LIGHT1,
		LIGHT2,
		NUM
	}

	[SerializeField]
	private bool m_DebugSphere;

	[SerializeField]
	private Vector3[] m_EntryPoints;

	[SerializeField]
	private Vector3[] m_SitStartPoints;

	[SerializeField]
	private Vector3[] m_SitPoints;

	[SerializeField]
	private Vector3 m_ToJumpPoint;

	[SerializeField]
	private float m_SitSpeedTime;

	[SerializeField]
	private float m_MinSitTime;

	[SerializeField]
	private float m_MaxSitTime;

	[SerializeField]
	private int m_ContinuancePercent;

	[SerializeField]
	private GameObject m_HeartEffectPrefab;

	[SerializeField]
	private Animation m_BellAnim;

	[SerializeField]
	private Animation m_WireAnim;

	private List<GameObject> m_HeartEffectList = new List<GameObject>();

	[SerializeField]
	private GameObject m_StarEffectPrefab;

	/// <summary>
	/// While this is set IsUsable refuses every character; it is raised when the seats fill and
	/// lowered by Clear.
	/// </summary>
	private bool m_LockFlag;

	public STATE m_State = STATE.READY;

	/// <summary>
	/// Seats handed out by IsUsable, bit i for entry point i; only Finish clears them.
	/// </summary>
	private int m_UsingBits;

	/// <summary>
	/// Seats whose occupants have reported sitting through SetSitDown; only bits 0 and 1 are
	/// counted.
	/// </summary>
	private int m_SitChair;

	/// <summary>
	/// Seconds accumulated in SELECT and LIGHT1, reset to zero on each transition out of them.
	/// </summary>
	private float m_WaitTime;

	private bool m_StandAlone;

	public bool LockFlag
	{
		get
		{
			return m_LockFlag;
		}
		set
		{
			m_LockFlag = value;
		}
	}

	public bool StandAlone
	{
		get
		{
			return m_StandAlone;
		}
		set
		{
			m_StandAlone = value;
		}
	}

	protected override void OnChangePosition()
	{
		Clear();
	}

	protected override void OnChangeTurn()
	{
		Clear();
	}

	protected override void Awake()
	{
		base.Awake();
		Clear();
	}

	public STATE GetState()
	{
		return m_State;
	}

	private void Clear()
	{
		m_LockFlag = false;
		m_State = STATE.READY;
		m_SitChair = 0;
		m_WaitTime = 0f;
		m_StandAlone = false;
		BellStopAnim();
		for (int i = 0; i < m_HeartEffectList.Count; i++)
		{
			if (m_HeartEffectList[i] != null)
			{
				UnityEngine.Object.Destroy(m_HeartEffectList[i]);
			}
		}
		m_HeartEffectList.Clear();
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}

	public override bool IsBusy()
	{
		return m_UsingBits != 0;
	}

	public override bool IsAllBusy()
	{
		// e.g. two sit points give mask 3, so both seat bits must be claimed.
		int allMask = (1 << m_SitPoints.Length) - 1;
		return (m_UsingBits & allMask) == allMask;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ((m_UsingBits & (1 << entryPointIndex)) != 0);
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish(int useMask)
	{
		m_UsingBits &= ~useMask;
	}

	protected override Param IsUsable(Character chara)
	{
		if (m_LockFlag)
		{
			return null;
		}
		Vector3 charaPos = chara.transform.localPosition - base.transform.localPosition;
		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			int useBit = 1 << i;
			if ((m_UsingBits & useBit) == 0)
			{
				// Claims succeed only within squared distance 2 of the turn-corrected entry point,
				// about 1.41 units.
				if (!((RevisionTurn(m_EntryPoints[i]) - charaPos).sqrMagnitude > 2f))
				{
					RoutineParam routineParam = new RoutineParam();
					routineParam.index = i;
					routineParam.useMask = useBit;
					routineParam.entryPoint = RevisionTurn(m_EntryPoints[i]);
					routineParam.sitStartPoint = RevisionTurn(m_SitStartPoints[i]);
					routineParam.sitPoint = RevisionTurn(m_SitPoints[i]);
					routineParam.sitSpeedTime = m_SitSpeedTime;
					routineParam.minSittingTime = m_MinSitTime;
					routineParam.maxSittingTime = m_MaxSitTime;
					routineParam.continuancePercent = m_ContinuancePercent;
					m_UsingBits |= useBit;
					return CreateParam(CharacterState.Decoparts_LoversSanctuary, routineParam);
				}
			}
		}
		return null;
	}

	private int GetTotalCount()
	{
		int count = 0;
		// e.g. m_SitChair 0b11 gives 2 and 0b10 gives 1; higher bits are ignored.
		for (int i = 0; i < 2; i++)
		{
			int seatBit = 1 << i;
			if ((m_SitChair & seatBit) != 0)
			{
				count++;
			}
		}
		return count;
	}

	private void ExecStateReady()
	{
		// Two seated characters, or one in stand-alone mode, lock out further claims.
		if (GetTotalCount() >= 2 || (m_StandAlone && GetTotalCount() >= 1))
		{
			m_LockFlag = true;
			m_State = STATE.SITWAIT;
		}
	}

	private void ExecStateSitWait()
	{
		if (GetTotalCount() >= 2 || (m_StandAlone && GetTotalCount() >= 1))
		{
			// Sit reports are wiped here, so SELECT only goes on after characters call SetSitDown
			// again.
			m_SitChair = 0;
			m_State = STATE.SELECT;
		}
	}

	private void ExecStateSelect()
	{
		if (GetTotalCount() >= 2 || (m_StandAlone && GetTotalCount() >= 1))
		{
			m_WaitTime += Time.deltaTime;
			// Effects start once 0.5 s have accumulated while the seat condition holds, and frames
			// where it fails keep the time gathered so far.
			if (m_WaitTime >= 0.5f)
			{
				StartGladEffect();
				BellPlayAnim();
				StartSoundBell();
				m_WaitTime = 0f;
				m_State = STATE.LIGHT1;
			}
		}
	}

	private void ExecStateLight1()
	{
		m_WaitTime += Time.deltaTime;
		// The bell and wire animations stop after 5 s.
		if (m_WaitTime >= 5f)
		{
			BellStopAnim();
			m_WaitTime = 0f;
			m_State = STATE.LIGHT2;
		}
	}

	private void ExecStateLight2()
	{
		// Clear returns the cycle to READY and unlocks only after every claimed seat has been
		// released through Finish.
		if (m_UsingBits == 0)
		{
			Clear();
		}
	}

	protected override void Update()
	{
		base.Update();
		switch (m_State)
		{
		case STATE.READY:
			ExecStateReady();
			break;
		case STATE.SITWAIT:
			ExecStateSitWait();
			break;
		case STATE.SELECT:
			ExecStateSelect();
			break;
		case STATE.LIGHT1:
			ExecStateLight1();
			break;
		case STATE.LIGHT2:
			ExecStateLight2();
			break;
		}
	}

	public bool CreateHeartEffect(Vector3 pos)
	{
		if (m_HeartEffectPrefab == null)
		{
			return false;
		}
		GameObject heart = UnityEngine.Object.Instantiate(m_HeartEffectPrefab);
		if (heart == null)
		{
			return false;
		}
		// Hearts are parented to this object's parent and tracked, so Clear can destroy them.
		heart.transform.parent = base.transform.parent;
		heart.transform.localPosition = pos;
		m_HeartEffectList.Add(heart);
		return true;
	}

	public void SetSitDown(int useBit, bool flag)
	{
		if (flag)
		{
			m_SitChair |= useBit;
		}
		else
		{
			m_SitChair &= ~useBit;
		}
	}

	public void BellPlayAnim()
	{
		if (m_BellAnim != null)
		{
			m_BellAnim["LoversSanctuaryBell"].time = 0f;
			m_BellAnim.Play();
		}
		if (m_WireAnim != null)
		{
			m_WireAnim["LoversSanctuaryWire"].time = 0f;
			m_WireAnim.Play();
		}
	}

	public void BellStopAnim()
	{
		if (m_BellAnim != null)
		{
			m_BellAnim["LoversSanctuaryBell"].time = 0f;
			m_BellAnim.Stop();
			m_BellAnim.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		}
		if (m_WireAnim != null)
		{
			m_WireAnim["LoversSanctuaryWire"].time = 0f;
			m_WireAnim.Stop();
			m_WireAnim.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		}
	}

	public Vector3 GetStandAlonePos()
	{
		// The midpoint of the first two sit points, e.g. (0,0,0) and (4,0,0) give (2,0,0); at
		// least two sit points are needed.
		return Vector3.Lerp(base.RevisionTurn(m_SitPoints[0]), base.RevisionTurn(m_SitPoints[1]), 0.5f);
	}

	public void StarEffect(Vector3 pos)
	{
		if (m_StarEffectPrefab != null)
		{
			GameObject star = UnityEngine.Object.Instantiate(m_StarEffectPrefab);
			if (star != null)
			{
				// Stars are parented to this object but are not tracked, so Clear does not remove
				// them.
				star.transform.parent = base.transform;
				star.transform.localPosition = pos;
			}
		}
	}

	public void StartSoundBell()
	{
		StartCoroutine(CoroutineSoundBell());
	}

	private IEnumerator CoroutineSoundBell()
	{
		// The bell sound follows the start of the effect by 0.3 s.
		yield return new WaitForSeconds(0.3f);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.WEDDINGARCH);
		yield return null;
	}

	public void StartGladEffect()
	{
		StartCoroutine(CoroutineGladEffect());
	}

	private IEnumerator CoroutineGladEffect()
	{
		// Three stars appear 0.3 s apart, and the last one comes 0.6 s after the start.
		StarEffect(RevisionTurn(new Vector3(0f, 11.5f, -1f)));
		yield return new WaitForSeconds(0.3f);
		StarEffect(RevisionTurn(new Vector3(-2f, 10f, -1f)));
		yield return new WaitForSeconds(0.3f);
		StarEffect(RevisionTurn(new Vector3(2f, 9f, -1f)));
		yield return null;
	}
}
