/*
 * Runs a two-seat paper sumo bout as a timed state machine. IsUsable gives each seat to one nearby
 * character and adds one to a lock count. The first taker moves the ring from IDLE to READY. Each
 * arriving character calls DecLockRefCount, and Update moves READY to PLAY when the count reaches
 * zero or the wait runs out, then to RESULT with a random winner, then back to IDLE.
 * CheckSumouRedAction and CheckSumouBlueAction report the result, and Finish frees a seat.
 */
using UnityEngine;

/// <summary>
/// 紙相撲の土俵: two pets take their places (red taps the ring, blue cheers); once both are there
/// the bout runs for a while and ends with a random winner.
/// </summary>
public class SumoPaperring : DecopartsManager
{
	public enum ActionType
	{
		PLAYER1,	// 赤 (とんとんする)
		PLAYER2,	// 青
		END,
		NUM,
	}

	public enum STATE
	{
		IDLE,
		READY,		// 2匹の到着待ち
		PLAY,
		RESULT,
	}

	/// <summary>
	/// 位置までの経路 (部品のローカル座標)
	/// </summary>
	[System.Serializable]
	public class RouteParam
	{
		public Vector3[] path;
	}

	public class RoutineParam
	{
		public ActionType actionType;
		public Vector3 entryPoint;
		public RouteParam param;
		public int index;
		public int useFlag;
	}

	[SerializeField] private Vector3[] entryPoints;		// 0: 赤, 1: 青
	[SerializeField] private RouteParam[] routes;		// entryPoints と同じ並び
	[SerializeField] private float m_MaxWaitTime = 15f;	// 相手を待つ時間
	[SerializeField] private float m_PlayTime = 5f;
	[SerializeField] private float m_ResultTime = 3f;

	private int used;
	private Character[] m_Users;
	private STATE m_State = STATE.IDLE;
	private float m_StateTime;
	private int m_LockRefCount;
	private bool m_RedWin;

	protected override void Awake()
	{
		base.Awake();
		m_Users = new Character[entryPoints.Length];
	}

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool IsBusy() { return used != 0; }
	/// <summary>
	/// With two entry points the full mask is 3. During PLAY and RESULT no seat is handed out, even
	/// if one is free.
	/// </summary>
	public override bool IsAllBusy() { return used == (1 << entryPoints.Length) - 1 || m_State == STATE.PLAY || m_State == STATE.RESULT; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return IsAllBusy() || (used & (1 << entryPointIndex)) != 0; }
	public override bool IsPlayingAnimation() { return m_State == STATE.PLAY; }

	public bool IsState(STATE state) { return m_State == state; }

	/// <summary>
	/// 全員が位置につくまでロック
	/// </summary>
	public bool CheckLock() { return m_LockRefCount > 0; }

	public void DecLockRefCount()
	{
		// Stops at zero, so an extra call can't push the count that READY waits on below zero.
		if (m_LockRefCount > 0) m_LockRefCount--;
	}

	/// <summary>
	/// True once the bout is decided; lose tells whether red lost.
	/// </summary>
	public bool CheckSumouRedAction(ref bool lose)
	{
		if (m_State != STATE.RESULT) return false;
		lose = !m_RedWin;
		return true;
	}

	public bool CheckSumouBlueAction(ref bool lose)
	{
		if (m_State != STATE.RESULT) return false;
		lose = m_RedWin;
		return true;
	}

	public void Finish(int useFlag, Character chara, int index)
	{
		// A call from a character that no longer holds this seat is ignored, so it can't release
		// the seat of whoever took it next.
		if (m_Users[index] != chara)
		{
			return;
		}
		m_Users[index] = null;
		used &= ~useFlag;
	}

	void _SetState(STATE state)
	{
		m_State = state;
		m_StateTime = Time.time;
	}

	protected override void Update()
	{
		base.Update();
		float elapsed = Time.time - m_StateTime;
		switch (m_State)
		{
			case STATE.READY:
				// 相手が来なくても待ち時間を過ぎたら始める
				if (m_LockRefCount == 0 || elapsed >= m_MaxWaitTime)
				{
					// Zeroed because a timeout can leave it above zero, and CheckLock then reports
					// false to pets still on their way.
					m_LockRefCount = 0;
					_SetState(STATE.PLAY);
				}
				break;
			case STATE.PLAY:
				if (elapsed >= m_PlayTime)
				{
					// Random.Range with int bounds returns 0 or 1 here, so each side wins half the
					// time.
					m_RedWin = Random.Range(0, 2) == 0;
					_SetState(STATE.RESULT);
				}
				break;
			case STATE.RESULT:
				if (elapsed >= m_ResultTime) _SetState(STATE.IDLE);
				break;
		}
	}

	protected override Param IsUsable(Character chara)
	{
		// && binds tighter than ||, so seats are refused when all are busy, or in READY once every
		// taker has finished before play began.
		if (IsAllBusy() || m_State == STATE.READY && used == 0)
		{
			return null;
		}
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			int flag = 1 << i;
			// Uses the full 3D squared distance against the shared limit. The first free seat in
			// range is taken, so red is tried first.
			if ((used & flag) != 0 || (RevisionTurn(entryPoints[i]) - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			if (m_State == STATE.IDLE)
			{
				_SetState(STATE.READY);
				m_LockRefCount = 0;
			}
			m_LockRefCount++;
			used |= flag;
			m_Users[i] = chara;
			RoutineParam param = new RoutineParam();
			param.actionType = i == 0 ? ActionType.PLAYER1 : ActionType.PLAYER2;
			param.entryPoint = TransformPoint(entryPoints[i]);
			param.param = routes[i];
			param.index = i;
			param.useFlag = flag;
			return CreateParam(CharacterState.Decoparts_SumoPaperring, param);
		}
		return null;
	}
}
