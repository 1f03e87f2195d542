/*
 * Runs a portable-shrine decoration that characters join one at a time, and that calls extra
 * walking cats in once enough participants have arrived. IsUsable admits a character near the
 * entry point, gives it a deep-copied routine whose route points are converted with
 * TransformPoint, and raises the entering count. Finish or KillPlay later release participants,
 * and both end in LeaveVisitor, which resets the shared playback state, the position and the
 * animation. Participants report their last route through SetCurrentLastRoute, and
 * GetLastRouteAction uses those routes and a frame-accumulated timer to decide when SummonVisitor
 * should fetch cats. HandsUp, HandsDown, DecoMove and PlayEffect raise and lower the object with
 * iTween and the Animation component, using the default and limit positions captured in IsUsable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 神輿オーナメント
/// </summary>
public class Mikoshi : DecopartsManager
{
    // ========================================
    /// <summary>
    /// 進行方向
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// 走っている
        /// </summary>
        RUN,
        /// <summary>
        /// 待機中
        /// </summary>
        WAIT,
        /// <summary>
        /// 掛け声中
        /// </summary>
        ACTION,
        /// <summary>
        /// 再生中
        /// </summary>
        PLAING,
    };

    // ========================================
    /// <summary>
    /// ハコビ用引数
    /// </summary>
    public class VisitorParam
    {
        /// <summary>
        /// 神輿インスタンス
        /// </summary>
        public Mikoshi m_Instance;
        /// <summary>
        /// 座標補正値
        /// </summary>
        public Vector3 m_Offset;
        /// <summary>
        /// おどりアクション座標
        /// </summary>
        public Vector3 m_ActionPoint;
        /// <summary>
        /// 抜けていく座標
        /// </summary>
        public Vector3 m_ExitPoint;
        /// <summary>
        /// x軸の反転をかけるか
        /// </summary>
        public bool m_turnX;
    }

    // ========================================
    /// <summary>
    /// 神輿の動線
    /// </summary>
    [System.Serializable]
    public class Route : System.ICloneable
    {
        // 座標
        public Vector3 p;
        // 進行方向
        public ActionType actionType;
        // 掛け声再生フラグ
        public bool action;
        // 反転フラグ
        public bool flip;
        // 終端フラグ
        public bool end;
        // 移動速度の補正値
        public float runningSpeed = 1f;

        /// <summary>
        /// 複製
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Every Route field is a value type (Vector3, enum, bool, float), so this shallow copy
            // is already a fully independent Route.
            return this.MemberwiseClone();
        }
    }
    // ========================================
    /// <summary>
    /// 神輿ルーチン
    /// </summary>
    [System.Serializable]
    public class RoutineParam : System.ICloneable
    {
        /// <summary>
        /// Route配列
        /// </summary>
        public Route[] route;
        /// <summary>
        /// Routeの掛け声アクションのみの配列
        /// </summary>
        public Route[] action;
        /// <summary>
        /// 入場ポイント
        /// </summary>
        public Vector3 entryPoint;
        /// <summary>
        /// オーナメント用何人目の利用者か
        /// </summary>
        public int index;
        /// <summary>
        /// 利用中フラグ
        /// </summary>
        public bool used;

        /// <summary>
        /// Builds a new array and clones each Route into it. The routes array and each of its
        /// elements must be non-null, or this throws NullReferenceException.
        /// </summary>
        private static Route[] RoutesClone(Route[] routes)
        {
            Route[] clone = new Route[routes.Length];
            for (int i = 0; i < clone.Length; i++)
            {
                clone[i] = (Route)routes[i].Clone();
            }
            return clone;
        }

        public object Clone()
        {
            // まずは、クラスの浅〜いコピー
            RoutineParam retval = (RoutineParam)this.MemberwiseClone();

            // MemberwiseClone alone would leave both arrays pointing at the same Route objects as
            // the m_param template. _NormalizeRoutes in IsUsable would then write world positions
            // into that template, and the next participant would transform points that were
            // already transformed.
            retval.route = RoutesClone(this.route);
            retval.action = RoutesClone(this.action);

            // クローンクラスを返す
            return retval;
        }
    }

    // ========================================
    /// <summary>
    /// 入場ポイント
    /// </summary>
    [SerializeField] private Vector3 m_EntryPoint;
    /// <summary>
    /// 入場できる最大人数
    /// </summary>
    [SerializeField] private int m_MaxEnteringCount = 4;
    /// <summary>
    /// 入場済み人数
    /// </summary>
    private int m_EnteringCount;

    /// <summary>
    /// ハコビ展開に必要な人数
    /// </summary>
    private int m_DecoTriggerCount = 3;

    /// <summary>
    /// Set true by SummonVisitor and set back to false by LeaveVisitor.
    /// </summary>
    public bool Playing { get; private set; }

    private int m_LockRequestCount;


    private float m_LastExitTime;
    public float m_PlayTime;

    // 猫の演出フラグ
    public bool m_CallCats;

    /// <summary>
    /// 神輿の動作何秒後に止まるかの計測用変数
    /// </summary>
    private float limitTime = 0;
    /// <summary>
    /// State handed to CreateParam in IsUsable for every admitted character.
    /// </summary>
    [SerializeField]
    private CharacterState currentState = CharacterState.Decoparts_Mikoshi;
    /// <summary>
    /// 地面の掛け声エフェクトの影演出
    /// </summary>
    [SerializeField]
    private GameObject[] shadowObjectList;
    /// <summary>
    /// Index of the shadow object PlayEffect leaves active: 0 while idle, 1 during a call.
    /// </summary>
    private int defaultIndex;

    /// <summary>
    /// 神輿の基本座標オフセット
    /// </summary>
    [SerializeField]
    public Vector3 m_BaseOffset = new Vector3(0, 0, 0.012f);
    /// <summary>
    /// 神輿の上下ムーブモーションの上限座標オフセット
    /// </summary>
    [SerializeField]
    public Vector3 m_MikoshiOffset = new Vector3(0, 0.6f, 0.0f);
    /// <summary>
    /// 神輿の上下ムーブモーションの待機時間
    /// </summary>
    [SerializeField]
    public float m_WaitTimeOnTop = 0.5f;

    /// <summary>
    /// 神輿の基本座標
    /// </summary>
    private Vector3 defaultPosition;
    /// <summary>
    /// 神輿の上下ムーブモーションの最大値座標
    /// </summary>
    private Vector3 limitPosition;

    /// <summary>
    /// Seconds that _GetLimitTimer must accumulate before GetLastRouteAction reports true when
    /// exactly the trigger count of routes has been reported.
    /// </summary>
    [SerializeField]
    public float m_LimitTime = 10;
    /// <summary>
    /// Lower and upper bounds for the random m_PlayTime chosen in IsUsable.
    /// </summary>
    private float minActionTime = 30f;
    private float maxActionTime = 90f;

    /// <summary>
    /// ジャンプの種類
    /// </summary>
    iTween.EaseType type = iTween.EaseType.linear;

    #region 以下、ハコビ用

    /// <summary>
    /// ハコビ展開可能フラグ
    /// </summary>
    private bool canVisitor = true;

    /// <summary>
    /// ハコビ用おどり座標
    /// </summary>
    [SerializeField] private Vector3[] m_VisitorPoints;
    /// <summary>
    /// ハコビ用退場座標
    /// </summary>
    [SerializeField] private Vector3[] m_VisitorExitPoints;
    /// <summary>
    /// ハコビ用開始座標
    /// </summary>
    [SerializeField] private Vector3[] m_VisitorStartPoints;

    /// <summary>
    /// ハコビ展開可能フラグ
    /// </summary>
    public bool CanVisitor
    {
        get
        {
            return this.canVisitor;
        }
        set
        {
            this.canVisitor = value;
        }
    }

    #endregion

    /// <summary>
    /// 神輿のルートルーチン
    /// </summary>
    [SerializeField]
    public RoutineParam[] m_param;
    [SerializeField]
    public List<Route> m_currentRoutes;

    // スポーンポイント取得
    public override Vector3[] GetEntryPoints()
    {
        // The single entry point goes through RevisionTurn and is returned as a one-element array.
        return RevisionTurn(new Vector3[] { this.m_EntryPoint });
    }

    /// <summary>
    /// レイアウト使用者ありかどうか(ボードゲーム用)
    /// </summary>
    public override bool IsBusy()
    {
        return m_EnteringCount > 0;
    }

    /// <summary>
    /// すべてのレイアウト使用者ありかどうか(ヤドつくり用)
    /// </summary>
    public override bool IsAllBusy()
    {
        // With the default m_MaxEnteringCount of 4, this becomes true once four characters have
        // been admitted and not yet finished.
        return m_EnteringCount >= m_MaxEnteringCount;
    }

    /// <summary>
    /// 指定エントリーポイントに誰かいるか(ヤドつくり用)
    /// </summary>
    /// <param name="i">指定エントリーポイント</param>
    public override bool IsBusyByEntryPoint(int i)
    {
        // All participants share one entry point, so every index gets the same answer as
        // IsAllBusy.
        return this.IsAllBusy();
    }

    /// <summary>
    /// おどり再生中かどうか
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        return this.IsAllBusy();
    }

    /// <summary>
    /// 通常終了(ビヘイビアーから呼ばれます)
    /// </summary>
    /// <param name="useFlag">使用フラグ</param>
    public void Finish(int useFlag)
    {
        // The count drops before the zero check, so the last participant to leave re-enables
        // visitors. The clamp below keeps extra Finish calls from leaving the count negative.
        this.m_EnteringCount--;

        // ゼロなら、展開可能
        if (this.m_EnteringCount == 0)
        {
            this.canVisitor = true;
        }

        if (this.m_EnteringCount < 0)
        {
            this.m_EnteringCount = 0;
        }

        // Runs on every Finish, even while other participants remain, so Playing, the reported
        // routes, the timer and the position are reset each time anyone leaves.
        this.LeaveVisitor();
    }

    /// <summary>
    /// 強制終了(ビヘイビアーから呼ばれます)
    /// </summary>
    public void KillPlay()
    {
        // Drops all participants at once, however many were counted.
        this.m_EnteringCount = 0;
        this.limitTime = 0;

        // なので、展開可能
        this.canVisitor = true;

        this.LeaveVisitor();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        m_EnteringCount = 0;
        limitTime = 0;

        canVisitor = true;
        m_CallCats = false;
        Playing = false;

        // The list is created only here; SetCurrentLastRoute and LeaveVisitor use it, so neither
        // may run before Awake.
        this.m_currentRoutes = new List<Route>();
    }

    /// <summary>
    /// 内部のRouteにワールド座標を適用する
    /// </summary>
    private void _NormalizeRoutes(Route[] routes)
    {
        for (int i = 0; i < routes.Length; i++)
        {
            // Converts in place; IsUsable passes the arrays of a fresh clone so the serialized
            // template keeps its local points.
            routes[i].p = TransformPoint(routes[i].p);
        }
    }

    /// <summary>
    /// 最終地点のRouteを取得する
    /// </summary>
    public void SetCurrentLastRoute(Route route, int index)
    {
        // Appends on every call and ignores index. The list length is what GetLastRouteAction
        // compares with the trigger count, and only LeaveVisitor clears it.
        this.m_currentRoutes.Add(route);
    }

    /// <summary>
    /// ハコビ展開条件を満たしたか
    /// </summary>
    public bool GetLastRouteAction()
    {
        // 人数が足りなければ終了
        if (this.m_currentRoutes.Count < this.m_DecoTriggerCount)
        {
            return false;
        }

        // 規定人数ちょうどならタイマー作動
        if (this.m_currentRoutes.Count <= this.m_DecoTriggerCount)
        {
            // Counts below the trigger already returned above, so this branch runs only for
            // exactly the trigger count (3 by default) and waits for the timer.
            return this._GetLimitTimer();
        }

        // 規定人数より多ければ、誰かがおどったら展開
        else
        {
            // 配列全チェック
            for (int i = 0; i < this.m_currentRoutes.Count; i++)
            {
                // 誰かがおどったら
                if (this.m_currentRoutes[i] == null)
                {
                    // A null entry ends the scan with false, even if a later entry has its action
                    // flag set.
                    return false;
                }

                if (this.m_currentRoutes[i].action)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// ハコビ演出のタイマー
    /// </summary>
    private bool _GetLimitTimer()
    {
        // Acts as an if: each call adds one frame's deltaTime and returns false until the total
        // reaches m_LimitTime. For example, with 10 seconds at 60 fps, about 600 calls return
        // false before one returns true.
        while (this.limitTime < this.m_LimitTime)
        {
            this.limitTime += Time.deltaTime;

            return false;
        }

        return true;
    }

    /// <summary>
    /// ハコビ展開中ならキャラクタを戻す
    /// </summary>
    public void LeaveVisitor()
    {
        // 変数初期化
        this.Playing = false;
        this.m_CallCats = false;

        // Clearing the timer and the reported routes makes the next trigger check start from zero
        // participants.
        this.defaultIndex = 0;
        this.limitTime = 0;
        this.m_currentRoutes.Clear();

        // 座標とモーションの初期化
        this.transform.localPosition = this.defaultPosition;
        // Resets to the position captured in IsUsable and stops the move motion; assumes an
        // Animation component is attached.
        this.GetComponent<Animation>().Stop();

        // Shows shadow object 0 again.
        PlayEffect(false);
    }

    /// <summary>
    /// ハコビ展開
    /// </summary>
    /// <param name="player">主人公</param>
    public void SummonVisitor(Character player)
    {
        // 展開スタート
        this.Playing = true;

        // 検索用配列
        int[] randomNoList = new int[this.m_VisitorStartPoints.Length];

        // 近くの空いている猫を獲得
        Character[] cats =
            CatController.GetNearFreeCat(this.transform.localPosition, randomNoList.Length, new Character[] { player }, false);

        // ランダムに並び替え用配列に値を格納する
        for (int i = 0; i < randomNoList.Length; i++)
        {
            randomNoList[i] = i;
        }
        ArrayUtility_.Shuffle(randomNoList);

        // 現獲得分だけ抽選
        for (int i = 0; i < cats.Length; i++)
        {
            // インスタンスを生成する
            VisitorParam param = new VisitorParam();
            param.m_Instance = this;
            // i indexes all three visitor point arrays, so each must have at least as many entries
            // as cats returned.
            param.m_Offset = RevisionTurn(this.m_VisitorStartPoints[i]);
            param.m_ActionPoint = RevisionTurn(this.m_VisitorPoints[i]);
            param.m_ExitPoint = RevisionTurn(this.m_VisitorExitPoints[i]);

            // 右側リスト読み込み前にX軸反転フラグを有効化する
            if (i > 2)
            {
                param.m_turnX = true;
            }

            // 猫がやどデコかハコビでないなおかつ散歩なら
            if (cats[i].State != CharacterState.Decoparts_Mikoshi &&
                cats[i].State == CharacterState.Walk)
            {
                // ハコビ展開状態に変更する
                cats[i].ChangeState(CharacterState.Decoparts_MikoshiVisitor, param, false);
            }
        }
    }

    /// <summary>
    /// 使用可能かどうか
    /// </summary>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // 誰かが使用中であれば無視
        if (this.IsAllBusy())
        {
            // Gates run before any state is touched, so a rejected character changes nothing.
            return null;
        }

        // ハコビ動作中であれば終了
        if (!canVisitor)
        {
            return null;
        }

        // デフォルトの座標を取得しておく 
        this.defaultPosition = this.transform.localPosition;
        // デフォルトの座標からの加算値 
        this.limitPosition = this.defaultPosition + RevisionTurn(this.m_MikoshiOffset);

        Vector3 localPosition = chara.transform.localPosition - this.transform.localPosition;
        Vector3 entryPoint = RevisionTurn(m_EntryPoint);

        // Compares squared lengths, so ENTRY_DISTANCE_LIMIT_SQR is the square of the allowed
        // distance.
        if ((entryPoint - localPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
        {
            return null;
        }

        // 各インデックスルーチンの参照
        int index = 0;
        if (index < m_param.Length)
        {
            // 参加可能な場所かどうか
            if (this.m_param[index].used)
            {
                return null;
            }

            // Float Random.Range, so any value from 30 to 90 seconds inclusive can be drawn.
            this.m_PlayTime = UnityEngine.Random.Range(this.minActionTime, this.maxActionTime);

            // インデックスルーチンからコピー
            RoutineParam param = (RoutineParam)m_param[m_EnteringCount].Clone();
            this._NormalizeRoutes(param.route);
            this._NormalizeRoutes(param.action);

            // 入場座標決定
            param.entryPoint = TransformPoint(m_EntryPoint);
            // Takes the count before it is incremented: the first participant gets index 0, the
            // second gets 1.
            param.index = m_EnteringCount;
            param.used = true;
            m_EnteringCount++;
            return CreateParam(currentState, param);
        }

        return null;
    }

    public void PlayEffect(bool pPlaing)
    {
        // エフェクトの現状反映。
        defaultIndex = (pPlaing == false ? 0 : 1);
        for( int i = 0; i < this.shadowObjectList.Length; ++i ) 
        {
            // Example: PlayEffect(true) sets the index to 1, so only shadowObjectList[1] is active
            // and every other entry is hidden.
            this.shadowObjectList[i].SetActive( i == this.defaultIndex );
        }
    }
    /// <summary>
    /// 再生中かどうか
    /// </summary>
    public bool IsAnimating()
    {
        // 自分が破棄されているなら、終了判定を返す
        if (this == null)
        {
            return true;
        }

        Animation animation = GetComponent<Animation>();
        if (animation == null)
        {
            return true;
        }

        return animation.isPlaying;
    }

    /// <summary>
    /// ムーブモーションの再生
    /// </summary>
    public void DecoMove()
    {
        // 再生中でなければ...
        if (!this.IsAnimating())
        {
            // ...ムーブモーション再生
            GetComponent<Animation>().Play("MikoshiMove");
        }

        // Snaps to limitPosition on every call, whether or not the motion was already playing.
        this.transform.localPosition = this.limitPosition;
    }

    /// <summary>
    /// 上下に移動させる
    /// </summary>
    private void _Move(bool moving)
    {
        // Tweens only the y coordinate, toward limitPosition when moving is true and toward
        // defaultPosition otherwise, over 0.3 seconds, then calls TweenResult on this object.
        iTween.MoveTo(this.gameObject, iTween.Hash("y", moving ? this.limitPosition.y : this.defaultPosition.y, "time", 0.3f, "oncomplete", "TweenResult", "oncompletetarget", this.gameObject, "easeType", this.type));
    }

    /// <summary>
    /// アクション1
    /// </summary>
    public void HandsUp()
    {
        this._Move(true);
        this.PlayEffect(true);
    }

    /// <summary>
    /// 猫BGM再生
    /// </summary>
    public void CatsBgm()
    {
        if (this.m_CallCats)
        {
            // The flag is cleared before playing, so one request plays the BGM once, however many
            // times this is called afterward.
            m_CallCats = false;

            SoundManager.GetInstance().Play(this.bgm);
        }
    }

    /// <summary>
    /// アクション2
    /// </summary>
    public void HandsDown()
    {
        this._Move(false);
        this.PlayEffect(false);
    }

    /// <summary>
    /// tween完了時(animationEvent)
    /// </summary>
    public void TweenResult()
    {
        // Stops the object's move tweens once the movement completes.
        iTween.Stop(this.gameObject, "move");
    }
}
