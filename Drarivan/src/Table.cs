/*
 * Assigns the seats at a table to characters and animates the table's teapots and tea. IsUsable
 * picks the first entry point near the character whose route leads to a free seat, sets that
 * seat's bit in busyBit and returns a RoutineParam holding the transformed entry, approach, seat
 * and look positions. Finish must later get that same RoutineParam to free the seat and, when tea
 * pouring is on, reset the teapots and that seat's tea. Awake caches the teapot start positions
 * and the Animation components that Finish and the Play methods use.
 */
using UnityEngine;
using System;

public class Table : DecopartsManager
{
	/// <summary>
	/// Entry point i uses routes[i], so routes needs at least as many elements as entryPoints.
	/// </summary>
	[SerializeField] public Vector3[] entryPoints;
	[SerializeField] public Route[] routes;
	/// <summary>
	/// Indexed by Route.sitPointIndex, like sitLookPoints; the element count also sets allBusy.
	/// </summary>
	[SerializeField] public Vector3[] sitPoints;
	[SerializeField] public Vector3[] sitLookPoints;

	[SerializeField] public float sittingTime = 0.6f;
	[SerializeField] public float minSitTime = 20.0f;
	[SerializeField] public float maxSitTime = 40.0f;

	[SerializeField] public bool teaPourFlag = false;
	[SerializeField] bool m_isEatAnimeFlag = false;

	[SerializeField] public GameObject teapotL;
	[SerializeField] public GameObject teapotR;
	[SerializeField] public GameObject[] teaParents;

	/// <summary>
	/// When non-empty, holds the tea-pouring flag for each entry point index and takes precedence
	/// over teaPourFlag in IsUsable.
	/// </summary>
	[SerializeField] private bool[] m_UsedTeaAnimationList;

	Vector3 m_teapotDefaultPositionL;
	Vector3 m_teapotDefaultPositionR;
	private Animation m_TeapotAnimationL;
	private Animation m_TeapotAnimationR;
	/// <summary>
	/// Has room for four tea animations, so only seats 0 to 3 have one; Finish skips the tea reset
	/// for higher indices.
	/// </summary>
	private Animation[] m_TeaAnimations = new Animation[4];

