/*
 * Runs a bonfire prop that several characters can join at once. IsUsable gives each nearby
 * character the first free place in m_UseFlag together with that place's points and timings, and
 * Finish releases the place and the count again. Each instance adds itself to a static list on
 * Awake and removes itself on OnDestroy, and GetRandomDecoHouse picks among the listed instances
 * that are fixed and not full. FireHandleEvent, Fade and HidePotate switch the fire sprite,
 * particles, sound and potato sprite, and _Reset returns them and all counters to idle.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Bonfire prop shared by up to m_MaxEnteringCount characters; it counts entries and marks each
/// taken place in a bit mask.
/// </summary>
public class AutamnBonfire : DecopartsManager
{
	public enum ActionType
	{
		DEFAULT,
		RANDOM,
		ACTION,
	}

	public enum DECO_TYPE
	{
		BONFIRE,
	}

	[SerializeField]
	public static float m_BonfirePercent = 50f;

	[SerializeField]
	public float waitTimeOnTop = 0.5f;

	[SerializeField]
	public float m_StayAnimTime = 0.8f;

	[SerializeField]
	public float m_ExitRoomInterval = 1f;

	[SerializeField]
	protected Vector3[] m_EntryPoint;

	[SerializeField]
	protected Vector3[] m_MiddlePoint;

	[SerializeField]
	protected Vector3[] m_StayPoint;

	[SerializeField]
	protected Vector3[] m_SitOffset;

	[SerializeField]
	public float m_MinTime = 10f;

	[SerializeField]
	public float m_MaxTime = 30f;

	[SerializeField]
	private int m_MaxEnteringCount;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_AutamnBonFire;

	[SerializeField]
	public float[] m_ThresholdPointReachTime;

	[SerializeField]
	public float[] m_StayPointReachTime;

	[SerializeField]
	private bool simultaneousUse;

	[SerializeField]
	public DECO_TYPE m_DecoType;

	[SerializeField]
	private AutamnBonfire.ActionType[] m_Types;

	[SerializeField]
	private ParticleEmitter[] m_Particles;

	[SerializeField]
	public GameObject m_Fire;

	[SerializeField]
	public GameObject m_Potato;

	[SerializeField]
	private float fadeTime = 2.0f;

	public Color transparent = new Color (1f, 1f, 1f, 0f);
	private Color fullColor  = new Color (1f, 1f, 1f, 1f);

	/// <summary>
	/// The number of characters currently using the bonfire; IsAllBusy compares it with
	/// m_MaxEnteringCount.
	/// </summary>
	private int m_EnteringCount;
	/// <summary>
	/// Bit n is set while place n is taken.
	/// </summary>
	private int m_UseFlag;
	private int m_LockRequestCount;
	private int m_OpenDoorRequestCount;
	private float m_LastExitTime;

	/// <summary>
	/// A registry of live instances shared by all bonfires and read by GetRandomDecoHouse.
	/// </summary>
	private static List<AutamnBonfire> decoHouses = new List<AutamnBonfire>();

	public bool Playing {get; set;}

	public class RoutineParam
	{
		public AutamnBonfire.ActionType type;
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 stayPoint;
		public Vector3 sitOffset;
		public float thresholdPointReachTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public float minTime;
		public float maxTime;
		public int index;
		public int useFlag;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoint);
	}

	public override bool IsBusy() { return m_EnteringCount > 0; }
	public override bool IsAllBusy() { return m_EnteringCount >= m_MaxEnteringCount;}
	/// <summary>
	/// Places are not tied to entry points, so any index reports busy only when the bonfire is
	/// full.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i){ return IsAllBusy(); }
	public override bool IsPlayingAnimation() { return IsAllBusy(); }

	public void Finish(int pUseFlag)
	{
		Playing = false;
		m_UseFlag &= ~pUseFlag;
		// The clamp that follows keeps an extra Finish call from driving the count negative; for
		// example, a second Finish at 0 leaves it at 0.
		m_EnteringCount--;
		if (m_EnteringCount < 0)
		{
			m_EnteringCount = 0;
		}
	}

	public void ResetBonfire()
	{
		_Reset ();
	}

	private void _Reset()
	{
		Playing = false;
		// FireHandleEvent(false) also stops the first particle emitter, and Fade(false) hides the
		// fire and shows the potato at full white straight away.
		FireHandleEvent (false);
		Fade (false);
		StopSE ();
		m_EnteringCount = 0;
		m_UseFlag = 0;
	}

	protected override void Awake()
	{
		base.Awake();
		decoHouses.Add(this);
		Playing = false;
	}

	private void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	public void HidePotate()
	{
		m_Potato.GetComponent<exSprite> ().color = transparent;
		m_Potato.GetComponent<exSprite> ().enabled = false;
	}

	public void FireHandleEvent(bool visible)
	{
		if (m_DecoType == DECO_TYPE.BONFIRE) {
			if (visible) {
				var color = Color.white;
				m_Fire.GetComponent<exSprite> ().color = color;
				m_Fire.GetComponent<exSprite> ().enabled = true;
			}
			if (m_Particles.Length > 0) {
				// Particles emit only while the fire is visible and at least one character is
				// present.
				m_Particles [0].emit = visible && IsBusy ();
			}
			if (visible) {
				EL_Singleton<SoundManager>.GetInstance ().Play (bgm, -1);
			}
		}
	}

	public void Fade(bool usedelay = true)
	{
		if (m_DecoType == DECO_TYPE.BONFIRE) {
			if (usedelay) {
				// The coroutine fades the potato in from transparent toward white over fadeTime.
				StartCoroutine (_fade (m_Potato, false));
			} else {
				m_Fire.GetComponent<exSprite> ().enabled = false;
				Color fireColor = Color.white;
				m_Fire.GetComponent<exSprite> ().color = fireColor;
				m_Potato.GetComponent<exSprite> ().color = Color.white;
				m_Potato.GetComponent<exSprite> ().enabled = true;
			}
		}
	}

	private IEnumerator _fade(GameObject go, bool visible = false)
	{
		exSprite sp = go.GetComponent<exSprite> ();
		if (sp == null)
			yield break;

		// The colour follows elapsed time: with a fadeTime of 2, after 1 second the alpha is 0.5;
		// the loop stops once the elapsed time reaches fadeTime.
		for (float _t = 0; _t < fadeTime; _t += Time.deltaTime) {
			sp.color = Color.Lerp (transparent, Color.white, _t / fadeTime);
			sp.enabled = true;
			yield return null;
		}

		yield return null;
	}

	public void StopSE()
	{
		EL_Singleton<SoundManager>.GetInstance ().StopSE (bgm);
	}

	public static AutamnBonfire GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0) {
			return null;
		}

		// A house counts as usable only if it still exists, has an objManager, that manager
		// reports fixed, and the house has a free place.
		AutamnBonfire[] usableHouses = decoHouses.Where(house => house != null && house.objManager != null ? house.objManager.IsFixed() && !house.IsAllBusy() : false).ToArray();

		if (usableHouses.Length <= 0)
		{
			return null;
		}

		// Integer Range excludes the upper bound, so index is always a valid element of
		// usableHouses.
		int index = UnityEngine.Random.Range(0, usableHouses.Length);
		return usableHouses[index];
	}

	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// Rejects the character as soon as m_EnteringCount reaches m_MaxEnteringCount.
		if ( IsAllBusy() ) { return null; }

		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

		// The loop only decides whether the character is near any entry point; the place given is
		// always the first free one in m_UseFlag, not i.
		for (int i = 0; i < m_MaxEnteringCount; ++i)
		{
			Vector3 entryPoint = RevisionTurn(m_EntryPoint[i]);
			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) { continue; }

			int place = 0;
			// The scan stops at the last place even if that place's bit is set: with three places,
			// a mask of 0b011 gives place 2 and a mask of 0b001 gives place 1.
			while (place < m_MaxEnteringCount - 1 && (m_UseFlag & (1 << place)) != 0) { ++place; }
			m_UseFlag |= 1 << place;

			RoutineParam p = new RoutineParam ();
			// All per-place arrays need at least m_MaxEnteringCount elements, since
			// the place index indexes them.
			p.entryPoint = RevisionTurn(m_EntryPoint[place]);
			p.stayPoint = RevisionTurn(m_StayPoint[place]);
			p.middlePoint = RevisionTurn(m_MiddlePoint[place]);
			p.sitOffset = RevisionTurn(m_SitOffset[place]);
			p.type = m_Types [place];
			p.stayAnimTime = m_StayAnimTime;
			p.minTime = m_MinTime;
			p.maxTime = m_MaxTime;
			p.index = place;
			// Finish clears this same bit when the character leaves.
			p.useFlag = 1 << place;

			p.thresholdPointReachTime = m_ThresholdPointReachTime[place];
			p.stayPointReachTime = m_StayPointReachTime [place];

			// The count rises here and falls in Finish, and it drives IsBusy, IsAllBusy and the
			// particle emission.
			m_EnteringCount++;
			return CreateParam (changeState, p);
		}

		return null;
	}
}
