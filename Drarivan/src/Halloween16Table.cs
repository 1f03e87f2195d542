/*
 * Runs a seat at an event table that one character may use, and only while the event reward state
 * is LEVEL5. GetEntryPoints and IsUsable refuse when the seat is taken or the state is lower.
 * IsUsable then marks the seat taken and returns a Param for the free-sit state. StartVisible,
 * StartGhostAnime and ObjectReset show, animate and put away the ghosts, and Finish frees the
 * seat. Moving the table, checked in Update, also frees the seat and hides the ghosts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ハロウィン16のテーブル(イベント報酬): 猫が椅子に座るとおばけが出てくる。LEVEL5 で誰でも座れる
/// </summary>
public class Halloween16Table : DecopartsManager
{
	/// <summary>
	/// GetActionParam uses the value as the index into m_ActionParamList.
	/// </summary>
	public enum ACTION_TYPE
	{
		SIT = 0,	// 座る
	}

	[System.Serializable]
	public class ActionParam
	{
		public ACTION_TYPE actionType;
		public List<Vector3> actionPointList;	// 0..3 が椅子までの経路、4 が椅子
	}

	[SerializeField] public Vector3 m_EntryPoint;
	[SerializeField] public List<ActionParam> m_ActionParamList = new List<ActionParam>();
	[SerializeField] private GameObject[] m_VisibleObjects = new GameObject[0];	// 座った時に見えるおばけ
	[SerializeField] private Animation m_GhostAnimation;

	private const string GHOST_LEAVE = "Halloween16TableGhostLeave";

	private bool m_IsUsing;

	/// <summary>
	/// The state is read fresh on every access, so the LEVEL5 checks follow the reward state as it
	/// changes.
	/// </summary>
	private Halloween16TableEventUtil.STATE m_NowState { get { return Halloween16TableEventUtil.GetRewardState(); } }

	public override Vector3[] GetEntryPoints()
	{
		if (m_IsUsing || m_NowState != Halloween16TableEventUtil.STATE.LEVEL5)
		{
			return null;
		}
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	public Vector3 GetEntryPoint() { return TransformPoint(m_EntryPoint); }
	public ObjectManager GetObjectManager() { return objManager; }
	public override bool IsBusy() { return m_IsUsing; }
	public override bool IsAllBusy() { return IsBusy(); }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return IsBusy(); }
	public override bool IsPlayingAnimation() { return IsAllBusy(); }
	public override bool IsAnimationEnable() { return !IsBusy(); }

	public void Finish()
	{
		m_IsUsing = false;
	}

	protected override void Awake()
	{
		base.Awake();
		// Hides the ghosts at start, so they appear only after StartVisible.
		ObjectReset(false);
	}

	protected override void Update()
	{
		base.Update();
		// While the table is being moved the seat is freed and the ghost put away.
		if (objManager != null && !objManager.IsFixed())
		{
			m_IsUsing = false;
			ObjectReset(false);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy() || m_NowState != Halloween16TableEventUtil.STATE.LEVEL5)
		{
			return null;
		}
		Vector3 diff = chara.transform.localPosition - transform.localPosition;
		if ((RevisionTurn(m_EntryPoint) - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}
		m_IsUsing = true;
		// m_IsUsing stays true until Finish runs or the table is moved.
		return CreateParam(CharacterState.EventBreedHalloween16Table_Free, new Param(this, this, CharacterState.EventBreedHalloween16Table_Free));
	}

	public ActionParam GetActionParam(ACTION_TYPE type)
	{
		// Throws when the list has no entry at that index, so SIT needs at least one entry in
		// m_ActionParamList.
		return m_ActionParamList[(int)type];
	}

	/// <summary>
	/// 猫が椅子に座る前におばけを見せる
	/// </summary>
	public void StartVisible()
	{
		// Cancels a running _Leave, which would otherwise hide the ghosts again when its animation
		// ends.
		StopAllCoroutines();
		foreach (var obj in m_VisibleObjects) obj.SetActive(true);
	}

	public void StartGhostAnime()
	{
		if (m_GhostAnimation != null)
		{
			m_GhostAnimation.Play();
		}
	}

	/// <summary>
	/// おばけを片付ける。isLeave なら去っていくアニメーションの後で隠す
	/// </summary>
	public void ObjectReset(bool isLeave)
	{
		StopAllCoroutines();
		// The leave animation is used only when its clip exists. Otherwise the ghosts are stopped
		// and hidden at once.
		if (isLeave && m_GhostAnimation != null && m_GhostAnimation.GetClip(GHOST_LEAVE) != null)
		{
			StartCoroutine(_Leave());
			return;
		}
		if (m_GhostAnimation != null)
		{
			m_GhostAnimation.Stop();
		}
		foreach (var obj in m_VisibleObjects) obj.SetActive(false);
	}

	IEnumerator _Leave()
	{
		m_GhostAnimation.Play(GHOST_LEAVE);
		// Waits one frame at a time until the animation stops, then hides the ghosts.
		while (m_GhostAnimation.isPlaying)
		{
			yield return null;
		}
		foreach (var obj in m_VisibleObjects) obj.SetActive(false);
	}
}