	/// <summary>
	/// Bit n set means seat n is taken; allBusy is the value with every seat bit set.
	/// </summary>
	int busyBit;
	int allBusy;


	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return busyBit != 0;
	}

	public override bool IsAllBusy()
	{
		return busyBit == allBusy;
	}

	public override bool IsPlayingAnimation()
	{
		return false;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Maps the entry point to its seat, so two entry points that share a seat report the same
		// state.
		return (((1 << routes[entryPointIndex].sitPointIndex) & busyBit) != 0);
	}

	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		// For example, four seats give (1 << 4) - 1 = 15, binary 1111.
		allBusy = (1 << sitPoints.Length) - 1;

		// The teapot and tea Animation fields are filled only when some tea pouring is enabled;
		// otherwise they stay null.
		if(teaPourFlag || Array.IndexOf(m_UsedTeaAnimationList, true) >= 0) {
			m_teapotDefaultPositionL = teapotL.transform.localPosition;
			m_teapotDefaultPositionR = teapotR.transform.localPosition;
			m_TeapotAnimationL = teapotL.GetComponent<Animation> ();
			m_TeapotAnimationR = teapotR.GetComponent<Animation> ();
			for(int i = 0; i < teaParents.Length; i++)
			{
				m_TeaAnimations [i] = teaParents [i].GetComponent<Animation> ();
			}
		}
	}

	public void Finish(RoutineParam param)
	{
		// Frees only the seat in param.index, e.g. index 2 clears the bit with value 4; masking
		// with 31 keeps the shift within an int's 32 bits.
		busyBit &= ~(1 << (param.index & 31));

		// Tests the table-wide teaPourFlag, not the per-entry flag in param.
		if(teaPourFlag) {
			if (m_TeapotAnimationL.isPlaying) {
				m_TeapotAnimationL.Stop();
			}
			// Restores the position cached in Awake and zero local rotation, so the next pour
			// starts from the same pose.
			teapotL.transform.localPosition = m_teapotDefaultPositionL;
			teapotL.transform.localEulerAngles = Vector3.zero;

			if (m_TeapotAnimationR.isPlaying) {
				m_TeapotAnimationR.Stop();
			}
			teapotR.transform.localPosition = m_teapotDefaultPositionR;
			teapotR.transform.localEulerAngles = Vector3.zero;

			if (param.index > (m_TeaAnimations.Length - 1)) {
				return;
			}

			if (m_TeaAnimations[param.index].isPlaying) {
				m_TeaAnimations[param.index].Stop ();
			}
			PlayTeaAnimationDefault (param.index);
		}
	}


	protected override Param IsUsable(Character chara)
	{
		// Character position relative to the table, passed through RevisionTurn before it is
		// compared with the raw entryPoints.
		Vector3 localPos = RevisionTurn(chara.transform.localPosition - transform.localPosition);
		for(int i = 0; i < entryPoints.Length; i++) {
			Vector3 entryPoint = entryPoints[i];
			// Comparing squared lengths avoids a square root.
			if ((entryPoint - localPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			Route route = routes[i];

			// For example, sitPointIndex 2 gives sitBit 4; with busyBit 1 the seat is free and
			// busyBit becomes 5.
			int sitBit = 1 << route.sitPointIndex;
			if ((busyBit & sitBit) != 0) {
				continue;
			}

			// The seat is claimed before the param is returned, so later calls skip it until
			// Finish clears the bit.
			busyBit |= sitBit;

			RoutineParam param = new RoutineParam ();

			if (m_UsedTeaAnimationList != null && m_UsedTeaAnimationList.Length > 0) {
				// Indexed by entry point i, not by seat, so the list needs an element for every
				// entry point used.
				param.teaPourFlag = m_UsedTeaAnimationList [i];
			} else {
				param.teaPourFlag = this.teaPourFlag;
			}

			param.entryPoint = TransformPoint(entryPoint);
			param.sitStartPoint = TransformPoint(route.sitStartPoint);
			param.sitPoint = TransformPoint(sitPoints[route.sitPointIndex]);
			param.lookPoint = TransformPoint(sitLookPoints[route.sitPointIndex]);
			param.index = route.sitPointIndex;
			param.isEatFlag = m_isEatAnimeFlag;

			return CreateParam(CharacterState.Decoparts_Table, param);
		}

		return null;
	}


	// アニメションクリップ再生・テーブル編 //

	public void PlayTeapotBeginAnimationL()
	{
		// Plays the ___turn clip when objManager.HasTurned is set; the other teapot methods choose
		// clips the same way.
		if (!m_TeapotAnimationL.IsPlaying("L_Teapot_Begin") || !m_TeapotAnimationL.IsPlaying("L_Teapot_Begin___turn")) {
			if (objManager.HasTurned) {
				m_TeapotAnimationL.Play ("L_Teapot_Begin___turn");
			} else {
				m_TeapotAnimationL.Play ("L_Teapot_Begin");
			}
		}
	}
	public void PlayTeapotMiddleAnimationL()
	{
		if (!m_TeapotAnimationL.IsPlaying("L_Teapot_Middle") || !m_TeapotAnimationL.IsPlaying("L_Teapot_Middle___turn")) {
			if (objManager.HasTurned) {
				m_TeapotAnimationL.Play ("L_Teapot_Middle___turn");
			} else {
				m_TeapotAnimationL.Play ("L_Teapot_Middle");
			}
		}
	}
	public void PlayTeapotEndAnimationL()
	{
		if (!m_TeapotAnimationL.IsPlaying("L_Teapot_End") || !m_TeapotAnimationL.IsPlaying("L_Teapot_End___turn")) {
			if (objManager.HasTurned) {
				m_TeapotAnimationL.Play ("L_Teapot_End___turn");
			} else {
				m_TeapotAnimationL.Play ("L_Teapot_End");
			}
		}
	}

	public void PlayTeapotBeginAnimationR()
	{
		if (!m_TeapotAnimationL.IsPlaying("R_Teapot_Begin") || !m_TeapotAnimationR.IsPlaying("R_Teapot_Begin___turn")) {
			if (objManager.HasTurned) {
				m_TeapotAnimationR.Play ("R_Teapot_Begin___turn");
			} else {
				m_TeapotAnimationR.Play ("R_Teapot_Begin");
			}
		}
	}
	public void PlayTeapotMiddleAnimationR()
	{
		if (!m_TeapotAnimationL.IsPlaying("R_Teapot_Middle") || !m_TeapotAnimationR.IsPlaying("R_Teapot_Middle___turn")) {
			if (objManager.HasTurned) {
				m_TeapotAnimationR.Play ("R_Teapot_Middle___turn");
			} else {
				m_TeapotAnimationR.Play ("R_Teapot_Middle");
			}
		}
	}
	public void PlayTeapotEndAnimationR()
	{
		if (!m_TeapotAnimationL.IsPlaying("R_Teapot_End") || !m_TeapotAnimationR.IsPlaying("R_Teapot_End___turn")) {
			if (objManager.HasTurned) {
				m_TeapotAnimationR.Play ("R_Teapot_End___turn");
			} else {
				m_TeapotAnimationR.Play ("R_Teapot_End");
			}
		}
	}

	public void PlayTeaAnimationBegin(int index)
	{
		// Clip names end in the seat index, e.g. index 2 plays TeaAnimation_Begin2 or
		// TeaAnimation_Begin2___turn.
		if (!m_TeaAnimations [index].IsPlaying ("TeaAnimation_Begin" + index)) {
			if (objManager.HasTurned) {
				m_TeaAnimations [index].Play ("TeaAnimation_Begin" + index + "___turn");
			} else {
				m_TeaAnimations [index].Play ("TeaAnimation_Begin" + index);
			}
		}
	}
	public void PlayTeaAnimationDefault(int index)
	{
		if (!m_TeaAnimations [index].IsPlaying ("TeaAnimation_Default" + index)) {
			m_TeaAnimations [index].Play ("TeaAnimation_Default" + index);
		}
	}
	public void PlayTeaAnimationEnd(int index)
	{
		if (!m_TeaAnimations [index].IsPlaying ("TeaAnimation_End" + index)) {
			if (objManager.HasTurned) {
				m_TeaAnimations [index].Play ("TeaAnimation_End" + index + "___turn");
			} else {
				m_TeaAnimations [index].Play ("TeaAnimation_End" + index);
			}
		}
	}

	[Serializable]
	public class Route
	{
		public Vector3 sitStartPoint;
		public int sitPointIndex;
	};
	[Serializable]
	public class RoutineParam
	{
		// お茶を入れる
		public bool teaPourFlag;

		// 食事をするか
		public bool isEatFlag;

		public Vector3 entryPoint;
		public Vector3 sitStartPoint;
		public Vector3 sitPoint;
		public Vector3 lookPoint;

		/// <summary>
		/// Seat index that Finish uses to clear the busy bit and to pick the tea animation.
		/// </summary>
		public int index;
	};
}
