/*
 * Manages an elephant house that characters walk into and later leave, with a door, lit windows
 * and background animations. m_EnteringCount counts the characters inside: IsUsable raises it when
 * a character near the turned entry point is accepted, and Finish lowers it. A separate lock
 * count, changed through RequestLockAnimation, decides whether the windows are lit and whether
 * PlayAnimation may start a clip. OpenDoor, CloseDoor and ResetDoor drive the door clip and the
 * RandomAnimationPlay coroutine. Update keeps the lights and the mirrored door leaves current each
 * frame.
 */
using UnityEngine;
using System.Collections;
public class ZooElephantHouse : DecopartsManager {
	/// <summary>
	/// Snapshot of the house's serialized settings, with its points already passed through
	/// RevisionTurn, handed to the character state created in IsUsable.
	/// </summary>
	public class RoutineParam 
	{
		public Vector3      entryPoint;
		public Vector3      thresholdPoint;
		public Vector3      stayPoint;
		public float        thresholdPointReachTime;
		public float        stayPointReachTime;
		public float        stayAnimTime;
		public int          minStayCount;
		public int          maxStayCount;	
	}
	[SerializeField] protected Vector3      m_EntryPoint            ;
	[SerializeField] protected Vector3      m_ThresholdPoint		;
	[SerializeField] protected Vector3      m_StayPoint				;
	[SerializeField] protected float        m_ThresholdPointReachTime = 0.8f;
	[SerializeField] protected float        m_StayPointReachTime = 0.8f;
	[SerializeField] protected float        m_StayAnimTime = 0.8f;
	[SerializeField] protected int          m_MaxEnteringCount = 2;
	[SerializeField] protected int          m_MinStayCount = 3;
	[SerializeField] protected int          m_MaxStayCount = 5;
	[SerializeField] protected float        m_ExitRoomInterval = 1.0f;
	[SerializeField] protected Animation    m_DoorObject;
	[SerializeField] protected GameObject[] m_LightUpWindow;
	[SerializeField] protected Animation [] m_AnimationList;
	[SerializeField] protected GameObject   m_DoorLeftOffset;
	[SerializeField] protected GameObject   m_DoorRightOffset;
	[SerializeField] protected GameObject   m_DoorLeft;
	[SerializeField] protected GameObject   m_DoorRight;
	[SerializeField] protected CharacterState changeState = CharacterState.Decoparts_ZooElephantHouse;

	/// <summary>
	/// Characters currently inside. IsAllBusy compares it with m_MaxEnteringCount, which defaults
	/// to 2.
	/// </summary>
	protected int m_EnteringCount;
	/// <summary>
	/// Reference count of lock requests. While it is above zero the windows are lit and random
	/// house clips are held back.
	/// </summary>
	private   int m_LockRequestCount;
	/// <summary>
	/// Time.time of the last exit that CanExitRoom allowed.
	/// </summary>
	private   float m_LastExitTime = 0.0f;
	[SerializeField] private float  m_AnimeMinTime = 4f;
	[SerializeField] private float  m_AnimeMaxTime = 20f;
	private Coroutine m_RandomAnimRoutine;

	public override Vector3[] GetEntryPoints()
	{
        return RevisionTurn( new Vector3[] {m_EntryPoint} );
	}


