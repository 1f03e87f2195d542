/*
 * Runs a ride decoration that is either BALL or COMA, chosen by TargetType. IsUsable gives a
 * character the first free entry point in reach, marks it in the used bitmask, remembers the
 * character and returns entry, middle and action points for the changeState state; Finish releases
 * the slot, clears Playing and stops both the ball and COMA animations. Stopping either one starts
 * _BallReset, which eases m_Target back to the decoration origin, and the COMA path also fades its
 * still, moving and shadow sprites over two seconds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// サーカスの玉乗りのギミックのスクリプト
/// </summary>
public class CircusBalanceBall : DecopartsManager
{
    public enum DECOTYPE
    {
        BALL = 0,
        COMA = 1,
    }
    public enum MOVE_DIRECTION : byte
    {
        TOP,
        RIGHT,
        BOTTOM,
        LEFT,
    }
    /// <summary>
    /// Per-use data returned through CreateParam; its points are already turned to match the
    /// decoration's facing.
    /// </summary>
    public class RoutineParam
    {
        public MOVE_DIRECTION dir;
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public Vector3 middlePoint;
        public int index;
        public int useFlag;
    }

    /// <summary>
    /// Parallel per slot: m_MiddlePoints and m_ActionPoints are read with entry point indices, so
    /// they must be at least as long as m_EntryPoints.
    /// </summary>
    [SerializeField] protected Vector3[] m_EntryPoints;
    [SerializeField] protected Vector3[] m_MiddlePoints;
    [SerializeField] protected Vector3[] m_ActionPoints;

	[SerializeField] private bool simultaneousUse;
	/// <summary>
	/// Bitmask of occupied slots, with bit i for m_EntryPoints[i].
	/// </summary>
	private int used;

    [SerializeField]
    public  float               m_StayAnimTime = 0.8f;
    [SerializeField]
    public  int                 m_MinStayCount = 3;
    [SerializeField]
    public  int                 m_MaxStayCount = 5;
    [SerializeField]
    private exSpriteAnimation   m_Anime;
    [SerializeField]
    private int                 m_EnteringCount = 0;
    [SerializeField]
    private MOVE_DIRECTION[]    m_dir;
    /// <summary>
    /// moveTime, moveSpeed and thresholdPointReachTime are exposed read-only below;
    /// thresholdPointReachTime also sets how long _BallReset takes to ease the target home.
    /// </summary>
    [SerializeField]
    private float               moveTime = 16.0f;
    [SerializeField]
    private float               moveSpeed = 2.0f;
    [SerializeField]
    private float               thresholdPointReachTime = 0.4f;
    [SerializeField]
    private int                 m_MaxEnteringCount = 1;
    [SerializeField]
    private Character           m_Character;
    [SerializeField]
    private Transform           m_Target;
    [SerializeField]
    private                     exSprite m_StopSprite;
    [SerializeField]
    private                     exSprite m_MoveSprite;
    [SerializeField]
    private                     exSprite m_ShadowSprite;
    [SerializeField]
    private Vector3             m_currentPosition = Vector3.zero;
    public DECOTYPE TargetType = DECOTYPE.BALL;
    [SerializeField]
    private                     bool enableBaseRoute;
    [SerializeField] public CharacterState changeState = CharacterState.Decoparts_CircusBalanceBall;
    public                      float MoveTime { get { return moveTime; } }
    public                      float MoveSpeed { get { return moveSpeed; } }
    public                      float ThresholdPointReachTime { get { return thresholdPointReachTime; } }
    public                      Vector3 CurrentPosition { get { return m_currentPosition; } }


    /// <summary>
    /// While set, this blocks IsUsable and makes IsAllBusy true; Finish clears it.
    /// </summary>
    public                      bool Playing { get; set; }
    public                      Transform Target { get { return m_Target; } }

    /// <summary>
    /// During a ride with a known character, the target and the character keep their current local
    /// positions; otherwise the target snaps back to the origin.
    /// </summary>
    public override void TapAction()
    {
        if (Playing && m_Character != null)
        {
            m_Target.localPosition = m_Target.localPosition;
            m_Character.transform.localPosition = m_Character.transform.localPosition;
        }
        else
            m_Target.localPosition = Vector3.zero;
    }

    public MOVE_DIRECTION GetMoveDirection()
    {
        // The integer Random.Range excludes its upper bound, so each element of m_dir can be
        // picked; m_dir must not be empty.
        return m_dir[UnityEngine.Random.Range(0, m_dir.Length)];
    }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints);
    }

    public override bool IsBusy()
    {
        return 0 != used;
    }

    public override bool IsAllBusy()
    {
        // Playing counts as fully busy even when slots are free.
        return (!simultaneousUse && 0 != used || simultaneousUse && used == (1 << m_EntryPoints.Length) - 1) || Playing;
    }

    public override bool IsPlayingAnimation()
    {
        // Without simultaneous use one rider is enough to report playing; with it every slot must
        // be taken or Playing must be set.
        return !simultaneousUse ? IsBusy() : IsAllBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return simultaneousUse ? 0 != ((1 << entryPointIndex) & used) : 0 != used;
    }

    public void Finish(int pIndex)
    {
        // pIndex is a slot mask (RoutineParam.useFlag), not an index; e.g. 2 clears slot 1.
        used &= ~pIndex;
        Playing = false;

        BallAnime(false);       //ボールのアニメを終了
        ComaAnime(false);       //コマアニメを終了
    }

    public void KillPlay()
    {
    }

    protected override void Awake()
    {
        base.Awake();
        used = 0;
        Playing = false;
    }

    /// <summary>
    /// 特弐アニメを再生できるか
    /// </summary>
    public bool CanComaEvent() 
    {
        return m_StopSprite != null && m_MoveSprite != null && m_ShadowSprite != null;
    }

    /// <summary>
    /// ボールのアニメを再生
    /// </summary>
    public void BallAnime(bool playing)
    {
        if (m_Anime != null)
        {
            // The component and its auto-play are switched on or off together with the clip.
            m_Anime.enabled = playing;
            m_Anime.playAutomatically = playing;
            if (playing)
            {
                // The clip is looked up by the GameObject's name, so a renamed object needs a clip
                // with the matching name.
                m_Anime.Play(gameObject.name.ToString());
            }
            else
            {
                m_Anime.Stop();
                StartCoroutine(_BallReset());
            }
        }
    }

    /// <summary>
    /// コマアニメを再生
    /// </summary>
    public void ComaAnime(bool playing) 
    {
        // Needs all three sprites; without them the call does nothing at all, not even the reset.
        if (CanComaEvent())
        {
            // The fade and the move clip start in the same frame, and the fade then runs as a
            // coroutine over two seconds.
            StartCoroutine(_Fade(playing));
            _ComaAnime(playing);
            if (!playing)
            {
                StartCoroutine(_BallReset());
            }
        }
    }

    public void ComaReverseAnime()
    {
        _ComaAnime(false);
    }

    private void _ComaAnime(bool playing) 
    {
        // The target returns to the origin before either clip, and the moving sprite is placed 0.1
        // toward negative z from its parent's origin.
        m_Target.localPosition = Vector3.zero;
        m_MoveSprite.transform.localPosition = new Vector3(0, 0, -0.1f);
        Animation anime = m_MoveSprite.gameObject.GetComponent<Animation>();
        if (anime != null)
        {
            string name = gameObject.name.ToString();
            if (playing)
            {
                // Clip names add suffixes to the object name: for an object named X, _move or
                // _move_reverse, plus __Turn when turned, e.g. X_move_reverse__Turn.
                name = !IsTurned() ? name + "_move" : name + "_move" + "__Turn";
            }
            else
            {
                name = !IsTurned() ? name + "_move_reverse" : name + "_move_reverse" + "__Turn";
            }

            anime.Play(name);
        }
    }
    /// <summary>
    /// コマ回しの見た目を変化させる
    /// </summary>
    private IEnumerator _Fade(bool playing) 
    {
        float _t = 0.0f;
        while (_t < 2.0f)
        {
            // Enabled flags are reapplied every frame: move and shadow sprites are on only while
            // starting, and the still sprite is on only while stopping.
            m_MoveSprite.enabled = playing;
            m_ShadowSprite.enabled = playing;
            m_StopSprite.enabled = !playing;
            if (playing)
            {
                // Alpha follows _t / 2: e.g. at _t = 0.5 s the sprites fading in have alpha 0.25
                // and the one fading out has 0.75.
                m_MoveSprite.color = Color.Lerp(new Color(1.0f, 1.0f, 1.0f, 0.0f), Color.white, _t / 2.0f);
                m_ShadowSprite.color = Color.Lerp(new Color(1.0f, 1.0f, 1.0f, 0.0f), Color.white, _t / 2.0f);
                m_StopSprite.color = Color.Lerp(Color.white, new Color(1.0f, 1.0f, 1.0f, 0.0f), _t / 2.0f);
                yield return null;
            }
            else
            {
                m_MoveSprite.color = Color.Lerp(Color.white, new Color(1.0f, 1.0f, 1.0f, 0.0f), _t / 2.0f);
                m_ShadowSprite.color = Color.Lerp(Color.white, new Color(1.0f, 1.0f, 1.0f, 0.0f), _t / 2.0f);
                m_StopSprite.color = Color.Lerp(new Color(1.0f, 1.0f, 1.0f, 0.0f), Color.white, _t / 2.0f);
                yield return null;
            }
            
            _t += Time.deltaTime;
        }

        yield return null;
    }

    private IEnumerator _BallReset() 
    {
        // Each frame lerps from the current position by t / _time, so the ease compounds; after
        // thresholdPointReachTime (0.4 s by default) the target snaps to zero.
        var _time = thresholdPointReachTime;
        float t = 0;
        while (t < _time)
        {
            m_Target.localPosition = Vector3.Lerp(m_Target.localPosition, Vector3.zero, t / _time);
            t += Time.deltaTime;
            yield return null;
        }
        m_Target.localPosition = Vector3.zero;
        yield return null;
    }

    protected override Param IsUsable(Character chara)
    {
		// Without simultaneous use any held slot blocks new riders, and Playing blocks them in
		// both modes.
		if ((!simultaneousUse && 0 != used) || Playing) return null;

        Vector3 pos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < m_EntryPoints.Length; ++i)
        {
            Vector3 entry   = RevisionTurn(m_EntryPoints[i]);
            int     useFlag = 1 << i;

            // 他のキャラが使用中ならば
            if ((useFlag & used) != 0) continue;

            // 入り口地点から一定距離にキャラクターがいるか
            if ((entry - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

            // The bit is set before the parameters are built, so this slot isn't offered again
            // until Finish.
            used |= useFlag;	// 使用中のマーク
            // Only the latest rider is remembered, and TapAction reads it.
            m_Character = chara;


            RoutineParam param = new RoutineParam();
            param.entryPoint    = RevisionTurn(m_EntryPoints[i]);
            param.middlePoint   = RevisionTurn(m_MiddlePoints[i]);
            param.actionPoint   = RevisionTurn(m_ActionPoints[i]);
            param.index         = i;
            param.useFlag       = useFlag;

            //ステートマシーンに渡すパラメーター型を作成
            return CreateParam(changeState, param);
        }

        return null;
    }
}
