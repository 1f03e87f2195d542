/*
 * Runs a drum kit decoration. Characters reserve a seat by entry index in m_SitPointFlag through
 * IsUsable and free it with Finish; each gets turn-adjusted entry, way, sit and exit points,
 * timing values, play counts and the shared drum action list. PlaySound starts a coroutine that
 * lowers the BGM, repeats the Drum2 effect and restores the BGM, and StopSound cancels it.
 * BlowBass and OpenShot animate the bass drum and hi-hat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DrumSet : DecopartsManager
{
	[SerializeField] private GameObject            m_BassDrum;
	[SerializeField] private GameObject            m_HighHat;

	[SerializeField]
	private Vector3[]              m_EntryPoints;                  //  入口
	[SerializeField]
	private Vector3[]              m_Waypoints;                    //  経由点
	[SerializeField]
	private Vector3[]              m_SitPoints;                    //  座る直前
	[SerializeField]
	private Vector3[]              m_ExitPoints;                   //  出口位置
	[SerializeField]
	private float                  m_SitUpTime;                    //  着席の準備にかかる時間
	[SerializeField]
	private float                  m_SitDownTime;                  //  整理にかかる時間

	[SerializeField]
	private CharacterState         m_ChangeState     = CharacterState.Decoparts_Shower;

	[SerializeField]
	private float                  m_WaitStartTime;                //  演奏を開始するまでの待ち時間
	[SerializeField]
	private float                  m_WaitEndTime;                  //  演奏を終了するまでの待ち時間
	[SerializeField]
	private int                    m_MinActionCount;               //  演奏する回数
	[SerializeField]
	private int                    m_MaxActionCount;               //  演奏する回数
	[SerializeField]
	private List<DrumAction>       m_DrumAction;

	/// <summary>
	/// True from the start of _PlayLoopSound until it ends or StopSound runs. StopSound reads it to
	/// decide whether the BGM needs restoring.
	/// </summary>
	private bool                   m_IsPlayingSound;
	private int                    m_SitPointFlag;
	private ObjectManager          m_ObjManager;

	[System.Serializable]
	public enum DrumState
	{
		CloseHighHat = 0,
		HighHatSnare = 1,
		Move = 2,
		Fill = 3,
		Flam = 4,
		OpenHighHat = 5,
	}

	[System.Serializable]
	public class DrumAction
	{
		public float				time;
		public DrumState			state;
	}

	public class RoutineParam
	{
		public Vector3				entryPoint;
		public Vector3				wayPoint;
		public Vector3				sitPoint;
		public Vector3				exitPoint;
		public int					useMask;
		public float				sitUpTime;
		public float				sitDownTime;
		public float				waitStartTime;
		public float				waitEndTime;
		public int					minActionCount;
		public int					maxActionCount;
		public List<DrumAction>		m_DrumAction;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoints );
	}

	public override bool IsBusy()
	{
		return ( m_SitPointFlag != 0 );
	}
	
	public override bool IsAllBusy()
	{
		// Seats map to bits 0 to n-1, so with two sit points all is 0b11.
		int all = ( 1 << m_SitPoints.Length ) - 1;
		return ( m_SitPointFlag & all ) == all;
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return ( m_SitPointFlag & ( 1 << entryPointIndex ) ) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		m_SitPointFlag = 0;
		m_ObjManager = this.transform.GetComponent<ObjectManager>();
	}

	public void Finish( int useMask )
	{
		m_SitPointFlag &= ~useMask;
	}

	protected override Param IsUsable( Character chara )
	{
		var charaPosition = chara.transform.localPosition - transform.localPosition;

		for( int i = 0 ; i < m_EntryPoints.Length ; i++ )
		{
			Vector3 p = RevisionTurn( m_EntryPoints[i] );
			int useMask = ( 1 << i );
			if( ( m_SitPointFlag & useMask ) != 0 ){
				continue;
			}
			// Entries beyond the limit, compared as squared magnitude, are skipped, so the first
			// free entry within reach is taken.
			if( ( p - charaPosition ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ){
				continue;
			}

			RoutineParam param = new RoutineParam();
			param.entryPoint = p;
			param.wayPoint = RevisionTurn( m_Waypoints[i] );
			param.sitPoint = RevisionTurn( m_SitPoints[i] );
			param.exitPoint = RevisionTurn( m_ExitPoints[i] );
			param.useMask = useMask;
			param.sitUpTime = m_SitUpTime;
			param.sitDownTime = m_SitDownTime;
			param.waitStartTime = m_WaitStartTime;
			param.waitEndTime = m_WaitEndTime;
			param.minActionCount = m_MinActionCount;
			param.maxActionCount = m_MaxActionCount;
			// List is a reference type, so every routine shares this one list instance.
			param.m_DrumAction = m_DrumAction;
			
			m_SitPointFlag |= param.useMask;
			return CreateParam( m_ChangeState, param );
		}

		return null;
	}

	public void PlaySound( int roopCount )
	{
		StartCoroutine( _PlayLoopSound( roopCount ) );
	}

	public bool IsPlayingSound()
	{
		return m_IsPlayingSound;
	}

	private IEnumerator _PlayLoopSound( int roopCount )
	{
		SoundManager manager = EL_Singleton<SoundManager>.GetInstance();

		m_IsPlayingSound = true;

		manager.FadeToLowVolumeBGM( 1.0f );
		// Each round plays Drum2 and waits its clip length in frame time, plus one extra frame.
		// For example, roopCount 3 with a 2 s clip runs a little over 6 s. With roopCount 0 the
		// BGM is lowered and restored at once.
		for( int i = 0 ; i < roopCount ; i++ ){
			float time = 0.0f;
			float limit = manager.GetSELength( SoundManager.SE.Drum2 );
			manager.Play( SoundManager.SE.Drum2 );
			while( time < limit ){
				time += Time.deltaTime;
				yield return null;
			}
			yield return null;
		}
		manager.FadeToDefaultVolumeBGM( 1.0f );

		m_IsPlayingSound = false;
		yield return null;
	}

	public void StopSound()
	{
		if( m_IsPlayingSound == true ){
			EL_Singleton<SoundManager>.GetInstance().FadeToDefaultVolumeBGM( 1.0f );
		}
		m_IsPlayingSound = false;
		// StopAllCoroutines also cancels a pending _OpenShot, not only the sound loop. The Drum2
		// effect is stopped even when no loop was running.
		StopAllCoroutines();
		EL_Singleton<SoundManager>.GetInstance().StopSE( SoundManager.SE.Drum2 );
	}

	/// <summary>
	/// バスドラムを鳴らす
	/// </summary>
	public void BlowBass()
	{
		// Needs an Animation component on m_BassDrum that holds the DrumSetBass clip.
		m_BassDrum.GetComponent<Animation>().Play( "DrumSetBass" );
	}

	/// <summary>
	/// ハイハッドを開く
	/// </summary>
	public void OpenShot()
	{
		StartCoroutine( _OpenShot() );
	}

	private IEnumerator _OpenShot()
	{
		// The hi-hat opens 0.1 s after the call.
		yield return new WaitForSeconds( 0.1f );
		m_HighHat.GetComponent<Animation>().Play( "DrumSetOHH" );
	}
}
