/*
 * Lets characters occupy a decoration through numbered entry points, and records the taken slots
 * as bits of used. IsUsable checks a character's offset against each free entry point, sets that
 * slot's bit, and builds a RoutineParam from the per-slot serialized arrays, wrapped by
 * CreateParam for changeState. The useFlag goes back to Finish to clear the bit. Awake and
 * OnDestroy keep a static list of live instances for GetRandomDecoHouse. While any slot is taken,
 * Update pulses the alpha of the m_brightList sprites, and taps or explicit calls start timed
 * particle bursts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class AutamnLeavesBed : DecopartsManager
{
	public enum ActionType
	{
		DEFAULT,
		RANDOM,
		ACTION,
	}

	public class RoutineParam
	{
		public ActionType type;

		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 stayPoint;
		public Vector3 sitOffset;

		public float thresholdPointReachTime;
		public float stayPointReachTime;

		public float stayAnimTime;
		public float minTime;
		public float maxTime;

		public int index;
		public int useFlag;
	}

	public enum DECO_TYPE
	{
		LEAVES_BED,
        WATER_FALL
    }

    [SerializeField]
	protected Vector3[] m_EntryPoint;
	[SerializeField]
	protected Vector3[] m_MiddlePoint;
	[SerializeField]
	protected Vector3[] m_StayPoint;
	[SerializeField]
	protected Vector3[] m_SitOffset;
	[SerializeField]
    public float[] m_ThresholdPointReachTime;
    [SerializeField]
	public float[] m_StayPointReachTime;

	[SerializeField]
	private bool simultaneousUse = false;

    [SerializeField]
    public float waitTimeOnTop = 0.5f;
	[SerializeField]
	public float m_StayAnimTime = 0.8f;
	[SerializeField]
	public float m_ExitRoomInterval = 1.0f;

	[SerializeField]
	public float m_MinTime = 10.0f;
	[SerializeField]
	public float m_MaxTime = 30.0f;


    [SerializeField]
	public DECO_TYPE m_DecoType = DECO_TYPE.LEAVES_BED;
    [SerializeField]
    private ActionType[] m_Types = null;

    [SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_AutamnLeavesBed;

    // LEAVES_BED
    [SerializeField]
	private float m_SleepPercent = 50.0f;

    // WATER_FALL
    [SerializeField]
    private ParticleEmitter[] m_Particles;

    
    private int m_LockRequestCount = 0;
	private int m_OpenDoorRequestCount = 0;
	private float m_LastExitTime = 0.0f;

	/// <summary>
	/// Bit i is set while entry point i is taken; with three entry points all in use it holds 7.
	/// Without simultaneousUse, any nonzero value blocks new users.
	/// </summary>
	private int used = 0;
    
    private static List<AutamnLeavesBed> decoHouses = new List<AutamnLeavesBed>();

	/* exSprite */
	[SerializeField]
	private exSprite[] m_brightList = null;
	protected Color m_brightColor = Color.white;
	protected float m_brightness = 1.0f;
	private float m_brightCtr = 0.0f;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoint);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}
	public override bool IsAllBusy()
	{
		// Without simultaneousUse, one occupant fills the bed. With it, every bit below
		// m_EntryPoint.Length must be set: three entry points need used == (1 << 3) - 1 = 7.
		return ( !simultaneousUse && used != 0 || simultaneousUse && used == (1 << m_EntryPoint.Length) - 1 );
	}
	public override bool IsPlayingAnimation()
	{
		return ( simultaneousUse ? IsAllBusy() : IsBusy() );
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
		{
			return (1 << entryPointIndex & used) != 0;
		}
		return used != 0;
	}

	/// <summary>
	/// pIndex is a bit mask, the useFlag from IsUsable, not a slot number: passing 4 clears slot 2.
	/// Clearing a bit that is not set changes nothing.
	/// </summary>
	public void Finish(int pIndex)
	{
		used &= ~pIndex;
	}

    public override void TapAction()
    {
        if( (int)m_DecoType == (int)DECO_TYPE.WATER_FALL && m_Particles.Length > 0 )
        {
            int rand = UnityEngine.Random.Range( 0, m_Particles.Length );
            ParticleEmitter particle = m_Particles[rand];
            if( !particle.emit )
            {
                particle.emit = true;
                // The int overload of Random.Range excludes its upper bound, so the burst lasts 1,
                // 2 or 3 seconds before ParticleWait switches it off.
                StartCoroutine( ParticleWait( particle, UnityEngine.Random.Range( 1, 4 ) ) );
            }
        }
    }

    public void ParticleReset()
    {
        if( (int)m_DecoType == (int)DECO_TYPE.LEAVES_BED && m_Particles.Length > 0 )
        {
            foreach( ParticleEmitter particle in m_Particles )
            {
                particle.emit = false;
            }
        }
    }
    
    public void AnimationLeafParticles( int pIndex , float time )
    {
        ParticleEmitter particle = m_Particles[pIndex];
        if( !particle.emit )
        {
            particle.emit = true;
            StartCoroutine( ParticleWait( particle, time ) );
        }
    }

    public void StopAnimationLeafParticles( int pIndex )
    {
        if ( m_Particles[pIndex].emit )
        {
            m_Particles[pIndex].emit = false;
        }
    }

    private IEnumerator ParticleWait( ParticleEmitter particle, float time )
    {
        yield return new WaitForSeconds( time );
        particle.emit = false;
    }


	protected override void Awake()
	{
		base.Awake();
		AutamnLeavesBed.decoHouses.Add(this);
		this.used = 0;
	}

	protected override void Update()
	{
		base.Update();

		if (m_brightList != null)
		{
			float alpha = GetBrightness();
			
			for (int i = 0; i < m_brightList.Length; ++i)
			{
				if (IsBusy())
				{
					m_brightList[i].enabled = true;
					m_brightList[i].color = new Color(m_brightColor.r, m_brightColor.g, m_brightColor.b, alpha);
				}
				else
				{
					// Parking the phase at PI makes the next busy frame start from the dimmest
					// value, about 0.75.
					m_brightCtr = Mathf.PI;
					m_brightList[i].enabled = false;
				}
			}
		}
	}
	/// <summary>
	/// Each call moves the phase by 0.02 and maps it to 0.75 + (cos + 1) * 0.25, capped at 1. At PI
	/// this gives 0.75; at 0 it gives 1.25, capped to 1. So the glow stays at full for half of each
	/// cycle of about 314 calls.
	/// </summary>
	protected virtual float GetBrightness()
	{
		this.m_brightCtr += 0.02f;
		this.m_brightness = Mathf.Min(1.0f, 0.75f + (Mathf.Cos(this.m_brightCtr) + 1.0f) * 0.25f);

		return this.m_brightness;
	}

	void OnDestroy()
	{
		AutamnLeavesBed.decoHouses.Remove(this);
	}
	public bool CanSleep()
	{
		// Random.Range(0, 100) returns 0 to 99 and the test is strict: with m_SleepPercent 50,
		// only 51 to 99 pass, which is 49 of the 100 values.
		return UnityEngine.Random.Range(0, 100) > m_SleepPercent;
	}

	public static AutamnLeavesBed GetRandomDecoHouse()
	{
		if (AutamnLeavesBed.decoHouses.Count == 0)
		{
			return null;
		}
		// Keeps instances that still exist, have an objManager reporting IsFixed, and have a free
		// slot. An empty result gives null, just as an empty list does.
		AutamnLeavesBed[] houses = AutamnLeavesBed.decoHouses.Where(house =>
		{
			if (house == null || house.objManager == null) return false;
			return (house.objManager.IsFixed() && !house.IsAllBusy());
		}).ToArray();
		if (houses.Length == 0)
		{
			return null;
		}
		return houses[UnityEngine.Random.Range(0, houses.Length)];
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (!simultaneousUse && used != 0)
		{
			return null;
		}

		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		for (int i = 0; i < m_EntryPoint.Length; ++i)
		{
			Vector3 thresholdPoint = RevisionTurn(m_EntryPoint[i]);
			int flag = (1 << i);
			if ((flag & used) != 0)
			{
				continue;
			}
			
			if ((thresholdPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			
			// The slot is claimed before the param is built and stays claimed until Finish gets
			// this flag. m_Types and the reach-time arrays are read at index i, so they need at
			// least as many entries as m_EntryPoint.
			used |= flag;

			RoutineParam param = new RoutineParam();
			param.entryPoint = RevisionTurn(m_EntryPoint[i]);
			param.stayPoint = RevisionTurn(m_StayPoint[i]);
			param.middlePoint = RevisionTurn(m_MiddlePoint[i]);
			param.sitOffset = RevisionTurn(m_SitOffset[i]);
			param.type = m_Types[i];
			param.stayAnimTime = m_StayAnimTime;
			param.minTime = m_MinTime;
			param.maxTime = m_MaxTime;
			param.index = i;
			param.useFlag = flag;
			param.thresholdPointReachTime = m_ThresholdPointReachTime[i];
			param.stayPointReachTime = m_StayPointReachTime[i];

			return CreateParam(changeState, param);
		}
		return null;
	}

	public void RequestLockAnimation(bool isLock)
	{
		if (isLock)
		{
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}
}
