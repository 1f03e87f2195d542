/*
 * Runs a pavilion-style decoration part that characters walk into through one of several entry
 * points and then follow a per-entry route. IsUsable finds the first free entry near the
 * character, marks it in the `used` bit mask and hands out a cloned RoutineParam whose points have
 * been converted for this part's placement. Finish clears those bits, and once nobody is left it
 * fades the lights and shadow out and stops the tap particles. OpenDoor, CloseDoor and the
 * sub-door methods keep request counts, so a door closes again only when every open call has been
 * matched. The lights, the shadow sprite and the particles are driven by coroutines started from
 * these calls and from taps.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DecopartsUtil;

/// <summary>
/// 东屋休息处
/// </summary>
public class Pavilion : DecopartsManager
{
    /// <summary>
    /// エントリーポイント（出入口）
    /// </summary>
    public Vector3[] EntryPoint;

    /// <summary>
    /// しきい値ポイント
    /// </summary>
    public Vector3[] ThresholdPoint;

    /// <summary>
    /// 中継ポイント（通过点）
    /// </summary>
    public Vector3[] MiddlePoint;

    /// <summary>
    /// 滞在ポイント
    /// </summary>
    public Vector3[] StayPoint;

    /// <summary>
    /// 二階へ向かうポイント
    /// </summary>
    public Vector3 ToUpperFloorPoint;

    /// <summary>
    /// 二階で向かうポイント
    /// </summary>
    public Vector3 ToUpperFloorEndPoint;

    /// <summary>
    /// 各エントリーポイントからしきい値ポイントへの到達時間
    /// </summary>
    public float[] ThresholdPointReachTime;

    /// <summary>
    /// 各エントリーポイントから滞在ポインへの到達時間
    /// </summary>
    public float[] StayPointReachTime;

    /// <summary>
    /// 溜まり時間
    /// </summary>
    public float WaitTimeOnTop = 0.5f;

    /// <summary>
    /// 各エントリーポイントのアクション種別
    /// </summary>
    public ActionType[] A_Type;

    /// <summary>
    /// 施設の種類
    /// </summary>
    public DecoType D_Type;

    public float ReverseOffset;

    #region 施設要素
    /// <summary>
    /// キャラクタがDecopartsManagerの周りを回るルーチンを保存した構造体
    /// </summary>
    [SerializeField]
    Pavilion.RoutineParam[] m_DecoRoute;

    /// <summary>
    /// One waypoint on a route. Every field is a value type, so the MemberwiseClone in Clone gives
    /// a fully independent copy.
    /// </summary>
    [Serializable]
    public class Route : ICloneable
    {
        public Vector3 Point;

        public bool LateAction;

        public bool End;

        public bool SetWalk;

        public SpriteActionType type;

        public bool SpriteAction;

        public LongActionType actionType;

        public bool LongAction;

        public bool routeJump;

        public bool openSubDoor;

        public bool setCrawlFront;

        public bool setCrawlBack;

        public bool avoidObstacle;

        public bool warp;

        public enum SpriteActionType
        {
            None,
            Shadow,
            Smoke
        }

        public enum LongActionType
        {
            None,
            Sleep,
            Rundom,
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// The serialized route template for one entry point, indexed the same way as EntryPoint.
    /// IsUsable fills in the point fields of a clone of it for each character that enters.
    /// </summary>
    [Serializable]
    public class RoutineParam : ICloneable
    {
        public Route[] aroundRoute;

        public Vector3 entryPoint;

        public Vector3 thresholdPoint;

        public Vector3 stayPoint;

        public Vector3 middlePoint;

        public Vector3 roofOffset;

        public Vector3 upperPoint;

        public Vector3 upperEndPoint;

        public Pavilion.ActionType actionType;

        public float thresholdPointReachTime;

        public float stayPointReachTime;

        public float stayAnimTime;

        public int index;

        /// <summary>
        /// Holds the bit 1 &lt;&lt; index that this entry owns in `used`. Finish clears exactly the
        /// bits it is given, so this is the value that releases the entry again.
        /// </summary>
        public int useFlag;

        public bool stayCallback;

        /// <summary>
        /// Reads routes.Length directly, so aroundRoute must not be null when RoutineParam.Clone is
        /// called.
        /// </summary>
        static Route[] RoutesClone(Route[] routes)
        {
            Route[] clones = new Route[routes.Length];

            for (int i = 0; i < clones.Length; i++)
            {
                clones[i] = (Route)routes[i].Clone();
            }

            return clones;
        }

        /// <summary>
        /// Clones each Route as well as the array. _NormalizePoint rewrites Route.Point in place,
        /// and without this deep copy it would change the serialized template in m_DecoRoute and
        /// convert the points again on every use.
        /// </summary>
        public object Clone()
        {
            RoutineParam clone = (RoutineParam)MemberwiseClone();

            clone.aroundRoute = RoutesClone(aroundRoute);

            return clone;
        }
    }

    public enum ActionType
    {
        HOUSE_IN_SIT,                   // 建物の中で座る

        HOUSE_BACKWARDS,                // 土台で後ろを向く

        JUMP_PROOF_SLEEP,               // 建物の中で三階の床で寝ている

        WALK_UP_FLOOR,                  // 土台牆壁沿いに歩き階段で上にのぼる

        WALK_UP_THIRD_FLOOR_TO_ACTION,  // 土台牆壁沿いに歩き階段で上にのぼりその後特定モーションをする(三階・みさき)

        HOUSE_IN_STAND,                 // 建物の中で立たまま花を見る

        WALK_AROUND_STAY_ACTION,        // 土台の外周をキャラが外周をまわり滞在判定でアクションする

        WALK_AROUND_WATER_PLAY,         // 土台の外周をキャラが外周をまわり水で遊ぶ

        WALK_AROUND_RIPPLE_PLAY,        // 土台の外周をキャラが外周をまわりアクションしたあと、波紋を作る
    }

    public enum DecoType
    {
        GOLD_PAVILION,                  //东屋

        WATER_SIDE_TOWER,               //三门高台

        HOT_SPRINGS_INN,                //温泉旅店(东屋)

        HOT_SPRINGS_YUYA,               //温泉房子(天守阁)

        WATER_SIDE_MASK_SHOP,           //水边东百角屋

        WATER_SIDE_HIGH_TOWER,          //水边高楼
    }
    #endregion

    #region 設定値

    /// <summary>
    /// 最低待機時間
    /// </summary>
    public float MinPlayTime = 10.0f;

    /// <summary>
    /// 最大待機時間
    /// </summary>
    public float MaxPlayTime = 24.0f;

    /// <summary>
    /// 退出の最低間隔
    /// </summary>
    public float ExitRoomInterval = 1.0f;

    /// <summary>
    /// ステート
    /// </summary>
    public CharacterState changeState = CharacterState.Decoparts_Pavilion;

    /// <summary>
    /// 後着ポイントまで集まるのかを判定するパーセンテージ
    /// </summary>
    [SerializeField]
    float m_LateActionPercent = 25;

    /// <summary>
    /// 滞在アニメーション時間
    /// </summary>
    public float StayAnimTime = 0.8f;

    /// <summary>
    /// スプライトを照明するフェードタイム
    /// </summary>
    [SerializeField]
    float illuminateFadeTime = 2.0f;

    /// <summary>
    /// タッチエフェクト
    /// </summary>
    [SerializeField]
    ParticleEmitter[] m_TapEffect;

    /// <summary>
    /// 波紋 プレハブ
    /// </summary>
    [SerializeField]
    GameObject m_RipplePrefab;

    /// <summary>
    /// 波紋 のオフセット
    /// </summary>
    [SerializeField]
    Vector3 m_RippleOffset;

    /// <summary>
    /// 3階移動床の高さ参照ポイント
    /// </summary>
    [SerializeField]
    Vector3 m_ThirdProofOffset;

    /// <summary>
    /// Exposes the serialized third-floor offset read-only.
    /// </summary>
    public Vector3 ThirdProofOffset
    {
        get
        {
            return this.m_ThirdProofOffset;
        }
    }

    /// <summary>
    /// 影スプライト
    /// </summary>
    [SerializeField]
    exSprite m_ShadowSprite;

    [SerializeField]
    bool m_EnableBaseRoute;

    [SerializeField]
    bool m_EnableBackWardsRoute;
    #endregion

    #region 扉アニメーション

    /// <summary>
    /// 閉じたドアのオブジェクト
    /// </summary>
    [SerializeField]
    GameObject m_CloseDoorObject;

    /// <summary>
    /// 開いたドアのオブジェクト
    /// </summary>
    [SerializeField]
    GameObject m_OpenDoorObject;

    /// <summary>
    /// 閉じたサブドアのオブジェクト
    /// </summary>
    [SerializeField]
    GameObject m_CloseSubDoorObject;

    /// <summary>
    /// 開いたサブドアのオブジェクト
    /// </summary>
    [SerializeField]
    GameObject m_OpenSubDoorObject;

    /// <summary>
    /// 複数のエントリーポイントを同時に利用できるか
    /// </summary>
    [SerializeField]
    bool simultaneousUse;

    /// <summary>
    /// 最後の終了時間
    /// </summary>
    [SerializeField]
    float m_LastExitTime = 0;

    /// <summary>
    /// アニメーションのロック要求数
    /// </summary>
    [SerializeField]
    int m_LockRequestCount = 0;

    /// <summary>
    /// ドアを開く要求数
    /// </summary>
    [SerializeField]
    int m_OpenDoorRequestCount = 0;

    /// <summary>
    /// サブドアを開く要求数
    /// </summary>
    [SerializeField]
    int m_OpenSubDoorRequestCount = 0;
    #endregion

    #region 利用状況
    /// <summary>
    /// 使用中のエントリーポイントのフラグ
    /// </summary>
    int used = 0;
    #endregion

    /// <summary>
    /// 照明スプライト
    /// </summary>
    [SerializeField]
    exSprite[] m_IlluminateLightLists;

    /// <summary>
    /// 照明をオンにしたかどうかを判定するフラグ
    /// </summary>
    bool illuminateLightFirst = false;

    /// <summary>
    /// Starts with no entry point marked as in use.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        used = 0;
    }

    /// <summary>
    /// 滞在時に影スプライトをフェードさせる
    /// </summary>
    public void OnStayCallback(RoutineParam pParam, bool visible = true)
    {
        if (m_ShadowSprite != null)
        {
            StartCoroutine(_OnStayCallback(illuminateFadeTime, visible));
        }
    }

    /// <summary>
    /// When lightUp is true, fades the shadow sprite's alpha from 0 toward 1 over `time` seconds
    /// and enables it each frame. Otherwise it keeps the sprite transparent and disabled for the
    /// same period. If time is zero or less the loop never runs, so the sprite is left as it was.
    /// </summary>
    IEnumerator _OnStayCallback(float time, bool lightUp)
    {
        float t = time;
        float _t = 0.0f;

        while (_t < t)
        {
            if (lightUp)
            {
               m_ShadowSprite.color =
                    Color.Lerp(new Color(1, 1, 1, 0.0f), Color.white, _t / t);
            }
            else
            {
                m_ShadowSprite.color =
                   new Color(1, 1, 1, 0.0f);
            }
            m_ShadowSprite.enabled = lightUp;
            yield return null;
            _t += Time.deltaTime;
        }

        yield return null;
    }

    /// <summary>
    /// 影が有効かどうか
    /// </summary>
    public bool HasShadowEnabled()
    {
        // A shadow counts as enabled only for HOT_SPRINGS_INN parts, whatever the sprite's own
        // state is.
        return m_ShadowSprite != null && m_ShadowSprite.enabled && D_Type == DecoType.HOT_SPRINGS_INN;
    }

    /// <summary>
    /// プレイ時間を取得
    /// </summary>
    public float GetPlayTime()
    {
        // The float overload of Random.Range includes both ends, so the defaults give a value from
        // 10 to 24 inclusive.
        return UnityEngine.Random.Range(MinPlayTime, MaxPlayTime);
    }
    /// <summary>
    /// 後アクションするかどうか
    /// </summary>
    public bool CanLateAction()
    {
        // The int overload of Random.Range returns 1 to 99. With the default of 25, draws of 1 to
        // 24 pass, which is 24 out of 99, or about 24%.
        return UnityEngine.Random.Range(1, 100) < m_LateActionPercent;
    }


    /// <summary>
    /// エントリー ポイントを計算
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        // Uses the same RevisionTurn conversion that IsUsable applies before its distance check,
        // so callers get the points that are actually compared.
        return RevisionTurn(EntryPoint);
    }

    /// <summary>
    /// 使用中かどうか
    /// </summary>
    public override bool IsBusy()
    {
        return used != 0;
    }

    /// <summary>
    /// 全てのエントリーポイントが利用中の場合trueを返す
    /// </summary>
    public override bool IsAllBusy()
    {
        // Without simultaneous use, a single user makes the part fully busy. With it, every entry
        // bit must be set. For example, with 3 entry points the part is fully busy only when used
        // == (1 << 3) - 1 == 7 (binary 111).
        return !simultaneousUse && used != 0 || simultaneousUse && used == (1 << EntryPoint.Length) - 1;
    }

    /// <summary>
    /// 動画再生中かどうか
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        return simultaneousUse ? IsAllBusy() : IsBusy();
    }

    /// <summary>
    /// エントリーポイントが使用中かどうか
    /// </summary>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // With simultaneous use, only this entry's bit is tested: index 2 tests mask 4. Otherwise
        // any user blocks every entry.
        if (simultaneousUse)
        {
            return ((1 << entryPointIndex) & used) != 0;
        }

        return used != 0;
    }

    /// <summary>
    /// 利用者がいなくなってことを通知
    /// </summary>
    public void Finish(int pIndex)
    {
        // pIndex is applied as a bit mask, so it must be the entry's useFlag (1 << index), not the
        // raw index.
        used &= ~pIndex;

        // When the last user leaves, the lights fade out (IsBusy() is false here).
        // illuminateLightFirst is also cleared so that ShowLight will fade them in again for the
        // next user.
        if (IsBusy() == false && m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
        {
            StartCoroutine(_IlluminateLightsUp(IsBusy(), illuminateFadeTime));
            if (illuminateLightFirst)
            {
                illuminateLightFirst = false;
            }
        }

        if (IsBusy() == false && m_ShadowSprite != null)
        {
            StartCoroutine(_OnStayCallback(illuminateFadeTime, IsBusy()));
        }

        // Particles are stopped only once the part is completely empty.
        if (IsBusy()== false)
        {
            ParticleReset();
        }
    }

    /// <summary>
    /// 波紋を生成
    /// </summary>
    public void RippeCreate(Vector3 pPoint , ActionType pType)
    {
        // Spawns a ripple only for the ripple-play action. pPoint is taken in the same space as
        // this transform's localPosition, so subtracting that position places the child relative
        // to the part, and an identity rotation keeps the ripple unrotated in world space.
        if ((m_RipplePrefab != null) && (pType == ActionType.WALK_AROUND_RIPPLE_PLAY))
        {
            GameObject ripple = DecopartsUtil.PrefabController.CloneAsChildren(m_RipplePrefab, transform, CloneMode.FollowParent);
            ripple.transform.localPosition = pPoint - transform.localPosition;
            ripple.transform.rotation = Quaternion.identity;
            ripple.SetActive(true);
        }
    }

    /// <summary>
    /// 利用者の条件を判断
    /// </summary>
    protected override Param IsUsable(Character chara)
    {
        // Without simultaneous use, this returns as soon as any entry is taken, so the loop below
        // runs only when used is zero or entries can be shared.
        if (IsAllBusy())
        {
            return null;
        }

        // The character's offset from the part, in the same local space as the turned entry points
        // it is compared with.
        var ms = chara.transform.localPosition - transform.localPosition;

        // The first free entry within range wins, so lower indices are preferred. ThresholdPoint,
        // StayPoint, MiddlePoint, A_Type, both reach-time arrays and m_DecoRoute must all be at
        // least as long as EntryPoint.
        for (int i = 0; i < EntryPoint.Length; ++i)
        {
            Vector3 entryPoint = RevisionTurn(EntryPoint[i]);
            // The bit for entry i: for example, entry 3 uses 8.
            int usephase = 1 << i;

            if ((usephase & used) != 0)
            {
                continue;
            }

            // Squared distances are compared to avoid a square root. ENTRY_DISTANCE_LIMIT_SQR is
            // already squared.
            if ((entryPoint - ms).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            // The entry is reserved before its route is built, and it stays reserved until Finish
            // is called with this bit.
            used |= usephase;

            // The template is cloned because _NormalizePoint below converts route points in place.
            RoutineParam routeParam = (RoutineParam)m_DecoRoute[i].Clone();
            routeParam.entryPoint = RevisionTurn(EntryPoint[i]);
            routeParam.thresholdPoint = RevisionTurn(ThresholdPoint[i]);
            routeParam.stayPoint = RevisionTurn(StayPoint[i]);
            routeParam.middlePoint = RevisionTurn(MiddlePoint[i]);
            routeParam.actionType = A_Type[i];
            routeParam.stayAnimTime = StayAnimTime;
            routeParam.index = i;
            routeParam.useFlag = usephase;
            routeParam.thresholdPointReachTime = ThresholdPointReachTime[i];
            routeParam.stayPointReachTime = StayPointReachTime[i];

            // ルートを使うアクションではルートと上階のポイントを正規化する
            if (
                    routeParam.actionType == ActionType.HOUSE_BACKWARDS 
                || routeParam.actionType == ActionType.WALK_UP_FLOOR 
                || routeParam.actionType == ActionType.WALK_UP_THIRD_FLOOR_TO_ACTION 
                || routeParam.actionType == ActionType.WALK_AROUND_RIPPLE_PLAY)
            {
                // Only these four action types convert their route and upper-floor points. For the
                // other types, aroundRoute, upperPoint and upperEndPoint keep the values from the
                // serialized template.
                _NormalizePoint(routeParam.aroundRoute);

                routeParam.upperPoint = RevisionTurn(ToUpperFloorPoint);

                routeParam.upperEndPoint = RevisionTurn(ToUpperFloorEndPoint);
            }

            return CreateParam(changeState, routeParam);
        }

        // Returned when no free entry lies within range.
        return null;
    }

    /// <summary>
    /// 地点を引数で正規化
    /// </summary>
    /// <param name="pRoute"></param>
    void _NormalizePoint(Route[] pRoute)
    {
        // Overwrites each Point in the given array, so it must only be given cloned routes.
        for (int i = 0; i < pRoute.Length; i++)
        {
            pRoute[i].Point = TransformPoint(pRoute[i].Point);
        }
    }

    /// <summary>
    /// タップ時の処理
    /// </summary>
    public override void TapAction()
    {
        base.TapAction();
        // The base tap handling runs first, then one random particle burst.
        _TapEffect();
    }

    /// <summary>
    /// タップエフェクト
    /// </summary>
    void _TapEffect()
    {
        if (m_TapEffect != null && m_TapEffect.Length > 0)
        {
            // The int Random.Range excludes its upper bound, so every index in m_TapEffect can be
            // chosen.
            int seed = UnityEngine.Random.Range(0, m_TapEffect.Length);
            ParticleEmitter particle = m_TapEffect[seed];

            // An emitter that is already running is left alone, so repeated taps do not extend its
            // timer.
            if(particle.emit == false)
            {
                particle.emit = true;
                // The int Random.Range(1, 4) gives 1, 2 or 3, so each burst lasts that many whole
                // seconds.
                StartCoroutine(ParticleWait(particle, UnityEngine.Random.Range(1, 4)));
            }
        }
    }

    /// <summary>
    /// 一定時間後にパーティクルを止める
    /// </summary>
    IEnumerator ParticleWait(ParticleEmitter particle, float time)
    {
        yield return new WaitForSeconds(time);
        particle.emit = false;
    }

    /// <summary>
    /// パーティクル動画のすべてのオフ
    /// </summary>
    public void ParticleReset()
    {
        // Stops every emitter at once. Any ParticleWait still pending will later set emit to false
        // again, which has no further effect.
        if (m_TapEffect != null && m_TapEffect.Length > 0)
        {
            foreach (ParticleEmitter p in m_TapEffect)
            {
                p.emit = false;
            }
        }
    }

    /// <summary>
    /// アニメーションのロックを要求・解除する
    /// </summary>
    /// <param name="isLock">It is true when doing the lock.</param>
    public void RequestLockAnimation(bool isLock)
    {
        // A counter, so nested lock requests need an equal number of unlocks. It is not clamped,
        // and IsLockingAnimation treats zero or below as unlocked.
        if (isLock)
        {
            ++m_LockRequestCount;
        }
        else
        {
            --m_LockRequestCount;
        }
    }

    /// <summary>
    /// ドアを開く
    /// </summary>
    public void OpenDoor()
    {
        // The open count rises only when a closed-door object exists. HideRight fades the lights
        // out only if nobody is using the part.
        if (m_CloseDoorObject != null)
        {
            m_CloseDoorObject.SetActive(false);
            _TentDoorEvent(true);
            ++m_OpenDoorRequestCount;
        }
        HideRight();
    }

    /// <summary>
    ///ドアを閉じる
    /// </summary>
    public void CloseDoor()
    {
        // The closed door reappears only when the count comes back to exactly zero, so every
        // OpenDoor needs a matching CloseDoor. ShowLight then fades the lights in once if the part
        // is still occupied.
        --m_OpenDoorRequestCount;
        if (m_OpenDoorRequestCount == 0 && m_CloseDoorObject != null)
        {
            m_CloseDoorObject.SetActive(true);
            _TentDoorEvent(false);
        }
        ShowLight();
    }

    /// <summary>
    /// ドアと照明を初期状態に戻す
    /// </summary>
    public void ResetDoor()
    {
        // Forces doors, sub-doors, lights and shadow back to their idle state and zeroes both door
        // counters, whatever requests are still outstanding.
        if (m_CloseDoorObject != null)
        {
            m_CloseDoorObject.SetActive(true);
            m_OpenDoorRequestCount = 0;
            _TentDoorEvent(false);
        }

        illuminateLightFirst = false;

        if (m_CloseSubDoorObject != null && m_OpenSubDoorObject != null)
        {
            m_OpenSubDoorRequestCount = 0;
            m_CloseSubDoorObject.SetActive(true);
            m_OpenSubDoorObject.SetActive(false);
        }

        if (m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
        {
            StartCoroutine(_IlluminateLightsUp(false, illuminateFadeTime));
        }

        if (m_ShadowSprite != null)
        {
            StartCoroutine(_OnStayCallback(illuminateFadeTime, false));
        }
    }

    /// <summary>
    /// サブドアを開く
    /// </summary>
    public void OpenSubDoor()
    {
        // Counted like the main door, so overlapping users keep the sub-door open until all of
        // them have closed it.
        if (m_CloseSubDoorObject != null && m_OpenSubDoorObject != null)
        {
            ++m_OpenSubDoorRequestCount;
            m_CloseSubDoorObject.SetActive(false);
            m_OpenSubDoorObject.SetActive(true);
        }
    }

    /// <summary>
    /// サブドアを閉じる
    /// </summary>
    public void CloseSubDoor()
    {
        if (m_CloseSubDoorObject != null && m_OpenSubDoorObject != null)
        {
            --m_OpenSubDoorRequestCount;
            // Unlike the main door, the sub-door count is clamped at zero, so an extra close
            // cannot push it negative.
            if (m_OpenSubDoorRequestCount <= 0)
            {
                m_OpenSubDoorRequestCount = 0;
                m_CloseSubDoorObject.SetActive(true);
                m_OpenSubDoorObject.SetActive(false);
            }
        }
    }

    public bool IsOpenSubDoor()
    {
        return m_OpenSubDoorRequestCount > 0;
    }

    /// <summary>
    /// illuminateLightFirst makes the fade-in run only once per occupied period. Finish clears it
    /// when the part empties, and ResetDoor clears it too.
    /// </summary>
    public void ShowLight()
    {
        if (IsBusy() && !illuminateLightFirst)
        {
            illuminateLightFirst = true;
            if (m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
            {
                StartCoroutine(_IlluminateLightsUp(IsBusy(), illuminateFadeTime));
            }
        }
    }

    /// <summary>
    /// Fades the lights out, but only while no entry is in use.
    /// </summary>
    public void HideRight()
    {   
        if (IsBusy() == false  && m_IlluminateLightLists != null && m_IlluminateLightLists.Length > 0)
        {
            StartCoroutine(_IlluminateLightsUp(false, illuminateFadeTime));
        }
    }

    /// <summary>
    /// Same fade as _OnStayCallback, applied to every illumination sprite. Running coroutines are
    /// never stopped before a new one starts, so an unfinished fade and a newer one both write
    /// colors each frame until each ends.
    /// </summary>
    IEnumerator _IlluminateLightsUp(bool lightUp, float time)
    {
        float t = time;
        float _t = 0.0f;

        while (_t < t)
        {
            for (int i = 0; i < m_IlluminateLightLists.Length; i++)
            {
                if (lightUp)
                {
                    m_IlluminateLightLists[i].color =
                        Color.Lerp(new Color(1, 1, 1, 0.0f), Color.white, _t / t);
                    m_IlluminateLightLists[i].enabled = lightUp;
                }
                else
                {
                    m_IlluminateLightLists[i].color = new Color(1, 1, 1, 0.0f);
                    m_IlluminateLightLists[i].enabled = lightUp;
                }
            }
            // 1 フレーム待つ
            yield return null;
            _t += Time.deltaTime;
        }

        yield return null;
    }

    /// <summary>
    /// 開いたドアの表示を切り替える
    /// </summary>
    /// <param name="visible"></param>
    void _TentDoorEvent(bool visible)
    {
        // m_OpenDoorObject must be assigned whenever m_CloseDoorObject is, because callers check
        // only the closed-door object before calling this.
        m_OpenDoorObject.SetActive(visible);
    }

    /// <summary>
    /// Lets exits through at most once per ExitRoomInterval, and only a successful call moves the
    /// timestamp. With an interval of 1.0 and a last exit at 5.0, a call at 5.6 returns false and a
    /// call at 6.2 returns true and records 6.2.
    /// </summary>
    public bool CanExitRoom()
    {
        if (Time.time - m_LastExitTime > ExitRoomInterval)
        {
            m_LastExitTime = Time.time;

            return true;
        }

        return false;
    }
    /// <summary>
    /// タッチアニメーション
    /// </summary>
    public void PlayTapAnimation()
    {
        // アニメーション中やロック中は再生しない
        if (!IsAnimating() && !IsLockingAnimation())
        {
            // Starts whichever tap clips exist. With Play's default mode, which stops other clips
            // on the same layer, DecopartsTap2 replaces DecopartsTap when both exist on the same
            // layer.
            if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
            {
                GetComponent<Animation>().Play("DecopartsTap");
            }

            if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
            {
                GetComponent<Animation>().Play("DecopartsTap2");
            }

        }
    }

    /// <summary>
    /// ランダムなアニメーションを再生
    /// </summary>
    public virtual void PlayAnimation()
    {
        if (!IsAnimating() && !IsLockingAnimation())
        {
            // The int Random.Range excludes its upper bound, so with 4 clips Seed is 0, 1 or 2,
            // and clips named DecoHouse0 up to that number must exist.
            int Seed = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
            GetComponent<Animation>().Play("DecoHouse" + Seed);
        }
    }

    /// <summary>
    /// Does nothing here; subclasses can override it.
    /// </summary>
    public virtual void ToggleLightUp()
    {
    }


    /// <summary>
    /// アニメーションするかどうかを返す
    /// </summary>
    public bool IsAnimating()
    {
        //まだ準備ができていない
        if (this == null)
        {
            // Unity's overloaded equality reports a destroyed component as null. Returning true
            // makes callers treat it as busy and skip playing anything.
            return true;
        }

        Animation anim = this.GetComponent<Animation>();

        if (anim == null)
        {
            // A missing Animation component also counts as animating, so no Play call is attempted
            // on it.
            return true;
        }
        return anim.isPlaying;
    }

    /// <summary>
    /// アニメーションがロックされているかを返す
    /// </summary>
    /// <returns></returns>
    bool IsLockingAnimation()
    {
        // Any positive balance of lock requests blocks tap and random animations.
        return m_LockRequestCount > 0;
    }
}
