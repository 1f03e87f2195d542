/*
 * Runs a tree house decoration that up to three characters can use at once, each claiming one of
 * three action bits in m_useBit. IsUsable checks that the character is near the single
 * turn-corrected entry point and picks a random free action. It sets that action's bit, counts the
 * character as entering and returns a RoutineParam of turn-corrected route points. Finish undoes
 * both the bit and the entering count and hides the squirrel. OpenDoor and CloseDoor keep a
 * request count, so the door stays open while any request is outstanding, and canEnter reads that
 * count.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 木の、ドングリの家.
/// </summary>
public class AcornHouse : DecopartsManager
{
    /// <summary>
    /// 行動種別
    /// </summary>
    public enum ActionType
    {
        CUSTOMER_00,
        CUSTOMER_01,
        CUSTOMER_02,
        /// <summary>
        /// MAX is 3 and sits before the bit values; GetFreeAction returns it as its no-free-action
        /// result.
        /// </summary>
        MAX,
        /// <summary>
        /// The bit values 1, 2 and 4 overlap the plain indices numerically (BIT_CUSTOMER_00 equals
        /// CUSTOMER_01). Only bit values belong in m_useBit, and only plain values are passed to
        /// Finish.
        /// </summary>
        BIT_CUSTOMER_00 = 1 << CUSTOMER_00,
        BIT_CUSTOMER_01 = 1 << CUSTOMER_01,
        BIT_CUSTOMER_02 = 1 << CUSTOMER_02,

        /// <summary>
        /// BIT_ALL is 7, meaning all three actions are taken.
        /// </summary>
        BIT_ALL = BIT_CUSTOMER_00 | BIT_CUSTOMER_01 | BIT_CUSTOMER_02,
    }

    /// <summary>
    /// 開始の座標などのパラメータ.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 standPoint;
        public Vector3 sitPoint;
        public Vector3 loftPreParePoint;
        public Vector3 restPoint;
        public Vector3 loftPoint;

        public ActionType type;
    }

    private enum State
    {
        DEFAULT,
        PREPARE,
        ACTIVE,
        FINISH,
        END
    };

    [SerializeField] private Vector3 m_EntryPoint; //!< 入店座標.
    [SerializeField] private Vector3 m_StandPoint; //!< 店から店員が出る座標.
    [SerializeField] private Vector3 m_SitPoint; //!< 店からお客が出る座標.
    [SerializeField] private Vector3 m_RestPoint; //!< 退店するまでの、ひと休み座標.
    [SerializeField] private Vector3 m_LoftPreParePoint; //!< ロフトする前の退店座標.
    [SerializeField] private Vector3 m_LoftPoint; //!< ロフトする座標.
    [SerializeField] GameObject m_Squirrel;
    [SerializeField] GameObject m_OpenDoor;
    [SerializeField] GameObject m_CloseDoor;
    [SerializeField] GameObject m_OpenWindow;
    [SerializeField] GameObject m_CloseWindow;
    private State m_state;                       //!< ステート.
    /// <summary>
    /// Counts open requests so overlapping users share the door; CloseDoor keeps it from going
    /// below zero.
    /// </summary>
    private int m_openRequestCount;              //!< ドアを開けるリクエスト回数.
    /// <summary>
    /// Raised in IsUsable and lowered in Finish; IsAnimationEnable is true only while it is zero.
    /// </summary>
    private int m_enteringCount;                 //!< 入店中のキャラクター数.
    private int m_useBit;                        //!< 使用フラグ.

    /// <summary>
    /// 初期化.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        m_useBit = 0;
        m_enteringCount = 0;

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

        // The string form is needed so that this stop matches the string start and Awake followed
        // by OnEnable leaves one loop running.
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
        // Entry index n tests bit 1 << n, so index 0 shares the bit claimed by CUSTOMER_00.
        return (m_useBit & bit) == bit;
    }

    public void PrepareDeco()
    {
        m_state = State.PREPARE;
    }

    public void StartDeco()
    {
        m_state = State.ACTIVE;
    }

    public void ReleaseDeco()
    {
        m_state = State.FINISH;
    }

    public bool IsStateEnd()
    {
        return (m_state == State.END);
    }

    /// <summary>
    /// PREPARE, ACTIVE and FINISH each last one pass because their handlers set END. IsStateEnd
    /// therefore turns true on the first pass after PrepareDeco, StartDeco or ReleaseDeco is
    /// called.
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
                case State.FINISH:
                    OnRelease();
                    break;
            }

            yield return null;
        }
    }

    void OnDefault()
    {
    }

    void OnPrepare()
    {
        m_state = State.END;
    }

    void OnActive()
    {
        m_state = State.END;
    }

    void OnRelease()
    {
        m_state = State.END;
    }

    private void ResetAll()
    {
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
        // 入店中のキャラクターがいなければアニメーション有効.
        return (m_enteringCount == 0) ? true : false;
    }

    /// <summary>
    /// 終了
    /// </summary>
    /// <param name="_type">終了する行動種別.</param>
    public void Finish(ActionType _type)
    {
        // The squirrel object is hidden whenever any user finishes, even while others still hold
        // bits.
        m_Squirrel.SetActive(false);
        ResetAll();

        // Example: with m_useBit at 0b101, Finish(CUSTOMER_02) clears 1 << 2 and leaves 0b001.
        m_useBit &= ~(1 << ((int)_type & 31));

        // The guard keeps an extra Finish from driving the entering count negative.
        if (m_enteringCount > 0)
        {
            m_enteringCount--;
        }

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
            // Both points are relative to the house's local position, and squared lengths are
            // compared so no square root is needed.
            if (dist.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                //近いキャラクターではない.
                return null;
            }
            //有効な行動を取得する
            var type = GetFreeAction();
            if (type == ActionType.MAX)
            {
                return null;
            }
            //使用フラグを立てる
            m_useBit |= 1 << ((int)type & 31);
            // The bit and the entering count rise together here and fall together in Finish.
            m_enteringCount++;

            //パラメーターを生成する
            var param = new RoutineParam();

            //本来の出入り座標ではなく、近いキャラクターの出入り座標.
            param.entryPoint = entryPos;

            //他のパーツは近い出入り口を取得した後に回転しているが、
            //このデコパーツは先に「RevisionTurn」で回転したものから結果を取得している
            param.standPoint = RevisionTurn(m_StandPoint);
            param.sitPoint = RevisionTurn(m_SitPoint);
            param.restPoint = RevisionTurn(m_RestPoint);
            param.loftPoint = RevisionTurn(m_LoftPoint);
            param.loftPreParePoint = RevisionTurn(m_LoftPreParePoint);
            param.type = type;

            return CreateParam(CharacterState.Decoparts_AcornHouse, param);
        }
    }

    /// <summary>
    /// 空いている行動を取得する
    /// </summary>
    /// <returns>空いている行動種別. 無ければMAX</returns>
    public ActionType GetFreeAction()
    {
        // IsFreeAction with the full mask is false only when all three bits are set, so a full
        // house returns MAX here.
        if (!IsFreeAction(ActionType.BIT_ALL))
        {
            return ActionType.MAX;
        }

        // 選択肢をデータとして保持.
        var LookUp = new Dictionary<int, int> {
            { (int)ActionType.BIT_CUSTOMER_00, (int)ActionType.CUSTOMER_00 },
            { (int)ActionType.BIT_CUSTOMER_01, (int)ActionType.CUSTOMER_01 },
            { (int)ActionType.BIT_CUSTOMER_02, (int)ActionType.CUSTOMER_02 },
        };

        // 配列をGuidでソートしたものをリストに.
        var shaffuled = LookUp.Keys.OrderBy(key => Guid.NewGuid()).ToList();
        // Keys are shuffled by random Guids. Example: with m_useBit at 0b011, only key 4 passes
        // IsFreeAction whatever the order, so CUSTOMER_02 is returned.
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
        return !((m_useBit & (int)_typeBit) == (int)_typeBit);
    }

    /// <summary>
    /// ドアを開く.
    /// </summary>
    public void OpenDoor()
    {
        m_OpenDoor.SetActive(true);
        m_CloseDoor.SetActive(false);
        // Every call adds a request, even when the door is already open.
        m_openRequestCount++;
    }

    /// <summary>
    /// ドアを閉める.
    /// </summary>
    public void CloseDoor()
    {
        // Example: two characters open the door (count 2); the first close leaves 1 and the door
        // open, and the second reaches 0 and swaps to the closed object.
        if (m_openRequestCount > 0)
        {
            m_openRequestCount--;
        }

        if (m_openRequestCount == 0)
        {
            m_OpenDoor.SetActive(false);
            m_CloseDoor.SetActive(true);
        }
    }

    /// <summary>
    /// ドアの開閉状態を参照し、入店できるか判定する.
    /// </summary>
    /// <returns>入店できるか.</returns>
    public bool canEnter()
    {
        // ドア開けのリクエストがあれば入店できる.
        return (m_openRequestCount > 0) ? true : false;
    }

    /// <summary>
    /// 窓を開く.
    /// </summary>
    public void OpenWindow()
    {
        // The window is a plain swap of two objects with no count, so one CloseWindow closes it
        // for everyone.
        m_OpenWindow.SetActive(true);
        m_CloseWindow.SetActive(false);
    }

    /// <summary>
    /// 窓を閉める.
    /// </summary>
    public void CloseWindow()
    {
        m_OpenWindow.SetActive(false);
        m_CloseWindow.SetActive(true);
    }
}
