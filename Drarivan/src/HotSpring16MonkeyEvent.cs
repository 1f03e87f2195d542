/*
 * Drives a hot-spring decoration with two animated monkeys whose look depends on the reward state
 * from HotSpring16MonkeyEventUtil. Each frame, Update re-initializes while objManager is not
 * fixed. It resets the animation on the frame the state turns into LEVEL4 or LEVEL5. Once fixed,
 * it fades the ON and OFF sprite sets in opposite directions, plays the monkeys' smile-and-splash
 * cycles and fires a delayed ripple. Only one character can use the piece, and only in LEVEL5:
 * IsUsable claims it through m_IsUsing and Finish releases it. GetNextAction picks weighted random
 * actions from m_ParamList.
 */
using UnityEngine;
using System.Collections.Generic;

public class HotSpring16MonkeyEvent : DecopartsManager {
    [System.Serializable]
    public class RoutineParam {
        public int actionPercent;
        public ACTION_TYPE actionType;
    }

    [System.Serializable]
    public class ActionParam : System.ICloneable {
        public ACTION_TYPE actionType;
        public List<Vector3> actionPointList;
        public float minActionTime;
        public float maxActionTime;

        private static Vector3 PosClone(Vector3 pos) {
            return new Vector3(pos.x, pos.y, pos.z);
        }

        public object Clone() {
            // MemberwiseClone copies fields shallowly, so the clone would share actionPointList;
            // the new list below keeps edits to the copy out of the serialized entry.
            ActionParam param = (ActionParam)MemberwiseClone();
            param.actionPointList = new List<Vector3>();
            foreach (var p in actionPointList) {
                // Vector3 is a struct, so each Add already stores an independent copy of the
                // point.
                param.actionPointList.Add(PosClone(p));
            }
            return param;
        }
    }

    [SerializeField] public Vector3 m_EntryPoint;
    /// <summary>
    /// Set by IsUsable when it hands the piece to a character and cleared by Finish or Initialize;
    /// while it is true every busy check reports true and GetEntryPoints returns null.
    /// </summary>
    private bool m_IsUsing;
    /// <summary>
    /// Read fresh from the util on every access; m_PrevState keeps the value seen at the end of the
    /// previous Update, so state changes can be detected.
    /// </summary>
    private HotSpring16MonkeyEventUtil.STATE m_NowState { get { return HotSpring16MonkeyEventUtil.GetRewardState(); } }
    private HotSpring16MonkeyEventUtil.STATE LEVEL4 { get { return HotSpring16MonkeyEventUtil.STATE.LEVEL4; } }
    private HotSpring16MonkeyEventUtil.STATE LEVEL5 { get { return HotSpring16MonkeyEventUtil.STATE.LEVEL5; } }
    private HotSpring16MonkeyEventUtil.STATE m_PrevState;

    public exSpriteAnimation MonkeyBigHeadAnime;
    public exSpriteAnimation MonkeySmallHeadAnime;
    public GameObject MonkeyBigHide;
    public GameObject MonkeySmallHide;
    public GameObject[] MonkeyBigBody;
    public GameObject[] MonkeySmallBody;
    public ParticleEmitter MonkeyBigSplash;
    public ParticleEmitter MonkeySmallSplash;
    public ParticleEmitter RipplePrefab;
    public ParticleEmitter NyankoSplash;
    /// <summary>
    /// Filled once in Awake with every exSprite under Objects/Base/ON and Objects/Base/OFF; if a
    /// path is missing its list stays empty and the fades skip it.
    /// </summary>
    private List<exSprite> m_OnSprite = new List<exSprite>();
    private List<exSprite> m_OffSprite = new List<exSprite>();

    /// <summary>
    /// m_Visible picks the fade direction. m_TimeStart is clamped to 0..m_TimeMax, and m_TimeStart
    /// / m_TimeMax is the lerp factor, so a full fade takes 0.5 s.
    /// </summary>
    private bool m_Visible;
    private float m_TimeStart = 0.0f;
    private float m_TimeMax = 0.5f;
    /// <summary>
    /// Per monkey: *Time counts down the 1–2 s pause before a smile cycle, *IndexTime accumulates
    /// toward the 0.15 s body-frame step, and *Index is the body object currently shown.
    /// </summary>
    private float m_MonkeyBigTime;
    private float m_MonkeyBigIndexTime;
    private int m_MonkeyBigIndex;
    private float m_MonkeySmallTime;
    private float m_MonkeySmallIndexTime;
    private int m_MonkeySmallIndex;
    /// <summary>
    /// Countdown to a single pending ripple; RippleEffect runs on the frame it crosses zero.
    /// </summary>
    private float m_RippleTime;
    private Vector3 m_RipplePos = Vector3.zero;
    /// <summary>
    /// Opaque white and fully transparent white, used as the two ends of every sprite fade.
    /// </summary>
    private Color m_GhostColor = new Color(1f, 1f, 1f, 1f);
    private Color m_AlphaColor = new Color(1f, 1f, 1f, 0f);

