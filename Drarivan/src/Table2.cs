/*
 * Assigns table seats to characters through a bit mask and animates the table's teapots and tea.
 * IsUsable claims the first free seat reachable from an entry point near the character and returns
 * a RoutineParam with transformed positions; Finish takes that param back, frees the seat and, if
 * tea pouring is on, resets the teapots and the seat's tea. Awake caches teapot positions and
 * Animation components only when both teapots are assigned. For that reason every teapot and tea
 * method checks that both teapots are set and does nothing if either is missing.
 */
using UnityEngine;
using System;

public class Table2 : DecopartsManager
{
	/// <summary>
	/// Entry point i uses routes[i], and, when m_UsedTeaAnimationList is non-empty, that list's
	/// element i.
	/// </summary>
	[SerializeField] public Vector3[] entryPoints;
	[SerializeField] public Route[] routes;
	/// <summary>
	/// Indexed by Route.sitPointIndex together with sitLookPoints; the length fixes allBusy.
	/// </summary>
	[SerializeField] public Vector3[] sitPoints;
	[SerializeField] public Vector3[] sitLookPoints;

	[SerializeField] public float sittingTime = 0.6f;
	[SerializeField] public float minSitTime = 20.0f;
	[SerializeField] public float maxSitTime = 40.0f;

	[SerializeField] public bool teaPourFlag = false;

	[SerializeField] public GameObject teapotL;
	[SerializeField] public GameObject teapotR;
	[SerializeField] public GameObject[] teaParents;

	[SerializeField] private bool[] m_UsedTeaAnimationList;

	Vector3 m_teapotDefaultPositionL;
	Vector3 m_teapotDefaultPositionR;
	private Animation m_TeapotAnimationL;
	private Animation m_TeapotAnimationR;
	/// <summary>
	/// Four slots, so only seats 0 to 3 have tea animations.
	/// </summary>
	private Animation[] m_TeaAnimations = new Animation[4];

