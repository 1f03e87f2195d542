/*
 * Runs a saury-grilling decoration. Characters claim entry slots through IsUsable, which sets a
 * use bit and raises m_EnteringCount; Finish lowers both again, and busy state comes from the
 * count alone. The sprite and sound helpers switch the scene between states.
 * SauryHandleEvent(true) lights the fire and net and starts the sound, while Fade either fades in
 * the right-hand fish over fadeTime or sets the idle sprites at once. _Reset combines these to
 * return to the idle look with no occupants. A static list kept by Awake and OnDestroy feeds
 * GetRandomDecoHouse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class AutamnSaries : DecopartsManager
{
	public enum DECO_TYPE
	{
		SAURY
	}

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

	[SerializeField]
	protected Vector3[] m_EntryPoint;
	[SerializeField]
	protected Vector3[] m_MiddlePoint;
	[SerializeField]
	protected Vector3[] m_StayPoint;
	[SerializeField]
	protected Vector3[] m_SitOffset;

	[SerializeField]
	private int m_MaxEnteringCount = 0;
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
	public DECO_TYPE m_DecoType = DECO_TYPE.SAURY;
	[SerializeField]
	private ActionType[] m_Types = null;

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_AutamnLeavesBed;

	// SAURY
	private int m_EnteringCount = 0;
	/// <summary>
	/// Bit i is set while entry slot i is taken. It only decides which slot IsUsable picks, since
	/// the busy checks read m_EnteringCount.
	/// </summary>
	private int used = 0;
	[SerializeField]
	private float fadeTime = 2.0f;
	/// <summary>
	/// Opaque-white colour with alpha 0: the start colour of the fish fade and the colour of a
	/// hidden fish.
	/// </summary>
	public Color transparent = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	private Color fullColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	[SerializeField]
	public GameObject m_Fire = null;
	[SerializeField]
	public GameObject m_LeftNetOff = null;
	[SerializeField]
	public GameObject m_LeftNetOn = null;
	[SerializeField]
	public GameObject m_RightFish = null;

	[SerializeField]
	private ParticleEmitter[] m_Particles;
	public bool Playing { get; set; }

	private int m_LockRequestCount = 0;
	private int m_OpenDoorRequestCount = 0;
	private float m_LastExitTime = 0.0f;
    
	private static List<AutamnSaries> decoHouses = new List<AutamnSaries>();


	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoint);
	}

	/// <summary>
	/// Busy state here follows the count, so every entry point reports the same busy state.
	/// </summary>
	public override bool IsBusy()
	{
		return m_EnteringCount > 0;
	}
	public override bool IsAllBusy()
	{
		// A maximum left at its default of 0 makes this true with no occupants, and IsUsable then
		// returns null.
		return ( m_EnteringCount >= m_MaxEnteringCount );
	}
	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}
	public override bool IsPlayingAnimation()
	{
		return ( IsAllBusy() );
	}

	/// <summary>
	/// pIndex is the useFlag bit. Each call releases one occupant, and the count never drops below
	/// zero.
	/// </summary>
	public void Finish( int pIndex )
	{
		Playing = false;
		used &= ~pIndex;

		if ( m_EnteringCount > 0 )
		{
			m_EnteringCount--;
		}

		if ( m_EnteringCount < 0 )
		{
			m_EnteringCount = 0;
		}
	}

	public void ResetSaury()
	{
		_Reset();
	}

	/// <summary>
	/// Returns to the idle look: clears Playing, stops particle 0, and sets the sprites to their
	/// idle state without a fade. It then stops the sound and sets the count to 0.
	/// </summary>
	void _Reset()
	{
		Playing = false;
		SauryHandleEvent( false );
		Fade( false );
		this.StopSE();
		m_EnteringCount = 0;
	}

	protected override void Awake()
	{
		base.Awake();
		AutamnSaries.decoHouses.Add(this);
		this.Playing = false;
	}
	void OnDestroy()
	{
		AutamnSaries.decoHouses.Remove(this);
	}

	/// <summary>
	/// Makes the right-hand fish transparent and disables it; Fade(true) later fades it back in.
	/// </summary>
	public void HideFish()
	{
		m_RightFish.GetComponent<exSprite>().color = transparent;
		m_RightFish.GetComponent<exSprite>().enabled = false;
	}

	public void SauryHandleEvent( bool visible )
	{
		// SAURY
		if ( m_DecoType == DECO_TYPE.SAURY )
		{
			if ( visible )
			{
				// Only visible == true changes these sprites; hiding them is left to Fade(false).
				m_Fire.GetComponent<exSprite>().color = Color.white;
				m_Fire.GetComponent<exSprite>().enabled = true;
				m_LeftNetOn.GetComponent<exSprite>().color = Color.white;
				m_LeftNetOn.GetComponent<exSprite>().enabled = true;
				m_LeftNetOff.GetComponent<exSprite>().color = transparent;
				m_LeftNetOff.GetComponent<exSprite>().enabled = false;
			}

			if ( m_Particles.Length > 0  )
			{
				// Particle 0 emits only while visible and someone is inside, and is switched off
				// on any call that fails either test.
				m_Particles[0].emit = ( visible && IsBusy() );
			}

			if ( visible )
			{
				// Playback goes through SoundManager with the inherited bgm; StopSE stops the same
				// sound.
				SoundManager.GetInstance().Play( bgm , -1 );
			}
		}
	}

	public void Fade( bool usedelay = true )
	{
		// SAURY
		if ( m_DecoType == DECO_TYPE.SAURY )
		{
			// true fades in the fish over fadeTime. false shows the idle set at once: fire and lit
			// net off, unlit net and fish on, all in plain white.
			if ( usedelay )
			{
				StartCoroutine( _fade( m_RightFish ) );
			}
			else
			{
				m_Fire.GetComponent<exSprite>().enabled = false;
				m_LeftNetOn.GetComponent<exSprite>().enabled = false;
				m_LeftNetOff.GetComponent<exSprite>().enabled = true;
				m_RightFish.GetComponent<exSprite>().enabled = true;
				m_Fire.GetComponent<exSprite>().color = Color.white;
				m_LeftNetOn.GetComponent<exSprite>().color = Color.white;
				m_LeftNetOff.GetComponent<exSprite>().color = Color.white;
				m_RightFish.GetComponent<exSprite>().color = Color.white;
			}
		}
	}

	IEnumerator _fade( GameObject go , bool visible = false )
	{
		exSprite sp = go.GetComponent<exSprite>();

		if ( sp == null )
		{
			yield break;
		}

		// Alpha rises in step with elapsed time: with fadeTime 2, the sprite is half opaque one
		// second in. The sprite is enabled on each step, so a hidden fish reappears on the first
		// frame.
		for ( float _t = 0.0f ; _t < fadeTime  ; _t += Time.deltaTime )
		{
			sp.color = Color.Lerp( transparent , Color.white , _t / fadeTime );
			sp.enabled = true;
			yield return null;
		}

		yield return null;
	}

	public void StopSE()
	{
		SoundManager.GetInstance().StopSE( bgm );
	}

	public static AutamnSaries GetRandomDecoHouse()
	{
		if (AutamnSaries.decoHouses.Count == 0)
		{
			return null;
		}
		// Keeps instances that still exist, have an objManager reporting IsFixed, and are below
		// their entry limit. The pick is uniform among them.
		AutamnSaries[] houses = AutamnSaries.decoHouses.Where(house =>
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
		if (IsAllBusy())
		{
			return null;
		}

		// The data handed out comes from the matched free entry i, whose use bit stays set until
		// Finish.
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		for (int i = 0; i < m_MaxEnteringCount; ++i)
		{
			int useFlag = 1 << i;
			if ((useFlag & used) != 0)
			{
				continue;
			}
			Vector3 thresholdPoint = RevisionTurn(m_EntryPoint[i]);
			if ((thresholdPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			RoutineParam param = new RoutineParam();
			param.entryPoint = RevisionTurn(m_EntryPoint[i]);
			param.stayPoint = RevisionTurn(m_StayPoint[i]);
			param.middlePoint = RevisionTurn(m_MiddlePoint[i]);
			param.sitOffset = RevisionTurn(m_SitOffset[i]);
			// m_Types and every per-slot array are read at slot i, so each needs at least
			// m_MaxEnteringCount entries.
			param.type = m_Types[i];
			param.stayAnimTime = m_StayAnimTime;
			param.minTime = m_MinTime;
			param.maxTime = m_MaxTime;
			param.index = i;
			param.useFlag = useFlag;
			used |= useFlag;
			param.thresholdPointReachTime = m_ThresholdPointReachTime[i];
			param.stayPointReachTime = m_StayPointReachTime[i];

			// Release is done through Finish, by the use bit and by count.
			m_EnteringCount++;
			
			return CreateParam(changeState, param);
		}

		return null;
	}
}