    [SerializeField] private List<RoutineParam> m_ParamList;
    /// <summary>
    /// Indexed by the integer value of ACTION_TYPE in GetActionParam, so the element order must
    /// follow the enum.
    /// </summary>
    [SerializeField] public List<ActionParam> m_ActionParamList;


    public override Vector3[] GetEntryPoints() {
        // Returning null here offers no entry point to any character while the piece is taken or
        // the state is not LEVEL5.
        if (m_IsUsing) {
            return null;
        }
        if (m_NowState != LEVEL5) {
            return null;
        }

		// 玄関マット座標取得
        return RevisionTurn(new Vector3[] { m_EntryPoint });
    }

	public Vector3 GetEntryPoint() { return TransformPoint(m_EntryPoint); }
	public ObjectManager GetObjectManager() { return objManager; }

    public override bool IsBusy() {
        return m_IsUsing;
    }

    /// <summary>
    /// Every busy query, whatever entry point index it is given, reduces to m_IsUsing.
    /// </summary>
    public override bool IsAllBusy() {
        return IsBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex) {
        return IsBusy();
    }

    /// <summary>
    /// 実行不可判定を渡す
    /// </summary>
	/// <returns><c>true</c>, if playing animation was ised, <c>false</c> otherwise.</returns>
    public override bool IsPlayingAnimation() {
        return IsAllBusy();
    }

    /// <summary>
    /// Hides every big-body object and then shows only the one at index; an index outside the array
    /// leaves all of them hidden.
    /// </summary>
    private void UpdateBigBody(int index) {
        for (int i = 0; i < MonkeyBigBody.Length; i ++) {
            MonkeyBigBody[i].SetActive(false);
        }
        if (index >= 0 && index < MonkeyBigBody.Length) {
            MonkeyBigBody[index].SetActive(true);
        }
    }

    private void UpdateSmallBody(int index) {
        for (int i = 0; i < MonkeySmallBody.Length; i ++) {
            MonkeySmallBody[i].SetActive(false);
        }
        if (index >= 0 && index < MonkeySmallBody.Length) {
            MonkeySmallBody[index].SetActive(true);
        }
    }

	/// <summary>
	/// アクション終了
	/// </summary>
	public void Finish() {
		// Clearing m_Visible makes ExecHide fade the ON sprites back out from wherever the fade
		// stood.
		m_IsUsing = false;
        m_Visible = false;
        ObjectReset();
	}


	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake() {
		base.Awake();

        Transform e = transform.FindChild("Objects/Base/ON");
        if (e != null) {
            GetSprite(m_OnSprite, e);
        }
        e = transform.FindChild("Objects/Base/OFF");
        if (e != null) {
            GetSprite(m_OffSprite, e);
        }

        Initialize();
	}

	protected override void Update() {
		base.Update();

        // While objManager reports not fixed, all timers and sprite colors are reset every frame
        // and the fixed-only steps below do not run.
        if (objManager != null && !objManager.IsFixed()) {
			Initialize();
		}
        // Edge checks against m_PrevState, so the animation resets only on the single frame the
        // state becomes LEVEL5 or LEVEL4, not every frame it stays there.
        if (m_PrevState != LEVEL5 && m_NowState == LEVEL5) {
            ObjectReset();
        }
        if (m_PrevState != LEVEL4 && m_NowState == LEVEL4) {
            ObjectReset();
        }
        if (objManager != null && objManager.IsFixed()) {
            ExecVisible();

            ExecHide();

            ExecMonkeyAnime();
            ExecRipple();
        }
        // Must stay last so the next frame's edge checks compare against this frame's state.
        m_PrevState = m_NowState;
	}

    public void CreateRipple(Vector3 pos) {
        // A second call before the 2 s run out restarts the delay and replaces the position, so at
        // most one ripple is ever pending.
        m_RippleTime = 2f;
        m_RipplePos = pos + new Vector3(0, 0, -0.1f);
    }

