/*
 * Manages a bath with several seats and records taken seats as bits in sits. Seat i uses entry,
 * jump, sit and exit point i. IsUsable gives a nearby character the first free seat whose entry
 * point is in range. If the bath is empty and a percent roll against the character's
 * CenterSleepOnWhiteBench succeeds, it instead seats the character alone at the centre point and
 * takes every bit. catCount is tracked separately: IsUsable raises it, CatRelease lowers it, and
 * Finish clears a seat's bits and, once catCount is 0, closes the lid and stops the smog. Lid
 * helpers, a visibility-gated ripple spawner and IsAnimating round out the part.
 */
using UnityEngine;

public class GoemonBath : DecopartsManager
{
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 jumpPoint;
        public Vector3 sitPoint;
        public Vector3 playPoint;
        public Vector3 exitPoint;
        public Vector3 particlePoint;
        public bool lonely;
        public bool bath;

        public float sitStartTiming;
        public float sitTime;

        public float actionMinTime;
        public float actionMaxTime;

        public float playingMinTime;
        public float playingMaxTime;

        public float closeMinTime;
        public float closeMaxTime;

        public int termCountMin;
        public int termCountMax;
        public int jumpCountMin;
        public int jumpCountMax;
        public int jumpRate;

        public int catCount;

        public int index;
        public int useMask;

        public GameObject ripple;

        public GameObject fire;

