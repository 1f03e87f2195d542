using UnityEngine;

/// <summary>
/// お正月の猫のオブジェ: pets take the six places on it; once all wait, a count-down runs (pets jump
/// with glee on their count), the object spins, then each pet in turn is glad or dances before
/// they all jump off together.
/// </summary>
public class NewYear17NyankoObject : DecopartsManager
{
	public enum ActionType
	{
		IN,		// 乗る
		NUM,
	}

	public enum STATE
	{
		IDLE,		// 誰もいない/集まり中
		CAT_WAIT,	// 全員の到着待ち
		COUNT_DOWN,
		START,		// 回転中
		PERFORM,	// 順番に演技
		END_WAIT,	// 全員降りるのを待つ
	}

	public enum CAT_STATE
	{
		NONE,
		GLAD,
		GLAD_WAIT,
		HIPDANCE,
		HIPDANCE_WAIT,
	}

	/// <summary>
	/// 乗る位置の経路 (部品のローカル座標)
	/// </summary>
	[System.Serializable]
	public class RouteParam
	{
		public Vector3[] path;		// [0] が乗る位置
	}

	public class RoutineParam
	{
		public ActionType actionType;
		public Vector3 entryPoint;
		public Vector3[] path;		// 乗り場までの経路, 最後が降りる位置
		public RouteParam param;
		public int index;
		public int useFlag;
	}

	[SerializeField] private Vector3[] entryPoints;
	[SerializeField] private RouteParam[] paths;		// entryPoints と同じ並び
	[SerializeField] private RouteParam[] seats;		// entryPoints と同じ並び
	[SerializeField] private float m_CountDownTime = 3f;
	[SerializeField] private float m_StartTime = 3f;
	[SerializeField] private float m_PerformTime = 2f;	// 1匹あたりの演技時間

	private int used;
	private Character[] m_Users;
	private int m_WaitCount;
	private STATE m_State = STATE.IDLE;
	private float m_StateTime;
	private int m_CatIndex = -1;
	private CAT_STATE m_CatState = CAT_STATE.NONE;

	protected override void Awake()
	{
		base.Awake();
		m_Users = new Character[entryPoints.Length];
	}

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy() { return used == (1 << entryPoints.Length) - 1 || m_State != STATE.IDLE; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return IsAllBusy() || (used & (1 << entryPointIndex)) != 0; }
	public override bool IsPlayingAnimation() { return m_State != STATE.IDLE; }

	public bool IsState(STATE state) { return m_State == state; }
	public bool IsCatState(CAT_STATE state) { return m_CatState == state; }
	public int GetCatIndex() { return m_CatIndex; }
	public int GetWaitCount() { return m_WaitCount; }

	public void AddWaitCount()
	{
		m_WaitCount++;
		if (m_State == STATE.IDLE)
		{
			_SetState(STATE.CAT_WAIT);
		}
	}

	public void DecWaitCount()
	{
		m_WaitCount--;
	}

	/// <summary>
	/// During the count-down, the pets whose place matches the current count (one each second)
	/// jump for joy.
	/// </summary>
	public bool CheckCatJumpArray(int index)
	{
		int count = Mathf.FloorToInt(Time.time - m_StateTime);
		return count % entryPoints.Length == index;
	}

	public void Finish(int useFlag, Character chara, int index)
	{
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
			case STATE.CAT_WAIT:
				// 全員が乗ったら (誰かが去って数が合わなくなっても) カウントダウン
				if (m_WaitCount > 0 && m_WaitCount == _UserCount())
				{
					_SetState(STATE.COUNT_DOWN);
				}
				break;
			case STATE.COUNT_DOWN:
				if (elapsed >= m_CountDownTime) _SetState(STATE.START);
				break;
			case STATE.START:
				if (elapsed >= m_StartTime)
				{
					_SetState(STATE.PERFORM);
					m_CatIndex = -1;
				}
				break;
			case STATE.PERFORM:
				int turn = Mathf.FloorToInt(elapsed / m_PerformTime);
				if (turn >= entryPoints.Length)
				{
					m_CatIndex = -1;
					m_CatState = CAT_STATE.NONE;
					_SetState(STATE.END_WAIT);
					break;
				}
				// Even places are glad, odd places dance; the first half of a turn plays, the
				// second half waits.
				bool first = elapsed - turn * m_PerformTime < m_PerformTime * 0.5f;
				m_CatIndex = turn;
				m_CatState = turn % 2 == 0 ? (first ? CAT_STATE.GLAD : CAT_STATE.GLAD_WAIT) : (first ? CAT_STATE.HIPDANCE : CAT_STATE.HIPDANCE_WAIT);
				break;
			case STATE.END_WAIT:
				if (m_WaitCount <= 0)
				{
					m_WaitCount = 0;
					_SetState(STATE.IDLE);
				}
				break;
		}
	}

	int _UserCount()
	{
		int n = 0;
		foreach (Character c in m_Users)
		{
			if (c != null) n++;
		}
		return n;
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			int flag = 1 << i;
			if ((used & flag) != 0 || (RevisionTurn(entryPoints[i]) - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			used |= flag;
			m_Users[i] = chara;
			RoutineParam param = new RoutineParam();
			param.actionType = ActionType.IN;
			param.entryPoint = TransformPoint(entryPoints[i]);
			param.path = paths[i].path;
			param.param = seats[i];
			param.index = i;
			param.useFlag = flag;
			return CreateParam(CharacterState.Decoparts_NewYear17NyankoObject, param);
		}
		return null;
	}
}