    private void ExecRipple() {
        if (m_RippleTime > 0f) {
            m_RippleTime -= Time.deltaTime;
            if (m_RippleTime <= 0f) {
                RippleEffect(m_RipplePos);
            }
        }
    }

    private void RippleEffect(Vector3 pos) {
        if (RipplePrefab != null) {
            ParticleEmitter ripple = Instantiate(RipplePrefab);
            if (ripple != null) {
                ripple.transform.localPosition = Vector3.zero;
                ripple.transform.position = pos;
            }
        }
    }

    /// <summary>
    /// ExecVisible and ExecHide test opposite values of m_Visible, so exactly one runs per frame.
    /// Here OFF fades from white to transparent and ON from transparent to white. For example, 0.25
    /// s in gives factor 0.5 and both sets at half alpha. In LEVEL4 the ON sprites are forced
    /// transparent, so both sets end hidden.
    /// </summary>
    private void ExecVisible() {
        if (!m_Visible) {
            return;
        }
        // Clamping keeps the lerp factor at or below 1 once the fade has finished.
        m_TimeStart += Time.deltaTime;
        if (m_TimeStart >= m_TimeMax) {
            m_TimeStart = m_TimeMax;
        }
        for (int i = 0; i < m_OffSprite.Count; i ++) {
            m_OffSprite[i].color = Color.Lerp(Color.white, m_AlphaColor, (m_TimeStart / m_TimeMax));
        }
        for (int i = 0; i < m_OnSprite.Count; i ++) {
            m_OnSprite[i].color = Color.Lerp(m_AlphaColor, Color.white, (m_TimeStart / m_TimeMax));
            if (m_NowState == LEVEL4) {
                m_OnSprite[i].color = m_AlphaColor;
            }
        }
    }

    /// <summary>
    /// Reverse of ExecVisible: m_TimeStart counts down to 0, which returns OFF to white and ON to
    /// transparent. In LEVEL4 both sets are forced transparent.
    /// </summary>
    private void ExecHide() {
        if (m_Visible) {
            return;
        }
        m_TimeStart -= Time.deltaTime;
        if (m_TimeStart <= 0f) {
            m_TimeStart = 0f;
        }
        for (int i = 0; i < m_OffSprite.Count; i ++) {
            m_OffSprite[i].color = Color.Lerp(Color.white, m_AlphaColor, (m_TimeStart / m_TimeMax));
            if (m_NowState == LEVEL4) {
                m_OffSprite[i].color = m_AlphaColor;
            }
        }
        for (int i = 0; i < m_OnSprite.Count; i ++) {
            m_OnSprite[i].color = Color.Lerp(m_AlphaColor, Color.white, (m_TimeStart / m_TimeMax));
            if (m_NowState == LEVEL4) {
                m_OnSprite[i].color = m_AlphaColor;
            }
        }
    }

    
    protected override void OnChangePosition() {
        Initialize();
    }
    
    protected override void OnChangeTurn() {
        Initialize();
    }

    /** 回転した時に処理が必要な場合はこの関数に定義 */
    public override void OnObjectTurn() {}

    /// <summary>
    /// 初期化
    /// </summary>
    private void Initialize() {
        // Resets all timers and the animation, then sets the sprites directly from the state.
        // LEVEL2 and LEVEL3 show the ON set opaque and mark the fade as complete and visible.
        // LEVEL1 and LEVEL5 show the OFF set. In any other state both sets start transparent.
        // Splash particles already alive are cleared.
        m_IsUsing = false;
        m_Visible = false;
        m_TimeStart = 0f;
        // Random.Range with float bounds includes both ends, so the first smile comes after 1 to 2
        // s.
        m_MonkeyBigTime = Random.Range(1f, 2f);
        m_MonkeySmallTime = Random.Range(1f, 2f);
        m_MonkeyBigIndexTime = 0f;
        m_MonkeyBigIndex = 0;
        m_MonkeySmallIndexTime = 0f;
        m_MonkeySmallIndex = 0;
        m_RippleTime = 0;
        m_RipplePos = Vector3.zero;
        AnimeReset();

        if(m_NowState== HotSpring16MonkeyEventUtil.STATE.LEVEL2 ||
            m_NowState== HotSpring16MonkeyEventUtil.STATE.LEVEL3) {
            m_TimeStart = m_TimeMax;
            m_Visible = true;
        }
        for (int i = 0; i < m_OnSprite.Count; i++) {
            m_OnSprite[i].color = m_AlphaColor;
            if (m_NowState == HotSpring16MonkeyEventUtil.STATE.LEVEL2 ||
                m_NowState == HotSpring16MonkeyEventUtil.STATE.LEVEL3) {
                m_OnSprite[i].color = m_GhostColor;
            }
        }
        for (int i = 0; i < m_OffSprite.Count; i++) {
            m_OffSprite[i].color = m_AlphaColor;
            if (m_NowState == HotSpring16MonkeyEventUtil.STATE.LEVEL1 ||
                m_NowState == HotSpring16MonkeyEventUtil.STATE.LEVEL5) {
                m_OffSprite[i].color = m_GhostColor;
            }
        }


        if (MonkeyBigSplash != null) {
            MonkeyBigSplash.ClearParticles();
        }
        if (MonkeySmallSplash != null) {
            MonkeySmallSplash.ClearParticles();
        }
    }

