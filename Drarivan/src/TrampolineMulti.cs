/*
 * Runs a trampoline with one slot per entry point, tracked as bits in used. With simultaneousUse
 * off, one cat makes it fully busy; with it on, cats take free slots until every bit is set. Cats
 * register their routine data in route through SetCurrentLastRoute. StateReady, Finish and
 * _AllStateEnd read the states there to decide when a jump can start and when the session ends.
 * KillPlay drops all of this at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrampolineMulti : DecopartsManager {
	public class RoutineParam
	{
		public TrampolinState state;
		public Vector3 entryPoint;
		public Vector3 jumpPosition;
		public Vector3 centerPosition;
        public int index;
        public int useFlag;
	}

    public enum TrampolinState {
        NONE,
        READY,
        JUMP,
        END
    }

    [SerializeField]
	private Vector3[] entryPoint = { new Vector3( 2.0f, 1.0f, -1.01f){ },
									 new Vector3(-2.0f, 1.0f, -1.01f){ } };
    [SerializeField]
    private Vector3 centerPosition;

	[SerializeField]
	private Vector3[] jumpPosition = { new Vector3( 0.9f, 2.8f, -0.01f),
									   new Vector3(-0.9f, 2.8f, -0.01f) };

	[SerializeField]
	public float param1;
	[SerializeField]
	public float param2;
	[SerializeField]
	public float param3;
	[SerializeField]
	public float param4;
	[SerializeField]
	public float param5;
	[SerializeField]
	public float param6;
    /// <summary>
    /// Chooses between one cat at a time and one cat per entry point; it changes how the busy
    /// checks and Finish treat used.
    /// </summary>
    [SerializeField]
    private bool  simultaneousUse;
    [SerializeField]
    private List<RoutineParam> route;
    [SerializeField]
    private int m_MaxEnteringCount = 2;
    [SerializeField]
    private int m_MaxPlayingCount = 10;

    /// <summary>
    /// Seconds StateReady waits for the route list to fill before it stops waiting and reports
    /// ready.
    /// </summary>
    [SerializeField]
    private float waitLimitTime = 10f;
    [SerializeField]
    private float m_ActionPercent = 50.0f;

    [SerializeField]
    public List<SoundManager.SE> m_ActionSE = new List<SoundManager.SE>();

    private Renderer m_Renderer;
    public bool Jumping;    // ジャンプ中（アニメーション中）

	private int used;
    private float limitTime;

	public override Vector3[] GetEntryPoints()
	{
		return this.RevisionTurn( this.entryPoint );
	}

	public override bool IsBusy()
	{
		return ( this.used != 0 );
	}

    public override bool IsAllBusy()
	{
        // With two entry points the full mask is (1 << 2) - 1 = 3, so both bits must be set before
        // simultaneous use counts as all busy. Jumping blocks new cats in either mode.
        return ( Jumping ||                                                 // ジャンプ中
                 ( !simultaneousUse && used != 0 ) ||                       // 同時に遊べないオブジェで使用中
                 ( simultaneousUse &&
                   used == ((1 << this.entryPoint.Length ) - 1) ) );        // 全てのbitが立っている
	}

	public override bool IsPlayingAnimation()
	{
		return (simultaneousUse ? IsAllBusy() : IsBusy());
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if(simultaneousUse) {
			return ((1 << entryPointIndex & used) != 0);
		} else {
			return (used != 0);
		}
	}

	/// <summary>
	/// Clears pIndex's slot bit. The route and jumping state are dropped only once every route
	/// entry is END.
	/// </summary>
	public void Finish(int pIndex)
	{
        // Route and Jumping are dropped only when every registered route has reached END. The
        // Count check matters because an empty list would also count as all END.
        if( route.Count > 0 && _AllStateEnd() )
        {
            route.Clear();
            Jumping = false;
        }

        this.limitTime = 0f;
        // Simultaneous mode frees just this slot's bit; otherwise the single user leaves and all
        // bits clear.
        used = simultaneousUse ? ( used & ~( 1 << pIndex ) ) : 0;
    }

    public void KillPlay()
    {
        route.Clear();
        Jumping = false;
        this.limitTime = 0f;
        this.used = 0;
    }

	protected override void Awake()
	{
		this.Jumping = false;
        this.limitTime = 0f;
		this.used = 0;

		base.Awake();

        // The route list is replaced with an empty one after base.Awake, so no inspector content
        // survives.
        this.route = new List<RoutineParam>();
    }

	public bool CanJumpingAction()
	{
		// Integer Range gives 0..99, so the default 50 yields true on 50 of the 100 values.
		return ( UnityEngine.Random.Range( 0, 100 ) < m_ActionPercent );
	}

    public bool StateReady()
    {
        // Until route holds m_MaxEnteringCount entries, the result comes from the wait timer. Once
        // the list is full, the result is true as soon as any entry is READY, and false if an
        // entry is null.
        if( this.route.Count != this.m_MaxEnteringCount )
        {
            return _GetLimitTimer();
        }
        else
        {
            for(int i = 0; i < this.route.Count; i++)
            {
                if(this.route[i] == null) return false;
                if(this.route[i].state == TrampolinState.READY )
                {
                    return true;
                }
            }
            return false;
        }
    }


    private bool _GetLimitTimer()
    {
        if(this.limitTime < this.waitLimitTime)
        {
            // Adds frame time on each call while below the limit, so with the default 10 s it
            // returns true only after about 10 s of calls.
            this.limitTime += Time.deltaTime;
            return false;
        }
        return true;
    }

    private bool _AllStateEnd()
    {
        int endCount = 0;
        for(int i = 0; i < this.route.Count; i++)
        {
            if(this.route[i].state == TrampolinState.END)
            {
                endCount++;
            }
        }

        return ( endCount == this.route.Count );
    }

    public bool FullCatTrampolineCount()
    {
        return ( this.route.Count == this.m_MaxEnteringCount );
    }

    public int TrampolineMultiPlayingCount(int pIndex)
    {
        // Integer Range excludes its upper bound, so the default 10 gives a count from 4 to 9.
        return UnityEngine.Random.Range( 4, this.m_MaxPlayingCount );
    }

    public void SetCurrentLastRoute(RoutineParam pRoute)
    {
        this.route.Add( pRoute );
    }

	public void PlayActionSound()
	{
		if(0 < m_ActionSE.Count) {
			if(m_Renderer == null) {
				m_Renderer = this.transform.GetComponent<Renderer>();
			}
			if(m_Renderer != null && m_Renderer.isVisible) {
				EL_Singleton<SoundManager>.GetInstance().Play( m_ActionSE[UnityEngine.Random.Range(0, m_ActionSE.Count)], -1 );
			}
		}
	}

    /// <summary>
    /// ネコがその装飾品を使用できるかをチェックし、使用可能であれば装飾品を使用するパラメータを返す
    /// </summary>
    protected override Param IsUsable(Character chara)
    {
        // In non-simultaneous mode any set bit already makes IsAllBusy true, so only one cat gets
        // past here.
        if (this.IsAllBusy())
        {
            return null;
        }

        Vector3 charaDelta = chara.transform.localPosition - this.transform.localPosition;

        for (int index = 0; index < this.entryPoint.Length; index++)
        {
            // 使用されていたらチェックする必要無し
            Vector3 localPos = RevisionTurn(entryPoint[index]);
            // 使用中かどうかチェック
            int useFlag = (1 << index);
            if ((useFlag & used) != 0)
            {
                // 使用中
                continue;
            }

            // 遠いかどうかチェック
            if ((localPos - charaDelta).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            // 使用状態に
            used |= useFlag;

            // 挙動を返す
            RoutineParam prm = new RoutineParam();
            // jumpPosition is read with the same index, so it must be at least as long as
            // entryPoint. The slot bit was set just above, so the next cat only sees the remaining
            // slots.
            prm.entryPoint = entryPoint[index];
            prm.jumpPosition = jumpPosition[index];
            prm.centerPosition = centerPosition;
            prm.index = index;
            prm.useFlag = useFlag;

            return CreateParam(
                CharacterState.Decoparts_TrampolineMulti, prm
            );
        }

        return null;
    }
}
