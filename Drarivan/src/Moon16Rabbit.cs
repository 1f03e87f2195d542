/*
 * Controls a single-user rabbit decoration whose availability follows the reward state from
 * Moon16RabbitEventUtil. Only at LEVEL5 does it offer its entry point and accept a nearby
 * character; m_IsUsing then blocks further use until Finish. Update watches for the state entering
 * LEVEL5 or LEVEL4 and resets the two sprite animations, hiding them on LEVEL4. The character's
 * event state draws actions from GetNextAction, which weights action types by their configured
 * percentages and never returns the previous one. It gets per-type settings as copies through
 * GetActionParam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Moon16Rabbit : DecopartsManager
{
    //============================================================
    // 定義.
    //============================================================
    public enum ACTION_TYPE
    {
        NONE = -2, // 誰でもない
        WAIT = -1,
        KINE = 0,  // 餅つき
        MAX
    }

    [Serializable]
    public class RoutineParam
    {
        /// <summary>
        /// Number of slots this action takes in GetNextAction's weighted table; each slot is one
        /// equal chance.
        /// </summary>
        public int actionPercent;
        public ACTION_TYPE actionType;
    }

    [Serializable]
    // 出現パターン
    public class ActionParam : ICloneable
    {
        public ACTION_TYPE actionType;
        public List<Vector3> actionPointList;
        public float minActionTime;
        public float maxActionTime;

        private static Vector3 PosClone(Vector3 pos)
        {
            return new Vector3(pos.x, pos.y, pos.z);
        }

        public object Clone()
        {
            // MemberwiseClone copies the enum and the two floats. A new list replaces the shared
            // one, so editing the copy's points leaves the inspector list untouched.
            ActionParam retval = (ActionParam)this.MemberwiseClone();

            retval.actionPointList = new List<Vector3>();
            foreach (var pos in actionPointList)
            {
                retval.actionPointList.Add(PosClone(pos));
            }

            return retval;
        }
    }

    //============================================================
    // インスペクタ.
    //============================================================
    [SerializeField]
    public Vector3 m_EntryPoint; // うさぎさんに話しかける座標

    // 参加していいかどうか
    private bool m_IsUsing = false;
    /// <summary>
    /// Reward state seen on the previous Update, used to detect the frame on which the state
    /// changes.
    /// </summary>
    private Moon16RabbitEventUtil.STATE m_PrevState;

    [SerializeField] // あんこ演出
    private exSpriteAnimation m_RabbitUsuAnime;
    [SerializeField] // うさぎ演出
    private exSpriteAnimation m_RabbitDangoAnime;

    //!< うさぎアクション設定
    [SerializeField]
    private List<RoutineParam> m_ParamList;

    [SerializeField]
    public List<ActionParam> m_ActionParamList;

    /// <summary>
    /// Built on the first GetNextAction call and kept afterward; later changes to m_ParamList are
    /// not picked up.
    /// </summary>
    private Dictionary<int, ACTION_TYPE> m_CachedActionPer = null;

    //============================================================
    // メンバー関数.
    //============================================================
    private Moon16RabbitEventUtil.STATE m_NowState
    {
        get
        {
            // Queried again on every access, so each comparison sees the current reward state.
            return Moon16RabbitEventUtil.GetRewardState();
        }
    }

    private Moon16RabbitEventUtil.STATE LEVEL4
    {
        get
        {
            return Moon16RabbitEventUtil.STATE.LEVEL4;
        }
    }
    private Moon16RabbitEventUtil.STATE LEVEL5
    {
        get
        {
            return Moon16RabbitEventUtil.STATE.LEVEL5;
        }
    }

    //============================================================
    // OverrideMethod.
    //============================================================
    // スポーンポイント取得
    public override Vector3[] GetEntryPoints()
    {
        // Offers no entry point while in use or when the reward state is not LEVEL5.
        if (m_IsUsing) {
            return null;
        }

        // レベル 5以外なら、うさぎの会話は発生しない
        if (this.m_NowState != this.LEVEL5) {
            return null;
        }
        return RevisionTurn(new UnityEngine.Vector3[] { m_EntryPoint });
    }

    public Vector3 GetEntryPoint()
    {
        return TransformPoint(m_EntryPoint);
    }
    public ObjectManager GetObjectManager()
    {
        return objManager;
    }

    /// <summary>
    /// レイアウト使用者ありかどうか(ボードゲーム用)
    /// </summary>
    public override bool IsBusy()
    {
        return this.m_IsUsing;
    }

    /// <summary>
    /// すべてのレイアウト使用者ありかどうか(ヤドつくり用)
    /// </summary>
    public override bool IsAllBusy()
    {
        // 単体使用なので、IsBusyに丸投げしておく
        return this.IsBusy();
    }

    /// <summary>
    /// 指定エントリーポイントに誰かいるか(ヤドつくり用)
    /// </summary>
    /// <param name="entryPointIndex">指定エントリーポイント</param>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return IsBusy();
    }

    /// <summary>
    /// おどり再生中かどうか
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>
    /// 通常終了(ビヘイビアーから呼ばれます)
    /// </summary>
    public void Finish()
    {
        // Frees the rabbit and returns both sprites to their sleep clips, with visibility set by
        // the current state.
        this.m_IsUsing = false;

        // うさぎ演出終わったので、アニメーションをUSUのやつにする
        this.ObjectReset();
    }

    protected override void Awake()
    {
        base.Awake();

        this.Initialize();
    }

    protected override void Update()
    {
        base.Update();

        // Runs Initialize on every frame in which objManager.IsFixed() returns false, which keeps
        // m_IsUsing cleared and the sprites reset during that time.
        if (this.objManager != null && !this.objManager.IsFixed())
        {
            this.Initialize();
        }

        // 前回のステートと今回のステートが異なる？
        if (this.m_PrevState != this.LEVEL5 &&
            this.m_NowState == this.LEVEL5)
        {
            // うさぎ演出おわり
            ObjectReset();
        }

        // On entering LEVEL4, the sprites are reset and hidden.
        if (this.m_PrevState != this.LEVEL4 &&
            this.m_NowState == this.LEVEL4)
        {
            // うさぎ演出おわり
            ObjectReset(true);
        }

        // 毎フレーム更新で、前回のステートを更新する
        this.m_PrevState = this.m_NowState;
    }

    protected override void OnChangePosition()
    {
        this.Initialize();
    }

    protected override void OnChangeTurn()
    {
        this.Initialize();
    }
    /// <summary>
    /// Intentionally does nothing, replacing the base behavior on object turn.
    /// </summary>
    public override void OnObjectTurn()
    {
    }

    /// <summary>
    /// 初期化試行.
    /// </summary>
    private void Initialize()
    {

        this.m_IsUsing = false;

        // うさぎ演出おわり
        this.ObjectReset();

    }

    /// <summary>
    /// 使用可能かどうか.
    /// </summary>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }

        // レベル 5以外なら、うさぎの会話は発生しない
        if (this.m_NowState != this.LEVEL5) {
            return null;
        }

        Vector3 localPosition = chara.transform.localPosition - this.transform.localPosition;
        // 離れすぎていたら却下
        if ((this.RevisionTurn(this.m_EntryPoint) - localPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
            return null;
        }

        // Claimed before returning, so IsBusy and GetEntryPoints turn this rabbit away until
        // Finish or Initialize.
        this.m_IsUsing = true;
        DecopartsManager.Param param = new DecopartsManager.Param(this, this, CharacterState.EventBreedMoon16Rabbit_Free);
        return CreateParam(CharacterState.EventBreedMoon16Rabbit_Free, param);
    }

    /// <summary>
    /// アニメーション再生可能かどうか
    /// </summary>
    /// <returns></returns>
    public override bool IsAnimationEnable()
    {
        // Animations are allowed only while no character is using the rabbit.
        return !IsBusy();
    }

    /// <summary>
    /// タップアニメーションを再生する
    /// </summary>
    public void PlayTapAnimation()
    {
        // Same gates as GetEntryPoints: no tap animation while in use or outside LEVEL5.
        if (this.m_IsUsing)
        {
            return;
        }

        // レベル 5以外なら、うさぎの会話は発生しない
        if (this.m_NowState != this.LEVEL5)
        {
            return;
        }

        this.GetComponent<Animation>().Play("DecopartsTap");
    }

    /// <summary>
    /// 前回と異なる次のアクションを確率に応じて抽選する
    /// </summary>
    public Moon16Rabbit.ACTION_TYPE GetNextAction(Moon16Rabbit.ACTION_TYPE prevActionType)
    {
        // Example: KINE with 30 and WAIT with 70 fill keys 0–99, with 30 keys for KINE and 70 for
        // WAIT. A draw from 0 to 99 then picks KINE about 30% of the time.
        if (this.m_CachedActionPer == null)
        {
            this.m_CachedActionPer = new Dictionary<int, ACTION_TYPE>();
            var totalIndex = 0;
            this.m_ParamList.ForEach(o =>
            {
                // 確率分 キャッシュに突っ込んでいく
                for (var i = 0; i < o.actionPercent; i++)
                {
                    this.m_CachedActionPer.Add(totalIndex, o.actionType);
                    totalIndex++;
                }
            });
        }

        int randomNum = 0;
        // Redraws until the result differs from prevActionType. At least one other type must have
        // a positive percent, or the loop never ends.
        do
        {
            // 確率からランダムに算出
            randomNum = UnityEngine.Random.Range(0, m_CachedActionPer.Count);
        }
        while (m_CachedActionPer[randomNum] == prevActionType);
        return m_CachedActionPer[randomNum];
    }

    public void ObjectReset(bool hide = false)
    {
        // うさぎアニメーションを再生しておく
        AnimeReset();
        // Visible only when hide is false and the state is not LEVEL4. Update passes hide = true
        // on entering LEVEL4; Finish at LEVEL5 leaves both sprites shown.
        bool visible = !hide && this.m_NowState != this.LEVEL4;
        if (m_RabbitDangoAnime != null)
        {
            m_RabbitDangoAnime.gameObject.SetActive(visible);
        }
        if (m_RabbitUsuAnime != null)
        {
            m_RabbitUsuAnime.gameObject.SetActive(visible);
        }

    }

    public ActionParam GetActionParam(ACTION_TYPE type)
    {
        // The enum value is the list index (KINE = 0 takes the first entry), so NONE and WAIT do
        // not map to entries. A clone is returned, so callers can change it freely.
        return (ActionParam)this.m_ActionParamList[(int)type].Clone();
    }

    public void AnimeReset()
    {
        if (this.m_RabbitDangoAnime != null)
        {
            this.m_RabbitDangoAnime.Play("MOON16RABBITEVENT_Rabbit_dango_sleep");
        }
        if (this.m_RabbitUsuAnime != null)
        {
            this.m_RabbitUsuAnime.Play("MOON16RABBITEVENT_Rabbit_usu_sleep");
        }
    }

    public void AnimePlay()
    {
        // Each sprite is optional; a missing one is skipped here and in AnimeReset.
        if (this.m_RabbitDangoAnime != null)
        {
            this.m_RabbitDangoAnime.Play("MOON16RABBITEVENT_Rabbit_dango");
        }

        if (this.m_RabbitUsuAnime != null)
        {
            this.m_RabbitUsuAnime.Play("MOON16RABBITEVENT_Rabbit_usu");
        }
    }
}