    /// <summary>
    /// Starts the fade-in from zero only when hidden; a repeat call during or after a fade-in does
    /// not restart it.
    /// </summary>
    public void StartVisible() {
        if (!m_Visible) {
            m_TimeStart = 0f;
            m_Visible = true;
        }
    }

	/// <summary>
	/// 使用可能判定
	/// </summary>
	/// <returns><c>true</c>, if s usable was ised, <c>false</c> otherwise.</returns>
	/// <param name="chara">Chara.</param>
	protected override Param IsUsable(Character chara) {
		if (IsAllBusy()) {
			return null;
		}
        if (m_NowState != LEVEL5) {
            return null;
        }

        // The offset is taken between local positions, and both sides of the comparison are
        // squared lengths, so no square root is needed.
        Vector3 offset = chara.transform.localPosition - transform.localPosition;
        if ((RevisionTurn( m_EntryPoint) - offset).sqrMagnitude > (ENTRY_DISTANCE_LIMIT_SQR)) {
            return null;
        }

		// Claimed before returning, so a second character asking in the same frame is refused
		// until Finish runs.
		m_IsUsing = true;

        Param param = new Param(
			this,
			this,
            CharacterState.EventBreedHotSpring16Monkey_Free);

		return CreateParam(
			CharacterState.EventBreedHotSpring16Monkey_Free,
			param);
	}

    public override bool IsAnimationEnable() {
		return !IsBusy();
    }

    /// <summary>
    /// タッチ時のアニメーションを再生する
    /// </summary>
    public void PlayTapAnimation() {
        // The tap animation plays only when the piece is free and in LEVEL5, the same condition
        // under which it can be used.
        if (!m_IsUsing && m_NowState == LEVEL5) {
            // アニメーション再生
            GetComponent<Animation>().Play("DecopartsTap");
        }
    }

    /// <summary>
    /// Built lazily on the first call. Each m_ParamList entry adds actionPercent consecutive keys;
    /// for example, SIT 3 and WAIT 1 give keys 0–2 SIT and 3 WAIT, so a uniform pick returns SIT
    /// three times in four. Later changes to m_ParamList are not picked up.
    /// </summary>
    private Dictionary<int, ACTION_TYPE> m_CachedActionPer;

    public HotSpring16MonkeyEvent.ACTION_TYPE GetNextAction(HotSpring16MonkeyEvent.ACTION_TYPE prevActionType) {
        if (m_CachedActionPer == null) {
            m_CachedActionPer = new Dictionary<int, ACTION_TYPE>();

            int totalIndex = 0;
            m_ParamList.ForEach(o => {
                for (int i = 0; i < o.actionPercent; i++) {
                    m_CachedActionPer.Add(totalIndex, o.actionType);
                    ++totalIndex;
                }
            });
        }

        // The integer Random.Range excludes its upper bound, so keys run from 0 to Count-1. Picks
        // repeat until one differs from prevActionType; with the table above and a previous SIT,
        // the result is WAIT.
        int addressQoQ = 0;
        do {
            addressQoQ = UnityEngine.Random.Range(0, m_CachedActionPer.Count);
        } while (m_CachedActionPer[addressQoQ] == prevActionType);

        return m_CachedActionPer[addressQoQ];
    }

    /// <summary>
    /// With reset true, the piece is also marked hidden with m_TimeStart at its maximum, so
    /// ExecHide fades the ON set out over 0.5 s instead of jumping.
    /// </summary>
    public void ObjectReset(bool reset = false) {
        AnimeReset();
        if (reset) {
            m_Visible = false;
            m_TimeStart = m_TimeMax;
        }
    }

