/*
 * Hosts one visiting cat at a time, and only while the shared Rascal state is LEVEL5. A cat is
 * taken only when it stands near the turned entry point. The reservation flag holds until Finish
 * is called or the house is moved or turned. The house also gives out routines for the child
 * Rascal. Rows of a requested type are picked at random, and the next action avoids SIT and the
 * previous action. Door, smoke and tap animation are switched from outside.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ラスカルイベントの家: 子のラスカルに行動(待機・散歩・家・座る・切り株)を渡し、
/// 訪ねてきた猫にはラスカルの様子(家に入った・切り株に乗った・喜んだ)をフラグで知らせる
/// </summary>
public class RascalEventHouse : DecopartsManager
{
	public enum ACTION_TYPE
	{
		WAIT,			// 待機
		WALK,			// 散歩
		HOUSE,			// 家に入る
		SIT,			// 座る
		STUMP_STAND,	// 切り株に乗る
		NUM,
	}

	[System.Serializable]
	public class RoutineParam
	{
		public ACTION_TYPE actionType;
		public List<Vector3> actionRoute;	// 家基準の経路
		public Vector3 actionPoint;		// 家基準の行動位置
	}

	[SerializeField] private List<RoutineParam> m_ParamList;
	[SerializeField] private Vector3 m_EntryPoint;		// 猫の進入場所
	[SerializeField] private Vector3 m_WaitPoint;		// 猫の待機場所
	[SerializeField] private GameObject m_DoorOpenObject;
	[SerializeField] private GameObject m_DoorCloseObject;
	[SerializeField] private GameObject m_SmokeObject;

	// ラスカルの様子。猫が読んで反応する
	public bool HouseFlag;
	public bool StumpFlag;
	public bool GladFlag;

	/// <summary>
	/// Set by IsUsable, and cleared by Finish, OnChangePosition and OnChangeTurn. Every busy check
	/// reads this one flag.
	/// </summary>
	private bool m_IsUsing = false;
	private RoutineParam m_RoutineParam;
	private Character m_RascalChara;

	/// <summary>
	/// Read anew on every access, so a state change takes effect at once.
	/// </summary>
	private RascalEventUtil.STATE m_NowState { get { return RascalEventUtil.GetRascalHouseState(); } }

	public override Vector3[] GetEntryPoints()
	{
		// Returning null offers no entry point while a cat is here or the state is not LEVEL5.
		if (m_IsUsing || m_NowState != RascalEventUtil.STATE.LEVEL5)
		{
			return null;
		}
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	public override bool IsBusy()
	{
		return m_IsUsing;
	}

	public override bool IsAllBusy()
	{
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}

	public void Finish()
	{
		m_IsUsing = false;
	}

	protected override void Awake()
	{
		base.Awake();
		// The house starts with its door shown closed and its smoke hidden.
		Door(false);
		SmokeActive(false);
	}

	protected override void OnChangePosition()
	{
		// Moving or turning the house drops any reservation, because the cat's entry point no
		// longer matches.
		m_IsUsing = false;
	}

	protected override void OnChangeTurn()
	{
		m_IsUsing = false;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy() || m_NowState != RascalEventUtil.STATE.LEVEL5)
		{
			return null;
		}
		Vector3 distanceVector = chara.transform.localPosition - transform.localPosition;
		// distanceVector is the cat's offset from the house, and it is compared with the turned
		// entry point. Squared lengths avoid a square root, so the limit constant is itself
		// squared.
		if ((RevisionTurn(m_EntryPoint) - distanceVector).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}
		m_IsUsing = true;
		return CreateParam(CharacterState.EventBreedRascal_Free, new DecopartsManager.Param(this, this, CharacterState.EventBreedRascal_Free));
	}

	/// <summary>
	/// 指定の行動の経路。複数あればランダム、無ければ null
	/// </summary>
	public RoutineParam GetParam(ACTION_TYPE type)
	{
		var candidates = m_ParamList.Where(p => p.actionType == type).ToList();
		return candidates.Count == 0 ? null : candidates.RandomElement();
	}

	/// <summary>
	/// 次の行動を選ぶ。座るのは LEVEL1 の時だけ呼び出し側が選ぶので除き、前回と同じ行動も避ける
	/// </summary>
	public RoutineParam GetNextAction(ACTION_TYPE prevType)
	{
		var candidates = m_ParamList.Where(p => p.actionType != ACTION_TYPE.SIT && p.actionType != prevType).ToList();
		// Falls back when every non-SIT row has prevType. With only WALK rows and prevType WALK,
		// WALK is chosen again. It returns null only if the list holds no non-SIT rows.
		if (candidates.Count == 0)
		{
			candidates = m_ParamList.Where(p => p.actionType != ACTION_TYPE.SIT).ToList();
		}
		return candidates.Count == 0 ? null : candidates.RandomElement();
	}

	public void SetRoutineParam(RoutineParam param)
	{
		m_RoutineParam = param;
	}

	public Vector3 GetWaitPosition()
	{
		return TransformPoint(m_WaitPoint);
	}

	/// <summary>
	/// 家の子にいるラスカル
	/// </summary>
	public Character GetRascalChara()
	{
		if (m_RascalChara == null)
		{
			// The lookup is cached once found, and is repeated on later calls for as long as it
			// finds nothing.
			m_RascalChara = GetComponentInChildren<Character>();
		}
		return m_RascalChara;
	}

	public void Door(bool isOpen)
	{
		// Either door object may be unset; then only the other one is switched.
		if (m_DoorOpenObject != null)
		{
			m_DoorOpenObject.SetActive(isOpen);
		}
		if (m_DoorCloseObject != null)
		{
			m_DoorCloseObject.SetActive(!isOpen);
		}
	}

	public void SmokeActive(bool active)
	{
		if (m_SmokeObject != null)
		{
			m_SmokeObject.SetActive(active);
		}
	}

	public void PlayHouseAnim()
	{
		Animation anim = GetComponent<Animation>();
		// A tap while the animation runs does not restart it.
		if (anim != null && !anim.isPlaying)
		{
			anim.Play("DecopartsTap");
		}
	}
}
