/*
 * Runs a wedding scene in which up to 15 characters take fixed roles and move through one shared
 * ceremony. IsUsable hands out slots in order: slot 0 is the groom, 1 the bride, 2 the priest and
 * 3 to 14 the guests. Each slot is one bit of m_UseMask, which Finish clears. Update reads arrival
 * and progress flags on the public groom, bride, priest and guest character fields to move m_State
 * from gathering, through guest seating, the entrance and the BGM, to the exit. The request
 * methods start the BGM, the hearts and the wedding effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeddingPlace : DecopartsManager
{
	private const int TYPE_GROOM = 0;
	private const int TYPE_BRIDE = 1;
	private const int TYPE_PRIEST = 2;
	public const int SEAT_CAPACITY = 2;
	public const int HOST_MAX_COUNT = 3;
	public const int GUEST_MAX_COUNT = 12;

	[System.Serializable]
	public class Groom						// 主役は花婿
	{
		public Vector3 startPoint;		// 開始地点
		public Vector3 turnPoint;		// ターンする地点
		public Vector3 mainPoint;		// 始祖を上げる地点
		public Vector3 endPoint;		// 終了地点
	}

	[System.Serializable]
	public class Bride						// 主役は花嫁
	{
		public Vector3 startPoint;		// 開始地点
		public Vector3 turnPoint;		// ターンする地点
		public Vector3 mainPoint;		// 始祖を上げる地点
		public Vector3 endPoint;		// 終了地点
	}

	[System.Serializable]
	public class Priest							// 神父
	{
		public Vector3 startPoint;				// 開始地点
		public List<Vector3> thresholdPoints;	// 移動地点
		public Vector3 mainPoint;				// 始祖を上げる地点
		public Vector3 endPoint;				// 終了地点
	}

	[System.Serializable]
	public class Guest					// ゲストは座る
	{
		public Vector3 startPointLeft;				// 開始地点
		public List<Vector3> turnPointsLeft;		// ターンする地点
		public List<Vector3> seatFrontLeft;			// 着席の座標
		public Vector3 startPointRight;				// 開始地点
		public List<Vector3> turnPointsRight;		// ターンする地点
		public List<Vector3> seatFrontRight;		// 前向き着席の座標
		public float sitTime;						// 座る時間
	}

	// ルーチンに渡すパラメータ
	public class RoutineParam
	{
		/// <summary>
		/// useMask is the slot bit to pass to Finish; guestIndex and isRight are set only for
		/// guests.
		/// </summary>
		public int useMask;
		public RoleType roleType;
		public bool isRight;
		public int guestIndex;
	}

	public enum RoleType		// ルーチン変更に使用するタイプ
	{
		GROOM,
		BRIDE,
		PRIEST,
		GUEST,
	}

	public enum State		// ステート
	{
		NONE,
		GO_TO_STARTPOINT,
		WAIT_SITDOWN,
		TO_TURN_POINT_GROOM_BRIDE,
		ENTERING_GROOM_BRIDE,
		READY_BGM,
		PLAYING_BGM,
		OUT_GROOM_BRIDE,
		EXIT,
	}

	/// <summary>
	/// Current ceremony step; Update moves it forward at most one step per frame.
	/// </summary>
	public State m_State;

	public Groom m_GroomParam;					// 花婿のパラメータ
	public CharacterState_Decoparts_WeddingPlace m_GroomChara;		// 花婿のキャラクター
	public Bride m_BrideParam;					// 花嫁のパラメータ
	public CharacterState_Decoparts_WeddingPlace m_BrideChara;		// 花嫁のキャラクター
	public Priest m_PriestParam;				// 神父のパラメータ
	public CharacterState_Decoparts_WeddingPlace m_PriestChara;		// 神父のキャラクター
	public Guest m_GuestParam;					// ゲストのパラメータ
	public List<CharacterState_Decoparts_WeddingPlace> m_GuestCharas;	// ゲストのキャラクター

	[SerializeField] public WeddingEffect m_WeddingEffect;	// ウエディングエフェクト
	[SerializeField] public Animation m_HeartEffect;		// ハートエフェクト

	// 窓口以外で必要な座標
	// ------------------------------------
	[SerializeField] public Vector3 m_LookTargetFrontUpPoint;		// 正面上向きの視線先
	[SerializeField] public Vector3 m_LookTargetFrontDownPoint;		// 正面下向きの視線先
	[SerializeField] public Vector3 m_LookTargetBackUpPoint;		// 後面上向きの視線先
	[SerializeField] public Vector3 m_LookTargetBackDownPoint;		// 後面下向きの視線先
	[SerializeField] public Vector3 m_EntryPointLeft;				// 進入点（左）
	[SerializeField] public Vector3 m_EntryPointRight;				// 進入点（右）
	[SerializeField] public List<Vector3> m_SitPoints;				// 座る場所
	[SerializeField] public Vector3 m_SitOffset;					// 座る時の調整
	// ------------------------------------

	private int m_UseMask;		// 利用しているかどうか

	[SerializeField] public float m_BGMTime = 10f;						// BGMの演奏時間(この時間で計算されて結婚式もここに設定される)
	[SerializeField] public float m_WaitSitDownTime = 25f;					// 座っているゲストが全員いない時に神父までむかってしまうので、待ち時間を用意
	[SerializeField] public float m_BrideWalkStopTime = 1f;				// 花嫁が腰を低くするまでの時間

	public bool HasArrivedHosts()
	{
		var groom = m_GroomChara;
		var bride = m_BrideChara;
		var priest = m_PriestChara;

		// Groom and bride are required and must not be canceled; a missing priest does not block,
		// but a present one must have arrived.
		return ((groom != null && groom.m_HasArrivedStartPoint && !groom.isCanceled) &&
				(bride != null && bride.m_HasArrivedStartPoint && !bride.isCanceled) &&
				(priest == null || (priest != null && priest.m_HasArrivedStartPoint)));
	}

	public bool HasSitDownGuests()
	{
		// An empty guest list counts as all seated, so the ceremony proceeds without guests.
		for(var i = 0;i < m_GuestCharas.Count;++i)
		{
			if(!m_GuestCharas[i].m_HasSitDown){
				return false;			//;座っていないゲストがいる？
			}
		}
		
		return true;
	}

	public bool HasReadyToPlayBGM()
	{
		var groom = m_GroomChara;
		var bride = m_BrideChara;
		var priest = m_PriestChara;

		// Same rule as HasArrivedHosts: groom and bride are required and the priest is optional,
		// but no cancel check is made here.
		return ((groom != null && groom.m_HasReadyToPlayBGM) &&
				(bride != null && bride.m_HasReadyToPlayBGM) &&
				(priest == null || (priest != null && priest.m_HasReadyToPlayBGM)));
	}
	
	public bool HasFinishBGM()
	{
		var groom = m_GroomChara;
		var bride = m_BrideChara;
		var priest = m_PriestChara;

		return ((groom != null && groom.m_HasFinishBGM) &&
				(bride != null && bride.m_HasFinishBGM) &&
				(priest == null || (priest != null && priest.m_HasFinishBGM)));
	}

	public bool HasFinishWedding()
	{
		// True when there is no groom; otherwise the groom and an existing bride must both have
		// reached the exit point.
		return ((m_GroomChara == null || (m_GroomChara != null && m_GroomChara.m_HasArrivedExitPoint)) &&
				(m_GroomChara == null || (m_BrideChara != null && m_BrideChara.m_HasArrivedExitPoint)));
	}

	public void RequestPlayBGM()
	{
		PlayBGM(true);
	}

	public void RequestStopBGM()
	{
		StopBGM();
	}

	public void RequestHeartAnimation() {
		m_HeartEffect.Play();
	}

	public void RequestEffect( Vector3 position ){
		m_WeddingEffect.EffectStart( position );
	}

	public override Vector3[] GetEntryPoints()
	{
		// Fifteen entries alternating left and right, one per slot, built from only two distinct
		// points.
		Vector3[] EntryPoints = new Vector3[] {
			m_EntryPointLeft,m_EntryPointRight,
			m_EntryPointLeft,m_EntryPointRight,
			m_EntryPointLeft,m_EntryPointRight,
			m_EntryPointLeft,m_EntryPointRight,
			m_EntryPointLeft,m_EntryPointRight,
			m_EntryPointLeft,m_EntryPointRight,
			m_EntryPointLeft,m_EntryPointRight,
			m_EntryPointLeft,
		};
		return RevisionTurn(EntryPoints);
	}

	public override bool IsBusy()
	{
		return (m_UseMask != 0);
	}

	public override bool IsAllBusy()
	{
		// All 15 slot bits, (1 << 15) - 1 = 32767.
		int mask = (1 << 15) - 1;
		return ((m_UseMask & mask) == mask);
	}

	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int index)
	{
		return (m_UseMask & (1 << index)) != 0;
	}

	protected override void Awake()
	{
		base.Awake();
		m_UseMask = 0;
		m_GuestCharas = new List<CharacterState_Decoparts_WeddingPlace>();
	}

	protected override void Update()
	{
		base.Update();

		// Whenever no slot is held, the ceremony restarts from NONE, even partway through the
		// sequence.
		if(!IsBusy())
		{
			m_State = State.NONE;
		}

		switch(m_State)
		{
		case State.NONE:
			m_State = (IsBusy() ? State.GO_TO_STARTPOINT : m_State);
			break;

		case State.GO_TO_STARTPOINT:		// 開始地点に移動しきったかどうか
			m_State = (HasArrivedHosts() ? State.WAIT_SITDOWN : m_State);
			break;

		case State.WAIT_SITDOWN:
			m_State = (HasSitDownGuests() ? State.TO_TURN_POINT_GROOM_BRIDE : m_State);
			break;

		case State.TO_TURN_POINT_GROOM_BRIDE:		// 花婿,花嫁がターンポイントに移動しきったかどうか
			// Groom and bride are read directly, relying on HasArrivedHosts having required both
			// earlier.
			m_State = ((m_GroomChara.m_HasArrivedTurnPoint && m_BrideChara.m_HasArrivedTurnPoint) ? State.ENTERING_GROOM_BRIDE : m_State);
			break;

		case State.ENTERING_GROOM_BRIDE:		// 花婿,花嫁が入場してきったかどうか
			m_State = ((m_GroomChara.m_HasArrivedMainPoint && m_BrideChara.m_HasArrivedMainPoint) ? State.READY_BGM : m_State);
			break;

		case State.READY_BGM:
			m_State = (HasReadyToPlayBGM() ? State.PLAYING_BGM : m_State);
			break;

		case State.PLAYING_BGM:
			m_State = (HasFinishBGM() ? State.OUT_GROOM_BRIDE : m_State);
			break;

		case State.OUT_GROOM_BRIDE:
			m_State = (HasFinishWedding() ? State.EXIT : m_State);
			break;

		case State.EXIT:			// 花婿がいなくしていなくなったら
			// Stays in EXIT until the groom field is cleared; NONE then waits for a new booking.
			m_State = (m_GroomChara == null ? State.NONE : m_State);
			break;
		}
	}

	public void Finish(int useFlag)
	{
		m_UseMask &= ~useFlag;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// Character offset from the place, tested against both side entry points.
		Vector3 diff = chara.transform.localPosition - transform.localPosition;

		// 15カ所アクション可能(進入口は + 1)
		for(var i = 0; i < 15;++i)
		{
			int useFlag = 1 << i;
			if((useFlag & m_UseMask) != 0)
			{
				continue;
			}

			// 進入口を左右作ってチェック
			Vector3 entryPointDiffLeft = RevisionTurn(m_EntryPointLeft);
			Vector3 entryPointDiffRight = RevisionTurn(m_EntryPointRight);
			// Reaching either side entry is enough, and which side was reached does not affect the
			// slot.
			if((entryPointDiffLeft - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR &&
			   (entryPointDiffRight - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// ビットフラグを廻す
			m_UseMask |= useFlag;

			var param = new RoutineParam();
			// The lowest free bit decides the role, so the first character in reach becomes the
			// groom, the next the bride, then the priest, then the guests.
			param.useMask = useFlag;

			// モード選択
			switch(i)
			{
			case TYPE_GROOM:
				param.roleType = RoleType.GROOM;
				break;
			case TYPE_BRIDE:
				param.roleType = RoleType.BRIDE;
				break;
			case TYPE_PRIEST:
				param.roleType = RoleType.PRIEST;
				break;
			default:
				// Guests are numbered from 0 after the three host slots; slots 3 to 8 sit on the
				// right, and slot 9 gives guestIndex 6 with isRight false.
				param.guestIndex = i - HOST_MAX_COUNT;
				param.roleType = RoleType.GUEST;
				param.isRight = (param.guestIndex < 6);
				break;
			}
			return CreateParam(CharacterState.Decoparts_WeddingPlace, param);
		}
		return null;
	}
}
