/*
 * Manages an event reward decoration and a costumed bear figure whose visibility and pose follow
 * the global reward state. A character can use the decoration only while that state is LEVEL5, and
 * only one at a time. Each Update compares the state with the previous frame's and resets the bear
 * on entering LEVEL4 or LEVEL5, also activating it on LEVEL5. IsUsable takes the single lock and
 * Finish releases it; while locked, entry points are hidden and every busy check reports true.
 * GetNextAction draws the next action from a weighted table built once from m_ActionParamList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Valentine17EventReward : DecopartsManager
{
    [SerializeField]
    public Vector3 m_EntryPoint;

    private bool m_IsUsing;//! 使用中ロック

    [SerializeField]
    public BearCharacter m_Bear;//! 着ぐるみクマ
    [SerializeField]
    public Vector3 m_LegSwingOffset;//! 脚の振り方指定

    /// <summary>
    /// Read from Valentine17EventUtil on every access, so it always reflects the current global
    /// state.
    /// </summary>
    private Valentine17EventUtil.STATE m_NowState { get { return Valentine17EventUtil.GetRewardState(); } }//! ステートの現状
    private Valentine17EventUtil.STATE LEVEL4 { get { return Valentine17EventUtil.STATE.LEVEL4; } }
    private Valentine17EventUtil.STATE LEVEL5 { get { return Valentine17EventUtil.STATE.LEVEL5; } }

    public CatPos m_CatPos;//! ノネ子入り口
    public BearPos m_BearPos;//! クマ入り口

    [SerializeField]
    public List<ActionParam> m_ActionParamList;//! アクションのリスト
    [System.Serializable]
    public class BearCharacter
    {
        public GameObject game;//! オブジェクトのセット
        public exSprite     spriteAnime;//！アニメーションのセット
        public Animation    anime;//!アニメーションのセット
        public Animation boundAnime;//! 跳ねるアニメーション
        public CollaborationCharacter character;
        public Transform transform;
        public float animeDelay;
    }

    [System.Serializable]
    public class CatPos
    {
        public DecopartsManager m_Decoparts;//! ノネ子用
        public List<Vector3> m_WaitPointList = new List<Vector3>();//! 待つ時のリスト
        public List<Vector3> m_SitPointList = new List<Vector3>();//! 座る時のリスト
        public List<Vector3> m_DancePointList = new List<Vector3>();//! ダンスするリスト
        public List<Vector3> m_SingPointList = new List<Vector3>();//! 歌うリスト
        /// <summary>
        /// Each access converts the stored local points through m_Decoparts, which must be
        /// assigned.
        /// </summary>
        public List<Vector3> WaitPointList { get { return m_Decoparts.TransformPointList(m_WaitPointList); } }//! 待ち時間のそれぞれの入り口
        public List<Vector3> SitPointList { get { return m_Decoparts.TransformPointList(m_SitPointList); } }//! 座るそれぞれの入り口
        public List<Vector3> DancePointList { get { return m_Decoparts.TransformPointList(m_DancePointList); } }//! ダンスするそれぞれの入り口
        public List<Vector3> SingPointList { get { return m_Decoparts.TransformPointList(m_SingPointList); } }//! 歌うそれぞれの入り口
    }

    [System.Serializable]
    public class BearPos
    {
        public DecopartsManager m_Decoparts;
        public List<Vector3> m_NoneWorkingPointList = new List<Vector3>();//! 着ぐるみNONEの入り口リスト
        public List<Vector3> m_WaitPointList = new List<Vector3>();//! 着ぐるみ待ちリスト
        public List<Vector3> m_SitPointList = new List<Vector3>();//! 着ぐるみ座るリスト
        public List<Vector3> m_DancePointList = new List<Vector3>();//! 着ぐるみダンスリスト
        public List<Vector3> m_SingPointList = new List<Vector3>();//! 着ぐるみうたうリスト
        public List<Vector3> NoneWorkingPointList  { get { return m_Decoparts.TransformPointList(m_NoneWorkingPointList); } }//! 着ぐるみが立て札を持っていないとき
        public List<Vector3> WaitPointList { get { return m_Decoparts.TransformPointList(m_WaitPointList); } }//! 着ぐるみの待ち時間
        public List<Vector3> SitPointList { get { return m_Decoparts.TransformPointList(m_SitPointList); } }//! 着ぐるみの座る時間
        public List<Vector3> DancePointList { get { return m_Decoparts.TransformPointList(m_DancePointList); } }//! 着ぐるみのダンス時間
        public List<Vector3> SingPointList { get { return m_Decoparts.TransformPointList(m_SingPointList); } }//! 着ぐるみの歌う時間
    }

    [System.Serializable]
    public class RoutineParam
    {
        public RoutineParam()
        {
        }
    }

    /// <summary>
    /// SIT, DANCE and SING equal 0, 1 and 2, which GetActionParam uses as list indexes; NONE and
    /// WAIT are negative.
    /// </summary>
    public enum ACTION_TYPE
    {
        NONE = -2,//! 何もしない
        WAIT = -1,//! 待つ
        SIT = 0,//! 座る
        DANCE = 1,//! ダンス
        SING = 2,//! うたう
        MAX,//! 上限
    }

    [System.Serializable]
    public class ActionParam
    {
        public ACTION_TYPE actionType;//! アクション
        /// <summary>
        /// Weight in GetNextAction: each action gets one table slot per started unit, so 2.5 gives
        /// 3 slots.
        /// </summary>
        public float actionPercent;//! 出現率
        public float minActionTime;//! アクションの最小時間
        public float maxActionTime;//! アクションの最大時間
    }

    /// <summary>
    /// ターンによる反転入口座標を返す
    /// </summary>
    /// <returns></returns>
    public override Vector3[] GetEntryPoints()
    {
        // No entry point is offered while the decoration is in use or outside LEVEL5.
        if (m_IsUsing)
        {
            return null;
        }
        if (m_NowState != LEVEL5) return null;
        return RevisionTurn(new Vector3[] { m_EntryPoint });
    }

    /// <summary>
    /// 入り口の座標を返す
    /// </summary>
    /// <returns></returns>
    public Vector3 GetEntryPoint()
    {
        return TransformPoint(m_EntryPoint);
    }

    /// <summary>
    /// オブジェクトマネージャーを返す
    /// </summary>
    /// <returns></returns>
    public ObjectManager GetObjectManager()
    {
        return objManager;
    }

    public override bool IsBusy()
    {
        return m_IsUsing;
    }

    public override bool IsAllBusy()
    {
        return IsBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return IsBusy();
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>
    /// 使用終了
    /// </summary>
    public void Finish()
    {
        m_IsUsing = false;
    }
    /// <summary>
    /// デコパーツオブジェクトの初期化
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        Initialize();
    }
    /// <summary>
    /// オーバーライド
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // Until placement is fixed, the lock and the bear are reset every frame.
        if (objManager != null && objManager.IsFixed() == false)
        {
            Initialize();
        }

        // ▽ループ二回目以降再生しないように制御
        if (m_PrevState != LEVEL5 && m_NowState == LEVEL5)
        {
            ObjectReset();
            Bear17Play(ACTION_TYPE.WAIT);
        }

        if (m_PrevState != LEVEL4 && m_NowState == LEVEL4)
        {
            ObjectReset();
        }
        // △ループ二回目以降再生しないように制御

        m_PrevState = m_NowState;
    }

    /// <summary>
    /// State seen on the previous Update; the first frame compares against the enum's default
    /// value.
    /// </summary>
    Valentine17EventUtil.STATE m_PrevState;
    /// <summary>
    /// OnChangeで座標を変化した場合、変数を初期化する（例外処理）
    /// </summary>
    protected override void OnChangePosition()
    {
        Initialize();
    }
    /// <summary>
    /// OnChangeで向きを変更した場合、変数を初期化する（例外処理）
    /// </summary>
    protected override void OnChangeTurn()
    {
        Initialize();
    }

    /// <summary>
    /// OnChangeTurn時処理（何もしない）
    /// </summary>
    public override void OnObjectTurn()
    {
        // 上の処理を行わない
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    private void Initialize()
    {
        m_IsUsing = false;
        ObjectReset();
    }
    /// <summary>
    /// ノネ子使っているフラグを調べる？
    /// </summary>
    /// <param name="chara"></param>
    /// <returns></returns>
    protected override Param IsUsable(Character chara)
    {
        // 使用中のため今は取れない
        if (IsAllBusy())
        {
            return null;
        }
        // レベルが違うのため今は取れない
        if (m_NowState != LEVEL5)
        {
            return null;
        }

        Vector3 localPos = chara.transform.localPosition - this.transform.localPosition; // LocalPositionの差
        Vector3 nearPoint = RevisionTurn(m_EntryPoint);	//	ターンを考慮した距離

        // The squared distance to the mirrored entry point must be within the shared entry limit.
        if ((nearPoint - localPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
        {
            // 近くにいないのため今は取れない
            return null;
        }

        // Stays locked until Finish or Initialize; meanwhile IsBusy, IsAllBusy and
        // IsBusyByEntryPoint return true and GetEntryPoints returns null.
        m_IsUsing = true;

        DecopartsManager.Param param = new DecopartsManager.Param(this, this, CharacterState.EventBreedValentine17_Free);	//	引き継ぎの設置情報
        return CreateParam(CharacterState.EventBreedValentine17_Free, param);
    }

    /// <summary>
    /// 対応部分
    /// </summary>
    /// <returns></returns>
    public override bool IsAnimationEnable()
    {
        // Decoration animation is allowed only while nobody is using it.
        return !IsBusy();
    }

    /// <summary>
    /// タップしたときに再生する
    /// </summary>
    public void PlayTapAnimation()
    {
        if (!m_IsUsing && m_NowState == LEVEL5)
        {
            GetComponent<Animation>().Play("DecopartsTap");
        }
    }

    /// <summary>
    /// 新しいアクションタイプの生成
    /// </summary>
    /// <param name="prevActionType"></param>
    /// <returns></returns>
    public ACTION_TYPE GetNextAction(ACTION_TYPE prevActionType)
    {
        // 抽選テーブル作っておく
        if (m_CachedActionPer == null)
        {
            // Built on the first call only, so later changes to m_ActionParamList are not picked
            // up. With SIT 30, DANCE 50 and SING 20, keys 0 to 29 are SIT, 30 to 79 DANCE and 80
            // to 99 SING.
            m_CachedActionPer = new Dictionary<int, int>();    // 初回なので作っておく
            int totalIndex = 0;
            m_ActionParamList.ForEach(o =>
            {
                for (int i = 0; i < o.actionPercent; i++)
                {
                    m_CachedActionPer.Add(totalIndex, (int)o.actionType);
                    totalIndex++;
                }
            });
        }

        // 直前と同じアクションは選ばない
        int rand = 0;
        do
        {
            // Redraws until the pick differs from prevActionType, so the table must hold some
            // other action for the loop to end. The remaining slots are equally likely, so the
            // weights keep their proportions.
            rand = UnityEngine.Random.Range(0, m_CachedActionPer.Count);
        } while (m_CachedActionPer[rand] == (int)prevActionType);
        return (ACTION_TYPE)m_CachedActionPer[rand];
    }
    private Dictionary<int, int> m_CachedActionPer;//! 出現確率計算キャッシュ
    /// <summary>
    /// オブジェクトのリセット
    /// </summary>
    public void ObjectReset()
    {
        BearReset();
    }

    /// <summary>
    /// 指定したアクションの受け渡し
    /// </summary>
    /// <param name="actionType"></param>
    /// <returns></returns>
    public ActionParam GetActionParam(ACTION_TYPE actionType)
    {
        // List order must match the enum values: entry 0 is SIT, 1 DANCE and 2 SING.
        return m_ActionParamList[(int)actionType];
    }

    /// <summary>
    /// 着ぐるみ初期化
    /// </summary>
	public void BearReset()
    {
        //! レベル４は無し
        if(m_NowState == LEVEL4)
        {
            m_Bear.game.SetActive(false);
        }
        //! レベル５のとき待機
        else if(m_NowState == LEVEL5)
        {
            // In LEVEL5 the bear is posed idle at the first non-working point but not activated
            // here; Update calls Bear17Play right after to show it.
            m_Bear.character.StopAnimation();
            m_Bear.character.SetDefaultDirection();
            m_Bear.character.SetAnimeType(CollaborationCharacter.AnimeType.NONEWORKING);
            m_Bear.transform.localPosition = TurnPosition(m_BearPos.m_NoneWorkingPointList[0]);
        }
        //! その他ベースキャラクターを出す
        else
        {
            m_Bear.game.SetActive(true);
        }
    }

    /// <summary>
    /// 着ぐるみ活性（RewardEventで活性化）
    /// </summary>
    /// <param name="type"></param>
    public void Bear17Play(ACTION_TYPE type)
    {
        //! オブジェクト活性
        m_Bear.game.SetActive(true);
    }

    /// <summary>
    /// 着ぐるみの跳ねるアニメション
    /// </summary>
    public void BearBound()
    {
        m_Bear.boundAnime.Play("VALENTINE17EVENTREWARD_Bound");
    }
    /// <summary>
    /// ターンによる反転時、逆の場合反転させる
    /// </summary>
    /// <param name="p"></param>
    /// <returns></returns>
    private Vector3 TurnPosition(Vector3 p)
    {
        // Mirrors x only: when turned, (0.5, 1, 0) becomes (-0.5, 1, 0).
        return IsTurned() ? new Vector3(p.x * -1.0f, p.y, p.z) : p;
    }
}
