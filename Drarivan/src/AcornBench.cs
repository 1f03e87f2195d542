/*
 * Runs a bench decoration that one character at a time can claim. IsUsable checks that the single
 * action bit in m_useBit is clear and that the character stands near the turn-corrected entry
 * point. It then sets the bit and returns a RoutineParam of turn-corrected points. An OnUpdate
 * coroutine runs once per frame and is restarted on Awake and on every enable. PrepareDeco or
 * StartDeco plays a one-shot squirrel clip, and when that clip stops the state becomes END, which
 * callers poll through IsStateEnd. Finish clears the action's bit and puts the squirrel back on
 * its looping idle clip.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 公園のベンチ.
/// </summary>
public class AcornBench : DecopartsManager
{
    /// <summary>
    /// 行動種別
    /// </summary>
    public enum ActionType
    {
        CUSTOMER_00,
        /// <summary>
        /// Each action owns one bit, 1 shifted left by its index, so m_useBit can hold several
        /// claims; with the single action here the bit is 1.
        /// </summary>
        BIT_CUSTOMER_00        = 1 << CUSTOMER_00,

        BIT_ALL = BIT_CUSTOMER_00,

        /// <summary>
        /// MAX follows BIT_ALL (1), so its value is 2; GetFreeAction returns it when no action is
        /// free, and IsUsable then refuses the character.
        /// </summary>
        MAX,
    }

    /// <summary>
    /// 開始の座標などのパラメータ.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 standPoint;
        public Vector3 sitPoint;

        public ActionType type;
    }

    private enum State
    {
        DEFAULT,
        PREPARE,
        ACTIVE,
        END
    };

    [SerializeField] private Vector3 m_EntryPoint; //!< 入店座標.
    [SerializeField] private Vector3 m_StandPoint; //!< 店から店員が出る座標.
    [SerializeField] private Vector3 m_SitPoint; //!< 店からお客が出る座標.
    [SerializeField] private Animation m_Anim; //!< 減少を制御するアニメーション.
    private State m_state;                       //!< ステート.
    /// <summary>
    /// Bit mask of claimed actions, set in IsUsable and cleared in Finish; zero means the bench is
    /// idle.
    /// </summary>
    private int m_useBit;                        //!< 使用フラグ.

    /// <summary>
    /// 初期化.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        m_useBit = 0;

        InitState();
    }

    /// <summary>
    /// 有効化された時の処理.
    /// </summary>
    void OnEnable()
    {
        InitState();
    }

    /// <summary>
    /// ステートの初期化.
    /// </summary>
    void InitState()
    {
        ResetAll();

        // StopCoroutine with a string only stops a coroutine that was started with a string.
        // Stopping first therefore keeps Awake followed by OnEnable from leaving two OnUpdate
        // loops running.
        StopCoroutine("OnUpdate");
        StartCoroutine("OnUpdate");
    }

    /// <summary>
    /// 使用中か.
    /// </summary>
    /// <returns>使用中ならtrue.</returns>
    public override bool IsBusy()
    {
        return 0 != m_useBit;
    }

    /// <summary>
    /// 全て使用中か.
    /// </summary>
    /// <returns>全て使用中ならtrue.</returns>
    public override bool IsAllBusy()
    {
        return (m_useBit & (int)ActionType.BIT_ALL) == (int)ActionType.BIT_ALL;
    }

    /// <summary>
    /// 指定した出入り口を使用中か.
    /// </summary>
    /// <param name="entryPointIndex">出入り口のインデックス.</param>
    /// <returns>使用中ならtrue.</returns>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        int bit = 1 << entryPointIndex;
        // Entry index n tests bit 1 << n, so index 0 checks the same bit that CUSTOMER_00 claims.
        return (m_useBit & bit) == bit;
    }

    /// <summary>
    /// 回転を考慮したアニメーション名を生成する.
    /// </summary>
    /// <param name="fileName">ベースになるアニメーションファイル名.</param>
    /// <returns>アニメーション名.</returns>
    private string GetAnimationName(string fileName)
    {
        // When the part has turned, the clip with the ___turn suffix plays instead, e.g.
        // ACORNBENCH_active_Squirrel becomes ACORNBENCH_active_Squirrel___turn.
        return objManager.HasTurned ?
        fileName + "___turn" : fileName;
    }

    public void PrepareDeco()
    {
        m_Anim.Stop();
        // Once makes the clip stop at its end, and that stop is what OnPrepare waits for before it
        // sets END.
        m_Anim.wrapMode = WrapMode.Once;
        m_Anim.Play(GetAnimationName("ACORNBENCH_prepare_Squirrel"));
        m_state = State.PREPARE;
    }

    public void StartDeco()
    {
        m_Anim.Stop();
        m_Anim.wrapMode = WrapMode.Once;
        m_Anim.Play(GetAnimationName("ACORNBENCH_active_Squirrel"));
        m_state = State.ACTIVE;
    }

    public void ReleaseDeco()
    {
        m_state = State.END;
    }

    public bool IsStateEnd()
    {
        return (m_state == State.END);
    }

    /// <summary>
    /// Loops for the life of the coroutine; DEFAULT and END do nothing, so END holds until ResetAll
    /// sets DEFAULT again.
    /// </summary>
    IEnumerator OnUpdate()
    {
        while (true)
        {
            switch (m_state)
            {
                case State.DEFAULT:
                    OnDefault();
                    break;
                case State.PREPARE:
                    OnPrepare();
                    break;
                case State.ACTIVE:
                    OnActive();
                    break;
            }

            yield return null;
        }
    }

    void OnDefault() {
    }

    void OnPrepare()
    {
        // isPlaying turns false when the one-shot clip from PrepareDeco has ended, which ends this
        // step on that frame.
        if (m_Anim.isPlaying == false)
        {
            m_state = State.END;
        }
    }

    void OnActive()
    {
        if (m_Anim.isPlaying == false)
        {
            m_state = State.END;
        }
    }

    private void ResetAll()
    {
        // Loop mode keeps the active clip repeating as the idle look, unlike the one-shot plays in
        // PrepareDeco and StartDeco.
        m_Anim.wrapMode = WrapMode.Loop;
        m_Anim.Play(GetAnimationName("ACORNBENCH_active_Squirrel"));
        m_state = State.DEFAULT;
    }

    /// <summary>
    /// 利用可能な出入り口の配列を取得する.
    /// </summary>
    /// <returns>利用可能な出入り口の配列.</returns>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(new[] { m_EntryPoint });
    }

    /// <summary>
    /// アニメーションが有効か.
    /// </summary>
    /// <returns>アニメーションが有効ならtrue.</returns>
    public override bool IsAnimationEnable()
    {
        return IsAllBusy() == false ? true : false;
    }

    /// <summary>
    /// 終了
    /// </summary>
    /// <param name="_type">終了する行動種別.</param>
    public void Finish(ActionType _type)
    {
        ResetAll();

        // Clears only this action's bit; & 31 keeps the shift within 0..31, so CUSTOMER_00 clears
        // bit 1.
        m_useBit &= ~(1 << ((int)_type & 31));

        if(m_useBit == 0)
        {
            ResetAll();
        }
    }

    /// <summary>
    /// 使用可能か.
    /// </summary>
    /// <param name="chara">デコパーツを使用するキャラクター.</param>
    /// <returns>使用可能ならtry.</returns>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if (IsAllBusy() == true)
        {
            //使用中.
            return null;
        }

        //キャラクター座標を求める
        Vector3 characterPosition = chara.transform.localPosition - transform.localPosition;

        //出入り座標を求める
        Vector3 entryPos = RevisionTurn(m_EntryPoint);

        {
            //距離を求める
            var dist = (entryPos - characterPosition);
            // Both points are relative to the bench's local position, and comparing squared
            // lengths against the squared limit needs no square root.
            if (dist.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                //近いキャラクターではない.
                return null;
            }
            //有効な行動を取得する
            var type = GetFreeAction();
            if(type == ActionType.MAX)
            {
                return null;
            }
            //使用フラグを立てる
            m_useBit |= 1 << ((int)type & 31);

            //パラメーターを生成する
            var param = new RoutineParam();

            //本来の出入り座標ではなく、近いキャラクターの出入り座標.
            param.entryPoint = entryPos;
            //他のパーツは近い出入り口を取得した後に回転しているが、
            //このデコパーツは先に「RevisionTurn」で回転したものから結果を取得している
            param.standPoint = RevisionTurn(m_StandPoint);
            param.sitPoint = RevisionTurn(m_SitPoint);
            param.type = type;

            // A null return anywhere above means the character cannot use the bench now; otherwise
            // the param carries the state the character switches to.
            return CreateParam(CharacterState.Decoparts_AcornBench, param);
        }
    }

    public ActionType GetFreeAction()
    {
        // With the only bit already set there is nothing to choose from.
        if (!IsFreeAction(ActionType.BIT_CUSTOMER_00))
        {
            return ActionType.MAX;
        }

        // 選択肢をデータとして保持.
        var LookUp = new Dictionary<int, int> {
            { (int)ActionType.BIT_CUSTOMER_00, (int)ActionType.CUSTOMER_00 },
        };

        // 配列をGuidでソートしたものをリストに.
        var shaffuled = LookUp.Keys.OrderBy(key => Guid.NewGuid()).ToList();
        // Keys are ordered by fresh random Guids, which shuffles them; with one entry the result
        // is always CUSTOMER_00.
        foreach (int key in shaffuled)
        {
            if (IsFreeAction((ActionType)key))
            {
                return (ActionType)LookUp[key];
            }
        }

        return ActionType.MAX;
    }

    /// <summary>
    /// 指定した行動が使用されているか
    /// </summary>
    /// <param name="_typeBit">行動の作動チェック用ビット</param>
    /// <returns>falseで使用中</returns>
    private bool IsFreeAction(ActionType _typeBit)
    {
        // True unless every bit of _typeBit is set in m_useBit; for a multi-bit mask this means at
        // least one bit is still clear.
        return !((m_useBit & (int)_typeBit) == (int)_typeBit);
    }
}
