/*
 * Offers a pool decoration's swim actions to nearby characters and tracks which ones are taken
 * with a bit mask that has one bit per entry in the action array. IsUsable hands out the first
 * free action whose turn-adjusted entry point lies within reach and sets its bit. The caller
 * releases it through Finish with the same usemask. The busy queries only read that mask, and
 * Awake clears it and initializes the HugePoolBoard found on the same GameObject.
 */
using UnityEngine;
using System.Linq;

public class HugePool : DecopartsManager
{
	[SerializeField]
	private Action[] action;	// 動作・!!変えたら代入や初期化も変えよう

	[SerializeField]
	private CharacterState	changeState = CharacterState.Decoparts_HugePool;

	private const int SWIMMING_INDEX = 2;	// 泳いでいるContextが記録されている配列の位置
	/// <summary>
	/// Holds the ACTION_TYPE values SWIM_START (3), EXIT (6) and CLIMB (7); IsDiving returns true
	/// only for these three.
	/// </summary>
	private int[] DIVING_INDEX = new int[] { (int)ACTION_TYPE.SWIM_START, (int)ACTION_TYPE.EXIT, (int)ACTION_TYPE.CLIMB };

	[SerializeField] private GameObject m_Ripple = null;
	/// <summary>
	/// Bit n set means action[n] has been handed out; IsUsable sets bits and Finish clears them, so
	/// an int holds up to 32 actions.
	/// </summary>
	private int used = 0;	// 使用中のアクションのビットマスク
	public bool Swimming = false;	// trueの時は、泳ぎ

	public int SWIM_INDEX { get { return SWIMMING_INDEX; } }

	[SerializeField]
	private Animation m_boardAnimation;
	public Animation BoardAnimation { get { return	m_boardAnimation; } }

	private Transform	m_trans = null;
	private Vector3[]	m_entryPoints = null;
	private HugePoolBoard	m_board = null;

	/// <summary>
	/// Built from action on the first read and then cached, so its length is action.Length as it
	/// was at that moment.
	/// </summary>
	private Vector3[]	entryPoints
	{
		get
		{
			if(m_entryPoints == null)
			{
				m_entryPoints = GetEntryPointArray();
			}
			return m_entryPoints;
		}
	}

	public Transform CacheTrans
	{
		get
		{
			if(m_trans == null) m_trans = transform;
			return m_trans;
		}
	}

	public HugePoolBoard	poolBoard
	{
		get
		{
			if(m_board == null)
			{
				m_board = GetComponent<HugePoolBoard>();
			}
			return m_board;
		}
	}

