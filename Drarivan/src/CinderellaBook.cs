/*
 * Runs a staged storybook piece. Characters that come near free entry points are claimed into
 * numbered slots, and the book then turns through its pages (cover, house, party, castle, shoes)
 * while sending commands to each claimed character's state. Update drives a state machine;
 * IsUsable admits characters only in WAIT1, records taken slots in a bitmask and tracks the
 * characters in a list. Most transitions wait for a lock counter that each admission and each
 * command raises and DecLockRefCount lowers. Clear resets everything and runs from Awake, on
 * position or turn changes, and on every frame the manager is not fixed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subclass of DecopartsManager that overrides Awake, Update, IsUsable, GetEntryPoints, TapAction
/// and the position and turn hooks, so the base class's own calls enter this sequence.
/// </summary>
public class CinderellaBook : DecopartsManager {
    /// <summary>
    /// Characters that have called AddWaitCharacter. WAIT1 only lets its switch timer run while
    /// this list is as long as m_CharaList. Finish and Clear remove entries.
    /// </summary>
    private List<Character> m_WaitCharacter = new List<Character>();

    //--------------------------------
    // コンストラクタ
    //--------------------------------
    public CinderellaBook() {
    }

    //--------------------------------
    // インスペクタから制御
    //--------------------------------
    public Vector3[] entryPoints;

    //--------------------------------
    // 出現用ルート情報
    //--------------------------------
    public RouteParam[] routeParam;

    //--------------------------------
    // 移動ルート情報クラス
    //--------------------------------
    public enum ActionType {
        /// <summary>
        /// Per-slot actions. GetSeasonAction maps a slot index and a season to one of these,
        /// GetRouteParam looks routes up by them, and ChangePrivateState forwards them to character
        /// states.
        /// </summary>
        WAIT,
        IN,
        OUT,
        COVER_WAIT_1,
        COVER_WAIT_2,
        COVER_WAIT_3,
        COVER_WAIT_4,
        COVER_WAIT_5,
        COVER_WAIT_6,
        COVER_WAIT_7,
        HOUSE_PRINCES,
        HOUSE_WITCH,
        HOUSE_WAIT,
        PARTY_PRINCES,
        PARTY_PRINCE,
        PARTY_GUEST_1,
        PARTY_GUEST_2,
        PARTY_GUEST_3,
        PARTY_GUEST_4,
        PARTY_WAIT,
        CASTLE_PRINCES,
        CASTLE_PRINCE,
        CASTLE_WAIT,
        SHOES_PRINCES,
        SHOES_PRINCE,
        SHOES_GUEST_1,
        SHOES_GUEST_2,
        SHOES_GUEST_3,
        SHOES_GUEST_4,
        SHOES_WAIT,
        EXIT,
        END,
        NUM
    }

    /// <summary>
    /// Inspector-editable route. The index is an entry-point slot number that GetRouteParam
    /// compares when asked for a specific slot.
    /// </summary>
    [Serializable]
    public class RouteParam {
        public ActionType type;
        public Vector3[] path;
        public int index;
    }

    /// <summary>
    /// Built by IsUsable for each admitted character and handed to CreateParam. useFlag is the
    /// single m_Used bit for index, and param is the WAIT route for that slot, or null if none is
    /// configured.
    /// </summary>
    public class RoutineParam {
        public SEASON season;		// シーズン
        public Vector3 entryPoint;	// エントリーポイント
        public Vector3 actionPoint; // 行動開始ポイント
        public ActionType actionType;	// 行動
        public int index;			// エントリーポイントのインデックス
        public int useFlag;			// 使用フラグ
        public RouteParam param;	// ルート情報
    }

    /// <summary>
    /// Pairs a claimed character with its slot index. AddChara keeps both the character and the
    /// index unique across m_CharaList.
    /// </summary>
    public class CharaParam {
        public Character chara;
        public int index;
    }

    /// <summary>
    /// The order of these values is the page order. They also index seasonObjs and
    /// m_SeasonSpriteList, so adding 1 moves to the next page. NUM serves as "none" for m_OldSeason
    /// and as the array size.
    /// </summary>
    public enum SEASON {
        COVER,
        HOUSE,
        PARTY,
        CASTLE,
        SHOES,
        NUM
    }

    //--------------------------------
    // ステート
    //--------------------------------
    public enum STATE {
        READY,  // 準備
        WAIT1,  // 待ち１(クリスタルと接触待ち) → WAIT3
        WAIT2,  // 待ち２(ちょっとの間)
        WAIT3,  // 待ち３(ロックがゼロになるのを待つ) → IN
        IN,     // 入舞待ち
        OUT,    // 退場待ち
        CHANGE0,// 表紙だけの特別処理
        CHANGE1,// 次のシーズンへ切り替わる直前
        CHANGE2,// すこししてから切り替わる
        END,    // 終了
        NUM
    }
    /// <summary>
    /// Changed only by the ExecState methods that Update calls, and reset to READY by Clear.
    /// </summary>
    private STATE m_State = STATE.READY;

    private SEASON m_Season = SEASON.COVER; // 現在シーズン
    /// <summary>
    /// Stays NUM until the first ChangePage records the page being left.
    /// </summary>
    private SEASON m_OldSeason = SEASON.NUM;

    //--------------------------------
    // メンバ変数
    //--------------------------------
    private List<CharaParam> m_CharaList = new List<CharaParam>();
    /// <summary>
    /// Bit i is set while entry point i is claimed. IsUsable sets the bit and Finish clears it. For
    /// example, slots 0 and 2 taken gives 5.
    /// </summary>
    private int m_Used;		// 使用済みバイナリフラグ
    /// <summary>
    /// WAIT1 only copies this value. IN compares it with m_Used to restart its timer whenever a
    /// slot is claimed or released.
    /// </summary>
    private int m_PrevUsed;	// １フレ前の使用済みバイナリフラグ
    private float m_WaitTime;	// 待ち時間
    /// <summary>
    /// Read only by CHANGE2; CHANGE1 sets it to 0.5 seconds.
    /// </summary>
    private float m_WaitTimeMax; // 最大待ち時間

    private List<exSprite> m_NowSeasonList;         // 現在の画像リスト
    private List<exSprite> m_OldSeasonList;         // ひとつ前の画像リスト
    /// <summary>
    /// For each season, every exSprite under that page, filled once in Awake. m_NowSeasonList and
    /// m_OldSeasonList point into these lists so their alpha can be set as a group.
    /// </summary>
    private List<exSprite>[] m_SeasonSpriteList = new List<exSprite>[(int)SEASON.NUM];
    private List<exSpriteAnimation> m_SmokeList = new List<exSpriteAnimation>();
    /// <summary>
    /// Outstanding locks. IsUsable and ChangePrivateState add one per character, and
    /// DecLockRefCount removes one without going below zero. WAIT1, WAIT3, IN and OUT wait for
    /// zero.
    /// </summary>
    private int m_LockRefCount; // ロックウトカウンタ
    /// <summary>
    /// One page per SEASON, indexed by the enum. Awake fills m_SeasonSpriteList, which has room for
    /// SEASON.NUM pages, from this array. Index 1 supplies the witch position and index 4 the shoes
    /// particles.
    /// </summary>
    public CinderellaBook_Page[] seasonObjs;

    public ParticleEmitter smokeParticle;
    private float m_SmokeTime;
    public float seasonAlphaTime;
    /// <summary>
    /// Raised by CHANGE1, and by IN on the shoes page, and cleared when CHANGE2 lands on a page.
    /// Exposed through IsEffectWaitFlag.
    /// </summary>
    private bool m_EffectWaitFlag;
    /// <summary>
    /// Set whenever the SHOES page is shown and reset by Clear. CheckSuccessFlag returns it.
    /// </summary>
    private bool m_SuccessFlag;
    /// <summary>
    /// Counter advanced through AddSubState and read through GetSubState. ChangePage and Clear
    /// reset it to zero.
    /// </summary>
    private int m_SubState;
    public GameObject carriageObj;
    public ParticleEmitter arrivalPartile1;
    public ParticleEmitter arrivalPartile2;
    public ParticleEmitter startParticle;
    public exSprite housePumpkinSprite;
    public exSprite carriageSprite;
    /// <summary>
    /// Captured in Awake so Clear can put the pumpkin back after _PlayPumpkinAnim has moved it.
    /// </summary>
    private Vector3 m_HousePumpkinPos = Vector3.zero;  

    /// <summary>
    /// Emitters for each season, which SeasonParticleActive and Clear switch. Null entries are
    /// skipped.
    /// </summary>
    private List<ParticleEmitter>[] m_SeasonParticleList = new List<ParticleEmitter>[(int)SEASON.NUM];    // シーズンの中のパーティクル
    private Coroutine m_PumpkinCoroutine;
    /// <summary>
    /// Becomes true only after the pumpkin coroutine has finished its last wait. Clear resets it.
    /// </summary>
    private bool m_PumpkinAnimFinish;

    public GameObject hourObj;
    public GameObject minuteObj;
    /// <summary>
    /// Clock minutes added per second of play while the party page is current.
    /// </summary>
    public float minuteSpeed;
    /// <summary>
    /// Minutes elapsed on the party clock, kept between 0 and 180.
    /// </summary>
    private float m_HourMinute;

    private Coroutine m_PrinceCoroutine;
    /// <summary>
    /// One coroutine handle per shoes particle index, 0 to 3. Clear stops all of them and replaces
    /// the array.
    /// </summary>
    private Coroutine[] m_ShoesParticleCoroutine;

    /// <summary>
    /// Base tilts for the clock hands. They start as identity and are composed in Clear.
    /// </summary>
    private Quaternion m_EyeRotateLeft = Quaternion.identity;
    private Quaternion m_EyeRotateRight = Quaternion.identity;

    /// <summary>
    /// Maps a slot index to a character hidden through SetCharaVisible, so that Clear can show the
    /// character again.
    /// </summary>
    private Dictionary<int, Character> m_VisibleDic = new Dictionary<int, Character>();

    public GameObject glassShoesObj;

    //--------------------------------
    // クリア
    //--------------------------------
    private void Clear() {
        // Returns the book to the cover page in READY. It stops the BGM and coroutines, shows
        // again every character hidden through SetCharaVisible, forgets all slots and characters,
        // hides every page except the cover, and restores the particles, the pumpkin and the glass
        // shoes.
        StopBGM();

        m_State = STATE.READY;
        m_Season = SEASON.COVER;
        m_OldSeason = SEASON.NUM;
        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0f;
        m_WaitTimeMax = 0f;
        m_NowSeasonList = null;
        m_OldSeasonList = null;
        m_LockRefCount = 0;
        m_EffectWaitFlag = false;
        m_SuccessFlag = false;
        m_SubState = 0;

        m_PumpkinAnimFinish = false;
        // Both tilts apply a 30° turn about X to a 45° turn about Y: -45 for the left base, +45
        // for the right. _CalculateHandRotate picks one of them depending on IsTurned.
        m_EyeRotateLeft = Quaternion.Euler(30f, 0f, 0f) * Quaternion.Euler(0f, -45f, 0f);
        m_EyeRotateRight = Quaternion.Euler(30f, 0f, 0f) * Quaternion.Euler(0f, 45f, 0f);

        m_HourMinute = 0f;

        if( m_PumpkinCoroutine != null ) {
            StopCoroutine(m_PumpkinCoroutine);
            m_PumpkinCoroutine = null;
        }

        if (m_PrinceCoroutine != null) {
            StopCoroutine(m_PrinceCoroutine);
            m_PrinceCoroutine = null;
        }

        if (m_ShoesParticleCoroutine != null) {
            for(int i=0; i<m_ShoesParticleCoroutine.Length; i++) {
                if(m_ShoesParticleCoroutine[i] != null) {
                    StopCoroutine(m_ShoesParticleCoroutine[i]);
                    m_ShoesParticleCoroutine[i] = null;
                }
            }
        }
        // Recreated with four slots on every reset, so EmitShoesParticle can use indices 0 to 3
        // after any Clear.
        m_ShoesParticleCoroutine = new Coroutine[4];


        // Passing addDic as false keeps SetCharaVisible from editing m_VisibleDic while it is
        // being enumerated, which would throw. The dictionary is emptied right after.
        foreach (KeyValuePair<int, Character> pair in m_VisibleDic) {
            SetCharaVisible(pair.Key, true, false);
        }

        m_VisibleDic.Clear();
        m_SmokeList.Clear();
        m_CharaList.Clear();
        m_WaitCharacter.Clear();

        // Every page is hidden first, and only the cover is shown again below, so a reset from any
        // season leaves exactly the cover visible.
        for( int i=0; i<(int)SEASON.NUM; i++ ) {
            SetPageActive(false, (SEASON)i);
        }

        // シーズンの中のパーティクル管理
        for( int i=0; i<m_SeasonParticleList.Length; i++ ) {
            if( m_SeasonParticleList[i] != null ) {
                foreach( ParticleEmitter emitter in m_SeasonParticleList[i] ) {
                    emitter.emit = false;
                }
            }
        }

        SetCarriageObj(false);

        SetPageActive(true, SEASON.COVER);
        // first=true makes SeasonInit call only SetPrincesAct on the cover and skip the slot
        // checks.
        SeasonInit(SEASON.COVER, true);

        // The cover's sprites become the current alpha list, so the next ChangePage resets them to
        // alpha 1 before switching.
        m_NowSeasonList = m_SeasonSpriteList[(int)m_Season];

        if( arrivalPartile1 != null ) {
            arrivalPartile1.emit = false;
            arrivalPartile1.ClearParticles();
        }

        if( arrivalPartile2 != null ) {
            arrivalPartile2.emit = false;
            arrivalPartile2.ClearParticles();
        }

        if(startParticle != null) {
            // With act false the emitter keeps its position; only emission on it and its children
            // is switched off.
            EmitStartParticle(Vector3.zero, false);
        }

        if( housePumpkinSprite != null ) {
            housePumpkinSprite.gameObject.SetActive(true);
            // Undoes the pumpkin flight: the pumpkin goes back to the position stored in Awake,
            // and its light returns to alpha 0 with the default animation.
            housePumpkinSprite.transform.localPosition = m_HousePumpkinPos;

            Transform pumpkinLight = housePumpkinSprite.transform.FindChild("Light");
            pumpkinLight.GetComponent<exSprite>().color = new Color(1f, 1f, 1f, 0f);
            pumpkinLight.GetComponent<Animation>().Stop("CINDERELLABOOK_PumpkinParticle");
            pumpkinLight.GetComponent<Animation>().Play("CINDERELLABOOK_PumpkinParticleDefault");
        }

        SetGlassShoesObj(false);
    }

    //-------------------------------
    // ガラスの靴ギミックのオンオフ
    //-------------------------------
    public void SetGlassShoesObj( bool act ) {
        if( glassShoesObj != null ) {
            glassShoesObj.SetActive(act);
        }
    }

    public void EmitStartParticle(Vector3 pos, bool act) {
        if(startParticle != null) {
            // GetComponentsInChildren also returns the root emitter, so the root and all child
            // emitters are switched together.
            ParticleEmitter[] emmiters = startParticle.GetComponentsInChildren<ParticleEmitter>();

            if(act == true) {
                // When enabling, only x and y come from pos; the emitter keeps its own z depth.
                pos.z = startParticle.transform.localPosition.z;
                startParticle.transform.localPosition = pos;
            }

            startParticle.emit = act;
            for (int i = 0; i < emmiters.Length; i++ ) {
                emmiters[i].emit = act;
            }
        }
    }

    public void EmitArrivalPartile1(Vector3 pos, bool act) {
        // Toggles continuous emission. When enabling, it moves to pos but keeps its own z, like
        // EmitStartParticle.
        if(arrivalPartile1 != null) {
            if(act == true) {
                pos.z = arrivalPartile1.transform.localPosition.z;
                arrivalPartile1.transform.localPosition = pos;
            }
            arrivalPartile1.emit = act;
        }
    }

    public void EmitArrivalPartile2(Vector3 pos) {
        // A single burst through Emit() at pos, keeping the emitter's z. _PlayPumpkinAnim fires it
        // one unit above the pumpkin.
        if(arrivalPartile2 != null) {
            pos.z = arrivalPartile2.transform.localPosition.z;
            arrivalPartile2.transform.localPosition = pos;
            arrivalPartile2.Emit();
        }
    }

    public void SetCarriageObj(bool act) {
        if(carriageObj != null) {
            carriageObj.SetActive(act);
        }
    }

    public Vector3 GetWitchPosition() {
        // While slot 1 is free, the house page's own figure gives the position. Otherwise it
        // returns the slot-1 character's position relative to this object. If no such character
        // exists, it falls back to this object's own localPosition.
        if (IsUsed(1) == false) return seasonObjs[1].GetWitchPosition();

        CharaParam param = GetChara(null, 1);
        if(param != null) {
            return (param.chara.transform.localPosition - transform.localPosition);
        }
        return transform.localPosition;
    }
    //--------------------------
    // シーズンが切り替わったときの指定シーズンの初期化
    //--------------------------
    public void SeasonInit(SEASON season, bool first = false) {
        // Resets the page through SetAct, then switches on its built-in figures only for slots no
        // character holds. Slot 0 drives SetPrincesAct, slot 1 SetPrinceAct, and slots 2 to 5
        // SetGuest1Act to SetGuest4Act. The house page gets only the reset.
        seasonObjs[(int)season].SetAct(this, false);

        if (season == SEASON.COVER) {
            if(first == true) {
                seasonObjs[(int)season].SetPrincesAct(true);
            }
            else {
                if (IsUsed(0) == false) {
                    seasonObjs[(int)season].SetPrincesAct(true);
                }

                if (IsUsed(1) == false) {
                    seasonObjs[(int)season].SetPrinceAct(true);
                }
            }
        }

        if (season == SEASON.PARTY) {
            if (IsUsed(1) == false) {
                seasonObjs[(int)season].SetPrinceAct(true);
            }

            if (IsUsed(2) == false) {
                seasonObjs[(int)season].SetGuest1Act(true);
            }

            if (IsUsed(3) == false) {
                seasonObjs[(int)season].SetGuest2Act(true);
            }

            if (IsUsed(4) == false) {
                seasonObjs[(int)season].SetGuest3Act(true);
            }

            if (IsUsed(5) == false) {
                seasonObjs[(int)season].SetGuest4Act(true);
            }
        }

        if (season == SEASON.CASTLE) {
            if (IsUsed(0) == false) {
                seasonObjs[(int)season].SetPrincesAct(true);
            }

            if (IsUsed(1) == false) {
                seasonObjs[(int)season].SetPrinceAct(true);
            }
        }

        if (season == SEASON.SHOES) {
            if (IsUsed(1) == false) {
                seasonObjs[(int)season].SetPrinceAct(true);
            }

            if (IsUsed(2) == false) {
                seasonObjs[(int)season].SetGuest1Act(true);
            }

            if (IsUsed(3) == false) {
                seasonObjs[(int)season].SetGuest2Act(true);
            }

            if (IsUsed(4) == false) {
                seasonObjs[(int)season].SetGuest3Act(true);
            }

            if (IsUsed(5) == false) {
                seasonObjs[(int)season].SetGuest4Act(true);
            }
        }
    }

    public int GetSubState() {
        return m_SubState;
    }

    public void AddSubState( int add = 1 ) {
        m_SubState += add;
    }

    public void ClearSubState() {
        m_SubState = 0;
    }

    public bool IsEffectWaitFlag() {
        return m_EffectWaitFlag;
    }

    //------------------------------
    // シーズンの中のパーティクルのオンオフ
    //------------------------------
    private void SeasonParticleActive(SEASON season, bool act)
    {
        if (m_SeasonParticleList[(int)season] != null)
        {
            foreach (ParticleEmitter emitter in m_SeasonParticleList[(int)season])
            {

                ParticleAnimator pa = emitter.GetComponent<ParticleAnimator>();
                if( pa != null ) {
                    Vector3 axis = pa.worldRotationAxis;
                    if( IsTurned() == true ) {
                        axis.z = -Mathf.Abs(axis.z);
                    }
                    else {
                        axis.z = Mathf.Abs(axis.z);
                    }
                    pa.worldRotationAxis = axis;

                    Vector3 force = pa.rndForce;
                    if( IsTurned() == true ) {
                        force.x = -Mathf.Abs(force.x);
                    }
                    else {
                        force.x = Mathf.Abs(force.x);
                    }
                    pa.rndForce = force;

                    force = pa.force;
                    if( IsTurned() == true ) {
                        force.x = Mathf.Abs(force.x);
                    }
                    else {
                        force.x = -Mathf.Abs(force.x);
                    }
                    pa.force = force;
                }
                emitter.emit = act;
            }
        }
    }

    //--------------------------------
    // 出入りの情報を取得
    //--------------------------------
    public RouteParam GetRouteParam(ActionType type, int index=-1) {
        // Returns the first route of the given type. An index of -1 accepts any route index;
        // otherwise the index must match. With routes {WAIT,0} and {WAIT,3}: index 3 returns the
        // second, -1 the first, and 5 returns null.
        for( int i=0; i<routeParam.Length; i++ ) {
            if( routeParam[i].type == type ) {
                if( routeParam[i].index == index && index != -1) {
                    return routeParam[i];
                }
                if( index == -1 ) {
                    return routeParam[i];
                }
            }
        }
        return null;
    }

    //--------------------------------
    // エントリーポイント取得
    //--------------------------------
    public override Vector3[] GetEntryPoints() {
        // The configured points pass through the base class's RevisionTurn, the same conversion
        // IsUsable applies before its distance test.
        return RevisionTurn(entryPoints);
    }

    protected override void Awake() {
        base.Awake();

        // For each page, every descendant exSprite is collected into that season's list. Only page
        // 0, the cover, stays active.
        for( int i=0; i<seasonObjs.Length; i++ ) {
            m_SeasonSpriteList[i] = new List<exSprite>();
            List<exSprite> sprites = new List<exSprite>();
            GetSprite(sprites, seasonObjs[i].transform);

            if( sprites != null ) {
                for( int j=0; j<sprites.Count; j++ ) {
                    m_SeasonSpriteList[i].Add(sprites[j]);
                }
            }

            if( i == 0 ) {
                seasonObjs[i].gameObject.SetActive(true);
            }
            else {
                seasonObjs[i].gameObject.SetActive(false);
            }
        }

        if( housePumpkinSprite != null ) {
            m_HousePumpkinPos = housePumpkinSprite.transform.localPosition;
        }

        // Preloads the sound effect that this piece's BGM and effects may need.
        SoundDelayLoad(SoundManager.SE.ClockTower);

        // Clear must run after the sprite lists and the pumpkin position are captured, because it
        // reads both.
        Clear();

        // アクセサリ予め読み込んでおく
        AccessoryResourceHolder.I.GetAccessoryResource("CLHEADCINDERELLAPRINCE");
        // Preloads the costume resources that SetSpecialAccessory and SetAccDefaultPart refer to.
        AccessoryResourceHolder.I.GetAccessoryResource("CLBODYCINDERELLAPRINCE");
        AccessoryResourceHolder.I.GetAccessoryResource("CLHEADCINDERELLACINDERELLA");
        AccessoryResourceHolder.I.GetAccessoryResource("CLBODYCINDERELLACINDERELLA");
        AccessoryResourceHolder.I.GetAccessoryResource("CLHEADCINDERELLAWITCH");
        AccessoryResourceHolder.I.GetAccessoryResource("CLBODYCINDERELLAWITCH");
    }

    private void GetSprite(List<exSprite> list, Transform trans) {
        Transform child = null;
        exSprite sprite = null;

        // Depth-first walk that adds the exSprite of every descendant, in child order, but not
        // trans's own sprite.
        for( int i=0; i<trans.childCount; i++ ) {
            child = trans.GetChild(i);

            if( child != null ) {
                sprite = child.GetComponent<exSprite>();
            }

            if( sprite != null ) {
                list.Add(sprite);
            }

            GetSprite(list, child);
        }
    }

    //------------------------------
    // 指定シーズンを表示/非表示
    //------------------------------
    public void SetPageActive(bool act, SEASON season) {
        // Seasons past the end of seasonObjs are ignored silently.
        if( seasonObjs.Length <= (int)season ) {
            return;
        }

        if(act == true && season == SEASON.SHOES) {
            // Showing the SHOES page is what raises the success flag for CheckSuccessFlag.
            m_SuccessFlag = true;
        }

        seasonObjs[(int)season].gameObject.SetActive(act);
        SeasonParticleActive(season, act);
    }

    //-------------------------------
    // シーズンの画像群のアルファ値を設定
    //-------------------------------
    private void SetSeasonAlpha(List<exSprite> list, float val) {
        // A null list does nothing. val is clamped to the range 0 to 1, and only the alpha of each
        // sprite's colour changes.
        if (list == null) return;

        Color color = Color.white;
        if (val > 1f) val = 1f;
        if (val < 0f) val = 0f;

        for (int i = 0; i < list.Count; i++) {
            color = list[i].color;
            color.a = val;
            list[i].color = color;
        }
    }

    //-----------------------------
    // ページを切り替え
    //-----------------------------
    public void ChangePage( SEASON season ) {
        SetSeasonAlpha(m_NowSeasonList, 1f); // 現在よりアルファを１にして、前よりもアルファ０

        // The page being left is recorded, so callers can hide it later through m_OldSeason and
        // clear its alpha through m_OldSeasonList.
        m_OldSeason = m_Season;
        m_OldSeasonList = m_SeasonSpriteList[(int)m_Season];
        m_NowSeasonList = m_SeasonSpriteList[(int)season];


        // The new page is activated at alpha 0. Both callers then set the old list to 0 and the
        // new list to 1 at once.
        SetPageActive(true, season);

        SetSeasonAlpha(m_NowSeasonList, 0f);

        m_Season = season;
        ClearSubState();

        CharacterState_Decoparts_CinderellaBook state = null;
        // Each character whose current state is the Cinderella state is re-dressed for its slot's
        // action in the new season.
        for(int i=0; i<m_CharaList.Count; i++ ) {
            state = m_CharaList[i].chara.CurrentState as CharacterState_Decoparts_CinderellaBook;
            if( state != null ) {
                SetSpecialAccessory(m_Season, m_CharaList[i].chara.m_AccessoryManager, m_CharaList[i].chara, m_CharaList[i].index, state.GetAccList());
            }
        }
    }

    //-----------------------------
    // 立ち位置が変わったとき
    //-----------------------------
    protected override void OnChangePosition() {
        // Entry points and mirroring depend on where the piece stands, so any claimed slots are
        // dropped by restarting.
        Clear();
    }

    //-----------------------------
    // 立ち位置が変わったとき
    //-----------------------------
    protected override void OnChangeTurn() {
        // A turn changes the mirroring of entry points, particles and clock hands, so the sequence
        // restarts from the cover.
        Clear();
    }

    //-----------------------------
    // 終了処理
    //-----------------------------
    public void Finish(int useFlag, Character chara, int index) {
        // Clears the character's slot bits and drops it from both character lists. Repeating the
        // call with the same flag changes nothing further.
        m_Used &= ~useFlag;
        RemoveChara(chara);
        m_WaitCharacter.Remove(chara);
    }


    //------------------------------
    // 特定のキャラクタを取得
    //------------------------------
    public CharaParam GetChara( Character chara, int index ) {
        // An entry matches by character when chara is non-null, or by slot when index is not -1.
        // The first entry matching either wins. GetChara(null, 1), for example, finds the slot-1
        // character.
        for(int i=0; i<m_CharaList.Count; i++ ) {
            if(chara != null && m_CharaList[i].chara.Equals(chara) ) {
                return m_CharaList[i];
            }
            if(index != -1 && m_CharaList[i].index == index ) {
                return m_CharaList[i];
            }
        }
        return null;
    }

    //----------------------
    // キャラクタを追加
    //----------------------
    public void AddChara(Character chara, int index) {
        // Ignored when the character or the slot is already listed, which keeps both unique.
        if (GetChara(chara, index) != null) return;

        CharaParam param = new CharaParam();

        param.chara = chara;
        param.index = index;

        m_CharaList.Add(param);
    }

    //--------------------
    // キャラクタを除外
    //--------------------
    public void RemoveChara(Character chara) {
        // Removes only the first entry holding the character; AddChara ensures there is at most
        // one.
        for (int i = 0; i < m_CharaList.Count; i++) {
            if (m_CharaList[i].chara.Equals(chara)) {
                m_CharaList.RemoveAt(i);
                break;
            }
        }
    }

    public void AddWaitCharacter(Character chara) {
        // Duplicates are ignored, so the list length equals the number of distinct waiting
        // characters.
        if (m_WaitCharacter.Contains(chara) == false) {
            m_WaitCharacter.Add(chara);
        }
    }

    //-----------------------
    // 使用済みかどうか
    //-----------------------
    public bool IsUsed(int index) {
        // Tests bit index of m_Used. With m_Used = 5, IsUsed(0) and IsUsed(2) are true and
        // IsUsed(1) is false.
        if ((m_Used & (1 << index)) != 0) return true;
        return false;
    }

    //------------------------------
    // ステート
    //------------------------------
    public bool IsState(STATE check) {
        if (m_State == check) return true;
        return false;
    }

    //-----------------------
    // 回数制限
    //-----------------------
    protected override Param IsUsable( Character chara ) {
        // Characters are admitted only in WAIT1, that is, while the book is still on its cover.
        if (IsState(STATE.WAIT1) == false) return null;

        // Builds a visiting order for the entry points. Points 0 and 1 always stay first, in that
        // order, and the rest are shuffled.
        int[] entryOrder = new int[entryPoints.Length];
        int slot;
        for (slot = 0; slot < entryOrder.Length; slot++) {
            entryOrder[slot] = slot;
        }

        int ran;
        int tmp;
        // Each position from 2 onward swaps with a random position from 2 to Length-1, because
        // Range(int, int) excludes its maximum. With five points the order could be 0,1,4,2,3.
        for (slot = 2; slot < entryOrder.Length; slot++) {
            ran = UnityEngine.Random.Range(2, entryOrder.Length);
            tmp = entryOrder[slot];
            entryOrder[slot] = entryOrder[ran];
            entryOrder[ran] = tmp;
        }

        // The character's offset from the book. It is compared with the entry points in x and y
        // only.
        Vector3 pos = chara.transform.localPosition - transform.localPosition;
        Vector2 pos2;
        for (int i = 0; i < entryPoints.Length; i++) {
            int index = entryOrder[i];
            Vector3 entryPoint = RevisionTurn(entryPoints[index]);

            int useFlag = 1 << (index);
            if ((useFlag & m_Used) != 0) continue;

            float dist;
            pos2 = new Vector2(entryPoint.x - pos.x, (entryPoint - pos).y);
            dist = pos2.sqrMagnitude;
            // The squared distance limit of 11 is about 3.3 units. The first free point farther
            // away ends the whole search, so points later in the order are not tried.
            if (dist > 11f) break;

            // The slot is claimed before the parameters are built, so a second character on the
            // same frame skips it.
            m_Used |= useFlag;

            RoutineParam param = new RoutineParam();

            param.season = SEASON.COVER;
            param.index = index;
            param.useFlag = useFlag;
            // The state receives the raw point through TransformPoint, while the distance test
            // above used the RevisionTurn offset.
            param.entryPoint = TransformPoint(entryPoints[index]);
            param.actionType = ActionType.WAIT;
            param.param = GetRouteParam(param.actionType, index);

            AddChara(chara, index);
            // Each admitted character holds one lock, so WAIT1 cannot turn the page until those
            // locks are released.
            AddLockRefCount();

            return CreateParam(CharacterState.Decoparts_CinderellaBook, param);
        }
        return null;
    }

    //---------------------------------
    // ロックの追加/除外
    //---------------------------------
    public void AddLockRefCount() {
        m_LockRefCount++;
    }

    public void DecLockRefCount() {
        // Extra releases are absorbed, so the count never goes below zero.
        if (m_LockRefCount > 0) {
            m_LockRefCount--;
        }
    }

    //------------------------------
    // タップ処理
    //------------------------------
    public override void TapAction() {
        base.TapAction();
    }

    //------------------------------------
    // 更新
    //------------------------------------
    protected override void Update() {
        base.Update();

        // While the manager is not fixed, the book resets on every frame and no state runs.
        if (objManager.IsFixed() == false) {
            Clear();
            return;
        }

        switch (m_State) {
            case STATE.READY:
                ExecStateReady();
                break;
            case STATE.WAIT1:
                ExecStateWait1();
                break;
            case STATE.WAIT2:
                ExecStateWait2();
                break;
            case STATE.WAIT3:
                ExecStateWait3();
                break;
            case STATE.IN:
                ExecStateIn();
                break;
            case STATE.OUT:
                ExecStateOut();
                break;
            case STATE.CHANGE0:
                ExecStateChange0();
                break;
            case STATE.CHANGE1:
                ExecStateChange1();
                break;
            case STATE.CHANGE2:
                ExecStateChange2();
                break;
            case STATE.END:
                ExecStateEnd();
                break;
        }

        // 時計コントロール
        if (m_Season == SEASON.PARTY) {
            _UpdateClock();
        }
    }

    private void ExecStateReady() {
        // READY lasts a single frame before the book starts accepting characters.
        m_State = STATE.WAIT1;
    }

    private void ExecStateWait1() {
        // Nothing happens until at least one slot is claimed.
        if (m_Used != 0) {
            // The timer only accumulates once every claimed character has reported waiting; until
            // then it restarts on each frame.
            if( m_WaitCharacter.Count != m_CharaList.Count ) {
                m_WaitTime = 0f; // タイマー０クリア
            }
            m_PrevUsed = m_Used;

            m_WaitTime += Time.deltaTime;


            // 全エントリーポイント使用時のフラグ
            int full = 0;
            // Mask of every entry point; seven points give 127. The & 31 keeps the shift count
            // inside an int.
            for (int i = 0; i < entryPoints.Length; i++) {
                full |= (1 << (i & 31));
            }

            // 最大待ち時間経過で強制終了
            if (m_WaitTime >= 4f || m_Used == full ) {
                // シーズン切り替え開始
                if (m_LockRefCount <= 0) {
                    // Reached after 4 seconds with every character waiting, or once every slot is
                    // taken. The page turns only when no locks remain; otherwise the check repeats
                    // next frame.
                    if (smokeParticle != null) {
                        smokeParticle.Emit();
                    }

                    // シーズン切り替え
                    SEASON season = (SEASON)((int)m_Season + 1);
                    // The first turn always goes from the cover to the house. Alpha switches at
                    // once, and WAIT2 hides the cover a second later.
                    ChangePage(season);
                    SeasonInit(season);
                    SetSeasonAlpha(m_OldSeasonList, 0f);
                    SetSeasonAlpha(m_NowSeasonList, 1f);
                    PlayBGM(true);

                    m_WaitTime = 0f;

                    m_State = STATE.WAIT2;
                }
            }
        }
    }

    private void ExecStateWait2() {
        // After one second the previous page is hidden. Each character then gets the new season
        // together with ActionType.NUM, and each send adds a lock.
        m_WaitTime += Time.deltaTime;
        if (m_WaitTime >= 1f) {



            SetPageActive(false, m_OldSeason);



            ChangePrivateState(ActionType.NUM, m_Season);
            m_WaitTime = 0f;

            m_State = STATE.WAIT3;
        }
    }

    private void ExecStateWait3() {
        // The timer is preset to 4, so IN can advance on its first frame with no locks unless
        // m_Used changes.
        if (m_LockRefCount <= 0) {
            m_WaitTime = 4f;
            m_State = STATE.IN;
        }
    }

    private void ExecStateIn() {
        // While no slot is held, IN waits indefinitely.
        if (m_Used != 0) {
            // Any claim or release restarts the 4-second wait.
            if (m_PrevUsed != m_Used) {
                m_WaitTime = 0f; // タイマー０クリア
            }
            m_PrevUsed = m_Used;

            m_WaitTime += Time.deltaTime;
            // On the shoes page, characters are sent EXIT and the effect flag is raised. Other
            // seasons go straight to OUT.
            if (m_WaitTime >= 4f && m_LockRefCount <= 0) {
                // ガラスの靴終了時のみ退場させる
                if( m_Season == SEASON.SHOES ) {
                    m_EffectWaitFlag = true;
                    ChangePrivateState(ActionType.EXIT);
                }

                m_WaitTime = 0f;

                m_State = STATE.OUT;
            }
        }
    }

    private void ExecStateOut() {
        // Waits for the characters to release the locks from any EXIT commands.
        if (m_LockRefCount <= 0) {
            m_State = STATE.CHANGE1;
        }
    }

    private void ExecStateChange0() {
        m_State = STATE.CHANGE1;
    }

    private void ExecStateChange1() {
        // Emits smoke, raises the effect flag and gives CHANGE2 a 0.5-second wait.
        if (smokeParticle != null) {
            smokeParticle.Emit();
        }

        m_EffectWaitFlag = true;
        m_WaitTimeMax = 0.5f;

        m_State = STATE.CHANGE2;
    }

    private void ExecStateChange2() {

        // The timer is clamped to the maximum before being tested, so the test below fires exactly
        // once it is reached.
        m_WaitTime += Time.deltaTime;
        if (m_WaitTime >= m_WaitTimeMax) {
            m_WaitTime = m_WaitTimeMax;
        }

        if (m_WaitTime >= m_WaitTimeMax) {
            m_WaitTime = 0f;

            // シーズンを切り替える
            bool findFlag = true;
            // Going past SHOES wraps to COVER with findFlag false. In that case characters are not
            // sent the season; they receive END below.
            SEASON season = (SEASON)((int)m_Season + 1);
            if( season >= SEASON.NUM) {
                findFlag = false;
                season = SEASON.COVER;
            }

            ChangePage(season);
            SeasonInit(season);
            if (findFlag && (int)season != (int)SEASON.COVER) {
                ChangePrivateState(ActionType.NUM, season);
            }

            SetSeasonAlpha(m_OldSeasonList, 0f);
            SetSeasonAlpha(m_NowSeasonList, 1f);



            // Unlike the first turn in WAIT2, the old page is hidden in the same frame.
            SetPageActive(false, m_OldSeason);



            // Landing on a real page restarts IN. Landing on the cover means the story is over, so
            // END is sent and the book waits in END.
            if ((int)m_Season != (int)SEASON.COVER) {
                m_EffectWaitFlag = false;
                m_State = STATE.IN;
            } else {
                // 終了
                m_EffectWaitFlag = false;
                ChangePrivateState(ActionType.END);
                m_State = STATE.END;
            }
        }
    }

    private void ExecStateEnd() {
        // END lasts until every slot has been freed through Finish; Clear then restarts the book.
        if (m_Used == 0) {
            Clear();
        }
    }

    private void ChangePrivateState( ActionType type, SEASON season = SEASON.NUM ) {
        // Each character in the Cinderella state gets one lock and then the command. Characters in
        // other states are skipped and add no lock.
        CharacterState_Decoparts_CinderellaBook state = null;
        for (int i = 0; i < m_CharaList.Count; i++) {
            state = m_CharaList[i].chara.CurrentState as CharacterState_Decoparts_CinderellaBook;

            if (state != null) {
                AddLockRefCount();
                state.ChangePrivateState(type, season);
            }
        }
    }

    // ガラスの靴で成功して終わったか
    public bool CheckSuccessFlag() {
        return m_SuccessFlag;
    }


    //---------------------------
    // キャラクタ表示のオンオフ
    //---------------------------
    public void SetCharaVisible(int index, bool visible, bool addDic = true) {
        // Does nothing if no character holds that slot.
        CharaParam param = GetChara(null, index);
        if( param == null ) return;

        SetCharaVisible(param.chara, param.index, visible, addDic);
    }

    /// <summary>
    /// With addDic, hiding records index to character once, and showing removes that index. Clear
    /// passes false so it can iterate the dictionary safely.
    /// </summary>
    public void SetCharaVisible(Character chara, int index, bool visible, bool addDic = true) {
        if(addDic == true) {
            if(visible == false) {
                if( m_VisibleDic.ContainsValue(chara) == false ) {
                    m_VisibleDic.Add(index, chara);
                }
            }
            else {
                if( m_VisibleDic.ContainsValue(chara) == true ) {
                    m_VisibleDic.Remove(index);
                }
            }
        }

        // Accessories, visibility, animation children and the animation manager are switched
        // together.
        chara.m_AccessoryManager.SetActiveParts(visible);
        chara.CurrentVisible(visible, false);
        chara.animeManager.ActiveChildObject(visible);
        chara.animeManager.enabled = visible;
    }

    public void ReleaseSpecialAccessory(Character chara) {
        // The names are built from this object's name, matching the names SetSpecialAccessory
        // gives the objects it creates.
        string head = gameObject.name + "_HEAD";
        string body = gameObject.name + "_BODY";
        string left = gameObject.name + "_LEFT";
        string right = gameObject.name + "_RIGHT";

        chara.m_AccessoryManager.UnsetAccessory(head);
        chara.m_AccessoryManager.UnsetAccessory(body);
        chara.m_AccessoryManager.UnsetAccessory(left);
        chara.m_AccessoryManager.UnsetAccessory(right);
    }

    public void SetAccDefaultPart(CharacterAccessoryManager accessory, List<Accessory> accList, bool act, ItemList head = ItemList.NONE, ItemList body = ItemList.NONE) {
        // With act false, every worn accessory is hidden except those whose item equals head or
        // body, which are forced visible. With act true, all are shown. Null entries are skipped.
        for (int i = 0; i < accList.Count; i++) {
            if (accList[i] == null) continue;

            if( act == false ) {
                if (accList[i].wearAccessoryInfo.ToItemList() == head || accList[i].wearAccessoryInfo.ToItemList() == body) {
                    accessory.SetActiveParts(true, accList[i]);
                    continue;
                }
            }
            accessory.SetActiveParts(act, accList[i]);
        }
    }

    // Character経由
    public void SetSpecialAccessory(SEASON season, CharacterAccessoryManager accessory, Character chara, int index, List<Accessory> accList) {
        // The slot's action for the season chooses the costume. Prince actions get the prince set,
        // and the PRINCES actions of party, castle and shoes get the other set. Any other action
        // only strips the previous costume.
        ActionType action = GetSeasonAction(index, season);

        GameObject head = null;
        GameObject body = null;
        GameObject right = null;
        GameObject left = null;

        string strHead = gameObject.name + "_HEAD";
        string strBody = gameObject.name + "_BODY";
        string strRight = gameObject.name + "_RIGHT";
        string strLeft = gameObject.name + "_LEFT";

        // The old costume is released first, so changing season does not stack costume parts.
        ReleaseSpecialAccessory(chara);

        switch (action) {
            case ActionType.PARTY_PRINCE:
            case ActionType.CASTLE_PRINCE:
            case ActionType.SHOES_PRINCE:
                SetAccDefaultPart(accessory, accList, false, ItemList.CLHEADCINDERELLAPRINCE, ItemList.CLBODYCINDERELLAPRINCE);

                head = accessory.SetAccessory2("HEADCINDERELLAPRINCE", strHead, true);
                body = accessory.SetAccessory2("BODYCINDERELLAPRINCE", strBody, true);
                right = accessory.SetAccessory2("BODYCINDERELLAPRINCE_LEFT", strRight, true);
                left = accessory.SetAccessory2("BODYCINDERELLAPRINCE_RIGHT", strLeft, true);
                break;
        }

        if (action == ActionType.SHOES_PRINCES || action == ActionType.PARTY_PRINCES || action == ActionType.CASTLE_PRINCES)
        {
            SetAccDefaultPart(accessory, accList, false, ItemList.CLHEADCINDERELLACINDERELLA, ItemList.CLBODYCINDERELLACINDERELLA);

            head = accessory.SetAccessory2("HEADCINDERELLACINDERELLA", strHead, true);
            body = accessory.SetAccessory2("BODYCINDERELLACINDERELLA", strBody, true);
            right = accessory.SetAccessory2("BODYCINDERELLACINDERELLA_LEFT", strRight, true);
            left = accessory.SetAccessory2("BODYCINDERELLACINDERELLA_RIGHT", strLeft, true);
        }


        // Created objects are renamed to the per-object names, so ReleaseSpecialAccessory can
        // remove them later.
        if (head != null) head.name = strHead;
        if (body != null) body.name = strBody;
        if (right != null) right.name = strRight;
        if (left != null) left.name = strLeft;
    }

    public void SetSpecialAccessory(ActionType action, Character chara, List<Accessory> accList) {
        // Same as the season overload but takes the action directly. It also dresses HOUSE_PRINCES
        // and HOUSE_WITCH (head and body only), and finally calls ReqVisibleOnLoadComplete.
        GameObject head = null;
        GameObject body = null;
        GameObject right = null;
        GameObject left = null;

        string strHead = gameObject.name + "_HEAD";
        string strBody = gameObject.name + "_BODY";
        string strLeft = gameObject.name + "_LEFT";
        string strRight = gameObject.name + "_RIGHT";

        ReleaseSpecialAccessory(chara);

        switch (action) {
            case ActionType.PARTY_PRINCE:
            case ActionType.CASTLE_PRINCE:
            case ActionType.SHOES_PRINCE:
                SetAccDefaultPart(chara.m_AccessoryManager, accList, false, ItemList.CLHEADCINDERELLAPRINCE, ItemList.CLBODYCINDERELLAPRINCE);

                head = chara.m_AccessoryManager.SetAccessory2("HEADCINDERELLAPRINCE", strHead, true);
                body = chara.m_AccessoryManager.SetAccessory2("BODYCINDERELLAPRINCE", strBody, true);
                left = chara.m_AccessoryManager.SetAccessory2("BODYCINDERELLAPRINCE_LEFT", strLeft, true);
                right = chara.m_AccessoryManager.SetAccessory2("BODYCINDERELLAPRINCE_RIGHT", strRight, true);
                break;
        }

        if (action== ActionType.SHOES_PRINCES || action == ActionType.PARTY_PRINCES || action == ActionType.CASTLE_PRINCES || 
            action == ActionType.HOUSE_PRINCES ) {
            SetAccDefaultPart(chara.m_AccessoryManager, accList, false, ItemList.CLHEADCINDERELLACINDERELLA, ItemList.CLBODYCINDERELLACINDERELLA);

            head = chara.m_AccessoryManager.SetAccessory2("HEADCINDERELLACINDERELLA", strHead, true);
            body = chara.m_AccessoryManager.SetAccessory2("BODYCINDERELLACINDERELLA", strBody, true);
            left = chara.m_AccessoryManager.SetAccessory2("BODYCINDERELLACINDERELLA_LEFT", strLeft, true);
            right = chara.m_AccessoryManager.SetAccessory2("BODYCINDERELLACINDERELLA_RIGHT", strRight, true);
        }

        if (action == ActionType.HOUSE_WITCH) {
            SetAccDefaultPart(chara.m_AccessoryManager, accList, false, ItemList.CLHEADCINDERELLAWITCH, ItemList.CLBODYCINDERELLAWITCH);

            head = chara.m_AccessoryManager.SetAccessory2("HEADCINDERELLAWITCH", strHead, true);
            body = chara.m_AccessoryManager.SetAccessory2("BODYCINDERELLAWITCH", strBody, true);
        }


        if (head != null) head.name = strHead;
        if (body != null) body.name = strBody;
        if (left != null) left.name = strLeft;
        if (right != null) right.name = strRight;

        chara.m_AccessoryManager.ReqVisibleOnLoadComplete();
    }

    public ActionType GetSeasonAction( int index, SEASON season ) {
        // Slots 0 to 6 map to an action for each season, and later checks override earlier ones.
        // Other indices, or season NUM, give NUM. Examples: (1, HOUSE) gives HOUSE_WITCH, (6,
        // PARTY) gives PARTY_WAIT, (2, CASTLE) gives CASTLE_WAIT, and any slot on COVER gives
        // WAIT.
        ActionType result = ActionType.NUM;

        if (season != SEASON.NUM) {
            if (index == 0) {
                result = ActionType.WAIT;
            }

            if(index==1) {
                result = ActionType.WAIT;
            }
            if(index==2) {
                result = ActionType.WAIT;
            }
            if(index==3) {
                result = ActionType.WAIT;
            }
            if(index==4) {
                result = ActionType.WAIT;
            }
            if(index==5) {
                result = ActionType.WAIT;
            }
            if(index==6) {
                result = ActionType.WAIT;
            }


            if (season == SEASON.COVER) {
                if( index == 0 ) {
                    result = ActionType.WAIT;
                }

                if (index == 1) {
                    result = ActionType.WAIT;
                }
                if (index == 2) {
                    result = ActionType.WAIT;
                }
                if (index == 3) {
                    result = ActionType.WAIT;
                }
                if (index == 4) {
                    result = ActionType.WAIT;
                }
                if (index == 5) {
                    result = ActionType.WAIT;
                }
                if (index == 6) {
                    result = ActionType.WAIT;
                }
            }


            if( season == SEASON.HOUSE ) {
                if (index == 0) {
                    result = ActionType.HOUSE_PRINCES;
                }

                if(index==1) {
                    result = ActionType.HOUSE_WITCH;
                }
                if(index==2) {
                    result = ActionType.HOUSE_WAIT;
                }
                if(index==3) {
                    result = ActionType.HOUSE_WAIT;
                }
                if(index==4) {
                    result = ActionType.HOUSE_WAIT;
                }
                if(index==5) {
                    result = ActionType.HOUSE_WAIT;
                }
                if(index==6) {
                    result = ActionType.HOUSE_WAIT;
                }
            }

            if( season == SEASON.PARTY ) {
                if (index == 0) {
                    result = ActionType.PARTY_PRINCES;
                }

                if(index==1) {
                    result = ActionType.PARTY_PRINCE;
                }
                if(index==2) {
                    result = ActionType.PARTY_GUEST_1;
                }
                if(index==3) {
                    result = ActionType.PARTY_GUEST_2;
                }
                if(index==4) {
                    result = ActionType.PARTY_GUEST_3;
                }
                if(index==5) {
                    result = ActionType.PARTY_GUEST_4;
                }
                if(index==6) {
                    result = ActionType.PARTY_WAIT;
                }
            }

            if( season == SEASON.CASTLE ) {
                if (index == 0) {
                    result = ActionType.CASTLE_PRINCES;
                }

                if(index==1) {
                    result = ActionType.CASTLE_PRINCE;
                }
                if (index == 2) {
                    result = ActionType.CASTLE_WAIT;
                }
                if (index == 3) {
                    result = ActionType.CASTLE_WAIT;
                }
                if (index == 4) {
                    result = ActionType.CASTLE_WAIT;
                }
                if (index == 5) {
                    result = ActionType.CASTLE_WAIT;
                }
                if (index == 6) {
                    result = ActionType.CASTLE_WAIT;
                }

            }

            if( season == SEASON.SHOES ) {
                if (index == 0) {
                    result = ActionType.SHOES_PRINCES;
                }

                if(index==1) {
                    result = ActionType.SHOES_PRINCE;
                }
                if(index==2) {
                    result = ActionType.SHOES_GUEST_1;
                }
                if(index==3) {
                    result = ActionType.SHOES_GUEST_2;
                }
                if(index==4) {
                    result = ActionType.SHOES_GUEST_3;
                }
                if(index==5) {
                    result = ActionType.SHOES_GUEST_4;
                }
                if(index==6) {
                    result = ActionType.SHOES_WAIT;
                }
            }
        }
        return result;
    }

    public void PlayPumpkinAnim() {
        // Resets the light, switches its animation, then starts the flight. The handle is kept so
        // Clear can stop it.
        if( housePumpkinSprite != null ) {
            Transform pumpkinLight = housePumpkinSprite.transform.FindChild("Light");
            pumpkinLight.GetComponent<exSprite>().color = new Color(1f, 1f, 1f, 0f);
            pumpkinLight.GetComponent<Animation>().Stop("CINDERELLABOOK_PumpkinParticleDefault");
            pumpkinLight.GetComponent<Animation>().Play("CINDERELLABOOK_PumpkinParticle");

            m_PumpkinCoroutine = StartCoroutine(_PlayPumpkinAnim());
        }
    }

    private IEnumerator _PlayPumpkinAnim() {
        // The flight takes max seconds; afterwards come the fixed waits below.
        float time = 0f;
        float max = 3f;

        float depth = housePumpkinSprite.transform.localPosition.z;

        Bezier2 bezier = null;
        // A three-point curve from the pumpkin to one unit above the carriage sprite. Its middle
        // point is the midpoint plus (2,7,0), which bends the arc up and to the side.
        bezier = new Bezier2(housePumpkinSprite.transform.localPosition,
            Vector3.Lerp(carriageSprite.transform.localPosition,housePumpkinSprite.transform.localPosition,0.5f) + new Vector3(1f,1f,0f) * 2f + Vector3.up * 5f,
            carriageSprite.transform.localPosition + Vector3.up * 1f);

            

        while(time < max ) {
            time += Time.deltaTime;
            // Time is clamped so the last frame lands exactly at t = 1.
            if(time >= max) { time = max; }

            Vector3 pos = bezier.GetPointAtTime(time / max);

            // For the first second the pumpkin keeps its depth; after that its z is 0.04 lower.
            if(time <= 1f) {
                pos.z = depth;
            }
            else {
                pos.z = depth - 0.04f;
            }

            housePumpkinSprite.transform.localPosition = pos;

            yield return null;
        }

        // After the flight: 0.5 s, a burst, one frame, 0.4 s, the pumpkin is swapped for the
        // carriage, then 1 s before the finish flag. That is about 4.9 s in all, plus frames.
        yield return new WaitForSeconds(0.5f); // 待ち

        EmitArrivalPartile2(housePumpkinSprite.transform.localPosition + Vector3.up * 1f);

        yield return null; // パーティクル反映

        yield return new WaitForSeconds(0.4f); // 待ち

        housePumpkinSprite.gameObject.SetActive(false);

        carriageSprite.gameObject.SetActive(true);

        yield return new WaitForSeconds(1f);

        m_PumpkinAnimFinish = true;
        yield return null;
    }

    public bool CheckPumpkinAnimFinish() {
        return m_PumpkinAnimFinish;
    }

    public void PrinceSpriteAnim(GameObject obj, Vector3[] path) {
        // Only the latest handle is kept; Clear stops it.
        m_PrinceCoroutine = StartCoroutine(_PrinceSpriteAnim(obj, path));
    }

    private IEnumerator _PrinceSpriteAnim(GameObject obj,  Vector3[] path) {
        // Snaps to path[0], then walks at most two segments, to path[1] and path[2]. Time grows by
        // 3 per second and max is the segment length, so a 6-unit segment takes 2 s.
        Vector3 pos = path[0];
        obj.transform.localPosition = pos;

        for (int i=1; i<path.Length && i < 3; i++) {
            float time = 0f;
            float max = Vector3.Distance(pos, path[i]);

            while(true) {
                bool end = false;

                time += Time.deltaTime * 3f;
                if(time > max) { 
                    end = true;
                    time = max;
                }

                obj.transform.localPosition = Vector3.Lerp(pos, path[i], time / max);

                yield return null;
                // The end position is shown for one frame before the next segment starts.
                if( end == true ) {
                    pos = path[i];
                    break;
                }
            }
        }

        yield return null;
    }

    public void EmitShoesParticle( int index, Vector3 pos ) {
        // index must be 0 to 3, matching the array that Clear creates.
        m_ShoesParticleCoroutine[index] = StartCoroutine(_ShoesParticle(index, pos));
    }

    private IEnumerator _ShoesParticle(int index, Vector3 pos) {
        // Loops until stopped. Every random 2 to 3 seconds it emits the matching shoes particle on
        // page 4, 2 units lower in z. Only StopCoroutine in Clear ends it.
        float time = UnityEngine.Random.Range(2f, 3f);

        pos.z = pos.z - 2f;

        while(true) {
            time -= Time.deltaTime;

            if(time <= 0f) {
                time = UnityEngine.Random.Range(2f, 3f);

                if(index == 0) seasonObjs[4].EmitShoesParticle1(pos );
                if(index == 1) seasonObjs[4].EmitShoesParticle2(pos );
                if(index == 2) seasonObjs[4].EmitShoesParticle3(pos );
                if(index == 3) seasonObjs[4].EmitShoesParticle4(pos );
            }

            yield return null;
        }
    }

    private void _UpdateClock () {
        // Grows by minuteSpeed per second and is capped at 180, so the clock runs from 21:00 to
        // 24:00.
        m_HourMinute += Time.deltaTime * minuteSpeed;
        if(m_HourMinute >= 180f) {
            m_HourMinute = 180f;
        }

        int hour = (int)m_HourMinute / 60 + 21;
        int minute = (int)m_HourMinute % 60;
        int second = 0;

        // The integer sum is halved before becoming a float, giving 0.5° per minute on a 12-hour
        // dial. At 90 minutes: 22:30, and 1350 / 2 = 675°, which is 315°. At 0 minutes: 630°.
        float hAngle = (hour * 60 + minute) / 2; // 12時間日針の角度
        // 6° per minute; second is always 0 here.
        float mAngle = (minute * 6 + (float)second / 10.0f);         // 60分針の角度

        _UpdateClock(hAngle, mAngle);
    }

    private Quaternion _CalculateHandRotate(float angle, bool left) {
        // The tilt base is applied after a turn of angle about the hand's local Z axis.
        return (left == false ? m_EyeRotateRight : m_EyeRotateLeft) * Quaternion.AngleAxis(angle, new Vector3(0f, 0f, 1f));
    }

    private void _UpdateClock( float hAngle, float mAngle ) {
        // The left base is used unless the book is turned. Callers negate the angles, and each
        // hand is first moved back to its pivot.
        bool left = true;
        if( IsTurned() == true ) {
            left = false;
        }

        if(hourObj != null) {
            hourObj.transform.localPosition = Vector3.zero;
            hourObj.transform.localRotation = _CalculateHandRotate(-hAngle, left);
        }

        if(minuteObj != null) {
            minuteObj.transform.localPosition = Vector3.zero;
            minuteObj.transform.localRotation = _CalculateHandRotate(-mAngle, left);
        }
    }
}
