/*
 * Runs a one-place firework spot, with occupancy kept as a bit mask and timing driven by a
 * coroutine state machine. IsUsable admits one nearby character, sets the bit for the chosen
 * action, and passes the shared firework object and sway animation. After StartDeco sets the state
 * to active, the coroutine counts down 16 seconds and then moves to END, which IsStateEnd reports.
 * Finish clears the character's bit and, once no bits remain, returns the state to default and
 * refills the timer.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class HandFireWorks : DecopartsManager
{
	public enum ActionType
	{
		CUSTOMER_00	= 0,
		BIT_CUSTOMER_00 = 1 << CUSTOMER_00,

		BIT_ALL		= BIT_CUSTOMER_00,
		/// <summary>
		/// Numbered automatically after BIT_ALL (1), so MAX is 2; GetFreeAction returns it to mean
		/// that no action is free.
		/// </summary>
		MAX,
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 standPoint;
		public ActionType type;
		public GameObject handFireWork;
		public Animation swayAnim;
	}

	[SerializeField]
	private Vector3 m_EntryPoint;

	[SerializeField]
	private Vector3 m_StandPoint;

	[SerializeField]
	private GameObject m_HandFireWork;

	[SerializeField]
	private Animation m_SwayAnim;

	enum State
	{
		DEFAULT,
		ACTIVE,
		END
	}

	State m_state;
	private int m_useBit;
	private float m_timer;

	// MonoBehaviour.Awake()メソッド相当
	protected override void Awake()
	{
		base.Awake();
		this.m_useBit = 0;

		InitState();
	}

	void OnEnable()
	{
		InitState();
	}

	void InitState()
	{
		ResetAll();

		StopCoroutine("OnUpdate");
		// Stopping by name first means that Awake followed by OnEnable still leaves only one
		// running loop.
		StartCoroutine("OnUpdate");
	}

	/// <summary>
	/// 使用中かどうか
	/// </summary>
	public override bool IsBusy()
	{
		return (m_useBit != 0);
	}

	/// <summary>
	/// 全体が埋まっているか
	/// </summary>
	public override bool IsAllBusy()
	{
		return (this.m_useBit & (int)ActionType.BIT_CUSTOMER_00) == (int)ActionType.BIT_CUSTOMER_00;
	}

	/// <summary>
	/// 指定した到達ポイントが使用中かどうか
	/// </summary>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		int typeBit = 1 << entryPointIndex;
		return (this.m_useBit & typeBit) == typeBit;
	}

	//花火スタート
	public void StartDeco()
	{
		m_state = State.ACTIVE;
	}

	//花火解除
	public void ReleaseDeco()
	{
		// Does not refill the timer, so a later StartDeco continues from whatever time remains.
		m_state = State.DEFAULT;
	}

	//花火ラスト
	public bool IsStateEnd()
	{
		return m_state == State.END;
	}

	IEnumerator OnUpdate()
	{
		while(true)
		{
			switch (m_state)
			{
			case State.DEFAULT:
				OnDefault();
				break;
			case State.ACTIVE:
				OnActive();
				break;
			}

			// END has no case, so the loop idles there until something else changes the state.
			yield return null;
		}
	}

	void OnDefault()
	{
	}

	void OnActive()
	{
		// Counts down from the 16 seconds set by ResetTimer.
		m_timer -= Time.deltaTime;
		if (m_timer <= 0f)
		{
			m_state = State.END;
		}
	}

	void ResetAll()
	{
		m_state = State.DEFAULT;
		ResetTimer();
	}

	void ResetTimer()
	{
		m_timer = 16f;
	}

	/// <summary>
	/// 到達判定地点
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	/// <summary>
	/// 満席でなければアニメーション可能
	/// </summary>
	public override bool IsAnimationEnable()
	{
		return (IsAllBusy() ? 0 : 1) != 0;
	}

	/// <summary>
	/// 終了時にコールする
	/// </summary>
	public void Finish(ActionType _type)
	{
		// For CUSTOMER_00 (0) this clears bit 1, the same bit as BIT_CUSTOMER_00.
		m_useBit &= ~(1 << (int)_type);

		if (m_useBit == 0)
		{
			ResetAll();
		}
	}

	/// <summary>
	/// 到達判定通過した後の挙動
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}

		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		Vector3 entryPoint = RevisionTurn(m_EntryPoint);
		if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}
		
		ActionType type = GetFreeAction();
		if (type == ActionType.MAX) return null;

		// The shift turns the action index into its bit, so CUSTOMER_00 gives 1.
		m_useBit |= 1 << (int)type;

		// 各到達判定ポイントの地点の情報を渡す
		RoutineParam param = new RoutineParam();
		param.entryPoint = entryPoint;
		param.standPoint = RevisionTurn(m_StandPoint);
		param.type = type;
		param.handFireWork = m_HandFireWork;
		param.swayAnim = m_SwayAnim;

		return CreateParam(CharacterState.Decoparts_HandFireWorks, param);
	}

	Vector3 GetRoutePoints(ActionType _type)
	{
		switch (_type)
		{
			case ActionType.CUSTOMER_00:
			return m_StandPoint;
		}

		// Any other action value gives the zero vector.
		return Vector3.zero;
	}

	public ActionType GetFreeAction()
	{
		if (!IsFreeAction(ActionType.BIT_CUSTOMER_00)) // 占有されてるか
		{
			return ActionType.MAX; // キャラクターは使用出来ない
		}

		Dictionary<ActionType, ActionType> dict = new Dictionary<ActionType, ActionType>
		{
			{ActionType.BIT_CUSTOMER_00, ActionType.CUSTOMER_00},
		};

		// Keys are ordered by random GUIDs so that free actions are tried in random order; with
		// one entry the order is fixed.
		var shuffledTypes = dict.Keys.OrderBy((ActionType key) => System.Guid.NewGuid()).ToList();
		foreach (var _bitType in shuffledTypes)
		{
			if (IsFreeAction(_bitType))
			{
				return dict[_bitType];
			}
		}

		//ない場合はキャラが待つ
		return ActionType.MAX;
	}

	private bool IsFreeAction(ActionType _typeBit)
	{
		// A type counts as free unless all of its bits are set in m_useBit.
		return (m_useBit & (int)_typeBit) != (int)_typeBit;
	}
}