	private Vector3[] GetEntryPointArray()
	{
		return action.Select(x=>x.EntryPoint).ToArray();
	}
	
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}
	
	public override bool IsBusy()
	{
		return	used != 0;
	}

	public override bool IsAllBusy()
	{
		// Mask with one bit per entry point. For example, 3 points give (1<<3)-1 = 7, binary 111,
		// and the pool counts as all busy only when every one of those bits is set in used.
		int allUseNumber = (1 << entryPoints.Length) - 1;
		return	((used & allUseNumber) == allUseNumber);
	}

	//	エントリーポイントの番号から使用中かを返す
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (used & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	protected override void Awake()
	{
		base.Awake();

		used = 0;

		Swimming = false;

		poolBoard.Initialize();
	}

	/// <summary>
	/// Pass the RoutineParam.usemask that IsUsable returned; any other bits already set in used
	/// stay untouched.
	/// </summary>
	public void Finish(int useMask) 
	{
		used &= ~useMask;
	}

	public bool IsDiving(int index)
	{
		foreach (int i in DIVING_INDEX)
		{
			if (i == index)
			{
				return true;
			}
		}
		return false;
	}

	protected override Param IsUsable(Character chara)
	{
		//	キャラクタの相対位置取得
		Vector3 charaPoint = chara.transform.localPosition - CacheTrans.localPosition;

		for(int index = 0; index < action.Length; ++index)
		{
			//	使用中のアクションは飛ばす
			int usemask = 1 << index;
			if ((used & usemask) != 0)
			{
				continue;	
			}

			RoutineParam routineParam = new	RoutineParam();	// これがSharedParamの値

			// Deep copy, so flipping the entry point and next points below changes only this
			// hand-out and leaves the serialized template in action as it was.
			routineParam.action = action[index].Clone() as Action;
			//	エントリーポイントを左右に応じて反転処理
			Vector3 entryPoint = routineParam.action.EntryPoint;
			entryPoint = RevisionTurn(entryPoint);
			//	距離判定
			if((entryPoint - charaPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			//	リバーサル
			for(int i = 0; i < routineParam.action.actionParams.Length; ++i)
			{
				routineParam.action.actionParams[i].nextPoint = RevisionTurn( routineParam.action.actionParams[i].nextPoint );
			}
			//	エントリーポイントを直接境界としてチェックしたい場合があるので。。
			routineParam.action.EntryPoint = entryPoint;

			routineParam.ripple = m_Ripple;

			routineParam.index = index;
			routineParam.usemask = 1 << index;
			
			// The bit is set before returning, so a second character checked in the same frame
			// skips this action.
			used |= routineParam.usemask;

			return CreateParam(changeState, routineParam);
		}
		// Reached when every action is in use or none of the free ones is close enough.
		return	null;
	}

	//	動作の定義を記述
	[System.Serializable]
	public class Action
	{
		public Vector3	EntryPoint;			// 動作を開始するエントリーポイントのローカル座標
		public Vector3	ExitPoint;			// 動作終了後のエントリーポイントのローカル座標（渡すだけで使われない）
		public ActionParam[]	actionParams;	// 動作のパラメータの配列

		//!	水上のオブジェクト_開始部分
		public GameObject	water;			//	水上のオブジェクト（開始部分）
		
		//!	水上のオブジェクト_終了部分
		public GameObject	water_end;		//	水上のオブジェクト（終了部分）

		//	水しぶきをキャラの足とミジンコの境界線にそろえるZ方向のずれ
		public float	waterZOffset = 0;	//	開始部分

		//!	波紋をどの位置で発生させるか
		public Vector3	rippleOffset;

		private static ActionParam[]	ActionParamClone(ActionParam[] param)
		{
			ActionParam[]	ret = new	ActionParam[param.Length];
			for(int i = 0; i < ret.Length; ++i)
			{
				ret[i]	=	(ActionParam)param[i].Clone();
			}
			return	ret;
		}
		public object	Clone()
		{
			// MemberwiseClone copies only the array reference, so actionParams is replaced with
			// element-wise clones; their Vector3 fields are structs and are copied by value.
			Action	ret = (Action)MemberwiseClone();
			ret.actionParams = ActionParamClone(this.actionParams);
			return	ret;
		}
	}

	[System.Serializable]
	public class ActionParam : System.ICloneable
	{
		public	Vector3	nextPoint;				// 次に移動する場所
		public Vector3	nextPointOffset = Vector3.zero;
		public	CharaAnime	nextAnime;			// 次に表示するアニメ
		public	ACTION_TYPE	actionType;			// キャラの動作

		public object Clone()
		{
			return	MemberwiseClone();
		}
	}

	public	enum	ACTION_TYPE	// !!ここも
	{
		MOVE			= 0,	// 離水している状態から移動する
		DIVE,					// 飛び込む
		LEG_SWING,				// 足の立ちくらみ（水上）
		SWIM_START,				// 水の中へ移動する
		SWIM,					// 泳ぐ
		SWIM_AFTER_DIVE,		// 飛び込んでから泳ぐまで
		EXIT,					// 水から上がる
		CLIMB,					// 梯子で登る
		GLAD,					// 嬉しい（びちゃTHRUも入る
	}
	
	public class	RoutineParam
	{
		public Action action;

		public Vector3	exitPoint;

		public GameObject	ripple;

		public int	index;		// 動作番号
		public	int	usemask;	// この個体の使用時に立てるビットマスク
	}
}
