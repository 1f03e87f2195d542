/*
 * Drives a zoo arch decoration that characters can enter. IsUsable checks a character's distance
 * to the free entry points, claims one bit in the used mask and hands out a cloned RoutineParam
 * with turned and transformed points. Finish releases that bit and resets the box visuals. In
 * partner mode, one PartnerState slot per entry tracks who is waiting or running, and GetPartner
 * pairs slot 0 with slot 1. Door and animation-lock requests are reference counted, tapping starts
 * coroutines that drop, spin, fade and regrow fruit sprites, and live instances sit in the static
 * decoHouses list for random selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// デコパーツ・動物園アーチ.
/// 動物園で使用[183#note-23]
/// </summary>
public class ZooArch : DecopartsManager
{
	/// <summary>
	/// キャラクターの状態(WAIT:待機 / RUN:移動).
	/// </summary>
	public enum CharaState
	{
		NONE = 0,				//キャラがいない状態
		WAIT = 1,				//待機
		RUN = 2,				//移動
	}

	/// <summary>
	/// 行動タイプ.
	/// </summary>
	public enum ActionType
	{
		IN_HOUSE_ACT = 0,				//中に入ってから行動
		SIDE_ACT = 1,					//左右から入ってきて行動
		UPPER_TREE_ACT = 2,				//上から落ちてきて行動
		BED_ACT = 3,					//寝る
		CYCLE_ACT = 4,					//前進
		CYCLE_BACKWARD_ACT = 5,			//後進
		ARCH_ACT = 6,					//二人行動
		BOX_ACT = 7,					//ダンボール箱
	}
	/// <summary>
	/// パートナー状態
	/// </summary>
	private class PartnerState
	{
		/// <summary>
		/// One slot per entry point, filled by Assign; while partner is null, GetPartnerState
		/// reports NONE whatever state holds.
		/// </summary>
		public CharacterState_Decoparts_ZooArch partner = null;
		public CharaState state = CharaState.NONE;
	}
	/// <summary>
	/// 動物の種類
	/// </summary>
	public enum ANIMAL
	{
		BIRD1 = 0,
		BIRD2,
		BIRD3,
		BIRD4,
		BIRD5,
		ELEPHANT,
		GIRAFFE,
		KOALA,
		PANDA,
		PEACOCK,
		NUM,			// 要素数
	};

	/// <summary>
	/// 落ちてくる実.
	/// </summary>
	[System.Serializable]
	public class FruitsTip
	{
		public GameObject Tips;
		/// <summary>
		/// Overwritten in Awake with the tip's scene local position; TurnDefaultPosition is the
		/// same point with x negated, used when the part is turned.
		/// </summary>
		public Vector3 DefaultPosition;
		public Vector3 TurnDefaultPosition;
		public Vector3 BouncePosition;
		public Vector3 TurnBouncePosition;
		public Vector3 BezierOffset;
		public float bounceTime = 2f;

		/// <summary>
		/// True while a fall coroutine owns this tip, so TapAction skips it; cleared at the end of
		/// _WaitOnFruitsTips or by _InitTips.
		/// </summary>
		public bool move { get; set; }
	}

	/// <summary>
	/// 行動経路.
	/// </summary>
	/// <remarks>
	/// struct にQuaternion を使用すると、
	/// 配列から値を取得する際に正常値が返らない.
	/// (難読化対策 2014/01/15)
	/// </remarks>
	[System.Serializable]
	public class Route : System.ICloneable
	{
		public enum SpriteActionType
		{
			None,
			Shadow,
			Smoke,
		}

		public enum LongActionType
		{
			None,
			Sleep,	// 寝る
			Rundom,	// ランダム
		}

		public Vector3 Point = new Vector3();
		public bool LateAction = false;
		public bool End = false;
		public bool SetWalk = false;
        public bool SpriteAction = false;
		public bool LongAction = false;
        public bool routeJump = false;
		public SpriteActionType type = SpriteActionType.None;
		public LongActionType actionType = LongActionType.None;

		/// <summary>
		/// Every field of Route is a value type, so the memberwise copy shares nothing with the
		/// source.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// ルーチンパラメータ.
	/// </summary>
	/// <remarks>
	/// struct にQuaternion を使用すると、
	/// 配列から値を取得する際に正常値が返らない.
	/// (難読化対策 2014/01/15)
	/// </remarks>
	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		public Route[] aroundRoute = null;				//ぐるぐる回る経路
		public Vector3 entryPoint = Vector3.zero;		//開始地点
		public Vector3 thresholdPoint = Vector3.zero;	//扉のスレスレ
		public Vector3 stayPoint = Vector3.zero;		//待機場所	
		public Vector3 middlePoint = Vector3.zero;		//ドアに入る前のスレスレ
		public Vector3 roofOffset = Vector3.zero;
		public Vector3 upperPoint = Vector3.zero;		//上
		public Vector3 upperEndPoint = Vector3.zero;	//行動終了後の次の行動まで待つ場所
		public ZooArch.ActionType actionType = ZooArch.ActionType.IN_HOUSE_ACT;	//行動タイプ
		public float thresholdPointReachTime = 0.0f;	//thresholdPointにいる時間
		public float stayPointReachTime = 0.0f;			//stayPointにいる時間
		public float waitActionInterval = 0.0f;			//待機アクションの時間
		public float stayAnimTime = 0.0f;				//stayPointで止まっている時間
		public int index;								//エントリーポイントのインデックス
		/// <summary>
		/// IsUsable sets this to 1 &lt;&lt; index, e.g. 4 for entry 2, which is the mask form that
		/// Finish clears from used.
		/// </summary>
		public int useFlag;								//エントリーポイントを使っているかどうか

		/// <summary>
		/// Copies each Route so in-place edits on a clone leave the serialized template untouched;
		/// routes must be non-null because its Length is read first.
		/// </summary>
		private static Route[] RoutesClone( Route[] routes )
		{
			Route[] clone = new Route[ routes.Length ];
			for( int i = 0; i < clone.Length; i++ )
			{
				clone[i] = (Route)routes[i].Clone();
			}
			return clone;
		}

		public object Clone()
		{
			// The memberwise copy would share the aroundRoute array with the template, so it is
			// replaced by per-element copies; IsUsable rewrites the clone's route points through
			// _NormalizePoint.
			RoutineParam clone = (RoutineParam)this.MemberwiseClone();
			// Cloneを通じて, RouteのメンバーにQuaternion が含まれていた場合、正常値が返らない.
			// (難読化対策 2014/01/16)
			// そのため、MemberwiseClone() でCloneされないメンバーのみ再度CloneしてParam自身に格納する.
			clone.aroundRoute = RoutesClone( this.aroundRoute );
			return clone;
		}
	}

	//使用するステート
	public CharacterState changeState = CharacterState.Decoparts_ZooArch;
	public float WaitTimeOnTop = 0.5f;		//上に乗った時のキャラの待機時間
	public float StayAnimTime = 0.8f;		//入ってきて止まっている時のアニメーションの時間
	/// <summary>
	/// GetPlayTime draws a float between MinPlayTime and MaxPlayTime, 10 to 24 seconds by default.
	/// </summary>
	public float MinPlayTime = 10.0f;
	public float MaxPlayTime = 24.0f;		
	public float ExitRoomInterval = 1.0f;	//ドアから出るまで止まっていてから出る
	public float DelayTime = 2.0f;			//キャラが最初から同時に出現しないようにする

	/// <summary>
	/// [m_DecoRoute] 行動経路.
	/// </summary>
	[SerializeField] private RoutineParam[] m_DecoRoute = null;
	/// <summary>
	/// [m_ActionType] 行動タイプ.
	/// </summary>
	[SerializeField] private ZooArch.ActionType[] m_ActionType = null;
	/// <summary>
	/// [m_CloseDoorObject] ドア非表.
	/// </summary>
	[SerializeField] private GameObject m_CloseDoorObject = null;
	/// <summary>
	/// [m_OpenDoorObject] ドア表示.
	/// </summary>
	[SerializeField] private GameObject m_OpenDoorObject = null;
	/// <summary>
	/// [m_AssignedCharacter] アサインキャラ.
	/// </summary>
	[SerializeField] private List<PartnerState> m_AssignedCharacter = new List<PartnerState>();
	/// <summary>
	/// 同時に使用できるか.
	/// </summary>
	[SerializeField] private bool simultaneousUse = false;
	/// <summary>
	/// [m_LastExitTime] 最後に出た時間.
	/// </summary>
	[SerializeField] private float m_LastExitTime = 0.0f;
	/// <summary>
	/// [m_LockRequestCount] ロックリクエスト数.
	/// </summary>
	[SerializeField] private int m_LockRequestCount = 0;
	/// <summary>
	/// [m_OpenDoorRequestCount] ドアリクエスト数.
	/// </summary>
	[SerializeField] private int m_OpenDoorRequestCount = 0;
	/// <summary>
	/// [used] 使用済.
	/// </summary>
	private int used = 0;
	/// <summary>
	/// [m_TapEffect] 汎用（キラキラ）.
	/// </summary>
	[SerializeField] private ParticleEmitter[] m_TapEffect = null;
	/// <summary>
	/// [tips] 落ちてくる汎用.
	/// </summary>
	[SerializeField] private FruitsTip[] tips = null;
	/// <summary>
	/// [m_LateActionPercent] 遅れる動作の確率.
	/// </summary>
	[SerializeField] private float m_LateActionPercent = 25f;
	/// <summary>
	/// [m_TipsAliveAtTime] 実がとどまる時間.
	/// </summary>
	[SerializeField] private float m_TipsAliveAtTime = 6.0f;
	/// <summary>
	/// [m_EffectKeepTime] エフェクトの維持時間.
	/// </summary>
	[SerializeField] private float m_EffectKeepTime = 1.0f;
	/// <summary>
	/// [m_CycleAnimation] 自転車動画の表示.
	/// </summary>
	[SerializeField] private exSpriteAnimation m_CycleAnimation = null;
	/// <summary>
	/// [m_InaboxMiddleObject] 中間パーツ.
	/// </summary>
	[SerializeField] private GameObject m_InaboxMiddleObject = null;
	/// <summary>
	/// [m_InaboxCloseObject] 閉じたパーツ.
	/// </summary>
	[SerializeField] private GameObject m_InaboxCloseObject = null;
	/// <summary>
	/// [m_InaboxOpenObject] 開いたパーツ.
	/// </summary>
	[SerializeField] private exSpriteAnimation m_InaboxOpenObject = null;
	/// <summary>
	/// [m_InaboxEffect] 箱から出てくるエフェクト.
	/// </summary>
	[SerializeField] private ParticleEmitter m_InaboxEffect = null;

	public Vector3[] EntryPoint = null;			//エントリーポイント
	public Vector3[] ThresholdPoint = null;		//扉の端
	public Vector3[] MiddlePoint = null;		//中間地点（扉の奥）
	public Vector3[] StayPoint = null;			//止まるポイント
	public Vector3 SitOffset = Vector3.zero;	//ベンチに座るオフセット
	public Vector3 ThresholdPointReverseOffset = Vector3.zero; 
	public float[] ThresholdPointReachTime = null;				//ドアの端に滞在する時間
	public float[] StayPointReachTime = null;					//止まっている時にいる時間
	public float[] WaitactionInterval = null;					//水を飲むなどするインターバル
	public Animation[] AnimalsObj = null;		// 動物

	public float ReverseOffset = 0.0f;				//生成と消滅のX軸のオフセット

	public bool Playing { get; set; }
	public float SetTotalTime { get; set; }
	/// <summary>
	/// [m_IsPartnerState] パートナー状態.
	/// </summary>
	[SerializeField] private bool m_IsPartnerState = false;

	public float MaxWaitTimeSecond = 0.0f;	//滞在タイム
	public float LimitTime = 0.0f;			//経過時間
    public CharaAnime ActionAnime = CharaAnime.Wait;
	[SerializeField] private float m_SleepPercent = 0.0f;
	[SerializeField] private bool enableBasePath = false;
	[SerializeField] private bool enableFruitsTipPath = false;
    [SerializeField] private bool enableRroundPath = false;
	/// <summary>
	/// Each ZooArch adds itself in Awake and removes itself in OnDestroy, so the list holds live
	/// instances for GetRandomDecoHouse.
	/// </summary>
	public static List<ZooArch> decoHouses = new List<ZooArch>();	//一番最初に登録するリスト

	// パートナーが存在するかどうか
	private bool CanArchState()
	{
		// The slot list is filled only in Awake when m_IsPartnerState is set, so an empty list
		// also means partner mode is off.
		return m_AssignedCharacter.Count > 0 && m_IsPartnerState;
	}
	// 現在情報を更新
	public void Assign(CharacterState_Decoparts_ZooArch chara, ZooArch.RoutineParam param)
	{
		// Indexes m_AssignedCharacter by param.index, so this needs partner mode, in which Awake
		// made one slot per entry point.
		m_AssignedCharacter[param.index].partner = chara;
		m_AssignedCharacter[param.index].state = CharaState.WAIT;
	}
	public void SetRunMode(ZooArch.RoutineParam param)
	{
		// An empty slot stays NONE; only an assigned partner moves to RUN.
		if (m_AssignedCharacter[param.index].partner != null)
		{
			m_AssignedCharacter[param.index].state = CharaState.RUN;
		}
	}
	public CharaState GetPartnerState(ZooArch.RoutineParam param)
	{
		// A slot whose partner was cleared by Finish reads NONE here.
		if (m_AssignedCharacter[param.index].partner == null)
		{
			return CharaState.NONE;
		}
		return m_AssignedCharacter[param.index].state;
	}
	public CharacterState_Decoparts_ZooArch GetPartner(ZooArch.RoutineParam param)
	{
		// 1 - index maps slot 0 to 1 and slot 1 to 0, pairing the two entries of an arch.
		return m_AssignedCharacter[1 - param.index].partner;
	}
	// 汎用: 行動中か
	private bool IsRunning()
	{
		// True as soon as any slot is RUN; false for an empty list.
		foreach (PartnerState p in m_AssignedCharacter)
		{
			if (p.state == CharaState.RUN)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// ランダムアニメ.
	/// </summary>
	public CharaAnime GetRandomAnime()
	{
		// The int overload of Random.Range excludes the upper bound, giving 0 to 3 with equal
		// chance. The result is also kept in ActionAnime.
		switch (Random.Range(0, 4))
		{
			case 0:
				ActionAnime = CharaAnime.DrumNoTool;
				break;
			case 1:
				ActionAnime = CharaAnime.Glad;
				break;
			case 2:
				ActionAnime = CharaAnime.Sing;
				break;
			case 3:
				ActionAnime = CharaAnime.HipDance;
				break;
		}

		return ActionAnime;
	}

    // ==================================================================== //

    #region 45673

    /// <summary>
	/// 入り口を返す(っぽい).
	/// </summary>
	/// <returns>The entry points.</returns>
	public override UnityEngine.Vector3[] GetEntryPoints ()
	{
		// Entry points are mirrored for the current turn through RevisionTurn before being
		// returned.
		return RevisionTurn(EntryPoint);
	}

	/// <summary>
	/// フラグ箇所に汎用を組み込む.
	/// 
	/// 他のデコパーツを参考.
	/// </summary>
	public override bool IsBusy ()
	{
		// used keeps bit i set while entry i is taken, so any set bit counts as busy.
		return used != 0;
	}

	/// <summary>
	/// すべてが使われていればtrue.
	/// </summary>
	public override bool IsAllBusy ()
	{
		// Without simultaneous use, one claimed entry blocks the arch. With it, every bit must be
		// set: for 3 entry points the full mask is (1 << 3) - 1 = 7, binary 111.
		return (!simultaneousUse && used != 0) || (simultaneousUse && used == ((1 << EntryPoint.Length) - 1));
	}

	/// <summary>
	/// アニメーション再生中とみなすか.
	/// </summary>
	public override bool IsPlayingAnimation ()
	{
		// With simultaneous use, the arch counts as playing only once every entry is taken.
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	/// <summary>
	/// エントリー・ポイントが使われているかを戻す.
	/// </summary>
	/// <returns><c>true</c>, if busy by entry point was ised, <c>false</c> otherwise.</returns>
	/// <param name="entryPointIndex">Entry point index.</param>
	public override bool IsBusyByEntryPoint (int entryPointIndex)
	{
		// Entry 2 tests bit 1 << 2 = 4; without simultaneous use, any claim makes every entry
		// busy.
		if (simultaneousUse)
		{
			return ((1 << entryPointIndex) & used) != 0;
		}
		else
		{
			return used != 0;
		}
	}

	/// <summary>
	/// 使用後の終了関数.
	/// </summary>
	/// <param name="pIndex"> [指定場所 int]</param>
	/// <param name="pParam"> [ルーチンパラメータ]</param>
	public void Finish(int pIndex, ZooArch.RoutineParam pParam)
	{
		// pIndex is treated as a mask: the bits set in it are cleared from used, e.g. passing 4
		// frees entry 2.
		used &= ~pIndex;

		// パートナーを特定し、情報をリセット
		if(m_IsPartnerState)
		{
			// Playing is cleared only once no entry remains claimed, so a pair keeps it until the
			// last one finishes.
			if (used == 0)
			{
				if (Playing)
				{
					Playing = false;
				}
			}
			//経過時間をリセット
			LimitTime = 0f;

			// Frees this character's slot, so GetPartner on the other slot returns null
			// afterwards.
			m_AssignedCharacter[pParam.index].partner = null;
			m_AssignedCharacter[pParam.index].state = CharaState.NONE;
		}

		// Resets the box visuals: the open animation is reset and hidden, the middle part is shown
		// and the closed part hidden.
		this.InaboxOpen(false, null);
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		// Registration is undone in OnDestroy; without it, GetRandomDecoHouse would keep offering
		// destroyed parts.
		decoHouses.Add(this);

		_TipsSetup();

		if (m_IsPartnerState)
		{
			// One slot per entry point, so param.index from IsUsable is always a valid slot.
			for (int count = 0; count < EntryPoint.Length; count++)
			{
				m_AssignedCharacter.Add(new PartnerState());
			}
		}
	}

	public void Start()
	{
		// Leaves the cycle sprite animation reset and disabled until something enables it.
		this.SetCycleAnimation(false);
	}

	/// <summary>
	/// 寝るか.
	/// </summary>
	public bool CanSleep()
	{
		// Random.Range(0, 100) yields the integers 0 to 99, so a value of 25 sleeps for 25 of 100
		// draws, and 0 never sleeps.
		return Random.Range(0, 100) < this.m_SleepPercent;
	}

	private void _TipsSetup()
	{
		if (_CanTips())
		{
			// Captures each tip's scene position once; _InitTips and the fall coroutines return
			// tips to these stored points.
			for (int count = 0; count < this.tips.Length; count++)
			{
				// BouncePosition is taken from the inspector as-is, and only its mirrored copy is
				// computed here.
				this.tips[count].DefaultPosition = this.tips[count].Tips.transform.localPosition;
				Vector3 turnDefaultPosition = this.tips[count].DefaultPosition;
				turnDefaultPosition.x *= -1f;
				this.tips[count].TurnDefaultPosition = turnDefaultPosition;

				Vector3 bounceDefaultPosition = this.tips[count].BouncePosition;
				bounceDefaultPosition.x *= -1f;
				this.tips[count].TurnBouncePosition = bounceDefaultPosition;
			}
		}
	}

	/// <summary>
	/// Tips が設定されているか.
	/// </summary>
	private bool _CanTips()
	{
		return this.tips != null &&
				this.tips.Length > 0;
	}

	/// <summary>
	/// デコパーツを動かした時の処理.
	/// </summary>
	public void DecopartsMoved()
	{
		// _InitTips stops all coroutines of this component when tips exist, including
		// _InaboxEffect, so the effect emission is switched off explicitly afterwards.
		this._InitTips();
		this.ResetDoor();
		this.SetCycleAnimation(false);
		this.InaboxOpen(false);
		this._InaboxEffectStop();
	}

	/// <summary>
	/// 汎用家屋の初期化.
	/// </summary>
	private void _InitTips()
	{
		if (_CanTips())
		{
			for (int count = 0; count < this.tips.Length; count++)
			{
				// Interrupted fall coroutines cannot clear move or restore the sprite, so
				// everything they touch is reset below.
				this.StopAllCoroutines();

				exSprite tipsSprite = this.tips[count].Tips.GetComponent<exSprite>();
				tipsSprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

				this.tips[count].Tips.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
				// A turned part shows the tip mirrored through a negative x scale.
				this.tips[count].Tips.transform.localScale = this.IsTurned() ? new Vector3(-1f, 1f, 1f) : Vector3.one;
				this.tips[count].Tips.transform.localPosition = this.IsTurned() ? this.tips[count].TurnDefaultPosition : this.tips[count].DefaultPosition;
				// Lets TapAction start this tip again.
				this.tips[count].move = false;
			}
		}
	}

	public override void TapAction()
	{
		base.TapAction ();

		if (_CanTips())
		{
			// cnt is an int in 0 to tips.Length inclusive, so a tap drops anything from no tips to
			// all of them, always starting from tip 0.
			for (int cnt = UnityEngine.Random.Range(0, this.tips.Length + 1), count = 0;
					count < cnt;
				 count++)
			{
				if (this.tips[count].move == false)
				{
					// Each tip gets a delay of count / 100 seconds: tip 0 starts at once and tip 3
					// after 0.03 s. The same value scales its spin angles later.
					this.StartCoroutine(this._RandomFruitsTipAction(
						this.tips[count],
						count / 100f));
				}
			}
		}
    }

    /// <summary>
    /// 実が落ちる動作.
    /// </summary>
    private IEnumerator _RandomFruitsTipAction(FruitsTip tips, float interval = 0.0f)
	{
		// Set before the delay so a second tap during the wait cannot start another coroutine on
		// this tip.
		tips.move = true;

		yield return new WaitForSeconds(interval);

		exSprite sprite = tips.Tips.GetComponent<exSprite>();
		Vector3 jCurves = tips.BezierOffset;

		Vector3 startPosition = this.IsTurned() ? tips.TurnDefaultPosition : tips.DefaultPosition;
		Vector3 toPosition = this.IsTurned() ? tips.TurnBouncePosition : tips.BouncePosition;

		// Control point is (start + to + BezierOffset) scaled by bounceTime / 4. With the default
		// bounceTime of 2 the factor is 0.5: start (0,1,0), to (1,0,0) and offset (0,2,0) give
		// (0.5,1.5,0).
		Bezier2 bezier = new Bezier2(startPosition, (startPosition + toPosition + jCurves) * (tips.bounceTime / 4), toPosition);

		// The fall lasts about bounceTime / 4 seconds, 0.5 s by default.
		float time = tips.bounceTime / 4;
		float timer = 0f;
		while (timer < time)
		{
			float phase = Mathf.Clamp01(timer / time);
			tips.Tips.transform.localPosition = bezier.GetPointAtTime(phase);

			// After the first third of the duration the timer runs at double speed, so the rest of
			// the curve plays faster.
			if (timer > (time / 3f))
			{
				timer += Time.deltaTime * 2f;
			}
			else
			{
				timer += Time.deltaTime;
			}

			yield return null;
		}

		// Snaps to the exact end point, since the last sampled phase is below 1.
		tips.Tips.transform.localPosition = toPosition;

		yield return null;

		// 回転アニメーション
		float rotStart = 0f;
		// The int overload gives a target of 10 to 359 degrees; at 100 degrees per second this
		// spin takes up to about 3.6 s.
		float rotEnd = Random.Range(10, 360);
		while (rotStart < rotEnd)
		{
			rotStart += Time.deltaTime * 100.0f;
			// The angles are multiplied by interval, so tip 0, whose interval is 0, keeps a zero
			// rotation while the loop runs.
			tips.Tips.transform.rotation = Quaternion.Euler(0f - (rotStart * interval / 2f), 0f, 0f + (rotStart * interval));

			yield return null;
		}

		// とどまる時間の４分の１待つ
		yield return new WaitForSeconds(m_TipsAliveAtTime / 4f);

		// フェードアウトアニメーション
		for (float t = 0; t < (m_TipsAliveAtTime / 2f); t += Time.deltaTime)
		{
			// Alpha reaches 0 when t hits m_TipsAliveAtTime / 2. With the default 6 s, the fruit
			// waits 1.5 s first and then fades over 3 s.
			sprite.color = new Color(1f, 1f, 1f, 1f - Mathf.Clamp01(t / m_TipsAliveAtTime * 2.0f));
			yield return null;
		}

		// Waits for the regrow to finish, so move stays true until the tip is back in place.
		yield return StartCoroutine(this._WaitOnFruitsTips(tips));

		yield break;
	}

	private IEnumerator _WaitOnFruitsTips(FruitsTip tips)
	{
		// Returns the tip to its start point at zero scale before it grows back in.
		tips.Tips.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		tips.Tips.transform.localPosition = this.IsTurned() ? tips.TurnDefaultPosition : tips.DefaultPosition;
		tips.Tips.transform.localScale = Vector3.zero;

		exSprite sprite = tips.Tips.GetComponent<exSprite>();

		yield return null;

		for (float t = 0f; t < m_TipsAliveAtTime / 2f; t += Time.deltaTime)
		{
			// Scale and alpha reach 1 after m_TipsAliveAtTime / 15 seconds, 0.4 s for 6 s, and
			// stay there for the rest of the loop.
			float scale = 0f + Mathf.Clamp01(t / m_TipsAliveAtTime * 15.0f);
			sprite.color = new Color(1f, 1f, 1f, scale);
			tips.Tips.transform.localScale = new Vector3(this.IsTurned() ? -scale : scale, scale, scale);
			yield return null;
		}

		yield return null;

		sprite.color = new Color(1f, 1f, 1f, 1f);
		tips.Tips.transform.localScale = this.IsTurned() ? new Vector3(-1f, 1f, 1f) : Vector3.one;

		// Marks the tip as free for the next tap.
		tips.move = false;
		yield return null;
	}

	/// <summary>
	/// リスト解放.
	/// </summary>
	void OnDestroy()
	{
		// Keeps the static list free of destroyed instances.
		decoHouses.Remove(this);
	}

	/// <summary>
	/// [static] 使用可能な汎用家屋を返す.
	/// </summary>
	/// <returns>汎用家屋.</returns>
	public static ZooArch GetRandomDecoHouse()
	{
		if (decoHouses.Count <= 0)
			return default(ZooArch);

		// 使用可能な汎用家屋（リスト）
		var possibleUseList = decoHouses.Where(
		  (house) =>
		  {
			  // The Unity null check also filters destroyed parts that are still listed.
			  if (house == null)
				  return false;
			  if (house.objManager == null)
				  return false;
			  if (house.objManager.IsFixed() == false)
				  return false;

			  return !house.IsAllBusy();
		  })
		.ToArray();

		if (possibleUseList.Length <= 0)
			return default(ZooArch);

		// The int overload excludes the upper bound, so any candidate can be chosen.
		return possibleUseList[Random.Range(0, possibleUseList.Length)];
	}
	/// <summary>
	/// キャラが入っていても一人が通る動作なら通す.
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	protected override Param IsUsable(Character chara)
	{

		// 使用中だと不可
		if (IsAllBusy() || (CanArchState() && Playing))
		{
			return null;
		}
		//一意のアクションの自分が見ている位置
		Vector3 localPos = chara.transform.localPosition - this.transform.localPosition;

		// Claims the first free entry point within reach in array order. ThresholdPoint,
		// StayPoint, MiddlePoint, m_DecoRoute, m_ActionType and both reach-time arrays are indexed
		// by the same i, so each must be at least as long as EntryPoint.
		for (int i = 0; i < EntryPoint.Length; i++)
		{
			//キャラから見た一致のアクション
			Vector3 ARCH_ACT = RevisionTurn(EntryPoint[i]);

			// Entry i owns bit i, e.g. 1 << 2 = 4 for the third entry.
			int taskUse = 1 << i;
			if (((taskUse) & used) != 0)
			{
				continue;
			}
			// ENTRY_DISTANCE_LIMIT_SQR is compared with a squared distance, which avoids a square
			// root.
			if ((ARCH_ACT - localPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			// The bit is claimed before the param is built and stays set until Finish clears it.
			used |= taskUse;

			// The template is cloned so the per-character edits below never alter the serialized
			// m_DecoRoute.
			RoutineParam cParam = (RoutineParam)m_DecoRoute[i].Clone();

			// All points are turned through RevisionTurn, so a mirrored part yields mirrored
			// routes.
			cParam.entryPoint = RevisionTurn(EntryPoint[i]);
			cParam.thresholdPoint = RevisionTurn(ThresholdPoint[i]);
			cParam.stayPoint = RevisionTurn(StayPoint[i]);
			cParam.middlePoint = RevisionTurn(MiddlePoint[i]);
			cParam.actionType = m_ActionType[i];

			//インスペクター変更での連動
			cParam.stayAnimTime = this.StayAnimTime;

			//インスペクター対応
			cParam.index = i;
			cParam.useFlag = taskUse;
			cParam.thresholdPointReachTime = this.ThresholdPointReachTime[i];
			cParam.stayPointReachTime = this.StayPointReachTime[i];

			// Only the two-character action reads the wait interval and the around route, whose
			// cloned points are converted in place with TransformPoint.
			if (cParam.actionType == ZooArch.ActionType.ARCH_ACT)
			{
				cParam.waitActionInterval = this.WaitactionInterval[i];
				_NormalizePoint(cParam.aroundRoute);
			}

			// Returns after one claim, so a call takes at most one entry point.
			return CreateParam(changeState, cParam);
		}

		// No free entry within reach; nothing is claimed.
		return null;
	}

	/// <summary>
	/// アニメーション ロック要求.
	/// </summary>
	/// <param name="isLock">true:ロック / false:解除要求</param>
	public void RequestLockAnimation(bool isLock)
	{
		if (isLock)
		{
			// Lock and unlock calls must come in pairs; PlayTapAnimation stays blocked while the
			// count is above 0.
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}

	public float GetPlayTime()
	{
		return Random.Range(MinPlayTime, MaxPlayTime);
	}

	/// <summary>
	/// ドアのオブジェクトがあるかどうか.
	/// </summary>
	/// <returns></returns>
	private bool HasDoorObject()
	{
		return m_CloseDoorObject != null && m_OpenDoorObject != null;
	}

	/// <summary>
	/// ドア処理 表示.
	/// </summary>
	public void OpenDoor()
	{
		// Without both door objects, nothing changes and the request count is not touched.
		if (HasDoorObject())
		{

			{
				m_CloseDoorObject.SetActive(false);
				m_OpenDoorObject.SetActive(true);
			}

			// Counts open requests: two characters opening gives 2, and the door closes only after
			// both call CloseDoor.
			m_OpenDoorRequestCount++;
		}
	}

	/// <summary>
	/// ドア処理 非表示.
	/// </summary>
	public void CloseDoor()
	{
		if (HasDoorObject())
		{
			// With 2 requests the first close leaves 1 and the door stays open; the second brings
			// it to 0.
			m_OpenDoorRequestCount--;

			// リクエストがなくなったら非表示にする
			if (m_OpenDoorRequestCount == 0)
			{
				// Restores the closed door visuals once no open request remains.
				m_CloseDoorObject.SetActive(true);
				m_OpenDoorObject.SetActive(false);
			}

			// ライトアップ処理
			ToggleLightUp();
		}
	}

	/// <summary>
	/// ドアの無条件リセット.
	/// </summary>
	public void ResetDoor()
	{
		if (HasDoorObject())
		{
			// Drops every outstanding request, so later CloseDoor calls start from 0.
			m_OpenDoorRequestCount = 0;

			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}
	}

	/// <summary>
	/// ライトアップオブジェクトの表示非表示に対応する処理.
	/// </summary>
	public void ToggleLightUp()
	{

	}

	/// <summary>
	/// タップアニメ再生.
	/// </summary>
	public void PlayTapAnimation()
	{
		// Tap animations are skipped while a clip is playing, while locked, or when no Animation
		// component exists, because IsAnimating returns true then.
		if (IsAnimating() == false && IsLockingAnimation() == false)
		{
			Animation animation = this.GetComponent<Animation>();
			if (animation.GetClip("DecopartsTap") != null)
				animation.Play("DecopartsTap");
			if (animation.GetClip("DecopartsTap2") != null)
				animation.Play("DecopartsTap2");
		}
	}

	public virtual void PlayAnimation()
	{

	}

	/// <summary>
	/// 自転車の動画.
	/// </summary>
	public void SetCycleAnimation(bool pEnable)
	{
		if (this.m_CycleAnimation != null)
		{
			// The clip name is this object's name, an underscore and the animation object's name;
			// the frame is reset before it is enabled or played.
			this.m_CycleAnimation.SetFrame(base.gameObject.name.ToString() + "_" + this.m_CycleAnimation.gameObject.name.ToString(), -1);
			this.m_CycleAnimation.enabled = pEnable;

			if (pEnable)
			{
				this.m_CycleAnimation.Play(base.gameObject.name.ToString() + "_" + this.m_CycleAnimation.gameObject.name.ToString());
			}
		}
	}
	/// <summary>
	/// inbox の演出が可能か.
	/// </summary>
	private bool CanInaboxEvent()
	{
		return this.m_InaboxMiddleObject != null &&
				this.m_InaboxOpenObject != null && 
				this.m_InaboxCloseObject != null;
	}

	/// <summary>
	/// inbox の開始.
	/// </summary>
	public void InaboxStart(bool pVisible = true)
	{
		if (this.CanInaboxEvent())
		{
			// Visible shows the closed box and hides the middle part; false does the opposite.
			this.m_InaboxMiddleObject.SetActive(!pVisible);
			this.m_InaboxCloseObject.SetActive(pVisible);
		}
	}
	/// <summary>
	/// inbox を開く.
	/// </summary>
	public void InaboxOpen(bool pVisible = true, System.Action pCallback = null)
	{
		if (this.CanInaboxEvent())
		{
			// Resets the open-box sprite and animation, with the animation disabled, before the
			// callback runs and visibility is switched.
			this.InaboxClose(false);

			if (pCallback != null)
			{
				pCallback();
			}

			// Passing false shows the middle part and hides both box states; this is how Finish
			// resets the box.
			this.m_InaboxMiddleObject.SetActive(!pVisible);
			this.m_InaboxCloseObject.SetActive(false);
			this.m_InaboxOpenObject.gameObject.SetActive(pVisible);
			SoundManager.GetInstance().Play(SoundManager.SE.RASCAL6, -1);
		}
	}
	/// <summary>
	/// inbox を閉じる.
	/// </summary>
	public void InaboxClose(bool pEnable = true)
	{
		if (this.CanInaboxEvent())
		{
			// Fixed sprite name assigned to the open-box sprite before its animation is reset.
			string inboxTexture = "3111_RASCALINABOX_1";
			exSprite sprite = this.m_InaboxOpenObject.gameObject.GetComponent<exSprite>();
			SpriteUtility.SetSpriteFromName(sprite, inboxTexture, ItemMaterialType.Default);
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite, inboxTexture);

			this.m_InaboxOpenObject.SetFrame(base.gameObject.name.ToString() + "_box", -1);
			// The box animation is enabled and set to autoplay only when pEnable is true,
			// otherwise it stays on its reset frame.
			this.m_InaboxOpenObject.enabled = pEnable;
			this.m_InaboxOpenObject.playAutomatically = pEnable;

			if (pEnable)
			{
				this.m_InaboxOpenObject.Play(base.gameObject.name.ToString() + "_box");
			}
		}
	}
	/// <summary>
	/// 箱の演出を開始.
	/// </summary>
	public void InaboxEffect()
	{
		// Runs on this component, so _InitTips' StopAllCoroutines also ends it.
		StartCoroutine(this._InaboxEffect());
	}
	/// <summary>
	/// 箱の演出止まり.
	/// </summary>
	private void _InaboxEffectStop()
	{
		if (this.m_InaboxEffect != null)
		{
			// Needed when the coroutine was stopped early, since then it never turns emission off
			// itself.
			this.m_InaboxEffect.emit = false;
		}
	}
	/// <summary>
	/// 箱の演出.
	/// </summary>
	private IEnumerator _InaboxEffect()
	{
		if (this.m_InaboxEffect != null)
		{
			// Emits for m_EffectKeepTime seconds, summed from frame times, 1 s by default.
			this.m_InaboxEffect.emit = true;

			float time = 0f;
			while (time < this.m_EffectKeepTime)
			{
				time += Time.deltaTime;

				yield return null;
			}

			this.m_InaboxEffect.emit = false;

			yield return null;
		}
	}

	/// <summary>
	/// アニメーション変更禁止判定.
	/// </summary>
	/// <returns></returns>
	public bool IsAnimating()
	{
		var self = this;
		// Unity's null check also catches a destroyed component; that case counts as animating,
		// which blocks tap animations.
		if (self == null)
		{
			return true;
		}

		var animation = self.GetComponent<Animation>();
		if (animation == null)
		{
			return true;
		}

		return animation.isPlaying;
	}

	/// <summary>
	/// アニメーションロック中か.
	/// </summary>
	/// <returns></returns>
	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}


	/// <summary>
	/// ルーチンを描いて、回転位置を正常値へ.
	/// </summary>
	/// <param name="pRoute"></param>
	private void _NormalizePoint(Route[] pRoute)
	{
		// Converts route points in place; callers pass the cloned array from IsUsable, so the
		// template keeps its original points.
		for (int i = 0; i < pRoute.Length; i++)
		{
			pRoute[i].Point = TransformPoint(pRoute[i].Point);
		}
	}

	/// <summary>
	/// アニメール対象のオンオフ.
	/// </summary>
	public void SetActiveAnimal(ANIMAL animal, bool act)
	{
		// 使用外
		if (AnimalsObj == null)
		{
			return;
		}
		//動物の範囲外アクセス
		if ((int)animal < 0 || (int)animal >= AnimalsObj.Length)
		{
			return;
		}
		// 現状と違うならば変更する
		if (AnimalsObj[(int)animal].gameObject.activeInHierarchy != act)
		{
			// Only changes the active flag when it differs, so repeated calls have no effect.
			AnimalsObj[(int)animal].gameObject.SetActive(act);
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// AnimalsObj must be non-null here, unlike in SetActiveAnimal. Random.Range(0, 200) <= 1
		// hits for 0 and 1, a 1% chance per animal per frame to play its default clip.
		for (int count = 0; count < this.AnimalsObj.Length; count++)
		{
			//未設定の動物は飛ばす
			if(AnimalsObj[count] != null && UnityEngine.Random.Range(0, 200) <= 1 )
			{
				this.AnimalsObj[count].Play();
			}
		}
	}

	#endregion
}