        public ParticleEmitter smog;
    }


    /// <summary>
    /// Indexed together with m_ExitPoints, m_JumpPoints and m_SitPoints, so those arrays need at
    /// least as many entries as this one.
    /// </summary>
    [SerializeField] private Vector3[] m_EntryPoints;
    [SerializeField] private Vector3[] m_JumpPoints;
    [SerializeField] private Vector3[] m_SitPoints;
    [SerializeField] private Vector3 m_PlayPoint;
    [SerializeField] private Vector3[] m_ExitPoints;
    [SerializeField] private Vector3 m_ParticlePoint;
    [SerializeField] private GameObject m_GoemonLid;
    [SerializeField] private GameObject m_GoemonBath;
    [SerializeField] private GameObject m_Fire;
    [SerializeField] private ParticleEmitter m_Smog;
    [SerializeField] public GameObject m_RippleParticle;

    [SerializeField] private float m_ActionMinTime = 30.0f;
    [SerializeField] private float m_ActionMaxTime = 60.0f;
    [SerializeField] private float m_SitTime = 0.8f;
    [SerializeField] private float m_SitStartTiming = 0.7f;
    [SerializeField] private float m_SideSitTime = 0.8f;
    [SerializeField] private float m_SideSitStartTiming = 0.7f;
    [SerializeField] private float m_PlayingMinTime = 30.0f;
    [SerializeField] private float m_PlayingMaxTime = 60.0f;
    [SerializeField] private int m_CloseMinTime = 10;
    [SerializeField] private int m_CloseMaxTime = 20;
    [SerializeField] private int m_JumpRate = 50;
    [SerializeField] private int m_TermCountMin = 1;
    [SerializeField] private int m_TermCountMax = 4;
    [SerializeField] private int m_JumpCountMin = 3;
    [SerializeField] private int m_JumpCountMax = 3;

    private CharacterState changeState = CharacterState.Decoparts_GoemonBath;
    /// <summary>
    /// When false, the solo branch is never taken, and ripple, fire and smog are not passed on.
    /// </summary>
    [SerializeField] private bool m_IsBath = true;

    /// <summary>
    /// Bitmask of taken seats, with bit i for seat i; a solo use stores -1, which marks every seat
    /// taken.
    /// </summary>
    private int sits;
    /// <summary>
    /// Characters admitted and not yet released; only IsUsable, CatRelease and ResetParam change
    /// it, and it is independent of sits.
    /// </summary>
    private int catCount;
    private Vector3 m_LidDefaultPosition;
    private UnityEngine.Animation m_LidAnimation;

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints);
    }

    public override bool IsBusy()
    {
        return sits != 0;
    }
    public override bool IsAllBusy()
    {
        // One bit per sit point; for example, 3 seats give 0b111 = 7, and all-busy means all of
        // those bits are set.
        var value = (1 << m_SitPoints.Length) - 1;
        return (sits & value) == value;
    }
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // After a solo use sits is -1, so every index reads busy until Finish(-1).
        return (sits & (1 << entryPointIndex)) != 0;
    }
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    public void Finish(int useMask)
    {
        // Clears only the bits this user held, so other seats stay taken.
        sits &= ~useMask;

        // The lid closes only if catCount has already reached 0, so the last user's CatRelease
        // must run before its Finish.
        if (catCount == 0)
        {
            StopLidAnimation();
            PlayLidCloseAnimation();
            if (m_Smog != null)
                m_Smog.emit = false;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        sits = 0;
        catCount = 0;
        // The lid's starting pose is captured for LidSetDefault; the lid helpers all use
        // m_LidAnimation, so m_GoemonLid needs an Animation component.
        m_LidDefaultPosition = m_GoemonLid.transform.localPosition;
        m_LidAnimation = m_GoemonLid.GetComponent<UnityEngine.Animation>();
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if (IsAllBusy() == true)
        {
            return null;
        }

        var diff = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < m_EntryPoints.Length; ++i)
        {
            var entry = RevisionTurn(m_EntryPoints[i]);
            // Read before the free and range checks, so m_ExitPoints[i] must exist for every entry
            // index.
            var exit = RevisionTurn(m_ExitPoints[i]);
            var mask = 1 << i;

            if ((sits & mask) != 0)
            {
                continue;
            }
            if ((entry - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            // 猫が入場してきたのでカウンタを増やす.
            catCount++;

            // catCount has already been raised for this character, and the new total is handed
            // over in param.catCount.
            var param = new RoutineParam {
                entryPoint = entry,
                exitPoint = exit,
            };

            // 全席未使用かつ「一人で座る」確率に当たった時.
            if (sits == 0 && Random.Range(0, 100) < chara.Param.CenterSleepOnWhiteBench && m_IsBath)
            {
                // Solo branch, reached only when no seat is taken. The character always sits at
                // the centre point, index Length / 2 (1 for 3 seats), and gets the centre timings
                // only if it entered at that index, otherwise the side timings.
                bool isSitCenter = m_SitPoints.Length / 2 == i;
                param.sitStartTiming = (isSitCenter == false) ? m_SideSitStartTiming : m_SitStartTiming;
                param.sitTime = (isSitCenter == false) ? m_SideSitTime : m_SitTime;
                param.sitPoint = RevisionTurn(m_SitPoints[m_SitPoints.Length / 2]);
                // -1 sets every bit, reserving the whole bath for this one character.
                param.useMask = -1;
                param.lonely = true;
                param.bath = m_IsBath;
                param.playPoint = RevisionTurn(m_PlayPoint);
                param.playingMinTime = m_PlayingMinTime;
                param.playingMaxTime = m_PlayingMaxTime;
                param.jumpRate = m_JumpRate;
                param.jumpCountMin = m_JumpCountMin;
                param.jumpCountMax = m_JumpCountMax;
                param.termCountMin = m_TermCountMin;
                param.termCountMax = m_TermCountMax;
                param.closeMinTime = m_CloseMinTime;
                param.closeMaxTime = m_CloseMaxTime;
            }
            else
            {
                // Shared branch: uses this seat's own jump point, sit point and bit; particlePoint
                // is passed without RevisionTurn.
                param.sitStartTiming = m_SitStartTiming;
                param.sitTime = m_SitTime;
                param.jumpPoint = RevisionTurn(m_JumpPoints[i]);
                param.sitPoint = RevisionTurn(m_SitPoints[i]);
                param.particlePoint = m_ParticlePoint;
                param.useMask = mask;
                param.lonely = false;
                param.bath = m_IsBath;
                param.actionMinTime = m_ActionMinTime;
                param.actionMaxTime = m_ActionMaxTime;
                param.closeMinTime = m_CloseMinTime;
                param.closeMaxTime = m_CloseMaxTime;
            }

            // Effect objects are passed only for a bath; otherwise they stay null.
            if (m_IsBath)
            {
                param.ripple = m_RippleParticle;
                param.fire = m_Fire;
                param.smog = m_Smog;
            }

            param.catCount = catCount;
            param.index = i;

            // The seat or seats are marked taken before returning, so the next call skips them.
            sits |= param.useMask;

            return CreateParam(changeState, param);
        }

        // No free seat had an entry point within range.
        return null;
    }

    /// <summary>
    /// アニメーション再生しているのかどうか
    /// </summary>
    public bool IsAnimating()
    {
        // jenkins対策で追加
        if (this == null)
        {
            return true;
        }
        var animation = GetComponent<Animation>();
        // データがまだ入ってない時はとりあえずtrue した方が良さそう.
        if (animation == null)
        {
            return true;
        }
        return animation.isPlaying;
    }

    // 蓋アニメーションしているか
    public bool IsLidAnimation()
    {
        return m_LidAnimation.isPlaying;
    }

    // 蓋の座標を初期位置に戻す
    public void LidSetDefault()
    {
        m_GoemonLid.transform.localPosition = m_LidDefaultPosition;
        // Rotation is reset to identity in world space, not in local space.
        m_GoemonLid.transform.rotation = Quaternion.Euler(Vector3.zero);
    }

    // 蓋を開ける
    public void PlayLidOpenAnimation()
    {
        // Open and close start only when no lid clip is playing, so a running clip has to be
        // stopped first, as Finish does with StopLidAnimation.
        if (!m_LidAnimation.isPlaying)
            m_LidAnimation.Play(LID_OPEN_ANIM);
    }

    // 蓋を閉める
    public void PlayLidCloseAnimation()
    {
        if (!m_LidAnimation.isPlaying)
            m_LidAnimation.Play(LID_CLOSE_ANIM);
    }

    // 再生中の蓋アニメーションを止める
    public void StopLidAnimation()
    {
        if (m_LidAnimation.isPlaying)
            m_LidAnimation.Stop();
    }

    // 猫が退場した時の処理
    public void CatRelease()
    {
        // 猫の入場数を減らす.
        catCount--;
    }

    private string LID_OPEN_ANIM = "GoemonBath_Open";
    private string LID_CLOSE_ANIM = "GoemonBath_Close";
    /// <summary>
    /// Spawns a copy of particle at world position pos under this object, but only while the bath
    /// renderer is visible to some camera.
    /// </summary>
    public void CreateParticle(GameObject particle , Vector3 pos)
    {
        var render = m_GoemonBath.GetComponent<Renderer>();

        // 画面に映っている時だけ波紋を描画する.
        if( !render.isVisible ) return;

        GameObject go = Instantiate(particle);
        GameObjectExtension.SetParent(go, transform);
        go.transform.position = pos;
        Vector3 position = go.transform.localPosition;
        // Keeps the local x and y but pins local z to -0.01.
        go.transform.localPosition = new Vector3(position.x, position.y, -0.01f);
        go.SetActive(true);
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
    }

    // パラメータをリセットする
    public void ResetParam()
    {
        // Zeroes catCount only; sits is left unchanged.
        catCount = 0;
    }
}