	public override bool IsBusy()
	{
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy()
	{
        return m_EnteringCount >= m_MaxEnteringCount;
	}

	/// <summary>
	/// The house has a single entry point, so every index reports the same full-house state.
	/// </summary>
	public override bool IsBusyByEntryPoint( int i )
	{
        return IsAllBusy();
	}

	public override bool IsPlayingAnimation()
	{
        return IsAllBusy();
	}

	/// <summary>
	/// Each call balances one IsUsable call that returned a param, since that is where the count
	/// was raised.
	/// </summary>
	public void Finish()
	{
		m_EnteringCount--;
		ToggleLightUp ();
	}


	protected override void Awake()
	{
        base.Awake ();
		m_EnteringCount = 0;
	}


	void OnDestroy()
	{
	}


	protected override DecopartsManager.Param IsUsable( Character chara )
	{
        if ( IsAllBusy() )
        {
            return null;
        }

        // Both positions are local, so pos is the character relative to the house. It is compared
        // with the turned entry point as a squared distance against ENTRY_DISTANCE_LIMIT_SQR.
        Vector3 pos = chara.transform.localPosition - this.transform.localPosition;
        Vector3 entryPoint = RevisionTurn( m_EntryPoint );

        // With m_MaxEnteringCount at zero or below, no character is accepted.
        if( m_MaxEnteringCount > 0 )
        {
            if( ( entryPoint - pos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
            {
                return null;
            }

            // The count rises before the param is built, so a second character checked in the same
            // frame already sees this one.
            m_EnteringCount++;


            RoutineParam param = new RoutineParam();
            param.entryPoint    = entryPoint;
            param.thresholdPoint    = RevisionTurn( m_ThresholdPoint    );
            param.stayPoint         = RevisionTurn( m_StayPoint         );
            param.thresholdPointReachTime   = m_ThresholdPointReachTime;
            param.stayPointReachTime        = m_StayPointReachTime;
            param.stayAnimTime              = m_StayAnimTime;
            param.minStayCount      = m_MinStayCount;
            param.maxStayCount      = m_MaxStayCount;
            return CreateParam( changeState, param );
        }


        return null;
	}


	/// <summary>
	/// Calls must be balanced: each true needs a later false, or the windows stay lit and
	/// PlayAnimation stays blocked.
	/// </summary>
	public void RequestLockAnimation( bool isLock )
	{
		if ( isLock )
		{
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}


	/// <summary>
	/// Plays the door clip and rewinds it to its start at normal speed, so it opens from the
	/// beginning even after ResetDoor froze it.
	/// </summary>
	public void OpenDoor()
	{
		if (m_DoorObject != null) {
			m_DoorObject.Play ();
			m_DoorObject["ZooElephantHouseDoor"].normalizedTime = 0.0f;
			m_DoorObject["ZooElephantHouseDoor"].time = 0.0f;
			m_DoorObject["ZooElephantHouseDoor"].speed = 1.0f;
		}
	}

	/// <summary>
	/// Restarts the background animation coroutine, stopping any previous one so only one loop runs
	/// at a time.
	/// </summary>
	public void CloseDoor( bool enter )
	{
			if (m_RandomAnimRoutine != null) {
				StopCoroutine (m_RandomAnimRoutine);
			}
			m_RandomAnimRoutine = StartCoroutine ( RandomAnimationPlay () );
	}

	/// <summary>
	/// Returns the house to its idle look: the door clip is frozen at its first frame, the windows
	/// are hidden, the background loop is stopped and the listed animations are halted.
	/// </summary>
	public void ResetDoor()
	{
			if (m_DoorObject != null) {
			m_DoorObject["ZooElephantHouseDoor"].normalizedTime = 0.0f;
			m_DoorObject["ZooElephantHouseDoor"].time = 0.0f;
			m_DoorObject["ZooElephantHouseDoor"].speed = 0.0f;
			}
				if (m_LightUpWindow != null) {
					for (int i = 0; i < m_LightUpWindow.Length; i++) {
						m_LightUpWindow [i].SetActive (false);
					}
				}
		if (m_RandomAnimRoutine != null) {
			StopCoroutine (m_RandomAnimRoutine);
			m_RandomAnimRoutine = null;
		}
		StopAnimate ();
	}

	/// <summary>
	/// Rate-limits exits. With an interval of 1.0 and a last exit at 5.0, a call at 5.8 returns
	/// false. A call at 6.1 returns true and records 6.1 as the new last exit.
	/// </summary>
	public bool CanExitRoom()
	{
		if ( Time.time - m_LastExitTime > m_ExitRoomInterval )
		{
			m_LastExitTime = Time.time;
			return true;
		}

		return false;
	}


	public void PlayTapAnimation()
	{
        if ( !IsAnimating() )
        {
            if( GetComponent<Animation>().GetClip( "DecopartsTap" ) != null ) {
                GetComponent<Animation> ().Play ( "DecopartsTap" ) ;
            }

            if( GetComponent<Animation>().GetClip( "DecopartsTap2" ) != null ) {
                GetComponent<Animation> ().Play ( "DecopartsTap2" ) ;
            }
        }
	}

	public virtual void PlayAnimation () {
		if (!IsAnimating () && !IsLockingAnimation ()) {
			// The int Range excludes its upper bound, so with three clips r is 0 or 1, and
			// "DecoHouse0" or "DecoHouse1" is played.
			int r = UnityEngine.Random.Range (0, GetComponent<Animation> ().GetClipCount () - 1);
			GetComponent<Animation> ().Play ("DecoHouse" + r);
		}
	}

	public virtual void ToggleLightUp () {
		if (m_LightUpWindow != null) {
			for (int i = 0; i < m_LightUpWindow.Length; i++) {
				m_LightUpWindow [i].SetActive (IsLockingAnimation ());
			}
		}
	} 

	/// <summary>
	/// Runs for a random span between m_AnimeMinTime and m_AnimeMaxTime seconds, 4 to 20 by
	/// default. Each pass picks one listed animation. If that animation is idle it is played and
	/// the loop waits out its clip length; otherwise the loop waits one frame.
	/// </summary>
	public virtual IEnumerator RandomAnimationPlay () {
		if (m_AnimationList.Length > 0 ) {
			float time = Random.Range ( m_AnimeMinTime,m_AnimeMaxTime );
		float t = 0.0f;
			while (t < time) {
				// t grows by one frame's delta per pass, plus the length of any clip waited for.
				t += Time.deltaTime; 
				int count = Random.Range (0, m_AnimationList.Length);
				if (m_AnimationList [count].isPlaying == false) {
					m_AnimationList [count].Play ();
					yield return new WaitForSeconds ( m_AnimationList[count].clip.length );
					t += m_AnimationList[count].clip.length;
				} else {
					yield return null;
				}
			}
		}
		yield return null;	
	} 
	 
	private void StopAnimate() {
		if ( m_AnimationList.Length > 0 && m_AnimationList != null ) {
			for (int i = 0; i < m_AnimationList.Length; i++) {
				m_AnimationList [i].Stop ();
			}
		}
	}


	public bool IsAnimating()
	{
        // Unity's overloaded equality makes a destroyed component compare equal to null. That case
        // and a missing Animation both count as animating, which blocks tap and random clips.
        if ( this == null )
        {
            return true;
        }
		var anim = GetComponent<Animation>();
		if ( anim == null )
		{
			return true;
		}
        return anim.isPlaying;
	}


    bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}

	/// <summary>
	/// Drops every lock request when the house is moved or turned.
	/// </summary>
	void Clear()
	{
		m_LockRequestCount = 0;
	}

	protected override void OnChangePosition()
	{
		Clear();
	}

	protected override void OnChangeTurn()
	{
		Clear ();
	}
	protected override void Update () {
		base.Update ();
		// While the door clip is idle, the window state is refreshed every frame from the lock
		// count.
		if (m_DoorObject != null) {
			if (m_DoorObject.isPlaying == false) {
				ToggleLightUp ();
			}
		}

		if (m_DoorLeftOffset != null && m_DoorLeft != null) {
			Vector3 pos = m_DoorLeftOffset.transform.localPosition;
			// When the house is turned, the door leaves mirror their offsets in x: an offset of
			// (0.4, 0.1) becomes (-0.4, 0.1).
			if (IsTurned ()) {
				pos.x = -pos.x;
			}
			m_DoorLeft.transform.localPosition = pos;
		}

		if (m_DoorRightOffset != null && m_DoorRight != null) {
			Vector3 pos = m_DoorRightOffset.transform.localPosition;
			if (IsTurned ()) {
				pos.x = -pos.x;
			}
			m_DoorRight.transform.localPosition = pos;
		}
	}
}
