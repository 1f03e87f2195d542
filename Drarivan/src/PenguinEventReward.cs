/*
 * Drives a penguin decoration whose behavior follows the event reward state read from
 * PenguinEventUtil on every access. Only at LEVEL5 does it offer its single entry point and accept
 * one character at a time; m_IsUsing stays set until Finish, or until a move, a turn or an unfixed
 * ObjectManager re-initializes the part. Update compares the state with the previous frame's
 * state, so the waiting or working penguin sprites are reset when LEVEL4 or LEVEL5 is reached. The
 * remaining methods play named clips on the serialized Animation lists and choose each next action
 * by weighted random choice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

/// <summary>
/// ペンギンの置物
/// </summary>
public class PenguinEventReward : DecopartsManager
{
    /// <summary>
    /// エントリーポイント（出入口）
    /// </summary>
    [SerializeField]
    public Vector3 m_EntryPoint;

    /// <summary>
    /// 使用中か
    /// </summary>
    bool m_IsUsing;

    /// <summary>
    /// 現在の報酬ステート
    /// </summary>
    PenguinEventUtil.STATE m_NowState { get { return PenguinEventUtil.GetRewardState(); } }

    /// <summary>
    /// Short aliases for the two reward levels that the checks below compare against.
    /// </summary>
    PenguinEventUtil.STATE LEVEL4 { get { return PenguinEventUtil.STATE.LEVEL4; } }

    PenguinEventUtil.STATE LEVEL5 { get { return PenguinEventUtil.STATE.LEVEL5; } }

    /// <summary>
    /// The state seen in the previous Update, used to act only on the frame a level is first
    /// reached.
    /// </summary>
    PenguinEventUtil.STATE m_PrevState;

    [SerializeField]
    public float m_HipDanceTime;

    /// <summary>
    /// ActionTypeの確率を持っている
    /// </summary>
    [SerializeField]
    List<RoutineParam> m_ParamList;

    /// <summary>
    /// アクションごとのパラメータ
    /// </summary>
    [SerializeField]
    public List<ActionParam> m_ActionParamList;

    /// <summary>
    /// A lottery table mapping slot number to (int)ACTION_TYPE, built once from m_ParamList by
    /// GetNextAction.
    /// </summary>
    Dictionary<int, int> m_CachedActionPer;

    /// <summary>
    /// PUSH and JUMP also serve as indexes into m_ActionParamList in GetActionParam, so that list
    /// must be ordered to match. The negative values cannot be used as indexes.
    /// </summary>
    public enum ACTION_TYPE
    {
        NONE = -2,
        WAIT = -1,        // ただそこに立って

        PUSH = 0,     // 家を押す
        JUMP = 1,     // ジャンプする
        MAX = 2
    }

    /// <summary>
    /// actionPercent is the number of lottery slots this action gets, not a normalized share.
    /// </summary>
    [Serializable]
    public class RoutineParam
    {
        public int actionPercent;

        public ACTION_TYPE actionType;
    }

    /// <summary>
    /// アクションのパラメータ
    /// </summary>
    [Serializable]
    public class ActionParam : ICloneable
    {
        public ACTION_TYPE actionType;

        /// <summary>
        /// アクションポイントのリスト
        /// </summary>
        public List<Vector3> actionPointList;

        /// <summary>
        /// 最短時間
        /// </summary>
        public float minActionTime;

        /// <summary>
        /// 最長時間
        /// </summary>
        public float maxActionTime;

        /// <summary>
        /// Vector3 is a value type, so this gives the same result as copying pos directly.
        /// </summary>
        static Vector3 PosClone(Vector3 pos)
        {
            return new Vector3(pos.x, pos.y, pos.z);
        }

        /// <summary>
        /// Builds a new point list, so a caller can convert the clone's points, for example with
        /// _NormalizePositions, without changing the serialized list.
        /// </summary>
        public object Clone()
        {
            ActionParam clone = (ActionParam)MemberwiseClone();
            clone.actionPointList = new List<Vector3>();
            foreach (Vector3 pos in actionPointList)
            {
                clone.actionPointList.Add(PosClone(pos));
            }

            return clone;
        }
    }

    /// <summary>
    /// エントリーポイントを返す
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        // Offers no entry while occupied or below LEVEL5, so characters are not directed to it.
        if (m_IsUsing)
        {
            return null;
        }

        if (m_NowState != LEVEL5)
        {
            return null;
        }

        return RevisionTurn(new Vector3[] { m_EntryPoint });
    }

    /// <summary>
    /// 正規化したエントリーポイントを返す
    /// </summary>
    public Vector3 GetEntryPoint()
    {
        // Converts with TransformPoint, not the RevisionTurn conversion used by GetEntryPoints and
        // IsUsable.
        return TransformPoint(m_EntryPoint);
    }

    /// <summary>
    /// ObjectManagerを返す
    /// </summary>
    public ObjectManager GetObjectManager()
    {
        return objManager;
    }

    /// <summary>
    /// 使用しているかどうかを返す
    /// </summary>
    public override bool IsBusy()
    {
        return m_IsUsing;
    }

    /// <summary>
    /// 全てのエントリーポイントが利用中の場合trueを返す
    /// </summary>
    public override bool IsAllBusy()
    {
        // With only one entry point, busy and fully busy mean the same thing.
        return IsBusy();
    }

    /// <summary>
    /// エントリーポイントの確認
    /// </summary>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return IsBusy();
    }

    /// <summary>
    /// アニメーション再生中かどうか
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>
    /// 利用者がいなくなってことを通知
    /// </summary>
    public void Finish()
    {
        // Only frees the part; the sprites are not reset here.
        m_IsUsing = false;
    }

    protected override void Awake()
    {
        base.Awake();

        Initialize();
    }

    protected override void Update()
    {
        base.Update();

        if (objManager != null)
        {
            // While the ObjectManager reports it is not fixed, the part is re-initialized every
            // frame, which also drops any current user.
            if (!objManager.IsFixed())
            {
                Initialize();
            }
        }

        // レベル5に上がったとき
        if (m_PrevState != LEVEL5 && m_NowState == LEVEL5)
        {
            // ObjectReset already shows the working penguins at LEVEL5, so the call after it
            // repeats that show.
            ObjectReset();

            PenguinSpriteWorkFastShow();   // ペンギン ワークスプライトを表示
        }

        if (m_PrevState != LEVEL4 && m_NowState == LEVEL4)
        {
            // On reaching LEVEL4, the reset leaves both penguin groups hidden.
            ObjectReset();
        }

        // Must run after both checks so that each transition fires on one frame only.
        m_PrevState = m_NowState;
    }

    /// <summary>
    /// マップ内の位置が変わったら
    /// </summary>
    protected override void OnChangePosition()
    {
        // Moving the part frees it and resets the penguins.
        Initialize();
    }

    /// <summary>
    /// 向きが変わったら
    /// </summary>
    protected override void OnChangeTurn()
    {
        Initialize();
    }

    /// <summary>
    /// 使用者なし状態に初期化
    /// </summary>
    void Initialize()
    {
        m_IsUsing = false;

        ObjectReset();
    }

    /// <summary>
    /// 利用者の条件を判断
    /// </summary>
    protected override Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }

        if (m_NowState != LEVEL5)
        {
            return null;
        }

        // The character's offset from the part, compared with the turned entry point.
        Vector3 ms = chara.transform.localPosition - transform.localPosition;

        // エントリーポイントは1つだけ
        if ((RevisionTurn(m_EntryPoint) - ms).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
        {
            return null;
        }

        // Marked in use before the Param is returned; Finish or Initialize clears it.
        m_IsUsing = true;

        Param routeParam = new Param(this, this, CharacterState.EventBreedPenguin_Free);

        return CreateParam(CharacterState.EventBreedPenguin_Free, routeParam);
    }

    void _NormalizePositions(Vector3 pos)
    {
        pos = TransformPoint(pos);
    }

    void _NormalizePositions(List<Vector3> poses)
    {
        // Converts the list's elements in place, so it should be given a cloned list such as the
        // one GetActionParam returns.
        for (int i = 0; i < poses.Count; i++)
        {
            poses[i] = TransformPoint(poses[i]);
        }
    }

    //アニメーションが可能かどうか
    public override bool IsAnimationEnable()
    {
        // Idle animations are allowed only while no character is using the part.
        return !IsBusy();
    }

    /// <summary>
    /// タッチアニメを再生
    /// </summary>
    public void PlayTapAnimation()
    {
        // 使用中またはレベル5以外では再生しない
        if (m_IsUsing == false && m_NowState == LEVEL5)
        {
            GetComponent<Animation>().Play("DecopartsTap");
        }
    }

    /// <summary>
    /// 次どのアクションを行うか
    /// </summary>
    /// <returns></returns>
    public ACTION_TYPE GetNextAction(ACTION_TYPE prevActionType)
    {
        // キャッシュ
        if (m_CachedActionPer == null)
        {
            // Built only on the first call, so later changes to m_ParamList are not picked up. For
            // example, PUSH with 30 and JUMP with 70 fill slots 0–29 with PUSH and 30–99 with
            // JUMP, giving a 30/70 split.
            m_CachedActionPer = new Dictionary<int, int>();

            int totalIndex = 0;

            m_ParamList.ForEach(o =>
            {
                for (int i = 0; i < o.actionPercent; ++i)
                {
                    m_CachedActionPer.Add(totalIndex, (int)o.actionType);

                    ++totalIndex;
                }
            });
        }

        int seed = 0;

        do
        {
            // Redraws until the action differs from the previous one, so with the 30/70 table and
            // prev JUMP this always returns PUSH. At least one slot must hold a different type,
            // otherwise the loop never ends; an empty table fails on the lookup of key 0.
            seed = UnityEngine.Random.Range(0, m_CachedActionPer.Count);
        } while (m_CachedActionPer[seed] == (int)prevActionType);

        return (ACTION_TYPE)m_CachedActionPer[seed];
    }

    // ペンギンの表示と位置を初期化する
    public void ObjectReset()
    {
        // スプライトを元に戻す
        PenguinSpriteReset();

        // ポジションを元に戻す
        PenguinPosReset();

        // レベル4では何もしない
        if (m_NowState == LEVEL4)
        {
        }
        // レベル5
        else if (m_NowState == LEVEL5)
        {
            PenguinSpriteWorkFastShow();    // ワークスプライトを表示
        }
        // それ以外
        else
        {
            PenguinSpriteWaitFastShow();    // ウェイトスプライトを表示
        }
    }

    /// <summary>
    /// アクションパラメータの複製を返す
    /// </summary>
    public ActionParam GetActionParam(ACTION_TYPE type)
    {
        // Indexes by the enum value, so NONE or WAIT would be out of range. The clone protects the
        // serialized entry from caller changes.
        return (ActionParam)m_ActionParamList[(int)type].Clone();
    }

    #region ぺんぎん制御アニメーション呼び出し
    /// <summary>
    /// 関連アニメーションがペンギンスプライトの位置を行う初期化
    /// </summary>
    public void PenguinSpriteReset()
    {
        // 待ち
        for (int i = 0; i < m_PenguinWaits.Count; i++)
        {
            // Returns both the waiting and the working penguins to their reset pose.
            m_PenguinWaits[i].Play("PENGUINEVENTREWARD_Penguin_Reset");
        }

        // 作業
        for (int i = 0; i < m_PenguinWorks.Count; i++)
        {
            m_PenguinWorks[i].Play("PENGUINEVENTREWARD_Penguin_Reset");
        }
    }

    /// <summary>
    /// 作業ペンギンをすぐに表示する
    /// </summary>
    public void PenguinSpriteWorkFastShow()
    {
        // 待ち
        for (int i = 0; i < m_PenguinWaits.Count; i++)
        {
            m_PenguinWaits[i].Play("PENGUINEVENTREWARD_Penguin_Reset");
        }

        // 作業
        for (int i = 0; i < m_PenguinWorks.Count; i++)
        {
            // Hides the waiting penguins and shows the working ones at once, without their
            // entrance clip.
            m_PenguinWorks[i].Play("PENGUINEVENTREWARD_Penguin_Show");
        }
    }

    /// <summary>
    /// 作業ペンギンを登場させる
    /// </summary>
    public void PenguinSpriteWorkShow()
    {
        // 待ち
        for (int i = 0; i < m_PenguinWaits.Count; i++)
        {
            m_PenguinWaits[i].Play("PENGUINEVENTREWARD_Penguin_Reset");
        }

        // 作業
        for (int i = 0; i < m_PenguinWorks.Count; i++)
        {
            // Like PenguinSpriteWorkFastShow, but the working penguins play their entrance clip
            // instead.
            m_PenguinWorks[i].Play("PENGUINEVENTREWARD_Penguin_Appear");
        }
    }

    /// <summary>
    /// 待ちペンギンをすぐに表示する
    /// </summary>
    public void PenguinSpriteWaitFastShow()
    {
        // 待ち
        for (int i = 0; i < m_PenguinWaits.Count; i++)
        {
            // The reverse of the work variant: shows the waiting penguins at once and resets the
            // working ones.
            m_PenguinWaits[i].Play("PENGUINEVENTREWARD_Penguin_Show");
        }

        // 作業
        for (int i = 0; i < m_PenguinWorks.Count; i++)
        {
            m_PenguinWorks[i].Play("PENGUINEVENTREWARD_Penguin_Reset");
        }
    }

    /// <summary>
    /// 待ちペンギンを登場させる
    /// </summary>
    public void PenguinSpriteWaitShow()
    {
        // 待ち
        for (int i = 0; i < m_PenguinWaits.Count; i++)
        {
            m_PenguinWaits[i].Play("PENGUINEVENTREWARD_Penguin_Appear");
        }

        // 作業
        for (int i = 0; i < m_PenguinWorks.Count; i++)
        {
            m_PenguinWorks[i].Play("PENGUINEVENTREWARD_Penguin_Reset");
        }
    }

    // 家へ向かう
    public void PenguinPosGoPush()
    {
        for (int i = 0; i < m_PenguinPushable.Count; i++)
        {
            // The clip name comes from each Animation's GameObject name. For an object named X on
            // a turned part it is PENGUINEVENTREWARD_Penguin_X_Go___turn.
            StringBuilder sb = new StringBuilder()
            .Append("PENGUINEVENTREWARD_Penguin_")
            .Append(m_PenguinPushable[i].name)
            .Append("_Go");

            // 反転時は反転用のクリップを使う
            if (objManager.HasTurned)
            {
                sb.Append("___turn");
            }

            string clipName = sb.ToString();

            AnimationClip clip = m_PenguinPushable[i].GetClip(clipName);

            // Penguins without a matching clip are skipped rather than failing.
            if (clip != null)
            {
                m_PenguinPushable[i].Play(clipName);
            }
        }
    }

    // 家から戻る
    public void PenguinPosBackPush()
    {
        for (int i = 0; i < m_PenguinPushable.Count; i++)
        {
            StringBuilder sb = new StringBuilder()
            .Append("PENGUINEVENTREWARD_Penguin_")
            .Append(m_PenguinPushable[i].name)
            .Append("_Back")
            ;

            // 反転時は反転用のクリップを使う
            if (objManager.HasTurned)
            {
                sb.Append("___turn");
            }

            string back = sb.ToString();

            AnimationClip clip = m_PenguinPushable[i].GetClip(back);

            if (clip != null)
            {
                m_PenguinPushable[i].Play(back);
            }
        }
    }

    public void PenguinPosPush()
    {
        for (int i = 0; i < m_PenguinPushable.Count; i++)
        {
            // Unlike Go and Back, the push clip has no turned variant.
            string push = "PENGUINEVENTREWARD_Penguin_" + m_PenguinPushable[i].name + "_Push";

            AnimationClip clip = m_PenguinPushable[i].GetClip(push);

            if (clip != null)
            {
                m_PenguinPushable[i].Play(push);
            }
        }
    }

    /// <summary>
    /// ランダムに選んだペンギンをジャンプさせる
    /// </summary>
    public void PenguinRandomJump()
    {
        StartCoroutine(_PenguinRandomJump());
    }
    /// <summary>
    /// ランダムに選んだペンギンを順にジャンプさせる
    /// </summary>
    IEnumerator _PenguinRandomJump()
    {
        // Waits one frame before choosing penguins.
        yield return null;

        List<int> seeds = new List<int>();

        // 最大7匹を選ぶ
        for (int i = 0; i < 7; i++)
        {
            // Seven draws with repeats dropped, so one to seven penguins jump. Draws of 2, 5, 2,
            // 0, 5, 1, 3 give 2, 5, 0, 1, 3. m_PenguinJumpable must not be empty, because an index
            // of 0 would then be out of range.
            int seed = UnityEngine.Random.Range(0, m_PenguinJumpable.Count);

            // 重複は除く
            if (!seeds.Contains(seed))
            {
                seeds.Add(seed);
            }
        }

        for (int i = 0; i < seeds.Count; i++)
        {
            m_PenguinJumpable[seeds[i]].Play("PENGUINEVENTREWARD_Penguin_PenPen_Jump");
            // Staggers the jumps by 0.1 seconds, in the order the penguins were drawn.
            yield return new WaitForSeconds(0.1f);
        }

        yield return null;
    }

    /// <summary>
    /// 作業ペンギンの位置を元に戻す
    /// </summary>
    public void PenguinPosReset()
    {
        for (int i = 0; i < m_PenguinWorks.Count; i++)
        {
            // Puts each working penguin back at its parent's origin.
            m_PenguinWorks[i].transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Each list below is serialized and starts empty if nothing is assigned, so the loops above
    /// simply do nothing.
    /// </summary>
    [SerializeField]
    List<Animation> m_PenguinWaits = new List<Animation>();     // 出撃待ちペンギン達

    [SerializeField]
    List<Animation> m_PenguinWorks = new List<Animation>();     // 繰り出してきたペンギン達

    [SerializeField]
    List<Animation> m_PenguinPushable = new List<Animation>();  // 押すペンギン達

    [SerializeField]
    List<Animation> m_PenguinJumpable = new List<Animation>();  // ジャンプするペンギン達
    #endregion
}
