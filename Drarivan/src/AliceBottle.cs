/*
 * Manages a bottle decoration with several entry points, each with its own middle point, action
 * point and ActionState taken from parallel inspector arrays. IsUsable gives a nearby character
 * the first free entry, marks its bit in used and returns a RoutineParam. That param's useFlag and
 * index are later passed back to Finish to release the entry. simultaneousUse decides whether one
 * claimed entry blocks the whole bottle or whether each entry is claimed on its own. ToggleLid
 * plays a lid clip and fades the lid sprite and then the water, KillPlay clears the play and fades
 * them back in, and RippleCreate spawns ripples at given points.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// 不思議の国のアリスの、ビン.
/// </summary>
public class AliceBottle : DecopartsManager
{
    /// <summary>
    /// 行動者
    /// </summary>
    public enum ActionState
    {
        ACTOR,      //行動者
        VISITOR,    //訪れて見て回る人
    }

    public enum ActorStateType
    {
        BOTTLE,
        BATH,
    }

    /// <summary>
    /// 開始の座標などのパラメータ.
    /// </summary>
    [Serializable]
    public class RoutineParam
    {
        public ActionState State;
        public Vector3 entryPoint;
        public Vector3 middlePoint;
        public Vector3 actionPoint;
        public int index;
        public int useFlag;
        public bool ready;
    }


    /// <summary>
    /// Filled through AddHasRoute; Awake replaces it with an empty list, and KillPlay or Finish for
    /// entry 0 clear it.
    /// </summary>
    [SerializeField]private List<RoutineParam> m_HasRoute;
    [SerializeField] private float m_WaitTime = 6f; //振る舞いが溜まるまでの時間
    /// <summary>
    /// GetPlayTime draws a length between m_MinPlayTime and m_MaxPlayTime, which is 10 to 30 by
    /// default.
    /// </summary>
    [SerializeField] private float m_MinPlayTime = 10f; //行動可能な最低時間
    [SerializeField] private float m_MaxPlayTime = 30f; //行動可能な最高時間(設計)

    /// <summary>
    /// たまるまでの時間
    /// </summary>
    public float WaitTime { get { return m_WaitTime; } }

    /// <summary>
    /// Character currently acting; ResetCharacter and KillPlay clear it.
    /// </summary>
    [SerializeField]private Character m_Actor = null;
    public Vector3 BaseOffset = new Vector3(0, 0, 0.012f);
    [SerializeField] private ActorStateType m_ActorStateType = ActorStateType.BOTTLE;
    /// <summary>
    /// Exposed through LimitTime and reset to zero by every Finish.
    /// </summary>
    [SerializeField] private float m_limitTime = 0f;
    public float LimitTime
    {
        get { return m_limitTime; }
        set { m_limitTime = value; }
    }
    public ActorStateType StateType
    {
        get { return m_ActorStateType; }
    }
    public Character Actor
    {
        get { return m_Actor; }
        set { m_Actor = value; }
    }
    /// <summary>
    /// State passed to CreateParam in IsUsable; as a public field it can be set differently per
    /// bottle.
    /// </summary>
    public CharacterState changeState = CharacterState.Decoparts_AliceBottle;
    /// <summary>
    /// 開始座標の配列.
    /// </summary>
    [SerializeField]
    private Vector3[] m_EntryPoints;
    /// <summary>
    /// Actor が中継してから移動する地点.
    /// </summary>
    [SerializeField]
    private Vector3[] m_MiddlePoints;
    /// <summary>
    /// ジャンプして移動する地点.
    /// </summary>
    [SerializeField]
    private Vector3[] m_ActionPoints;
    /// <summary>
    /// 振る舞いインデックス.
    /// </summary>
    [SerializeField]
    private ActionState[] m_States;
    /// <summary>
    /// 同時利用可能.
    /// </summary>
    [SerializeField]
    private bool simultaneousUse = false;
    /// <summary>
    /// ウサギのジャンプ時間.
    /// </summary>
    public float waitTimeOnTop = 0.5f;
    /// <summary>
    /// ウサギが座っている時間.
    /// </summary>
    public float SitTime = 0.4f;
    /// <summary>
    /// ウサギが飛ぶ高さ.
    /// </summary>
    public float JumpHeight = 4f;
    /// <summary>
    /// ジャンプするときのオフセット
    /// </summary>
    public Vector3 JumpOffset = new Vector3(0, 0, 0);
    /// <summary>
    /// 開始利用中フラグ配列.
    /// </summary>
    private int used;

    /// <summary>
    /// Lid animation. Its object also carries the exSprite that _Fade changes, and ToggleLid puts
    /// it back at m_LidPos when stopping.
    /// </summary>
    [SerializeField]
    private Animation m_Lid;
    [SerializeField]
    private exSprite m_Water;

    [SerializeField]
    private Vector3 m_LidPos;
    [SerializeField]
    private GameObject m_RipplePrefab;
    [SerializeField]
    private Vector3 m_RippleOffset;
    /// <summary>
    /// Duration of each of the two fades, lid first and then water, so a full fade lasts twice this
    /// long.
    /// </summary>
    [SerializeField]
    private float m_FadeTime = 1.2f;

    [SerializeField]
    private GameObject m_WaterRoot;

    [SerializeField]
    private bool enableBaseRoute;

    /// <summary>
    /// ルートデータを追加する
    /// </summary>
    /// <param name="pRoute"></param>
    public void AddHasRoute(RoutineParam pRoute)
    {
        m_HasRoute.Add(pRoute);
    }

    /// <summary>
    /// 利用可能な開始座標の配列を取得する.
    /// </summary>
    /// <returns>利用可能な開始座標の配列.</returns>
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints);
    }

    /// <summary>
    /// 使用中か.
    /// </summary>
    /// <returns>使用中ならtrue.</returns>
    public override bool IsBusy()
    {
        // Any claimed entry bit counts as busy, whatever simultaneousUse says.
        return 0 != used;
    }

    /// <summary>
    /// 全て使用中か.
    /// </summary>
    /// <returns>全て使用中ならtrue.</returns>
    public override bool IsAllBusy()
    {
        // 同時に使用できないなら、使用できないインデックスが含まれていればアウト.
        // 同時に使用できるなら、配列番号をビットで表したもの、が全て1ならアウト.
        return (!simultaneousUse && (used != 0)) || (simultaneousUse && (used == ((1 << m_EntryPoints.Length) - 1)));
    }

    /// <summary>
    /// アニメーションが再生中か.
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        // Without shared use the bottle counts as playing once one entry is claimed; with shared
        // use, only once every entry is.
        return !simultaneousUse ? IsBusy() : IsAllBusy();
    }

    /// <summary>
    /// With shared use only the entry's own bit matters, e.g. index 2 tests used &amp; 4; otherwise
    /// any claim makes every entry busy. IsAllBusy uses the same rule, so with three entries the
    /// bottle is full at used 7 when shared, or at any nonzero used when not.
    /// </summary>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // 同時に使用できないなら、使用できないインデックスが含まれていればアウト.
        if (simultaneousUse)
        {
            // 同時に使用できるなら、配列番号をビットで表したもの、が1ならアウト.
            return ((1 << entryPointIndex) & used) != 0;
        }
        else
        {
            return used != 0;
        }

    }

    /// <summary>
    /// 終了
    /// </summary>
    /// <param name="pFlag">使用フラグ.</param>
    /// <param name="pIndex">出入り口のインデックス.</param>
    public void Finish(int pFlag, int pIndex)
    {
        // pFlag is the useFlag from the RoutineParam, so only that entry's bit is cleared, while
        // the limit time resets on every finish.
        used &= ~pFlag;
        m_limitTime = 0f;
        // Routes are dropped only when the entry at index 0 finishes.
        if (pIndex == 0)
        {
            m_HasRoute.Clear();
        }
    }

    public void ResetCharacter()
    {
        if (m_Actor != null)
        {
            m_Actor = null;
        }
    }

    public void ToggleWaterRoot(bool pVisible)
    {
        if (m_WaterRoot != null)
        {
            // SetActive is called only when the visibility actually changes.
            if (pVisible && !m_WaterRoot.activeSelf)
            {
                m_WaterRoot.SetActive(pVisible);
            }
            else if (!pVisible && m_WaterRoot.activeSelf)
            {
                m_WaterRoot.SetActive(pVisible);
            }
        }
    }

    public void RippleCreate(Vector3 pPoint)
    {
        if (m_RipplePrefab != null)
        {
            var ripple = GameObject.Instantiate(m_RipplePrefab);
            // The offset is turn-corrected before it is added to the given world point.
            ripple.transform.position = pPoint + RevisionTurn(m_RippleOffset);
            ripple.transform.rotation = Quaternion.identity;
            ripple.SetParent(transform);
            ripple.SetActive(true);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        used = 0; //ルートに関する変数リセット
        // Any list set in the inspector is replaced here, so routes start empty each time the
        // component wakes.
        m_HasRoute = new List<RoutineParam>();
    }

    public void KillPlay()
    {
        m_HasRoute.Clear();
        ResetCharacter();
        // Stops the lid clip and returns the lid to m_LidPos before the fade-in below.
        ToggleLid(false);
        // Fades the lid and then the water back in, while the water root is hidden right after.
        StartCoroutine(_Fade(true));
        ToggleWaterRoot(false);
    }

    public void ToggleLid(bool pPlay = true, bool pReverse = false)
    {
        if (m_Lid == null)
        {
            return;
        }

        if (pPlay)
        {
            // pReverse picks the clip and also sets the fade direction: forward play fades the lid
            // and water out, and reverse play fades them in.
            string tAnimName = !pReverse ? "ALICEBOTTLE_LID" : "ALICEBOTTLE_LID_REVERSE";
            if (!pReverse)
            {
                m_Lid.Play(tAnimName);
            }
            else
            {
                m_Lid.Play(tAnimName);
            }
            StartCoroutine(_Fade(pReverse));
        }
        else
        {
            m_Lid.Stop();
            m_Lid.transform.localPosition = m_LidPos;
        }
    }

    IEnumerator _Fade(bool pVisible)
    {
        // Alpha follows _t / m_FadeTime, e.g. with 1.2 seconds the alpha is 0.5 at 0.6 seconds; a
        // fade time of zero or less skips the loop and only sets enabled.
        for (var _t = 0f; _t < m_FadeTime; _t += Time.deltaTime)
        {
            if (pVisible == true)
            {
                // The sprite is enabled before fading in; when fading out it stays enabled until
                // the loop ends.
                m_Lid.gameObject.GetComponent<exSprite>().enabled = pVisible;
                m_Lid.gameObject.GetComponent<exSprite>().color = Color.Lerp(new Color(1f, 1f, 1f, 0), Color.white, _t / m_FadeTime);
            }
            else
            {
                m_Lid.gameObject.GetComponent<exSprite>().color = Color.Lerp(Color.white, new Color(1f, 1f, 1f, 0), _t / m_FadeTime);
            }
            yield return null;
        }
        // The last loop frame can stop short of full alpha, so the sprite is set fully on or off
        // here.
        m_Lid.gameObject.GetComponent<exSprite>().enabled = pVisible;

        // Waits for the water fade, so the water starts only after the lid is done.
        yield return StartCoroutine(_FadeWater(pVisible));
    }

    IEnumerator _FadeWater(bool pVisible)
    {
        for (var _t = 0f; _t < m_FadeTime; _t += Time.deltaTime)
        {
            if (pVisible == true)
            {
                m_Water.enabled = pVisible;
                m_Water.color = Color.Lerp(new Color(1f, 1f, 1f, 0), Color.white, _t / m_FadeTime);
            }
            else
            {
                m_Water.color = Color.Lerp(Color.white, new Color(1f, 1f, 1f, 0), _t / m_FadeTime);
            }
            yield return null;
        }
        m_Water.enabled = pVisible;

        yield return null;
    }

    public float GetPlayTime()
    {
        // Unity's float Random.Range returns a value between the two limits, both included.
        return UnityEngine.Random.Range(m_MinPlayTime, m_MaxPlayTime);
    }
    /// <summary>
    /// 使用可能か.
    /// </summary>
    /// <param name="chara">デコパーツを使用するキャラクター.</param>
    /// <returns>使用可能な振る舞いインデックス.使用できなければnull.</returns>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if (IsAllBusy() == true)
        {
            //使用中.
            return null;
        }

        //キャラクター座標を求める
        Vector3 characterPosition = chara.transform.localPosition - transform.localPosition;
        // m_MiddlePoints, m_ActionPoints and m_States are indexed by the same i, so each must be
        // at least as long as m_EntryPoints. Entries are tried in order, and the first free, close
        // one is claimed.
        for (int i = 0; i < m_EntryPoints.Length; i++)
        {
            Vector3 entryPos = RevisionTurn(m_EntryPoints[i]);

            int bit = 1 << i;


            //既に他のキャラクターが利用中.
            if ((bit & used) != 0)
            {
                continue;
            }
            //距離を求める
            var dist = (entryPos - characterPosition);
            // Both points are relative to the bottle's local position, and squared lengths are
            // compared against the squared limit.
            if (dist.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                //近いキャラクターではない.
                continue;
            }
            //使用フラグを立てる
            used |= bit;

            //パラメーターを生成する
            var param = new RoutineParam();

            //他のパーツは近い出入り口を取得した後に回転しているが、
            //このデコパーツは先に「RevisionTurn」で回転したものから結果を取得している
            param.entryPoint = RevisionTurn(m_EntryPoints[i]);
            param.middlePoint = RevisionTurn(m_MiddlePoints[i]);
            param.actionPoint = RevisionTurn(m_ActionPoints[i]);
            param.State = m_States[i];
            // Example: with used at 0b001 and a character near entry 1, the bit is 2, used becomes
            // 0b011, useFlag is 2 and index is 1.
            param.useFlag = bit;
            param.index = i;

            return CreateParam(changeState, param);
        }
        return null;
    }
}
