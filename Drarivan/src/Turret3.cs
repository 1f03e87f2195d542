/*
 * Runs a turret decoration that admits characters one at a time. Each one gets a deep-copied set
 * of route, action and exit waypoints converted with TransformPoint, and the count of those inside
 * is kept. IsUsable reserves a slot and builds the parameter. Finish releases one slot and
 * KillPlay releases all, and both end in LeaveVisitor, which clears the play flag, the timer and
 * the recorded route list. Routes passed to SetCurrentLastRoute fill m_currentRoutes, which
 * GetLastRouteAction reads to decide when play is over, falling back to a per-frame timer. Nearby
 * walking characters can be summoned as onlookers, and the looping turret sound is started and
 * stopped here while background music fades around it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
//! ターレット
public class Turret3 : DecopartsManager
{
	// Generate
	[SerializeField]
	public Vector3[]		m_ExitPoints;	//! 出現位置
	[SerializeField]
	public Vector3			m_EntryPoint;	//! 入り口

	[SerializeField]
	public Vector3			m_JumpOffset;									//! ジャンプ地点オフセット値
	[SerializeField]
	public Vector3			m_BaseOffset = new Vector3(0.0f, 0.0f, 0.012f);	//! 基準オフセット値
	[SerializeField]
	public float			m_JumpSpeed = 7.2f;								//! ジャンプ速度

	[SerializeField]
	public float			m_PlayTime;										//! 追加で遊んでいる時間
	[SerializeField]
	public float			m_WaitTimeOnTop = 0.5f;							//! 上について何画面か止まる時間
	[SerializeField]
	public float			m_LimitTime = 10.0f;							//! リミットタイム
    [SerializeField]
    private int             m_MaxEnteringCount = 7;                         //! 同時に出せるキャラクターの最大数
    [SerializeField]
    private bool            simultaneousUse = false;                        //! 複数利用許容
    /// <summary>
    /// Characters currently admitted: raised in IsUsable, lowered in Finish and never left below
    /// zero. It also selects the m_param template and m_ExitPoints entry for the next character.
    /// </summary>
    private int             m_EnteringCount;
    [SerializeField]
    private CharacterState  currentState = CharacterState.Decoparts_Turret3;//! ステートの格納
	/// <summary>
	/// Seconds added up by _GetLimitTimer, one frame's deltaTime per call; reset to zero in Awake,
	/// KillPlay and LeaveVisitor.
	/// </summary>
	private float			limitTime = 0.0f;								
    /// <summary>
    /// IsUsable draws m_PlayTime from this range, 30 to 90, each time a character is admitted.
    /// </summary>
    private float           minActionTime = 30f;                            //! アクションの最小時間
    private float           maxActionTime = 90f;                            //! アクションの最大時間
    [SerializeField]
    private SoundManager.SE currentSound = SoundManager.SE.TURRET3;//! ターレットが回転する際の音を指定

	/// <summary>
	/// ルート情報
	/// </summary>
	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		public Route[] routes;	//! ルートのパラメーター
		public Route[] action;	//! アクションのパラメーター

        /// <summary>
        /// ルートのクローン
        /// </summary>
        /// <param name="routes"></param>
        /// <returns></returns>
	    private static Route[] RoutesClone(Route[] routes)
	    {
		    // Each Route is cloned on its own so later TransformPoint edits change only the copy,
		    // not the serialized template; the array must not be null.
		    Route[] clone = new Route[routes.Length];
		    for(int i = 0; i < clone.Length; i++)
            {
			    clone[i] = (Route)routes[i].Clone();
		    }
		    return clone;
	    }

        /// <summary>
        /// ルートが複数あった場合の処理
        /// </summary>
        /// <returns></returns>
		public object Clone()
		{
			// MemberwiseClone copies the value fields but shares the arrays, so all three arrays
			// are replaced with element-wise copies.
			RoutineParam obj = (RoutineParam) this.MemberwiseClone();
			obj.routes = RoutesClone(this.routes);
			obj.action = RoutesClone(this.action);
			obj.exit = RoutesClone(this.exit);
			return obj;
		}

		public Route[] exit;		//! 退場のパラメーター
		public Vector3 entryPoint;	//! ルート内にある入り口
		public bool used;			//! ルートが使えるか
		public int index;			//! 入場した順番
		public int useFlag;			//! 現在は１入り口しかないので0固定
	}

    /// <summary>
    /// 現在設定しているルートの情報をセットする
    /// </summary>
    /// <param name="route">routeをセットする変数</param>
    /// <param name="index">配列の数を指定？</param>
    public void SetCurrentLastRoute(Route route, int index)
    {
        // Routes pile up until LeaveVisitor clears the list.
        m_currentRoutes.Add(route);
    }
    /// <summary>
    /// 最後のルートでアクション中か、制限時間を超えたかを返す
    /// </summary>
    /// <returns></returns>
    public bool GetLastRouteAction()
    {
        // Until exactly m_MaxEnteringCount routes are recorded, the timer decides: with
        // m_LimitTime 10 this returns false each frame until about 10 seconds of frames have
        // passed.
        if(m_currentRoutes.Count != m_MaxEnteringCount) 
        {
            return _GetLimitTimer();
        }
        for (int i = 0; i < m_currentRoutes.Count; i++)
        {
            // A null entry ends the scan with false, even if a later route has its action flag
            // set.
            if (m_currentRoutes[i] == null)
            {
                return false;
            }

            if (m_currentRoutes[i].action == true)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 制限時間を超えているかの判定
    /// </summary>
    /// <returns></returns>
    private bool _GetLimitTimer()
    {
        // The body always returns, so each call is one check: it adds one frame's deltaTime and
        // returns false, and once limitTime reaches m_LimitTime it returns true without adding
        // more.
        while(limitTime < m_LimitTime)
        {
            limitTime += Time.deltaTime;
            return false;
        }
        return true;
    }
	// 汎用ルート構造
	[SerializeField]
    public RoutineParam[] m_param;
    [SerializeField]
    public List<Route> m_currentRoutes;
	private int used;

	#region 巡回ルート構造

	//! 行動パターン
	[SerializeField]
	public enum ActionType
	{
		RUN = 0,
		JUMP,
		ACTION,
		TURRET,
		TURRET_BACK,
		WAIT,
	}

	/// <summary>
	/// 巡回ルートの1座標の情報
	/// </summary>
	[System.Serializable]
	public class Route : System.ICloneable
	{
		public Vector3 p;					// 目標座標
		public Vector3 bezierOffset;		// 制御点初期座標
		public ActionType actionType;		// 移動方式
		public bool action;					// ルート周回中の行動パターン
		public bool end;					// 行動終了時
		public float runningSpeed = 1.0f;	// 実行速度
		public bool turretHandInitialize;	//! ターレットの手をチェック

		/// <summary>
		/// Every field is a value type, so MemberwiseClone gives an independent copy.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	// 巡回ルートの配列
	[SerializeField]
	private Vector3[] m_VisitorPoints;					// 上で遊ぶポイント
	[SerializeField]
	private Vector3[] m_VisitorStartPoints;				// 入室時の出現ポイント
	[SerializeField]
	private Vector3[] m_VisitorExitPoints;				// 退室時の出現ポイント

	/// <summary>
	/// 上に出てくるキャラクターについてのパラメーター
	/// </summary>
	public class VisitorParam
	{
		public Turret3 m_Instance;			// ターレットインスタンス
		public Vector3 m_Offset;			// 初期座標
		public Vector3 m_ActionPoint;		// 上で遊ぶ座標
		public Vector3 m_ExitPoint;			// 退室時の座標
	}
	#endregion
	private bool canPlaySe;

    /// <summary>
    /// 入り口のポイントを返す
    /// </summary>
    /// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

    protected override void Awake()
    {
        base.Awake();
        m_EnteringCount = 0;
        limitTime = 0.0f;
        used = 0;
        canPlaySe = true;
        m_currentRoutes = new List<Route>();
       SoundDelayLoad(currentSound);
    }

    /// <summary>
    /// ルートを正規化する
    /// </summary>
    /// <param name="routes">変換したいルート</param>
    private void _NormalizeRoutes(Route[] routes)
    {
        for (int i = 0; i < routes.Length; i++)
        {
            // Converts each waypoint in place; it is called only on cloned arrays, so the
            // serialized templates stay local.
            routes[i].p = TransformPoint(routes[i].p);
        }
    }

    /// <summary>
    /// ビジーかどうかの判定
    /// </summary>
    /// <returns></returns>
    public override bool IsBusy()
    {
        return m_EnteringCount > 0;
    }
    /// <summary>
    /// 全て使用中かの判定
    /// </summary>
    /// <returns></returns>
    public override bool IsAllBusy()
    {
        // The turret is full once as many characters are inside as there are m_param templates;
        // this also keeps m_EnteringCount a valid m_param index in IsUsable.
        return m_EnteringCount >= m_param.Length;
    }
    /// <summary>
    /// アニメーションの再生中判定
    /// </summary>
    /// <returns></returns>
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>
    /// ユースフラグ
    /// </summary>
    /// <param name="useFlag"></param>
	public void Finish(int useFlag)
	{
        // Releases one slot. When the last character leaves, the sound flag is re-armed and the
        // sound stopped, and a count that dropped below zero is clamped back to zero.
        m_EnteringCount--;
        if(m_EnteringCount==0)
        {
            canPlaySe = true;
            StopSE();
        }
		if (m_EnteringCount < 0)
		{
			m_EnteringCount = 0;
		}
        LeaveVisitor();
    }
    /// <summary>
    /// 遊び中止
    /// </summary>
    public void KillPlay()
	{
        // Drops every slot at once, where Finish releases only one.
        m_EnteringCount = 0;
        limitTime = 0.0f;
        canPlaySe = true;
        LeaveVisitor();
        StopSE();
	}

    /// <summary>
    /// ビジー判定
    /// </summary>
    /// <param name="entrypointIdex"></param>
    /// <returns></returns>
	public override bool IsBusyByEntryPoint(int entrypointIdex)
	{
		return IsAllBusy();
	}

    /// <summary>
    /// 遊びの判定
    /// </summary>
	public bool Playing { get; private set; }

    /// <summary>
    /// ターレットSEを再生するBOOL
    /// </summary>
    public bool CanPlaySe
    {
        get { return canPlaySe; }
        set { canPlaySe = value; }
    }

    /// <summary>
    /// 訪問者を撤去する
    /// </summary>
	public void LeaveVisitor()
	{
		Playing = false;
        used = 0;
		limitTime = 0.0f;
        m_currentRoutes.Clear();
	}

    /// <summary>
    /// 訪問者を呼ぶ
    /// </summary>
    /// <param name="player"></param>
	public void SummonVisitor(Character player)
	{
		Playing = true;

		// 準備
		// 頭数を数えてシャッフル
		int[] indices = new int[m_VisitorStartPoints.Length];
		// Asks for up to one nearby free character per start point, leaving out the player; the
		// loop uses however many come back.
		Character[] visitors = CatController.GetNearFreeCat(transform.localPosition, indices.Length, new Character[] { player }, false);	// 遠くからはよばない
		for (int i = 0; i < indices.Length; i++)
		{
			indices[i] = i;
		}
		ArrayUtility_.Shuffle(indices);

		for (int index = 0; index < visitors.Length; index++)
		{
			VisitorParam param = new VisitorParam();
			param.m_Instance = this;
			param.m_Offset = RevisionTurn(m_VisitorStartPoints[index]);	// ターンを考慮した初期座標
			param.m_ActionPoint = RevisionTurn(m_VisitorPoints[index]);	// ターンを考慮した上で遊ぶ座標
			param.m_ExitPoint = RevisionTurn(m_VisitorExitPoints[index]);// ターンを考慮した退室座標
            // Only characters in the Walk state are switched to the visitor state; any other state
            // leaves them alone.
            if (visitors[index].State != CharacterState.Decoparts_Turret3 && visitors[index].State == CharacterState.Walk)
            {
                visitors[index].ChangeState(CharacterState.Decoparts_TurretVisitor3, param, false);
            }
		}
	}
    /// <summary>
    /// 使えるかどうかの判定（キャラクターと地点から使えるかどうかを）
    /// </summary>
    /// <param name="chara"></param>
    /// <returns></returns>
    protected override Param IsUsable(Character chara)
	{
        // No admission while every slot is taken or while canPlaySe is false.
        if (IsAllBusy() || canPlaySe == false)
        {
            return null;
        }

		// 使用口を増やした場合は、入口との判定を併せて行う
		Vector3 localPos = chara.transform.localPosition - this.transform.localPosition;							// LocalPositionの差
		Vector3 nearPoint = RevisionTurn(m_EntryPoint);												// ターンを考慮した距離
        // Only characters within the entry distance of the mirrored entry point can enter; both
        // sides of the test are squared.
        if((nearPoint - localPos).sqrMagnitude <= ENTRY_DISTANCE_LIMIT_SQR)
        {
            if (0 < m_param.Length)
            {
                // Reads the serialized first template; setting used on the clone below does not
                // change this value.
                if(m_param[0].used == true)
                {
                    return null;
                }

                // コピーしなくては、参照先を変更してしまうため、コピーを行う
                m_PlayTime = UnityEngine.Random.Range(minActionTime, maxActionTime);    //! ターレット起動秒数
                // Here m_EnteringCount is below m_param.Length because IsAllBusy was false, so it
                // picks the next template; m_ExitPoints needs at least as many entries. With one
                // character inside, template 1 and exit point 1 are used.
                RoutineParam param = (RoutineParam)m_param[m_EnteringCount].Clone();
                _NormalizeRoutes(param.routes);
                _NormalizeRoutes(param.action);
                _NormalizeRoutes(param.exit);
                param.entryPoint = TransformPoint(m_ExitPoints[m_EnteringCount]);
                param.index = m_EnteringCount;   //! 流用（入り口の場所として整備していたが、上位貫通後、二口とも同じとしている為、現在は何の意味もない）
                param.used = true;
                m_EnteringCount++;
                return CreateParam(currentState, param);	//入る口によりステートを変更する必要があるため入力
            }
        }
		return null;
	}

    /// <summary>
    /// SEを鳴らす場合
    /// </summary>
    public void PlaySE()
    {
        // All other sound effects stop, then the turret sound loops on the channel derived from
        // this object's ObjectManager, and background music fades out over one second.
        SoundManager.GetInstance().StopAllSE();
        SoundManager.GetInstance().PlayLoop(currentSound,SoundManager.ObjectManagerToSubIndex(GetComponent<ObjectManager>()));
        SoundManager.GetInstance().FadeoutBGM(1.0f);
    }
    /// <summary>
    /// SEを止める場合
    /// </summary>
    public void StopSE()
    {
        foreach (AudioSource audio in SoundManager.GetInstance().GetComponentsInChildren<AudioSource>())
        {
            // Sources created for this object are found by name, with its coordinate as the
            // suffix, and destroyed before the channel is stopped.
            if (audio.name == "SE(Clone)_" + GetComponent<ObjectManager>().m_Coord)
            {
                Destroy(audio.gameObject);
            }
        }

        SoundManager.GetInstance().StopSE(SoundManager.ObjectManagerToSubIndex(GetComponent<ObjectManager>()));
        // Main background music fades back in only when none is playing.
        if (SoundManager.GetInstance().getCurrentBGM() == null)
        {
            SoundManager.GetInstance().FadeinBGM(1.0f, SoundManager.GetMainBGM());
        }
    }

    /// <summary>
    /// ターレットの回転モーションを流す場合
    /// </summary>
    public void TurretAime()
    {
        if (!IsAnimating())
        {
            this.GetComponent<Animation>().Play("TurretMove");
        }
    }

    /// <summary>
    /// アニメーション再生中かの判定
    /// </summary>
    /// <returns></returns>
    public bool IsAnimating()
    {
        // Unity's overloaded null check is true for a destroyed component. Both that case and a
        // missing Animation count as animating, so TurretAime then does nothing.
        if (this == null)
        {
            return true;
        }
        Animation animation = this.GetComponent<Animation>();
        if (animation == null)
        {
            return true;
        }
        return animation.isPlaying;
    }
}