	/// <summary>
	/// One bit per seat; a set bit marks the seat as taken.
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
		// Checks the bit of the seat that this entry point's route leads to.
		return (((1 << routes[entryPointIndex].sitPointIndex) & busyBit) != 0);
	}

	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		// For example, three seats give (1 << 3) - 1 = 7, binary 111.
		allBusy = (1 << sitPoints.Length) - 1;

		// Both teapots must be assigned for anything to be cached; without them the Animation
		// fields stay null.
		if(teapotL != null && teapotR != null) {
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
		// Clears the seat's bit, e.g. index 1 clears value 2, even when the teapot reset below is
		// skipped.
		busyBit &= ~(1 << (param.index & 31));

		// Needs both the table-wide flag and both teapots; the per-entry flag in param is not
		// consulted.
		if(teaPourFlag && (teapotL != null && teapotR != null)) {
			if (m_TeapotAnimationL.isPlaying) {
				m_TeapotAnimationL.Stop();
			}
			teapotL.transform.localPosition = m_teapotDefaultPositionL;
			teapotL.transform.localEulerAngles = Vector3.zero;

			if (m_TeapotAnimationR.isPlaying) {
				m_TeapotAnimationR.Stop();
			}
			teapotR.transform.localPosition = m_teapotDefaultPositionR;
			teapotR.transform.localEulerAngles = Vector3.zero;

			// Seats above index 3 have no tea animation, so the teapot reset is the last step for
			// them.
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
		// Character offset from the table, passed through RevisionTurn before it is compared with
		// entryPoints.
		Vector3 localPos = RevisionTurn(chara.transform.localPosition - transform.localPosition);
		for(int i = 0; i < entryPoints.Length; i++) {
			Vector3 entryPoint = entryPoints[i];
			// Converting to Vector2 drops z, so only the x and y distance counts against the
			// limit.
			Vector2 diff = entryPoint - localPos;
			if (diff.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			Route route = routes[i];

			// For example, sitPointIndex 3 gives sitBit 8.
			int sitBit = 1 << route.sitPointIndex;
			if ((busyBit & sitBit) != 0) {
				continue;
			}

			// Claimed here so that later calls skip this seat until Finish is called with this
			// param.
			busyBit |= sitBit;

			RoutineParam param = new RoutineParam ();
			// A non-empty list sets the flag per entry point; it needs an element for each index i
			// reached.
			if(m_UsedTeaAnimationList != null && m_UsedTeaAnimationList.Length > 0) {
				param.teaPourFlag = m_UsedTeaAnimationList[i];
			} else {
				param.teaPourFlag = this.teaPourFlag;
			}
			param.entryPoint = TransformPoint(entryPoint);
			param.sitStartPoint = TransformPoint(route.sitStartPoint);
			param.sitPoint = TransformPoint(sitPoints[route.sitPointIndex]);
			param.lookPoint = TransformPoint(sitLookPoints[route.sitPointIndex]);
			param.index = route.sitPointIndex;

			return CreateParam(CharacterState.Decoparts_Table2, param);
		}

		// No nearby entry point led to a free seat.
		return null;
	}


	// アニメションクリップ再生・テーブル編 //

	public void PlayTeapotBeginAnimationL()
	{
		if (teapotL != null && teapotR != null) {
			// Plays the ___turn clip when objManager.HasTurned is set; the other teapot methods
			// choose clips the same way.
			if (!m_TeapotAnimationL.IsPlaying ("L_Teapot_Begin") || !m_TeapotAnimationL.IsPlaying ("L_Teapot_Begin___turn")) {
				if (objManager.HasTurned) {
					m_TeapotAnimationL.Play ("L_Teapot_Begin___turn");
				} else {
					m_TeapotAnimationL.Play ("L_Teapot_Begin");
				}
			}
		}
	}
	public void PlayTeapotMiddleAnimationL()
	{
		if (teapotL != null && teapotR != null) {
			if (!m_TeapotAnimationL.IsPlaying ("L_Teapot_Middle") || !m_TeapotAnimationL.IsPlaying ("L_Teapot_Middle___turn")) {
				if (objManager.HasTurned) {
					m_TeapotAnimationL.Play ("L_Teapot_Middle___turn");
				} else {
					m_TeapotAnimationL.Play ("L_Teapot_Middle");
				}
			}
		}
	}
	public void PlayTeapotEndAnimationL()
	{
		if (teapotL != null && teapotR != null) {
			if (!m_TeapotAnimationL.IsPlaying ("L_Teapot_End") || !m_TeapotAnimationL.IsPlaying ("L_Teapot_End___turn")) {
				if (objManager.HasTurned) {
					m_TeapotAnimationL.Play ("L_Teapot_End___turn");
				} else {
					m_TeapotAnimationL.Play ("L_Teapot_End");
				}
			}
		}
	}

	public void PlayTeapotBeginAnimationR()
	{
		if (teapotL != null && teapotR != null) {
			if (!m_TeapotAnimationL.IsPlaying ("R_Teapot_Begin") || !m_TeapotAnimationR.IsPlaying ("R_Teapot_Begin___turn")) {
				if (objManager.HasTurned) {
					m_TeapotAnimationR.Play ("R_Teapot_Begin___turn");
				} else {
					m_TeapotAnimationR.Play ("R_Teapot_Begin");
				}
			}
		}
	}
	public void PlayTeapotMiddleAnimationR()
	{
		if (teapotL != null && teapotR != null) {
			if (!m_TeapotAnimationL.IsPlaying ("R_Teapot_Middle") || !m_TeapotAnimationR.IsPlaying ("R_Teapot_Middle___turn")) {
				if (objManager.HasTurned) {
					m_TeapotAnimationR.Play ("R_Teapot_Middle___turn");
				} else {
					m_TeapotAnimationR.Play ("R_Teapot_Middle");
				}
			}
		}
	}
	public void PlayTeapotEndAnimationR()
	{
		if (teapotL != null && teapotR != null) {
			if (!m_TeapotAnimationL.IsPlaying ("R_Teapot_End") || !m_TeapotAnimationR.IsPlaying ("R_Teapot_End___turn")) {
				if (objManager.HasTurned) {
					m_TeapotAnimationR.Play ("R_Teapot_End___turn");
				} else {
					m_TeapotAnimationR.Play ("R_Teapot_End");
				}
			}
		}
	}

	public void PlayTeaAnimationBegin(int index)
	{
		if(teapotL != null && teapotR != null) {
			// The seat index forms part of the clip name, e.g. index 0 plays TeaAnimation_Begin0
			// or TeaAnimation_Begin0___turn.
			if (!m_TeaAnimations [index].IsPlaying ("TeaAnimation_Begin" + index)) {
				if (objManager.HasTurned) {
					m_TeaAnimations [index].Play ("TeaAnimation_Begin" + index + "___turn");
				} else {
					m_TeaAnimations [index].Play ("TeaAnimation_Begin" + index);
				}
			}
		}
	}
	public void PlayTeaAnimationDefault(int index)
	{
		if(teapotL != null && teapotR != null) {
			if (!m_TeaAnimations [index].IsPlaying ("TeaAnimation_Default" + index)) {
				// The default clip has no turned variant.
				m_TeaAnimations [index].Play ("TeaAnimation_Default" + index);
			}
		}
	}
	public void PlayTeaAnimationEnd(int index)
	{
		if(teapotL != null && teapotR != null) {
			if (!m_TeaAnimations [index].IsPlaying ("TeaAnimation_End" + index)) {
				if (objManager.HasTurned) {
					m_TeaAnimations [index].Play ("TeaAnimation_End" + index + "___turn");
				} else {
					m_TeaAnimations [index].Play ("TeaAnimation_End" + index);
				}
			}
		}
	}

	[Serializable]
	public class Route
	{
		public Vector3 sitStartPoint;
		/// <summary>
		/// Selects the entry in sitPoints and sitLookPoints and the bit in busyBit.
		/// </summary>
		public int sitPointIndex;
	};
	[Serializable]
	public class RoutineParam
	{
		// お茶を入れる
		public bool teaPourFlag;

		public Vector3 entryPoint;
		public Vector3 sitStartPoint;
		public Vector3 sitPoint;
		public Vector3 lookPoint;

		/// <summary>
		/// Seat index that Finish uses to free the seat and to pick its tea animation.
		/// </summary>
		public int index;
	};
}