    public ActionParam GetActionParam(ACTION_TYPE type) {
        // SIT maps to element 0; NONE and WAIT are negative and have no list entry. The returned
        // copy can be changed without touching the serialized data.
        return (ActionParam)m_ActionParamList[(int)type].Clone();
    }

    public enum ACTION_TYPE {
        NONE = -2,
        WAIT = -1,
        SIT = 0,

        MAX
    }

    /// <summary>
    /// Puts both heads back on their neutral animation and both bodies on frame 0.
    /// </summary>
    public void AnimeReset() {
        if (MonkeyBigHeadAnime != null) {
            MonkeyBigHeadAnime.Play("HOTSPRING16MONKEYEVENT_big_head");
        }
        if (MonkeySmallHeadAnime != null) {
            MonkeySmallHeadAnime.Play("HOTSPRING16MONKEYEVENT_small_head");
        }
        UpdateBigBody(0);
        UpdateSmallBody(0);
    }

    /// <summary>
    /// For each monkey: while the pause counts down, the neutral head plays. At zero, the smile
    /// plays and the body index advances every 0.15 s. Index 1 emits one splash per cycle. Past the
    /// last body object, the index wraps to 0 and a new 1–2 s pause is drawn. With four body
    /// objects, a cycle lasts about 0.6 s.
    /// </summary>
    private void ExecMonkeyAnime() {
        if (!m_Visible) {
            return;
        }

        m_MonkeyBigTime -= Time.deltaTime;
        if (m_MonkeyBigTime <= 0f) {
            m_MonkeyBigTime = 0f;
            m_MonkeyBigIndexTime += Time.deltaTime;
            if (MonkeyBigHeadAnime != null) {
                MonkeyBigHeadAnime.Play("HOTSPRING16MONKEYEVENT_big_head_smile");
            }
            if (m_MonkeyBigIndexTime >= 0.15f) {
                m_MonkeyBigIndexTime = 0f;
                ++m_MonkeyBigIndex;
                if (m_MonkeyBigIndex == 1) {
                    if (MonkeyBigSplash != null) {
                        MonkeyBigSplash.Emit();
                    }
                }
                if (m_MonkeyBigIndex >= MonkeyBigBody.Length) {
                    m_MonkeyBigIndex = 0;
                    m_MonkeyBigTime = Random.Range(1f, 2f);
                }
            }
        } else {
            if (MonkeyBigHeadAnime != null) {
                MonkeyBigHeadAnime.Play("HOTSPRING16MONKEYEVENT_big_head");
            }
        }

        m_MonkeySmallTime -= Time.deltaTime;
        if (m_MonkeySmallTime <= 0f) {
            m_MonkeySmallTime = 0f;
            m_MonkeySmallIndexTime += Time.deltaTime;
            if (MonkeySmallHeadAnime != null) {
                MonkeySmallHeadAnime.Play("HOTSPRING16MONKEYEVENT_small_head_smile");
            }
            if (m_MonkeySmallIndexTime >= 0.15f) {
                m_MonkeySmallIndexTime = 0f;
                ++m_MonkeySmallIndex;
                if (m_MonkeySmallIndex == 1) {
                    if (MonkeySmallSplash != null) {
                        MonkeySmallSplash.Emit();
                    }
                }
                if (m_MonkeySmallIndex >= MonkeySmallBody.Length) {
                    m_MonkeySmallIndex = 0;
                    m_MonkeySmallTime = Random.Range(1f, 2f);
                }
            }
        } else {
            if (MonkeySmallHeadAnime != null) {
                MonkeySmallHeadAnime.Play("HOTSPRING16MONKEYEVENT_small_head");
            }
        }

        UpdateBigBody(m_MonkeyBigIndex);
        UpdateSmallBody(m_MonkeySmallIndex);
    }

    /// <summary>
    /// Recurses depth-first through all descendants of trans, excluding trans itself, and appends
    /// each exSprite found in traversal order.
    /// </summary>
    private void GetSprite(List<exSprite> list, Transform trans) {
        Transform child = null;
        exSprite sprite = null;
        for (int i = 0; i < trans.childCount; ++ i) {
            child = trans.GetChild(i);
            if (child != null) {
                sprite = child.GetComponent<exSprite>();
            }
            if (sprite != null) {
                list.Add(sprite);
            }
            GetSprite(list, child);
        }
    }

    public void NyankoSplashEmit() {
        if (NyankoSplash != null) {
            NyankoSplash.Emit();
        }
    }
}
