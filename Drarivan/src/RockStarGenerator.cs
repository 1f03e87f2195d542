/*
 * Drives a tap sequence on an object: repeated taps count up with growing particles and a
 * countdown label. Reaching the tap limit runs a generation sequence that may place one rock star
 * on a random free map coordinate. Update holds a small state machine: taps move NONE to TAP, and
 * a pause longer than m_ResetLimitTime or the object losing its fixed state resets it. The final
 * tap hands over to GenerateRockStar, which plays the opening while fetching rock star parameters.
 * It then refuses on several game conditions, showing a caution text, or plays the finale that
 * calls SetUpStarRock, with touch input off throughout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RockStarGenerator : MonoBehaviour {
    /// <summary>
    /// GENERATING blocks further taps, since OnTap handles only NONE and TAP. It lasts until
    /// ResetTapMode at the end of the sequence.
    /// </summary>
    private enum State {
        NONE,
        TAP,
        START_GENERATE,
        GENERATING,
        SHOW_FAILED_DAILOG
    }

    /// <summary>
    /// Taps needed to start generation. It is also the denominator of the particle size ratio and
    /// the starting value of the countdown.
    /// </summary>
    [SerializeField]
    private int m_TapLimitCount = 10;

    /// <summary>
    /// Seconds allowed between taps before the count resets.
    /// </summary>
    [SerializeField]
    private float m_ResetLimitTime = 3f;

    [SerializeField]
    private Color m_Rank1Color;

    [SerializeField]
    private Color m_Rank2Color;

    [SerializeField]
    private Color m_Rank3Color;

    /// <summary>
    /// Tap counts at which the counter color changes; CountUp checks them from the highest down.
    /// </summary>
    [SerializeField]
    private int m_Rank1Count = 3;

    [SerializeField]
    private int m_Rank2Count = 5;

    [SerializeField]
    private int m_Rank3Count = 10;

    /// <summary>
    /// Particle size at zero taps and at m_TapLimitCount taps.
    /// </summary>
    [SerializeField]
    private float m_GusMinSize = 0.5f;

    [SerializeField]
    private float m_GusMaxSize = 5f;

    [SerializeField]
    private float m_OpeningAnimeTime = 2f;

    [SerializeField]
    private float m_JingleWaitTime = 1f;

    [SerializeField]
    private float m_WaitFailedTime = 2f;

    [SerializeField]
    private float m_PeakPos = 20f;

    [SerializeField]
    private float m_PeakCameraPos = 10f;

    [SerializeField]
    private float m_ToPeakTime = 3f;

    [SerializeField]
    private float m_WaitPeakTime = 0.75f;

    [SerializeField]
    private float m_WaitMeteoriteTime = 0.25f;

    [SerializeField]
    private float m_ToStarTime = 2f;

    [SerializeField]
    private float m_WaitGenerateRockStar = 1f;

    [SerializeField]
    private float m_ReverberationTime = 1f;

    [SerializeField]
    private GameObject m_AnimateTarget;

    [SerializeField]
    private TextMeshHelper m_CounterHelper;

    [SerializeField]
    private TextMesh m_CounterMesh;

    [SerializeField]
    private ParticleEmitter m_TapParticle;

    [SerializeField]
    private ParticleEmitter m_SmokeParticle;

    [SerializeField]
    private ParticleEmitter m_OuterParticle;

    [SerializeField]
    private ParticleEmitter m_GusParticle;

    [SerializeField]
    private GameObject m_Camera;

    [SerializeField]
    private GameObject m_FieldCautionText;

    private ObjectManager m_ObjectManager;

    private State m_State;

    private float m_DeltaTime;

    private int m_TouchCount;

    private exSprite m_Sprite;

    /// <summary>
    /// Gus particle local positions for the two facings, mirrored on x.
    /// </summary>
    private Vector3 DEFAULT_GUS_PARTICLE_POS = new Vector3(-0.65f, 5f, -1f);
    private Vector3 DEFAULT_GUS_PARTICLE_POS_R = new Vector3(0.65f, 5f, -1f);

    private void Awake() {
        m_ObjectManager = transform.GetComponent<ObjectManager>();
    }

    private void Start() {
        m_State = State.NONE;
        m_DeltaTime = 0f;
        m_TouchCount = 0;
        m_Sprite = GetComponent<exSprite>();

        if (m_CounterHelper == null) {
            m_CounterHelper = gameObject.transform.FindChild("Counter").GetComponent<TextMeshHelper>();
        }
        m_CounterHelper.gameObject.SetActive(false);
    }

    private void Update() {
        // On every frame the object is not fixed, the tap state, particles and camera are reset,
        // so moving the object cancels a count.
        if (!m_ObjectManager.IsFixed()) {
            ResetTapMode();
        }
        // Once the object reports ready, its own sprite is hidden.
        if (m_ObjectManager.IsReady() && m_Sprite != null) {
            m_Sprite.enabled = false;
        }

        switch (m_State) {
            case State.TAP:
                // Measures time since the last tap; CountUp resets it to zero.
                m_DeltaTime += Time.deltaTime;
                if (m_ResetLimitTime <= m_DeltaTime) {
                    ResetTapMode();
                }
                break;
            case State.START_GENERATE:
                // Switching to GENERATING before starting the coroutine keeps it from being
                // started again on the next frame.
                this.m_State = State.GENERATING;
                StartCoroutine(GenerateRockStar());
                break;
        }
    }

    public void OnTap() {
        /* チュートリアル処理 */
        Tutorial_HowToGoddess.OnTapGoddessStatues();

        // Taps in START_GENERATE or GENERATING are ignored apart from the tutorial hook.
        switch (this.m_State) {
            case State.NONE:
                this.m_State = State.TAP;
                this.CountUp();
                break;
            case State.TAP:
                this.CountUp();
                break;
        }
    }

    /// <summary>
    /// 石像の生成に失敗したときのテキスト
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowFailedDialog(string message) {
        // Shows the message as field text two units above the object, then waits one second.
        CreateFieldCaution(transform, message, Color.black, -1, transform.localPosition + Vector3.up * 2f);
        yield return new WaitForSeconds(1f);
        yield break;
    }

    /// <summary>
    /// 石像の生成に成功したときに表示する報酬ダイアログ
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowSuccessDialog() {
        bool isShowing = true;
        // Waits frame by frame until the OK dialog's callback clears isShowing.
        UIController.OpenOkDialogStartCoroutine(string.Empty, GameString.GetString("SUCCEED_GENERATE_ROCKSTAR", false, true), () => {
            isShowing = false;
        });

        while (isShowing) {
            yield return null;
        }
    }

    private void ResetTapMode() {
        m_State = State.NONE;
        m_DeltaTime = 0f;
        m_TouchCount = 0;
        m_CounterHelper.gameObject.SetActive(false);
        // Stops emitting and returns the particles, camera and tracking to the idle setup before
        // the next round.
        m_OuterParticle.emit = false;
        m_GusParticle.emit = false;
        if (m_ObjectManager.HasTurned) {
            m_GusParticle.transform.localPosition = DEFAULT_GUS_PARTICLE_POS;
        }
        else {
            m_GusParticle.transform.localPosition = DEFAULT_GUS_PARTICLE_POS_R;
        }
        m_SmokeParticle.transform.localPosition = new Vector3(0f, 2f, -1f);
        m_Camera.transform.localPosition = new Vector3(0f, 2f, -1f);
        // Releases the camera tracking started by StartOpeningAnime.
        GameCamera.StopTracking();
    }

    private void CountUp() {
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.GoddessTap);

        m_DeltaTime = 0f;
        m_TouchCount++;
        // Example with the defaults: the fifth tap gives 5 / 10 = 0.5, so both sizes become 0.5 +
        // 0.5 × 4.5 = 2.75. The cast to float keeps the ratio from being integer division.
        float size = Mathf.Lerp(m_GusMinSize, m_GusMaxSize, (float)m_TouchCount / m_TapLimitCount);
        m_GusParticle.minSize = size;
        m_GusParticle.maxSize = size;

        // The first tap places the gus particle for the current facing and turns on the continuous
        // emitters.
        if (m_TouchCount == 1) {
            if (m_ObjectManager.HasTurned) {
                m_GusParticle.transform.localPosition = DEFAULT_GUS_PARTICLE_POS;
            }
            else {
                m_GusParticle.transform.localPosition = DEFAULT_GUS_PARTICLE_POS_R;
            }

            m_OuterParticle.emit = true;
            m_GusParticle.emit = true;
        }

        // With the default counts, taps 1 and 2 show white, 3 and 4 Rank1, 5 to 9 Rank2 and the
        // tenth Rank3. The label is larger from Rank2 on.
        if (m_Rank3Count <= m_TouchCount) {
            m_CounterMesh.characterSize = 0.375f;
            m_CounterHelper.Color = m_Rank3Color;
        } else if (m_Rank2Count <= m_TouchCount) {
            m_CounterMesh.characterSize = 0.375f;
            m_CounterHelper.Color = m_Rank2Color;
        } else if (m_Rank1Count <= m_TouchCount) {
            m_CounterMesh.characterSize = 0.2f;
            m_CounterHelper.Color = m_Rank1Color;
        } else {
            m_CounterMesh.characterSize = 0.2f;
            m_CounterHelper.Color = Color.white;
        }
        // The label shows taps remaining, so a limit of 10 minus 5 taps reads 5.
        m_CounterHelper.SetText((m_TapLimitCount - m_TouchCount).ToString());
        m_CounterHelper.GetComponent<Animation>().Play("Counter");
        m_CounterHelper.gameObject.SetActive(true);
        StartCoroutine(TapParticle());

        // Once the limit is hit the state changes and OnTap stops counting, so the count cannot
        // pass it.
        if (m_TouchCount == this.m_TapLimitCount) {
            this.m_State = State.START_GENERATE;
        }
    }

    private void CreateFieldCaution(Transform hitObj, string text, Color color, int iconCount, Vector3 textPos) {
        // Clears every existing text under the shared text box so only this caution is shown.
        foreach (Transform child in GameController.sInstance.m_GameTextBox.transform) {
            Destroy(child.gameObject);
        }

        GameObject cautionText = Instantiate(this.m_FieldCautionText);
        cautionText.transform.parent = GameController.sInstance.m_GameTextBox.transform;
        // Keeps the given x and y and places the text one unit behind the hit object in z.
        cautionText.transform.position = new Vector3(textPos.x, textPos.y, hitObj.position.z + 1f);
        cautionText.GetComponent<FieldText>().SetParam(text, color, iconCount, cautionText.transform.position);
    }

    private IEnumerator TapParticle() {
        m_TapParticle.emit = true;
        yield return new WaitForSeconds(0.3f);
        m_TapParticle.emit = false;
    }

    private IEnumerator SmokeParticle() {
        m_SmokeParticle.emit = true;
        yield return new WaitForSeconds(0.3f);
        m_SmokeParticle.emit = false;
    }

    /// <summary>
    /// ロックスターを設置する位置を取得
    /// </summary>
    private List<Vector2Int> ExtraEmptyCoord()
    {
        // Refreshes the puttable coordinate cache before reading it.
        MapController.sInstance.SetTransientPuttableCoords();
        List<Vector2Int> coords = MapController.sInstance.GetTransientPuttableCoords(true);

        List<Vector2Int> result = new List<Vector2Int>();

        // Random.Range with ints excludes the upper bound, so any index of the list can be picked.
        // The list must not be empty; GenerateRockStar checks this before the finale runs.
        result.Add(coords[Random.Range(0, coords.Count)]);

        return result;
    }

    /// <summary>
    /// 石像表示からロックスター設置までの一連の処理
    /// </summary>
    private IEnumerator GenerateRockStar() {
        // Touch stays off through the whole sequence and is restored on both the failure and
        // success paths.
        TouchController.m_TouchableFlag = false;

        RockstarMasterModel rockstarMasterModel = null;
        string failedMessage = string.Empty;

        bool isOpeningAnimating = true;
        bool isWebRequesting = true;

        // The opening animation and the web request run side by side, and the loop below waits for
        // whichever finishes last.
        StartCoroutine(StartOpeningAnime(() => {
            isOpeningAnimating = false;

            m_CounterHelper.gameObject.SetActive(false);
        }));

        // On success, the returned max count and respawn interval are written to GameController
        // before any checks run.
        WebRequest.sInstance.GetRockstarParam(result => {
            rockstarMasterModel = result;
            GameController.sInstance.ROCKSTAR_MAX_COUNT = result.maxStarNum;
            GameController.sInstance.ROCKSTAR_RESPAWN_TIME = result.interval;

            isWebRequesting = false;
        }, () => {
            // On network failure rockstarMasterModel stays null, so the sequence fails with this
            // message unless a later check replaces it.
            failedMessage = GameString.GetString("FAILED_NETWORK_ROCKSTAR", false, true);

            isWebRequesting = false;
        });

        while (isOpeningAnimating || isWebRequesting) {
            yield return null;
        }

        // Refreshed again after the wait so the free coordinate check uses the map as it is now.
        MapController.sInstance.SetTransientPuttableCoords();

        // The checks run in order, and the first that matches sets the message and clears the
        // model. A failed request with no matching check keeps the network message.
        if (!PlayerController.sInstance.IsFirstMap()) {
            /* 2代目島なら失敗させる */
            failedMessage = GameString.GetString("IGNORE_ISLAND_ROCKSTAR", false, true);
            rockstarMasterModel = null;

        } else if (GameController.IsStarRockMax()) {
            /* ロックスターが上限数リようされているなら失敗させる */
            failedMessage = GameString.GetString("FULL_ROCKSTAR", false, true);
            rockstarMasterModel = null;

        } else if (GameController.IsFirstStarRockExisting()) {
            /* チュートリアル後のロックスター設置チュートリアルを行っていない場合は失敗させる */
            failedMessage = GameString.GetString("BREAK_FIRST_ROCKSTAR", false, true);
            rockstarMasterModel = null;

        } else if (MapController.sInstance.GetTransientPuttableCoords(true).Count == 0) {
            /* ロックスターを設置できる空きマスがないなら失敗させる */
            failedMessage = GameString.GetString("FIELD_FULL_ROCKSTAR", false, true);
            rockstarMasterModel = null;
        }

        // A null model means failure: wait, give touch back, show the text, then stop the
        // continuous emitters.
        if (rockstarMasterModel == null) {
            yield return new WaitForSeconds(m_WaitFailedTime);

            TouchController.m_TouchableFlag = true;
            yield return StartCoroutine(ShowFailedDialog(failedMessage));
            m_OuterParticle.emit = false;
            m_GusParticle.emit = false;
        } else {
            bool isFinaleAnimating = true;

            StartCoroutine(StartFinaleAnime(rockstarMasterModel, () => {
                isFinaleAnimating = false;
            }));

            while (isFinaleAnimating) {
                yield return null;
            }

            TouchController.m_TouchableFlag = true;
        }

        // Runs on both paths, leaving the state at NONE so taps count again.
        ResetTapMode();
    }

    /// <summary>
    /// 石像の開幕演出
    /// </summary>
    private IEnumerator StartOpeningAnime(System.Action onFinish) {
        // The camera follows the m_Camera child, which the finale moves to steer the view.
        GameCamera.StartTrackingHighSpeed(m_Camera.transform, Vector2.zero);

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Goddess10Tap);

        m_AnimateTarget.GetComponent<Animation>().Play("GodDessStatues");
        yield return new WaitForSeconds(m_OpeningAnimeTime);
        // onFinish clears the flag GenerateRockStar waits on and hides the counter.
        onFinish();
    }

    /// <summary>
    /// 石像のフィナーレ演出
    /// </summary>
    private IEnumerator StartFinaleAnime(RockstarMasterModel rockstarMasterModel, System.Action onFinish) {

        // The target coordinate is picked first; every later step uses element 0.
        List<Vector2Int> rockStarCoords = ExtraEmptyCoord();

        /* 演出開始位置へ持っていく */
        {
            float limitTime = m_ToPeakTime;
            Vector3 fromGusPos = m_GusParticle.transform.localPosition;
            Vector3 fromCameraPos = m_Camera.transform.localPosition;
            // The gus rises by m_PeakPos and moves 10 back in z, while the camera rises by
            // m_PeakCameraPos from the gus start. Both ease in cubically over m_ToPeakTime.
            Vector3 toGusPos = m_GusParticle.transform.localPosition + Vector3.up * m_PeakPos + Vector3.back * 10;
            Vector3 toCameraPos = m_GusParticle.transform.localPosition + Vector3.up * m_PeakCameraPos;
            Tween.EasingFunctionVector3 lerpEaseInCubic = Tween.GetEasingFunctionVector3(iTween.EaseType.easeInCubic);

            for (float deltaTime = 0f; deltaTime < limitTime;) {

                deltaTime += Time.deltaTime;

                m_GusParticle.transform.localPosition = lerpEaseInCubic(fromGusPos, toGusPos, deltaTime / limitTime);
                m_Camera.transform.localPosition = lerpEaseInCubic(fromCameraPos, toCameraPos, deltaTime / limitTime);
                yield return null;
            }
        }
        m_GusParticle.emit = false;
        yield return new WaitForSeconds(m_WaitPeakTime);

        /* 演出の段階でカメラの位置を飛ばしておく */
        m_Camera.transform.localPosition = MapController.sInstance.GetPositionByCoord(rockStarCoords[0]) - this.transform.localPosition;
        yield return new WaitForSeconds(m_WaitMeteoriteTime);

        // The gus restarts from the world point of the viewport's top right corner, used as its
        // local position.
        m_GusParticle.transform.localPosition = GameCamera.Get().ViewportToWorldPoint(new Vector3(1f, 1f));
        m_GusParticle.emit = true;

        /* 設置点へと飛ばす */
        {
            float limitTime = m_ToStarTime;
            Vector3 fromGusPos = m_GusParticle.transform.localPosition;
            Vector3 starPos = MapController.sInstance.GetPositionByCoord(rockStarCoords[0]);
            Vector3 cachePos = this.transform.localPosition;
            // The z target is the star's y minus 1, offset by the generator's position like x and
            // y.
            Vector3 toGusPos = new Vector3(starPos.x - cachePos.x, starPos.y - cachePos.y, starPos.y - 1f - cachePos.z);

            for (float deltaTime = 0f; deltaTime < limitTime;) {
                deltaTime += Time.deltaTime;

                // Vector3.Lerp clamps t, so the last frame, where deltaTime may pass limitTime,
                // lands exactly on the target.
                m_GusParticle.transform.localPosition = Vector3.Lerp(fromGusPos, toGusPos, deltaTime / limitTime);
                yield return null;
            }
        }

        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.StarDrop);

        // Smoke is placed at the target coordinate before the rock star appears.
        m_SmokeParticle.transform.localPosition = MapController.sInstance.GetPositionByCoord(rockStarCoords[0]) - this.transform.localPosition;
        StartCoroutine(SmokeParticle());
        yield return new WaitForSeconds(m_WaitGenerateRockStar);

        // Only the single chosen coordinate is passed, together with the fetched parameters.
        GameController.sInstance.SetUpStarRock(rockStarCoords, 1, rockstarMasterModel);
        yield return new WaitForSeconds(m_ReverberationTime);

        // Called after the reverberation wait, which lets GenerateRockStar restore touch and
        // reset.
        onFinish();
    }
}
