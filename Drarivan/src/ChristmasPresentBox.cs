/*
 * Lets characters enter a Christmas present box through a single entry point, counting occupants
 * in m_EnteringCount up to m_MaxEnteringCount. IsUsable takes a slot and passes the turn-corrected
 * points, timings, rates and both Animation references in a RoutineParam. Finish gives the slot
 * back and resets the lid.
 */
using UnityEngine;


public class ChristmasPresentBox : DecopartsManager {
	[SerializeField]
	private Vector3 m_EntryPoint;
	[SerializeField]
	private int m_MaxEnteringCount = 1;
	[SerializeField]
	private Vector3 m_JumpPoint;
	[SerializeField]
	private Vector3 m_SleepPoint;
	[SerializeField]
	private Vector3 m_ExitPoint;
	[SerializeField]
	private float m_SleepingMinTime = 30.0f;
	[SerializeField]
	private float m_SleepingMaxTime = 60.0f;

	[SerializeField]
	private int m_CloseMinTime = 10;
	[SerializeField]
	private int m_CloseMaxTime = 20;

	[SerializeField]
	private int m_SleepLibCloseRate = 50;

	[SerializeField]
	private int m_JumpRate = 50;

	[SerializeField]
	private Animation PumpkinBox_LidAnimation;

	/// <summary>
	/// The lid pose that LidSetDefault restores.
	/// </summary>
	Vector3 LidDefaultLocalPosition = new Vector3 (0.0f, 1.5f, -0.08f);

	[SerializeField]
	private Animation ParentAnimation;

	private int m_EnteringCount;

	private int m_LockRequestCount;

	private float m_LastExitTime;

	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 sleepPoint;
		public Vector3 exitPoint;
		public Animation pumpkinBox_LidAnimation;
		public Animation parentAnimation;

		public float sleepingMinTime;
		public float sleepingMaxTime;

		public float closeMinTime;
		public float closeMaxTime;

		public int sleepLibCloseRate;

		public int jumpRate;
	}

	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	public override bool IsBusy() {
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy() {
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	/// <summary>
	/// There is only one entry point, so its busy state is the same as that of the whole box.
	/// </summary>
	public override bool IsBusyByEntryPoint(int i) {
		return IsAllBusy();
	}

	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}
	
	public void Finish() {
		// Each Finish must match one successful IsUsable; nothing here stops the count from going
		// below zero.
		m_EnteringCount--;
		LidSetDefault ();
	}

	protected override void Awake() {
		base.Awake();
		m_EnteringCount = 0;
	}

	protected override Param IsUsable(Character chara) {
		// IsAllBusy also covers a maximum of 0, since 0 >= 0.
		if (IsAllBusy()) {
			return null;
		}

		Vector3 pos = chara.transform.localPosition - transform.localPosition;

		Vector3 entryPoint = RevisionTurn(m_EntryPoint);
		
		if (0 < m_MaxEnteringCount) {
			if ((entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				return null;
			}

			// The slot is taken before the parameter is returned, so further characters are
			// refused once the maximum is reached.
			m_EnteringCount++;

			RoutineParam param = new RoutineParam();
			param.entryPoint = entryPoint;

			param.jumpPoint = RevisionTurn(m_JumpPoint);
			param.sleepPoint = RevisionTurn(m_SleepPoint);
			// These points pass through RevisionTurn only, not through TransformPoint.
			param.exitPoint = RevisionTurn(m_ExitPoint);
			param.pumpkinBox_LidAnimation = PumpkinBox_LidAnimation;
			param.sleepingMinTime = m_SleepingMinTime;
			param.sleepingMaxTime = m_SleepingMaxTime;

			param.sleepLibCloseRate = m_SleepLibCloseRate;
			param.jumpRate = m_JumpRate;

			// The int close times are widened to float in the parameter.
			param.closeMinTime = m_CloseMinTime;
			param.closeMaxTime = m_CloseMaxTime;
			param.parentAnimation = ParentAnimation;

			return CreateParam(CharacterState.Decoparts_ChristmasPresentBox, param);
		}

		return null;
	}

	//アニメーション取得
	public bool IsAnimating()
	{
		// Unity's == reports a destroyed component as null; that case and a missing Animation both
		// count as animating.
		if ( this == null )	return( true );
		Animation anim = GetComponent<Animation>();
		if ( anim == null )	return( true );
		return( anim.isPlaying );
	}


	public void LidSetDefault() {
		// Sets the lid's local position, but its world rotation, back to identity.
		PumpkinBox_LidAnimation.transform.localPosition = LidDefaultLocalPosition;
		PumpkinBox_LidAnimation.transform.rotation = Quaternion.Euler (Vector3.zero);
	}

}
