/*
 * Hands out nine roles on a ring by bit, and each role index doubles as its index into the entry,
 * exit and gallery lists. Wrestler state objects register themselves and report their progress
 * through m_WrestlerState. SumoRing reads those states to decide which roles may be taken, and in
 * Update it releases all wrestlers into their next scripted action together. Scenario data is read
 * by index through the GetScenario methods, and Finish frees a role's bit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 土俵: 東西の力士・行司・観客(東西3人ずつ)の役を割り当て、力士の取組を台本どおりに一手ずつ進める
/// </summary>
public class SumoRing : DecopartsManager
{
	public const int MAX_WRESTLER_COUNT = 2;	// 力士の数
	public const int MAX_TARGET_COUNT = 9;		// 役の数(力士2 + 行司1 + 観客6)

	// 役。値が m_EntryPointList などの添字
	public enum ACTION_TYPE
	{
		EAST_SUMO,
		WEST_SUMO,
		GUUJI,
		EAST_GALLARY1,
		WEST_GALLARY1,
		EAST_GALLARY2,
		WEST_GALLARY2,
		EAST_GALLARY3,
		WEST_GALLARY3,
	}

	// 力士の状態。取組の進み順
	public enum WRESTLER_STATE
	{
		NONE,
		WAITING_UNDER_DOHYOU,
		MOVEING_ON_DOHYOU,
		WAITING_ON_DOHYOU,
		READIED_ON_DOHYOU,
		FIGHT_WAITING,
		FIGHT_ACTIONING,
		FIGHT_FINISHED,
		GOOUT_FROM_DOHOU,
	}

	[System.Serializable]
	public class SumoWrestlerParam
	{
		public Vector3 waitPoint;			// 土俵下の待機位置
		public Vector3 readyPoint;			// 土俵に上がる位置
		public Vector3 battleStartPoint;	// 仕切り位置

		/// <summary>
		/// World-space copies of the serialized local points, filled only by ResetPoints. Until it
		/// runs they hold zero vectors.
		/// </summary>
		public Vector3 WaitPoint { get; private set; }
		public Vector3 ReadyPoint { get; private set; }
		public Vector3 BattleStartPoint { get; private set; }

		public void ResetPoints(DecopartsManager manager)
		{
			WaitPoint = manager.TransformPoint(waitPoint);
			ReadyPoint = manager.TransformPoint(readyPoint);
			BattleStartPoint = manager.TransformPoint(battleStartPoint);
		}
	}

	// 取組の一手。東西それぞれの行き先とアニメ
	[System.Serializable]
	public class ScenarioAction
	{
		public Vector3 eastPos;
		public Vector3 westPos;
		public CharaAnime eastAnime;
		public CharaAnime westAnime;
		public float time;
		public bool isTimeEnable;
	}

	[System.Serializable]
	public class Scenario
	{
		public List<ScenarioAction> actions;
	}

	public class RoutineParam
	{
		public int index;
		public int usemask;
		public ACTION_TYPE actionType;
	}

	[SerializeField] public List<Vector3> m_EntryPointList = null;		// 役ごとの進入場所
	[SerializeField] public List<Vector3> m_ExitPointList = null;		// 役ごとの出口
	[SerializeField] public List<Vector3> m_GallaryPointList = null;	// 役ごとの観戦場所
	[SerializeField] public SumoWrestlerParam m_EastSumoWrestler = new SumoWrestlerParam();
	[SerializeField] public SumoWrestlerParam m_WestSumoWrestler = new SumoWrestlerParam();
	[SerializeField] public SumoWrestlerParam m_Guuji = new SumoWrestlerParam();
	[SerializeField] public List<Scenario> m_Scenarios = null;

	public List<Vector3> EntryPointList { get { return TransformPointList(m_EntryPointList); } }
	public List<Vector3> ExitPointList { get { return TransformPointList(m_ExitPointList); } }
	public List<Vector3> GallaryPointList { get { return TransformPointList(m_GallaryPointList); } }

	public List<CharacterState_Decoparts_SumoRing> m_Wrestlers = new List<CharacterState_Decoparts_SumoRing>();

	private int m_UsedMask = 0;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPointList.ToArray());
	}

	public override bool IsBusy()
	{
		return m_UsedMask != 0;
	}

	public override bool IsAllBusy()
	{
		// Nine roles give a mask of 511, and the ring counts as all busy only when every role is
		// taken.
		int bitMask = (1 << MAX_TARGET_COUNT) - 1;
		return (m_UsedMask & bitMask) == bitMask;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (m_UsedMask & (1 << entryPointIndex)) != 0;
	}

	public override bool IsAnimationEnable()
	{
		// Returns true only while no role at all is taken.
		return !IsBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		m_UsedMask = 0;
		// Converts the wrestler and referee points to world space. It runs again on every move or
		// turn so the points follow the part.
		_ResetPoints();
	}

	protected override void OnChangePosition()
	{
		_ResetPoints();
	}

	protected override void OnChangeTurn()
	{
		_ResetPoints();
	}

	private void _ResetPoints()
	{
		m_EastSumoWrestler.ResetPoints(this);
		m_WestSumoWrestler.ResetPoints(this);
		m_Guuji.ResetPoints(this);
	}

	public void Finish(int useMask)
	{
		// Clears only the given bits. Registered wrestlers stay in m_Wrestlers until
		// UnregisterWrestler is called.
		m_UsedMask &= ~useMask;
	}

	/// <summary>
	/// 力士から順に空いている役を割り当てる。力士は取組が始まる前(全員土俵下)だけ、
	/// 行司と観客は力士がいる間だけ受け付ける
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		// All is true on an empty list, so wrestler roles are open while no wrestler has
		// registered yet.
		bool wrestlerAcceptable = m_Wrestlers.All(w => w.m_WrestlerState <= WRESTLER_STATE.WAITING_UNDER_DOHYOU);
		// Checks the reserved bits of roles 0 and 1, not the registered list, so a reserved
		// wrestler still walking in already opens the other roles.
		bool wrestlerExist = (m_UsedMask & ((1 << MAX_WRESTLER_COUNT) - 1)) != 0;
		for (int i = 0; i < MAX_TARGET_COUNT; i++)
		{
			int mask = 1 << i;
			if ((m_UsedMask & mask) != 0)
			{
				continue;
			}
			// Roles below MAX_WRESTLER_COUNT need the bout not yet started, and the rest need a
			// wrestler role reserved. Example: an empty ring hands out EAST_SUMO, then WEST_SUMO,
			// then GUUJI.
			if (i < MAX_WRESTLER_COUNT ? !wrestlerAcceptable : !wrestlerExist)
			{
				continue;
			}
			var p = new RoutineParam();
			p.index = i;
			p.usemask = mask;
			p.actionType = (ACTION_TYPE)i;
			// Reserved at once so the next call skips this role.
			m_UsedMask |= mask;
			return CreateParam(CharacterState.Decoparts_SumoRing, p);
		}
		return null;
	}

	public void RegisterWrestler(CharacterState_Decoparts_SumoRing wrestler)
	{
		if (!m_Wrestlers.Contains(wrestler))
		{
			m_Wrestlers.Add(wrestler);
		}
	}

	public void UnregisterWrestler(CharacterState_Decoparts_SumoRing wrestler)
	{
		m_Wrestlers.Remove(wrestler);
	}

	public List<CharacterState_Decoparts_SumoRing> GetWrestlers()
	{
		return m_Wrestlers;
	}

	/// <summary>
	/// 登録中の力士が全員 state 以降まで進んでいるか
	/// </summary>
	public bool IsAllWrestlerStateOver(WRESTLER_STATE state)
	{
		// Relies on the enum being declared in bout order. An empty list returns true.
		return m_Wrestlers.All(w => w.m_WrestlerState >= state);
	}

	public int GetScenarioCount()
	{
		return m_Scenarios.Count;
	}

	public int GetScenarioActionCount(int scenario)
	{
		return m_Scenarios[scenario].actions.Count;
	}

	public ScenarioAction GetScenarioAction(int scenario, int action)
	{
		return m_Scenarios[scenario].actions[action];
	}

	/// <summary>
	/// 全力士が次の一手を待っていたら、揃って次の一手を始めさせる
	/// </summary>
	protected override void Update()
	{
		base.Update();
		// The Count check keeps an empty list, for which All is true, from counting as everyone
		// waiting. Example: if east is waiting and west is still acting, nothing happens until
		// west also reaches FIGHT_WAITING.
		if (m_Wrestlers.Count > 0 && m_Wrestlers.All(w => w.m_WrestlerState == WRESTLER_STATE.FIGHT_WAITING))
		{
			foreach (var w in m_Wrestlers)
			{
				w.m_WrestlerState = WRESTLER_STATE.FIGHT_ACTIONING;
			}
		}
	}
}
