/*
 * Runs an event decoration whose animals appear, hide or reset according to the reward state from
 * Alpaca17EventUtil. Update compares that state with the one stored on the last frame, so entering
 * LEVEL5 resets and shows the animals, and entering LEVEL4 hides them. While the state is LEVEL5,
 * one character at a time can claim the spot through IsUsable, which sets m_IsUsing. Finish, or a
 * re-initialise on a move, a turn or an object change, clears that claim. GetNextAction picks
 * weighted random actions from m_ActionParamList, and the nested position classes convert their
 * local point lists through their DecopartsManager.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Alpaca17EventReward : DecopartsManager
{
    [SerializeField]
    public Vector3 m_EntryPoint;

    /// <summary>
    /// Set when a character claims the spot in IsUsable; while it is true, no entry points are
    /// offered, every busy check answers true and the tap animation is suppressed.
    /// </summary>
    private bool m_IsUsing;
    /// <summary>
    /// State seen on the previous Update, compared with the current one so that each transition is
    /// acted on once rather than on every frame.
    /// </summary>
    private Alpaca17EventUtil.STATE m_PrevState;

    [SerializeField]
    public List<CollaboCharacter> m_Animals;
    /// <summary>
    /// Indexed in step with m_Animals: ResetAnimal places animal i at the first none-working point
    /// of entry i.
    /// </summary>
    public List<AnimalPos> m_AnimalsPos;
    public CatPos m_CatPos;

    public Vector3 m_RunOffset;
    public float m_RunDistanceMin;
    public float m_RunDistanceMax;


    [SerializeField]
    public List<ActionParam> m_ActionParamList;


    [System.Serializable]
    public class CollaboCharacter
    {
        public GameObject game;
        public exSprite spriteAnime;
        public Animation anime;
        public Animation boundAnime;
        public CollaborationCharacter character;
        public Transform transform;
        public float animeDelay;
    }

    [System.Serializable]
    public class AnimalPos
    {
        public DecopartsManager m_Decoparts;

        /// <summary>
        /// Points are stored in the owner's local space, and each property below returns a fresh
        /// list converted through m_Decoparts, so m_Decoparts must be set before they are read.
        /// </summary>
        public List<Vector3> m_NoneWorkingPointList = new List<Vector3>();
        public List<Vector3> NoneWorkingPointList
        {
            get { return m_Decoparts.TransformPointList(m_NoneWorkingPointList); }
        }
        public List<Vector3> m_WaitPointList = new List<Vector3>();
        public List<Vector3> WaitPointList
        {
            get { return m_Decoparts.TransformPointList(m_WaitPointList); }
        }
        public List<Vector3> m_SitPointList = new List<Vector3>();
        public List<Vector3> SitPointList
        {
            get { return m_Decoparts.TransformPointList(m_SitPointList); }
        }
        public List<Vector3> m_WalkPointList = new List<Vector3>();
        public List<Vector3> WalkPointList
        {
            get { return m_Decoparts.TransformPointList(m_WalkPointList); }
        }
    }

    [System.Serializable]
    public class CatPos
    {
        public DecopartsManager m_Decoparts;

        public List<Vector3> m_WaitPointList = new List<Vector3>();
        public List<Vector3> WaitPointList
        {
            get { return m_Decoparts.TransformPointList(m_WaitPointList); }
        }
        public List<Vector3> m_GladPointList = new List<Vector3>();
        public List<Vector3> GladPointList
        {
            get { return m_Decoparts.TransformPointList(m_GladPointList); }
        }
        public List<Vector3> m_DancePointList = new List<Vector3>();
        public List<Vector3> DancePointList
        {
            get { return m_Decoparts.TransformPointList(m_DancePointList); }
        }
        public List<Vector3> m_RunPointList = new List<Vector3>();
        public List<Vector3> RunPointList
        {
            get { return m_Decoparts.TransformPointList(m_RunPointList); }
        }
        public List<Vector3> m_SingPointList = new List<Vector3>();
        public List<Vector3> SingPointList
        {
            get { return m_Decoparts.TransformPointList(m_SingPointList); }
        }
    }
    //----------------------------------
    // アルパカ17イベント専用

    #region PROPERTY

    /// <summary>
    /// 現在の状態
    /// </summary>
    /// <value>The state of the m_ now.</value>
    private Alpaca17EventUtil.STATE m_NowState
    {
        // Read from Alpaca17EventUtil on every access, so the state is not cached between calls.
        get { return Alpaca17EventUtil.GetRewardState(); }
    }

    /// <summary>
    /// Level4
    /// </summary>
    /// <value>The level4.</value>
    private Alpaca17EventUtil.STATE LEVEL4
    {
        get { return Alpaca17EventUtil.STATE.LEVEL4; }
    }

    /// <summary>
    /// Level5
    /// </summary>
    /// <value>The level5.</value>
    private Alpaca17EventUtil.STATE LEVEL5
    {
        get { return Alpaca17EventUtil.STATE.LEVEL5; }
    }

    #endregion

    #region PUBLIC_METHOD

    /// <summary>
    /// NONE and WAIT are negative, so GLAD through SING take the values 0 to 3, which
    /// GetActionParam uses directly as list indices.
    /// </summary>
    public enum ACTION_TYPE
    {
        NONE = -2,
        WAIT = -1,
        GLAD,
        DANCE,
        RUN,
        SING,
        MAX,
    }

    [System.Serializable]
    public class RoutineParam
    {
    }

    [System.Serializable]
    public class ActionParam
    {
        public ACTION_TYPE actionType;
        public float actionPercent;
        public float minActionTime;
        public float maxActionTime;
    }

    /// <summary>
    /// 配置位置
    /// </summary>
    /// <returns></returns>
    public override Vector3[] GetEntryPoints()
    {
        // The single entry point is offered only while the spot is free and the state is LEVEL5;
        // null tells callers there is nowhere to go.
        if (m_IsUsing == false && m_NowState == LEVEL5)
        {
            return RevisionTurn(new Vector3[] { m_EntryPoint });
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// 配置位置
    /// </summary>
    /// <returns></returns>
    public Vector3 GetEntryPoint()
    {
        // Unlike GetEntryPoints, this ignores the state and the busy flag and converts the stored
        // point through TransformPoint.
        return TransformPoint(m_EntryPoint);

    }

    public ObjectManager GetObjectManager()
    {
        return objManager;
    }

    /// <summary>
    /// 他のキャラクターが使用できないか
    /// </summary>
    /// <returns></returns>
    public override bool IsBusy()
    {
        return m_IsUsing;
    }

    /// <summary>
    /// 全てのキャラクターが使用できないか
    /// </summary>
    /// <returns></returns>
    public override bool IsAllBusy()
    {
        return IsBusy();
    }

    /// <summary>
    /// 該当キャラクターが使用できないか
    /// </summary>
    /// <param name="entryPointIndex"></param>
    /// <returns></returns>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return IsBusy();
    }

    /// <summary>
    /// アニメーション再生中か
    /// </summary>
    /// <returns></returns>
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>
    /// 配置完了通知
    /// </summary>
    public void Finish()
    {
        m_IsUsing = false;
    }
    #endregion

    protected override void Awake()
    {
        base.Awake();

        Initialize();
    }

    protected override void Update()
    {
        base.Update();

        // オブジェクトが切り替わったらUpdateの中で再初期化する
        if (objManager != null && objManager.IsFixed() == false)
        {
            Initialize();
        }


        // Entering LEVEL5 first resets the animals to their none-working pose and then activates
        // them, because ResetAnimal only repositions them in that state.
        if ((m_PrevState != LEVEL5) && (m_NowState == LEVEL5))
        {
            ObjectReset();
            PlayAnimal(ACTION_TYPE.WAIT);
        }
        // Entering LEVEL4 makes ResetAnimal hide every animal.
        if ((m_PrevState != LEVEL4) && (m_NowState == LEVEL4))
        {
            ObjectReset();
        }
        m_PrevState = m_NowState;
    }

    protected override void OnChangePosition()
    {
        Initialize();
    }

    protected override void OnChangeTurn()
    {
        Initialize();
    }

    /// <summary>
    /// オブジェクトが回転した時の挙動
    /// </summary>
    public override void OnObjectTurn()
    {
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Initialize()
    {
        // Drops any claim before the animals are reset for the current state.
        m_IsUsing = false;

        ObjectReset();
    }


    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // 既に使用中
        if (IsAllBusy()) { return null; }

        if (m_NowState != LEVEL5) { return null; }

        // Positions are taken relative to this object so they can be compared with the
        // turn-corrected local entry point.
        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

        // 入場時観覧判定位置
        Vector3 checkHideTarget = RevisionTurn(m_EntryPoint) - charaPos;
        // Squared distance avoids a square root; a character farther away than the limit cannot
        // claim the spot.
        if (checkHideTarget.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) { return null; }

        // Claiming here blocks all other characters until Finish or Initialize runs.
        m_IsUsing = true;

        //--------------------------------------------------------
        DecopartsManager.Param p = new DecopartsManager.Param(this, this, CharacterState.EventBreedAlpaca17_Free);
        return CreateParam(CharacterState.EventBreedAlpaca17_Free, p);
    }

    //----------------------------------------------------------------
    public override bool IsAnimationEnable() { return !IsBusy(); }


    // ↓タップアニメーション再生
    public void PlayTapAnimation()
    {
        // Tap feedback plays only when the event spot is active and unclaimed.
        if (!m_IsUsing && m_NowState == LEVEL5) GetComponent<Animation>().Play("DecopartsTap");
    }

    private Dictionary<int, ACTION_TYPE> m_CachedActionPer;

    public ACTION_TYPE GetNextAction(ACTION_TYPE prevActionType)
    {
        // Built once: every action gets one key per whole unit of actionPercent, with a fractional
        // part adding one more key, so a uniform pick over the keys is weighted. With GLAD at 30
        // and DANCE at 20, keys 0 to 29 are GLAD and keys 30 to 49 are DANCE.
        if (m_CachedActionPer == null)
        {
            m_CachedActionPer = new Dictionary<int, ACTION_TYPE>();
            int totalIndex = 0;
            m_ActionParamList.ForEach(o =>
            {
                for (int i = 0; i < o.actionPercent; i++)
                {
                    m_CachedActionPer.Add(totalIndex, o.actionType);
                    totalIndex++;
                }
            });
        }
        int index = 0;
        // Draws again until the result differs from prevActionType, so the same action is never
        // returned twice in a row.
        do
        {
            index = Random.Range(0, m_CachedActionPer.Count);
        } while (m_CachedActionPer[index] == prevActionType);
        return m_CachedActionPer[index];
    }



    /// <summary>
    /// おき所をリセットする
    /// </summary>
    public void ObjectReset()
    {
        ResetAnimal();
    }



    public ActionParam GetActionParam(ACTION_TYPE actionType)
    {
        // Casts the enum straight to an index, so the list order has to follow the enum order.
        return m_ActionParamList[(int)actionType];
    }



    /// <summary>
    /// Behaviour depends on the current state: LEVEL4 hides the animals, LEVEL5 stops and
    /// repositions them without changing their visibility, and any other state shows them.
    /// </summary>
    public void ResetAnimal()
    {
        if (m_NowState == LEVEL4)
        {
            for (int i = 0; i < m_Animals.Count; i++)
            {
                m_Animals[i].game.SetActive(false);
            }
        }
        else if (m_NowState == LEVEL5)
        {
            for (int i = 0; i < m_Animals.Count; i++)
            {
                m_Animals[i].character.StopAnimation();
                m_Animals[i].character.SetDefaultDirection();
                m_Animals[i].character.SetAnimeType(CollaborationCharacter.AnimeType.NONEWORKING);
                // Uses the first none-working point of the matching AnimalPos, mirrored when the
                // object is turned.
                m_Animals[i].transform.localPosition = TurnPosition(m_AnimalsPos[i].m_NoneWorkingPointList[0]);
            }
        }
        else
        {
            for (int i = 0; i < m_Animals.Count; i++)
            {
                m_Animals[i].game.SetActive(true);
            }
        }
    }

    public void PlayAnimal(ACTION_TYPE type)
    {
        for (int i = 0; i < m_Animals.Count; i++)
        {
            m_Animals[i].game.SetActive(true);
        }
    }

    /// <summary>
    /// 動物がバウンドする
    /// </summary>
    public void BoundAnimal()
    {
        // The clip name comes from this GameObject's name, so an object named Deco plays
        // Deco_Bound on every animal.
        string kBoundAnimeName = new StringBuilder().Append(name).Append("_Bound").ToString();
        for (var i = 0; i < m_Animals.Count; i++)
        {
            m_Animals[i].boundAnime.Play(kBoundAnimeName);
        }
    }

    #region PRIVATE_METHOD

    /// <summary>
    /// 反転処理含めた座標の取得
    /// </summary>
    /// <param name="p"></param>
    /// <returns></returns>
    Vector3 TurnPosition(Vector3 p)
    {
        if (!IsTurned())
        {
            return p;
        }
        else
        {
            // Mirrors across the local x axis: (1.5, 2, 0) becomes (-1.5, 2, 0) when the object is
            // turned.
            return new Vector3(p.x * -1f, p.y, p.z);
        }
    }

    #endregion
}
