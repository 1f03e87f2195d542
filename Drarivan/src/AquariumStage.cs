/*
 * Runs an aquarium show decoration: characters claim entry slots near the stage, gather there, and
 * watch a sea lion ball act and two dolphin jump acts before they leave. Slot ownership is a
 * bitmask in m_Used. IsUsable sets its bits and Finish clears them, while arrivals reported
 * through AddInChara are compared with m_CharaList to advance the STATE machine that Update steps
 * each frame. Separately, Update keeps one dolphin coroutine running: the idle loop by default, or
 * the ring or ball jump loop chosen by Change. LateUpdate keeps the ball at the keeper's hand
 * until the throw coroutine takes it to the sea lions. Clear stops every coroutine and resets all
 * of this; it runs on Awake, on a move or turn, whenever the field is not fixed, and when the last
 * slot is released.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AquariumStage : DecopartsManager
{
    /// <summary>
    /// ルーチンの種類
    /// </summary>
    public enum ActionType
    {
        KEEPER,     // 飼育係
        GUEST,      // お客さん
        NUM,
    }

    /// <summary>
    /// ルーチンパラメータ
    /// </summary>
    [System.Serializable]
    public class RouteParam
    {
        public ActionType type;         // ルーチンの種類
        /// <summary>
        /// Waypoints for this routine; IsUsable passes the whole RouteParam on to the character
        /// through RoutineParam.param.
        /// </summary>
        public Vector3[] path;          // ルート
        public int index;               // 何番目のキャラか
    }

    /// <summary>
    /// ステート
    /// </summary>
    public enum STATE
    {
        /// <summary>
        /// Declaration order matters: IsStateOver compares states with &gt;, so READY through BACK
        /// must stay in show order.
        /// </summary>
        READY,          // 準備
        WAIT,           // 待機
        AGREE,          // 合意中
        SEALION,        // アシカ行動中
        DOLPHIN_RING,   // リング行動中
        DOLPHIN_BALL,   // ボール行動中
        FINISH,         // 終了中
        BACK,           // 退室中
        NUM,
    }

    // エントリーポイント
    public Vector3[] entryPoints;

    // エントリーポイント毎のルート情報
    public RouteParam[] routeParam;

    /// <summary>
    /// Loop paths for the three dolphin coroutines; each is sampled with time / 5 s and reports its
    /// current segment through m_DolphinIndex. Clear re-initialises all three.
    /// </summary>
    public DecoSimplePath dolphinJumpPath;
    public DecoSimplePath dolphinMovePath;
    public DecoSimplePath dolphinBallPath;

    public exSpriteAnimation dolphinSprite;

    /// <summary>
    /// Resting ring and ball on the stage; Clear shows both, and SetBallPosition hides the ball
    /// once the keeper holds it.
    /// </summary>
    public exSprite ringSprite;

    public exSprite ballSprite;

    /// <summary>
    /// Ring shown during the act; SetRingActionActive sets its world z to the given value minus
    /// 0.07.
    /// </summary>
    public exSprite ringActionSprite;

    /// <summary>
    /// The ball that moves: it follows the keeper, then BallThrowRoutine flies it between the sea
    /// lions. Awake hands it this stage through Init.
    /// </summary>
    public AquariumStage_Ball ballActionSprite;

    /// <summary>
    /// Looked up as 0, 1 and 2 through GetSeaLion; the throw visits them in the order 1, 2, 3, 2,
    /// 1.
    /// </summary>
    public exSpriteAnimation sealion1Sprite;
    public exSpriteAnimation sealion2Sprite;
    public exSpriteAnimation sealion3Sprite;

    public Vector3 ballPosition;

    public Vector3 ringPosition;

    public Vector3 ballActionPosition;

    public Vector3 ringActionPosition;

    /// <summary>
    /// Splash prefab instantiated by CreateRippleDece at each dolphin take-off and landing.
    /// </summary>
    public GameObject rippleDecePrefab;

    /// <summary>
    /// Legacy Animation holding the clip AQUARIUMSTAGE_Dolphin_Ball; PlayDolphinBall starts it at
    /// speed 1, and Clear rewinds it and sets its speed to 0.
    /// </summary>
    public Animation dolphinBallObj;

    // びっくり用
    public float balanceAnimeTime = 10f;

    /// <summary>
    /// Offsets, corrected for turn, added to the dolphin's world position to place the take-off and
    /// landing splashes of the ring jump; the Ball pair below does the same for the ball jump.
    /// </summary>
    public Vector3 dolphinStartPosition;
    public Vector3 dolphinEndPosition;
    
    public Vector3 dolphinBallStartPosition;
    public Vector3 dolphinBallEndPosition;

    /// <summary>
    /// Per-frame hand offsets for the held ball, indexed by the keeper's current sprite frame:
    /// tempDepth for the Wait animation and tempDepth2 for Glad. Each array must have an entry for
    /// every frame of its animation.
    /// </summary>
    public Vector3[] tempDepth;
    public Vector3[] tempDepth2;

    // 配置されたキャラ配列
    private List<Character> m_CharaList = new List<Character>();
    /// <summary>
    /// Characters that have reported arrival for the current step through AddInChara; each step
    /// compares this count with m_CharaList and empties the list when it advances.
    /// </summary>
    private List<Character> m_InCharaList = new List<Character>();

    // 使用中かどうか
    private int m_Used = 0;
    /// <summary>
    /// Value of m_Used last seen by WAIT, so a difference means someone joined or left. Bit i of
    /// m_Used is set while entry point i is claimed; for example, slots 0 and 2 give 5.
    /// </summary>
    private int m_PrevUsed = 0;
    /// <summary>
    /// Seconds spent in WAIT since the last change in m_Used.
    /// </summary>
    private float m_WaitTime = 0f;
    private float m_WaitTimeMax = 0f;
    /// <summary>
    /// Set on leaving WAIT; while it is true, IsUsable refuses every character, so nobody joins a
    /// show in progress. Only Clear resets it.
    /// </summary>
    private bool m_Lock = false;

    /// <summary>
    /// The Exec methods only move this forward. BACK has no handler, so the state stays there until
    /// Clear.
    /// </summary>
    private STATE m_State = STATE.READY;

    /// <summary>
    /// Character whose hand carries the ball; LateUpdate follows it until the throw starts and sets
    /// this to null.
    /// </summary>
    private Character m_KeeperChara;

    private bool m_ThrowBall = false;

    /// <summary>
    /// Kept so that Clear can stop the throw mid-flight.
    /// </summary>
    private Coroutine m_BallThrowCoroutine;
    private float m_BallTimeLength = 3f;
    private float m_BallTime;

    // アシカコルーチン
    private Coroutine m_SeaLionCoroutine;

    /// <summary>
    /// Set by BallThrowRoutine after its sixth hop; SEALION cannot advance until this is true.
    /// </summary>
    private bool m_BallThrowFinish;

    // イルカコルーチン
    private Coroutine m_DolphinCoroutine;

    /// <summary>
    /// Segment index written by the dolphin loops' GetPath calls; it is -1 after Clear or Change.
    /// </summary>
    private int m_DolphinIndex = -1;

    /// <summary>
    /// True only on frames where a jump animation is playing; both jump loops reset it at the start
    /// of each frame.
    /// </summary>
    private bool m_GuestGlad;

    /// <summary>
    /// Resets the whole show. With force false (the call from Finish), the dolphin keeps its
    /// position and animation; otherwise it snaps to point 0 of the move path. Because the dolphin
    /// handle becomes null, the next fixed Update starts DolphinMoveRoutine again.
    /// </summary>
    private void Clear(bool force = true)
    {
        StopBGM();

        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0f;
        m_WaitTimeMax = 0f;

        m_CharaList.Clear();
        m_InCharaList.Clear();

        m_Lock = false;

        m_State = AquariumStage.STATE.READY;

        m_KeeperChara = null;

        m_ThrowBall = false;
        m_BallThrowFinish = false;

        m_DolphinIndex = -1;

        SetGuestGlad(false);

        // イルカボール
        if (dolphinBallObj != null)
        {
            // Rewinds the ball clip and freezes it at speed 0 before stopping it, the reverse of
            // PlayDolphinBall.
            dolphinBallObj.transform.localRotation = Quaternion.identity;
            dolphinBallObj["AQUARIUMSTAGE_Dolphin_Ball"].time = 0;
            dolphinBallObj["AQUARIUMSTAGE_Dolphin_Ball"].speed = 0f;
            dolphinBallObj.Stop();

        }

        // Every coroutine is stopped and its handle set to null; a null dolphin handle is what
        // lets Update restart the idle loop.
        if (m_BallThrowCoroutine != null)
        {
            StopCoroutine(m_BallThrowCoroutine);
            m_BallThrowCoroutine = null;
        }

        if (m_SeaLionCoroutine != null)
        {
            StopCoroutine(m_SeaLionCoroutine);
            m_SeaLionCoroutine = null;
        }

        if (m_DolphinCoroutine != null)
        {
            StopCoroutine(m_DolphinCoroutine);
            m_DolphinCoroutine = null;
        }

        // Every sea lion returns to its wait animation, which cancels any balance or throw pose.
        PlaySeaLionAnim(0, "AQUARIUMSTAGE_SeaLion_Wait");
        PlaySeaLionAnim(1, "AQUARIUMSTAGE_SeaLion_Wait");
        PlaySeaLionAnim(2, "AQUARIUMSTAGE_SeaLion_Wait");

        if (ballActionSprite != null)
        {
            ballActionSprite.Clear();
        }

        // Each path is re-initialised, whichever dolphin loop was active.
        if (dolphinMovePath) dolphinMovePath.Init();
        if (dolphinJumpPath) dolphinJumpPath.Init();
        if (dolphinBallPath) dolphinBallPath.Init();

        if (force && dolphinSprite != null && dolphinMovePath != null)
        {
            dolphinSprite.transform.localPosition = dolphinMovePath.GetPath(0);
            PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitFront", true);
        }

        // Back to rest: the stage ring and ball are visible, the moving ball and the action ring
        // are hidden, and the moving ball sits at its local origin.
        SetRingStageActive(true);
        SetBallStageActive(true);

        SetBallActionActive(false);   
        SetRingActionActive(false, 0.0f);

        SetBallActionPosition(Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// Maps 0, 1 and 2 to the three sea lion sprites; any other number gives null, which
    /// PlaySeaLionAnim ignores.
    /// </summary>
    private exSpriteAnimation GetSeaLion(int number)
    {
        exSpriteAnimation retObj = null;

        if (number == 0)
        {
            retObj = sealion1Sprite;
        }
        if (number == 1)
        {
            retObj = sealion2Sprite;
        }
        if (number == 2)
        {
            retObj = sealion3Sprite;
        }

        return retObj;
    }

    public void PlaySeaLionAnim(int number, string anim)
    {
        exSpriteAnimation seaLion = GetSeaLion(number);

        if (seaLion != null)
        {
            seaLion.Play(anim);
        }
    }

    public void SetRingStageActive(bool act)
    {
        if (ringSprite != null)
        {
            ringSprite.gameObject.SetActive(act);
        }
    }

    public void SetBallStageActive(bool act)
    {
        if (ballSprite != null)
        {
            ballSprite.gameObject.SetActive(act);
        }
    }

    /// <summary>
    /// Clear passes 0 here, which leaves the action ring at z -0.07.
    /// </summary>
    public void SetRingActionActive(bool act, float z)
    {
        if (ringActionSprite != null)
        {
            ringActionSprite.gameObject.SetActive(act);
            ringActionSprite.transform.position = SetVectorZ(ringActionSprite.transform.position, z - 0.07f);
        }
    }

    public void SetBallActionActive(bool act)
    {
        if (ballActionSprite != null)
        {
            ballActionSprite.gameObject.SetActive(act);
        }
    }

    private void SetBallActionPosition(Vector3 pos, Quaternion qua)
    {
        if (ballActionSprite != null)
        {
            ballActionSprite.transform.localPosition = pos;
            ballActionSprite.transform.localRotation = qua;
        }
    }

    /// <summary>
    /// ルーチンパラメータの取得
    /// </summary>
    public RouteParam GetRouteParam(ActionType type)
    {
        // Returns the first entry of routeParam with the given type, or null when none matches.
        for (int i = 0; i < routeParam.Length; ++i)
        {
            if (routeParam[i].type == type)
            {
                return routeParam[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Tests bit index of m_Used; for example, with m_Used 5 (slots 0 and 2) it returns true for 0
    /// and 2 and false for 1.
    /// </summary>
    public bool IsActive(int index)
    {
        if ((m_Used & (1 << index)) != 0) return true;
        return false;
    }

    /// <summary>
    /// エントリーポイントの取得
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        return this.RevisionTurn(entryPoints);
    }

    protected override void Awake()
    {
        base.Awake();

        if (ballActionSprite != null)
        {
            // The moving ball is given this stage before the first Clear, which calls the ball's
            // own Clear.
            ballActionSprite.Init(this);
        }

        // Sound effects used later by the splash, throw and dolphin code are requested up front.
        SoundDelayLoad(SoundManager.SE.Ripple);
        SoundDelayLoad(SoundManager.SE.DRUMROLL);
        SoundDelayLoad(SoundManager.SE.Buoy);
        SoundDelayLoad(SoundManager.SE.pool);
        SoundDelayLoad(SoundManager.SE.BarnEnter2);
        SoundDelayLoad(SoundManager.SE.RareFishGet);
        SoundDelayLoad(SoundManager.SE.MeowConnectStart);

        this.Clear();
    }

    /// <summary>
    /// A move or a turn resets everything, including a show in progress and the dolphin's position.
    /// </summary>
    protected override void OnChangePosition()
    {
        this.Clear();
    }

    protected override void OnChangeTurn()
    {
        this.Clear();
    }

    /// <summary>
    /// Releases a slot by clearing the useFlag bits from m_Used and dropping chara from
    /// m_CharaList. When the last slot goes (m_Used reaches 0), the show resets with Clear(false),
    /// so the dolphin is not snapped back. For example, m_Used 5 and useFlag 4 leave 1, and no
    /// reset happens.
    /// </summary>
    public void Finish(int useFlag, Character chara, int index)
    {
        m_Used &= ~useFlag;

        if (m_CharaList.Contains(chara))
        {
            m_CharaList.Remove(chara);
        }

        if(m_Used == 0)
        {
            this.Clear(false);
        }
    }

    /// <summary>
    /// Offers at most one slot per call. Entry points are visited in order and claimed ones are
    /// skipped. Only the first free one is measured: if it lies more than 2 units away on the XY
    /// plane (squared distance over 4), the search ends with null; otherwise its bit is claimed and
    /// the character is registered.
    /// </summary>
    protected override Param IsUsable(Character chara)
    {
        if (m_Lock)
        {
            return null;
        }

        // The character's offset from the stage in local coordinates, compared with the
        // turn-corrected entry point; z is dropped below.
        Vector3 dpos = chara.transform.localPosition - this.transform.localPosition;

        for (int i = 0; i < entryPoints.Length; ++i)
        {
            int index = i;

            Vector3 entryPoint = this.RevisionTurn(entryPoints[index]);

            int flag = 1 << index;

            // エントリーチェック
            if ((flag & m_Used) != 0) continue;

            float sqrDistance;           

            // Example: entry (1,1) and offset (2,2.5) differ by (1,1.5), whose squared length 3.25
            // is at most 4, so the slot is taken.
            Vector2 _diff_2D = new Vector2( (entryPoint - dpos).x, (entryPoint - dpos).y );
            sqrDistance = _diff_2D.sqrMagnitude;

            if (sqrDistance > 4f) break;

            m_Used |= flag;

            RoutineParam param = new RoutineParam();
            // routeParam is indexed by entry index, so it needs at least as many elements as
            // entryPoints.
            param.actionType = this.routeParam[index].type;
            param.index = index;
            param.useFlag = flag;
            // The entry point handed over is the stage's TransformPoint of the raw entry point.
            param.entryPoint = this.TransformPoint(this.entryPoints[index]);
            param.param = this.routeParam[index];

            // Keeps the same character from being listed twice if it claims again.
            if (!m_CharaList.Contains(chara))
            {
                m_CharaList.Add(chara);
            }

            return CreateParam(CharacterState.Decoparts_AquariumStage, param);
        }

        return null;
    }

    public override void TapAction()
    {
        base.TapAction();
    }

    public void PlayBGM2()
    {
        this.PlayBGM(true);
    }

    /// <summary>
    /// Relies on STATE order: returns true only when the current state is strictly later. For
    /// example, IsStateOver(AGREE) is true in SEALION and false in AGREE.
    /// </summary>
    public bool IsStateOver(STATE state)
    {
        if (m_State > state)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs the current state's step, then restarts the idle dolphin loop whenever no dolphin
    /// coroutine is held.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // フィールドが使えない状態なら
        if (objManager.IsFixed() == false)
        {
            this.Clear();
            return;
        }

        // BACK and NUM have no case, so the machine stops there until a reset.
        switch (m_State)
        {
            case STATE.READY: ExecReady(); break;
            case STATE.WAIT: ExecWait(); break;
            case STATE.AGREE: ExecAgree(); break;
            case STATE.SEALION: ExecSeaLion(); break;
            case STATE.DOLPHIN_RING: ExecDolphinRing(); break;
            case STATE.DOLPHIN_BALL: ExecDolphinBall(); break;
            case STATE.FINISH: ExecFinish(); break;
        }

        if (m_DolphinCoroutine == null)
        {
            m_DolphinCoroutine = StartCoroutine(DolphinMoveRoutine());
        }
    }

    /// <summary>
    /// Switches the dolphin loop: 0 selects the idle path, 1 the ring jump, and any other value the
    /// ball jump. If no loop is running, it starts the idle loop whatever the index. Each new loop
    /// begins by gliding from wherever the dolphin is now.
    /// </summary>
    public void Change(int index)
    {
        if (m_DolphinCoroutine == null)
        {
            m_DolphinCoroutine = StartCoroutine(DolphinMoveRoutine());
        }
        else
        {
            // The segment index and guest gladness are reset so that nothing reads values left by
            // the old loop.
            m_DolphinIndex = -1;
            SetGuestGlad(false);

            StopCoroutine(m_DolphinCoroutine);

            if (index == 0)
            {
                m_DolphinCoroutine = StartCoroutine(DolphinMoveRoutine());
            }
            else if (index == 1)
            {
                m_DolphinCoroutine = StartCoroutine(DolphinJumpRoutine());
            }
            else
            {
                m_DolphinCoroutine = StartCoroutine(DolphinBallRoutine());
            }
        }
    }

    /// <summary>
    /// Runs after Update each frame, so the held ball follows the keeper's current position and
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        if (m_KeeperChara != null)
        {
            SetBallPosition(m_KeeperChara);
        }
    }

    public void SetKeeperChara(Character chara)
    {
        m_KeeperChara = chara;
    }

    /// <summary>
    /// Characters report arrival for the current step here; duplicates are ignored, so the count
    /// equals the number of distinct arrivals.
    /// </summary>
    public void AddInChara(Character chara)
    {
        if (!m_InCharaList.Contains(chara))
        {
            m_InCharaList.Add(chara);
        }
    }

    public void ClearInChara()
    {
        m_InCharaList.Clear();
    }

    // 準備
    private void ExecReady()
    {
        // Leaves READY as soon as any slot is claimed.
        if (m_Used != 0)
        {
            m_PrevUsed = m_Used;
            m_State = STATE.WAIT;
        }
    }

    // 待機
    private void ExecWait()
    {

        // A change in m_Used (someone joining or leaving) restarts the 5 s wait.
        m_WaitTime += Time.deltaTime;

        // 途中参加者が居た場合、もしくは一定時間の経過で移動
        if (m_Used != m_PrevUsed)
        {
            m_WaitTime = 0f;
            m_PrevUsed = m_Used;
        }
        // Moves on after 5 s, or sooner when arrivals reach the number of entry points, but only
        // once every registered character has arrived. Example: with 3 entry points, 2 characters
        // registered and 2 arrived, the stage locks at 5 s and goes to AGREE.
        if (m_WaitTime >= 5f || m_InCharaList.Count >= entryPoints.Length)
        {
            if (m_InCharaList.Count >= m_CharaList.Count)
            {
                // 残っているキャラは移動
                m_Lock = true;
                m_WaitTime = 0f;
                m_State = STATE.AGREE;
            }
        }
    }

    // 話し合い
    private void ExecAgree()
    {
        // 揃ったらアシカ
        if (m_InCharaList.Count >= m_CharaList.Count)
        {
            // Each step empties the arrival list, so characters must report again for the next
            // step.
            this.ClearInChara();
            m_State = STATE.SEALION;
        }
    }

    /// <summary>
    /// Advancing needs both the finished six-hop throw and all characters arrived.
    /// </summary>
    private void ExecSeaLion()
    {
        // 揃ったらイルカ（リング）
        if (m_BallThrowFinish && m_InCharaList.Count >= m_CharaList.Count)
        {
            this.ClearInChara();
            m_State = STATE.DOLPHIN_RING;
        }
    }


    private void ExecDolphinRing()
    {
        // 揃ったらイルカ（ボール）
        if (m_InCharaList.Count >= m_CharaList.Count)
        {
            this.ClearInChara();
            m_State = STATE.DOLPHIN_BALL;
        }
    }

    private void ExecDolphinBall()
    {
        // 揃ったら終了
        if (m_InCharaList.Count >= m_CharaList.Count)
        {
            this.ClearInChara();
            m_State = STATE.FINISH;
        }
    }

    /// <summary>
    /// From FINISH the machine moves to BACK, which Update does not handle; the stage stays there
    /// until Finish releases the last slot or something else calls Clear.
    /// </summary>
    private void ExecFinish()
    {
        // 揃ったら終了
        if (m_InCharaList.Count >= m_CharaList.Count)
        {
            this.ClearInChara();
            m_State = STATE.BACK;
        }
    }

    /// <summary>
    /// Places the moving ball at the keeper's hand for the keeper's current animation frame, and
    /// starts the throw at the release frame. The stage ball is swapped for the moving ball first,
    /// even for animations that return early.
    /// </summary>
    private void SetBallPosition(Character chara)
    {
        if (chara == null)
        {
            return;
        }

        this.SetBallStageActive(false);
        this.SetBallActionActive(true);

        float depth = -0.007f;

        // The frame index picks the per-frame offset, so the arrays must cover every frame of
        // these animations.
        int index = chara.animeManager.exSpriteAnime.GetCurFrameIndex();

        Vector3 local_pos = Vector3.zero;

        Vector3 world_dpos = chara.transform.localPosition - this.transform.localPosition;

        Quaternion qua = Quaternion.identity;

        if (chara.animeManager.CurrentAnime == CharaAnime.Wait)
        {
            // Wait uses z -1; Glad keeps -0.007.
            depth = -1.0f;

            local_pos = tempDepth[index];
            local_pos.z = depth;
        }
        else if (chara.animeManager.CurrentAnime == CharaAnime.Glad)
        {
            local_pos = tempDepth2[index];
            
            local_pos.z = depth;

            // The release happens at Glad frame 4 or later. The final target is the keeper's world
            // position relative to the ball's parent, raised by 0.3, so the ball ends near the
            // keeper. Setting m_KeeperChara to null stops LateUpdate from calling this again, so
            // the throw starts only once.
            if (index >= 4)
            {
                m_BallThrowCoroutine = StartCoroutine(BallThrowRoutine(ballActionSprite.gameObject, m_KeeperChara.transform.position - ballActionSprite.transform.parent.position + Vector3.up * 0.3f));

                m_KeeperChara = null;

                m_ThrowBall = true;
            }
        }
        else
        {
            // Other animations leave the ball where it is.
            return;
        }

        // The final local position is the keeper's offset from the stage plus the turn-corrected
        // hand offset, with no rotation.
        this.SetBallActionPosition(world_dpos + RevisionTurn(local_pos), qua);
    }

    /// <summary>
    /// Flies the ball in six one-second hops: to sea lions 1, 2, 3, 2 and 1, then back to charaPos.
    /// Each hop starts from the ball's current position, so each hop ends where the next begins.
    /// </summary>
    private IEnumerator BallThrowRoutine(GameObject obj, Vector3 charaPos)
    {
        Bezier2 ball_bezier = null;
        Vector3 ball_start_pos = Vector3.zero;
        Vector3 ball_middle_pos = Vector3.zero;
        Vector3 ball_end_pos = Vector3.zero;
        Vector3 ball_upper_pos = Vector3.up * 2.0f;

        Vector3 sealion_pos = new Vector3(-0.4f, 3f, 0.0f);

        // Gives the 0-based number of the sea lion targeted by each of the first five hops; the
        // sixth hop has no sea lion.
        int[] seaLionOrder = { 0, 1, 2, 1, 0 };
        
        for (int i = 0; i < 6; ++i)
        {
            if (i == 0)
            {
                ball_start_pos = obj.transform.localPosition;
                ball_end_pos = sealion1Sprite.transform.localPosition + RevisionTurn(sealion_pos);
            }
            if (i == 1)
            {
                ball_start_pos = obj.transform.localPosition;
                ball_end_pos = sealion2Sprite.transform.localPosition + RevisionTurn(sealion_pos);
            }
            if (i == 2)
            {
                ball_start_pos = obj.transform.localPosition;
                ball_end_pos = sealion3Sprite.transform.localPosition + RevisionTurn(sealion_pos);
            }
            if (i == 3)
            {
                ball_start_pos = obj.transform.localPosition;
                ball_end_pos = sealion2Sprite.transform.localPosition + RevisionTurn(sealion_pos);
            }
            if (i == 4)
            {
                ball_start_pos = obj.transform.localPosition;
                ball_end_pos = sealion1Sprite.transform.localPosition + RevisionTurn(sealion_pos);
            }
            if (i == 5)
            {
                ball_start_pos = obj.transform.localPosition;
                ball_end_pos = charaPos;
            }

            // The curve's control point sits 2 units above the midpoint; for example, start (0,0)
            // and end (2,0) give (1,2).
            ball_middle_pos = Vector3.Lerp(ball_start_pos, ball_end_pos, 0.5f) + ball_upper_pos;
                                  
            ball_bezier = new Bezier2(ball_start_pos, ball_middle_pos, ball_end_pos);

            float time = 0f;

            float length = 1f;

            // Time is clamped to 1 so the last frame lands exactly on the end point; z is forced
            // to -1 on every frame of flight.
            while (time < length)
            {
                time = time + Time.deltaTime;

                if (time >= length)
                {
                    time = length;
                }

                Vector3 pos = ball_bezier.GetPointAtTime(time / length);
                pos.z = -1f;
                obj.transform.localPosition = pos;

                yield return null;
            }

            // Only hops 0 to 4 (i < 5) lead to a catch. The sea lion receives the ball and
            // balances for balanceAnimeTime seconds (10 by default) with SetBallRotateAcc on, then
            // plays its throw.
            if (ballActionSprite != null && i < seaLionOrder.Length)
            {
                ballActionSprite.SetBallRotateAcc(true);

                ballActionSprite.SetSeaLion(GetSeaLion(seaLionOrder[i]));

                PlaySeaLionAnim(seaLionOrder[i], "AQUARIUMSTAGE_SeaLion_Balance");

                yield return null;

                // びっくり時間
                yield return new WaitForSeconds(balanceAnimeTime);
            
                if (ballActionSprite != null)
                {
                    ballActionSprite.SetBallRotateAcc(false);
                }

                PlaySeaLionAnim(seaLionOrder[i], "AQUARIUMSTAGE_SeaLion_Throw");

                yield return null;

                yield return new WaitForSeconds(ENTRY_DISTANCE_LIMIT_SQR);
            }

            ballActionSprite.SetSeaLion(null);
        }

        // This unlocks ExecSeaLion; Clear resets it.
        m_BallThrowFinish = true;

        yield return null;
    }

    public bool CheckBallThrowFinish()
    {
        return m_BallThrowFinish;
    }

    private Vector3 SetVectorX(Vector3 vec, float val)
    {
        Vector3 temp = vec;
        temp.x = val;

        return temp;
    }

    private Vector3 SetVectorZ(Vector3 vec, float val)
    {
        Vector3 temp = vec;
        temp.z = val;

        return temp;
    }

    /// <summary>
    /// Idle loop. It first glides in a straight line from the current position to path point 1 at 2
    /// units per second, timed by distance; for example, 3 units take 1.5 s. A zero distance skips
    /// the glide and so avoids the division. It then loops the path forever with a 5 s lap.
    /// </summary>
    private IEnumerator DolphinMoveRoutine()
    {
        float time = 0f;
        float max = 5f;

        Vector3 initPos = dolphinSprite.transform.localPosition;
        Vector3 endPos = dolphinMovePath.GetPath(1);
        float initDis = Vector2.Distance(initPos, endPos);

        PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitFront", true);

        while (time < initDis)
        {
            time = Mathf.Min(time + (Time.deltaTime * 2), initDis);
            dolphinSprite.transform.localPosition = Vector3.Lerp(initPos, endPos, time / initDis);

            yield return null;
        }

        // Starts the lap at point 1's place on the path, on the same scale as time / max, so the
        // loop continues from where the glide ended.
        time = dolphinMovePath.GetPathDistance(1) * max;

        while (true)
        {
            // GetPath writes the current segment into m_DolphinIndex, and the segment picks the
            // animation and facing below.
            Vector3 pos = dolphinMovePath.GetPath(time / max, ref m_DolphinIndex);

            // 右――↖
            if (m_DolphinIndex == 0)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitFront", true);
            }
            // 左-上
            if (m_DolphinIndex == 1)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitFront", true);
            }
            // 左――↙
            if (m_DolphinIndex == 2)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitFront", false);
            }
            // 左-下
            if (m_DolphinIndex == 3)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitFront", false);
            }
            // 左――↘
            if (m_DolphinIndex == 4)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitBack", false);
            }

            // 右-下
            if (m_DolphinIndex == 5)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitBack", false);
            }
            // 右――↗
            if (m_DolphinIndex == 6)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitBack", false);
            }
            // 右-上
            if (m_DolphinIndex == 7)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitBack", false);
            }
            // 右
            if (m_DolphinIndex == 8)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitBack", true);
            }
            // 左
            if (m_DolphinIndex == 9)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitBack", true);
            }
            // 左へ
            if (m_DolphinIndex == 10)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitFront", true);
            }

            if(dolphinSprite != null)
            {
                dolphinSprite.transform.localPosition = pos;
            }

            // At 5 s the lap wraps back to the start of the path.
            time += Time.deltaTime;
            if (time >= max)
            {
                time = max;

                // 連続再生する場合
                time = 0;
                                
            }

            yield return null;
        }
    }

    // ジャンプ
    private IEnumerator DolphinJumpRoutine()
    {        
        // Ring jump loop. It uses the same glide and 5 s lap as the idle loop, and adds a skip, a
        // sound at segment 7, a z shift during the jump animation, and splashes at take-off and
        // landing. The pending flags make each of these fire once per lap, and all of them are
        // re-armed when the lap wraps.
        float time = 0f;
        float max = 5f;

        bool takeOffSplashPending = true;
        bool landingSplashPending = true;      // 着水
        bool skipPending = true;      // 折り返し
       
        bool soundPending = true;

        // Positions of points 8 and 9 along the path, on the time / max scale.
        float dis1 = dolphinJumpPath.GetPathDistance(8);
        float dis2 = dolphinJumpPath.GetPathDistance(9);
        
        Vector3 initPos = dolphinSprite.transform.localPosition;
        Vector3 endPos = dolphinJumpPath.GetPath(1);
        float initDis = Vector2.Distance(initPos, endPos);

        PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitFront", true);

        while (time < initDis)
        {
            time = Mathf.Min(time + (Time.deltaTime * 2), initDis);
            dolphinSprite.transform.localPosition = Vector3.Lerp(initPos, endPos, time / initDis);

            yield return null;
        }

        time = dolphinJumpPath.GetPathDistance(1) * max;

        while (true)
        {
            SetGuestGlad(false);

            Vector3 pos = dolphinJumpPath.GetPath(time / max, ref m_DolphinIndex);

            // Once per lap, reaching point 8 moves the timer straight to point 9. Example: dis1
            // 0.6 and dis2 0.7 move time from 3.0 s to 3.5 s. This frame's position was already
            // sampled before the move.
            if (skipPending && (time / max) >= dis1)
            {
                time = max * dis2;
                skipPending = false;
            }

            // 右――↖
            if (m_DolphinIndex == 0)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitFront", true);
            }
            // 左-上
            if (m_DolphinIndex == 1)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitFront", true);
            }
            // 左――↙
            if (m_DolphinIndex == 2)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitFront", false);
            }
            // 左-下
            if (m_DolphinIndex == 3)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitFront", false);
            }
            // 左――↘
            if (m_DolphinIndex == 4)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitBack", false);
            }

            // 右-下
            if (m_DolphinIndex == 5)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitBack", false);
            }
            // 右――↗
            if (m_DolphinIndex == 6)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitBack", false);
            }
            // 右-上
            if (m_DolphinIndex == 7)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitBack", false);
            }
            // 右
            if (m_DolphinIndex == 8)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitBack", true);
            }
            // 左
            if (m_DolphinIndex == 9)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitBack", true);
            }
            // 左へ
            if (m_DolphinIndex == 10)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_RingJumpFront", true);
            }

            if (m_DolphinIndex == 7)
            {
                if (soundPending)
                {
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.MeowConnectStart, -1);
                    soundPending = false;
                }                
            }
            // pos comes fresh from GetPath each frame, so these z shifts do not build up; they are
            // keyed to frames 0 to 3 of the jump animation.
            if (dolphinSprite.IsPlaying("AQUARIUMSTAGE_Dolphin_RingJumpFront"))
            {
                int nowIndex = dolphinSprite.GetCurFrameIndex();

                if (nowIndex == 0)
                {
                    pos.z -= 0.04f;
                }
                if (nowIndex == 1)
                {
                    pos.z -= 0.41f;
                }
                if (nowIndex == 2)
                {
                    pos.z -= 0.41f;
                }
                if (nowIndex == 3)
                {
                    pos.z -= 0.41f;
                }
            }

            if (dolphinSprite != null)
            {
                dolphinSprite.transform.localPosition = pos;
            }

            // Guests are glad only while the jump animation plays; the loop clears the flag at the
            // top of every frame.
            if (dolphinSprite.IsPlaying("AQUARIUMSTAGE_Dolphin_RingJumpFront"))
            {
                SetGuestGlad(true);
                int nowIndex = dolphinSprite.GetCurFrameIndex();

                Vector3 dolphinPos = dolphinSprite.transform.position;

                // Take-off splash at frame 0 (Buoy sound) and landing splash at frame 3 (pool
                // sound), each once per lap and offset from the dolphin's world position.
                if (nowIndex == 0)
                {
                    if (takeOffSplashPending)
                    {
                        CreateRippleDece(dolphinPos + RevisionTurn(dolphinStartPosition), true);
                        
                        takeOffSplashPending = false;
                    }
                }

                if (nowIndex == 3)
                {
                    if (landingSplashPending)
                    {
                        CreateRippleDece(dolphinPos + RevisionTurn(dolphinEndPosition), false);

                        landingSplashPending = false;
                    }
                }
            }                                 

            time += Time.deltaTime;
            if (time >= max)
            {
                time = max;

                // 連続再生する場合
                time = 0;
                
                takeOffSplashPending = true;
                landingSplashPending = true;
                skipPending = true;
                
                soundPending = true;
            }

            yield return null;
        }
    }

    // ボール
    private IEnumerator DolphinBallRoutine()
    {
        // Ball jump loop, the same as the ring jump but on dolphinBallPath with the ball-jump
        // animation and splash offsets. Its glide runs at 1 unit per second, and it starts the
        // ball clip once per lap at jump frame 1.
        float time = 0f;
        float max = 5f;

        bool takeOffSplashPending = true;
        bool landingSplashPending = true;      // 着水
        bool skipPending = true;      // 折り返し
        bool ballPending = true;
        
        bool soundPending = true;

        float dis1 = dolphinBallPath.GetPathDistance(8);
        float dis2 = dolphinBallPath.GetPathDistance(9);

        Vector3 initPos = dolphinSprite.transform.localPosition;
        Vector3 endPos = dolphinBallPath.GetPath(1);
        float initDis = Vector2.Distance(initPos, endPos);

        PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitFront", true);

        while (time < initDis)
        {
            time = Mathf.Min(time + (Time.deltaTime), initDis);
            dolphinSprite.transform.localPosition = Vector3.Lerp(initPos, endPos, time / initDis);

            yield return null;
        }

        time = dolphinBallPath.GetPathDistance(1) * max;

        while (true)
        {
            SetGuestGlad(false);

            Vector3 pos = dolphinBallPath.GetPath(time / max, ref m_DolphinIndex);

            if (skipPending && (time / max) >= dis1)
            {
                time = max * dis2;
                skipPending = false;
            }

            // 右――↖
            if (m_DolphinIndex == 0)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitFront", true);
            }
            // 左-上
            if (m_DolphinIndex == 1)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitFront", true);
            }
            // 左――↙
            if (m_DolphinIndex == 2)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitFront", false);
            }
            // 左-下
            if (m_DolphinIndex == 3)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitFront", false);
            }
            // 左――↘
            if (m_DolphinIndex == 4)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitBack", false);
            }

            // 右-下
            if (m_DolphinIndex == 5)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitBack", false);
            }
            // 右――↗
            if (m_DolphinIndex == 6)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitBack", false);
            }
            // 右-上
            if (m_DolphinIndex == 7)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitBack", false);
            }
            // 右
            if (m_DolphinIndex == 8)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitBack", true);
            }
            // 左
            if (m_DolphinIndex == 9)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_WaitBack", true);
            }
            // 左へ
            if (m_DolphinIndex == 10)
            {
                PlayAnime(dolphinSprite, "AQUARIUMSTAGE_Dolphin_BallJumpFront", true);
            }

            if (m_DolphinIndex == 7)
            {
                if (soundPending)
                {
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.MeowConnectStart, -1);
                    soundPending = false;
                }
            }
            if (dolphinSprite.IsPlaying("AQUARIUMSTAGE_Dolphin_BallJumpFront"))
            {
                int nowIndex = dolphinSprite.GetCurFrameIndex();

                if (nowIndex == 0)
                {
                    pos.z -= 0.04f;
                }
                if (nowIndex == 1)
                {
                    pos.z -= 0.41f;
                }
                if (nowIndex == 2)
                {
                    pos.z -= 0.41f;
                }
                if (nowIndex == 3)
                {
                    pos.z -= 0.41f;
                }
            }

            if (dolphinSprite != null)
            {
                dolphinSprite.transform.localPosition = pos;
            }

            if (dolphinSprite.IsPlaying("AQUARIUMSTAGE_Dolphin_BallJumpFront"))
            {
                SetGuestGlad(true);

                int nowIndex = dolphinSprite.GetCurFrameIndex();

                Vector3 dolphinPos = dolphinSprite.transform.position;
                
                if (nowIndex == 0)
                {
                    if (takeOffSplashPending)
                    {
                        CreateRippleDece(dolphinPos + RevisionTurn(dolphinBallStartPosition), true);

                        takeOffSplashPending = false;
                    }
                }

                // The ball launches at frame 1, between the take-off and landing splashes.
                if (nowIndex == 1)
                {
                    if (ballPending)
                    {
                        PlayDolphinBall();

                        ballPending = false;
                    }
                }

                if (nowIndex == 3)
                {
                    if (landingSplashPending)
                    {
                        CreateRippleDece(dolphinPos + RevisionTurn(dolphinBallEndPosition), false);

                        landingSplashPending = false;
                    }
                }
            }                        

            time += Time.deltaTime;
            if (time >= max)
            {
                time = max;

                // 連続再生する場合
                time = 0;
                                               
                takeOffSplashPending = true;
                landingSplashPending = true;
                skipPending = true;
                ballPending = true;
                
                soundPending = true;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Starts a clip only if it is not already playing, so calling this every frame does not
    /// restart it; it then sets the facing through the sign of the sprite's x scale. With side
    /// true, the scale is negative when unturned and positive when turned; side false gives the
    /// reverse.
    /// </summary>
    private void PlayAnime(exSpriteAnimation anim, string str, bool side)
    {
        exSprite spr = anim.GetComponent<exSprite>();
        Vector2 scale = spr.scale;

        if (anim.IsPlaying(str) == false)
        {
            anim.Play(str);
        }

        if (side)
        {
            if (this.IsTurned() == false)
            {
                scale.x = -Mathf.Abs(scale.x);
            }
            else
            {
                scale.x = Mathf.Abs(scale.x);
            }
        }
        // 逆方向
        else
        {
            if (this.IsTurned() == false)
            {
                scale.x = Mathf.Abs(scale.x);
            }
            else
            {
                scale.x = -Mathf.Abs(scale.x);
            }
        }

        spr.scale = scale;
    }

    /// <summary>
    /// Spawns a splash at a world position and plays Buoy for a take-off (sound true) or pool
    /// otherwise; without a prefab, neither the splash nor the sound happens.
    /// </summary>
    private void CreateRippleDece(Vector3 pos, bool sound)
    {
        if (rippleDecePrefab != null)
        {
            GameObject ripple = Instantiate(rippleDecePrefab);

            if (ripple != null)
            {
                ripple.transform.position = pos;
            }

            if (sound == true)
            {
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Buoy, -1);
            }
            else
            {
                EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.pool, -1);
            }
        }
    }

    public int GetDolphinIndex()
    {
        return m_DolphinIndex;
    }

    // ボールを出すタイミング
    private void PlayDolphinBall()
    {
        // Plays the ball clip from its start at normal speed, with its sound; Clear undoes this.
        if (dolphinBallObj != null)
        {
            dolphinBallObj.transform.localRotation = Quaternion.identity;
            dolphinBallObj["AQUARIUMSTAGE_Dolphin_Ball"].time = 0;
            dolphinBallObj["AQUARIUMSTAGE_Dolphin_Ball"].speed = 1f;
            dolphinBallObj.Play();

            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BarnEnter2, -1);
        }
    }

    public bool CheckGuestGlad()
    {
        return m_GuestGlad;
    }

    public void SetGuestGlad(bool act)
    {
        m_GuestGlad = act;
    }


    /// <summary>
    /// Handed to the claiming character through CreateParam; useFlag is the bit that Finish clears,
    /// and param is the route for the slot.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public ActionType actionType;
        public int index;
        public int useFlag;
        public RouteParam param;
    }
}
