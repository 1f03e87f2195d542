/*
 * Manages a decorative house that characters can visit: it hands out numbered action slots, builds
 * per-slot route parameters, and toggles door, window, light, smoke and animation objects while
 * visits run. IsUsable finds a free entry point near a character, sets that slot's bit in
 * m_UseMask, increments m_EnteringCount and returns a RoutineParam holding cloned, offset and
 * transformed points; Finish later clears the bit and decrements the count. Door opening is
 * reference counted, and lights and smoke switch off only once no visitor remains. Every instance
 * registers in a static list, from which GetRandomDecoHouse draws one that is fixed and not fully
 * occupied.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HouseWithPhenom : DecopartsManager
{
	/// <summary>
	/// Template route for a window slot: door approach points, threshold points, a stay point, a
	/// window path and the minimum and maximum viewing seconds; IsUsable clones it per visit rather
	/// than editing it.
	/// </summary>
	[System.Serializable]
	public class EnteringAndWindow : System.ICloneable
	{
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public Vector3 stayPoint;

		public Vector3 windowFromPoint;
		public Vector3 windowThresholdPoint;
		public Vector3 windowToPoint;
		public bool isLieProne;

		public int minViewSec = 10;
		public int maxViewSec = 30;

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	[System.Serializable]
	public class Entering : System.ICloneable
	{
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public Vector3 stayPoint;

		public int minStaySec = 3;
		public int maxStaySec = 5;

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	[System.Serializable]
	public class Riding : System.ICloneable
	{
		public Vector3[] landingPoints;
		public Vector3 sleepPoint;

		public int minSleepSec = 10;
		public int maxSleepSec = 30;

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	public enum ActionType
	{
		RIDE    = 0,
		WINDOW  = 1,
		ENTERING = 2
	};

	public class RoutineParam
	{
		public int index;
		public int useMask;
		public Vector3 entryPoint;
		public ActionType actionType;
		public EnteringAndWindow enteringAndWindowParams;
		public Entering enteringParams;
		public Riding ridingParams;
	};

	/// <summary>
	/// Slot layout by index: the first MAX_ENTERING_AND_WINDOW_COUNT slots are WINDOW, the next
	/// MAX_ENTERING_COUNT are ENTERING, then riding; with 1, 2 and 0 that gives slot 0 as WINDOW
	/// and slots 1 and 2 as ENTERING.
	/// </summary>
	[SerializeField] static int MAX_ENTERING_AND_WINDOW_COUNT = 1;
	[SerializeField] static int MAX_ENTERING_COUNT = 2;
	[SerializeField] static int MAX_RIDING_COUNT = 0;
	/// <summary>
	/// Computed once at static initialisation from the three counts above, here 3, and used as the
	/// slot loop bound and the offset array size.
	/// </summary>
	static int MAX_ACTION_COUNT = MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;

	[SerializeField] List<Vector3> m_EntryPoints;
	[SerializeField] EnteringAndWindow m_EnteringAndWindowParam;
	[SerializeField] Entering m_EnteringParam;
	[SerializeField] Riding m_RidingParam;
	/// <summary>
	/// Per-slot z offset added by AdjustPos so visitors in different slots stand apart; slots
	/// beyond the array get no offset.
	/// </summary>
	[SerializeField] float[] offsetOfEachChara = new float[MAX_ACTION_COUNT];

	[SerializeField] List<GameObject> m_CloseDoorObjects;
	[SerializeField] List<GameObject> m_OpenDoorObjects;
	[SerializeField] List<GameObject> m_LightOnObjects;
	[SerializeField] List<GameObject> m_LightOffObjects;
	[SerializeField] List<ParticleEmitter> m_SmokeParticles;
	[SerializeField] List<GameObject> m_CloseWindowObjects;
	[SerializeField] List<GameObject> m_OpenWindowObjects;
	[SerializeField] List<string> m_PhenomAnimationNames;
	[SerializeField] List<GameObject> m_PhenomObjects;

	[SerializeField] float m_ExitRoomInterval = 1.0f;

	static List<HouseWithPhenom> decoHouses = new List<HouseWithPhenom>();

	/// <summary>
	/// Number of OpenDoor calls not yet matched by CloseDoor; the door shows closed again only when
	/// this returns to zero.
	/// </summary>
	int m_OpenDoorRequestCount;
	/// <summary>
	/// Number of slots claimed through IsUsable and not yet released by Finish; SetLight(false) and
	/// SetSmog(false) do nothing unless it is zero.
	/// </summary>
	int m_EnteringCount;
	/// <summary>
	/// Raised and lowered by RequestLockAnimation; while positive, tap and idle animations are
	/// suppressed.
	/// </summary>
	int m_LockRequestCount;
	float m_LastExitTime;
	int m_UseMask;	// 現在使用中のAction Bit
	Animation decoAnimation;

	///////////////////////////////////////////////////////////////////
	// Decoパーツ共通条件抽出
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoints.ToArray() );
	}

	public override bool IsBusy()
	{
		bool is_busy = ( m_UseMask != 0 );
		return is_busy;
	}

	public override bool IsAllBusy()
	{
		// Mask with one bit per entry point, e.g. 3 points gives (1<<3)-1 = 7 (binary 111), so the
		// house is all busy only when bits 0 to 2 are all set.
		int all_occupied_mask = ( 1 << m_EntryPoints.Count ) - 1;
		bool is_all = ( ( m_UseMask & all_occupied_mask ) == all_occupied_mask );
		return is_all;
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		bool is_busy = ( ( m_UseMask & ( 1 << entryPointIndex ) ) != 0 );
		return is_busy;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish( int useMask )
	{
		// Clears only the caller's bits, e.g. mask 101 with useMask 001 leaves 100; the count
		// drops before the light and smoke calls so the last visitor leaving switches them off.
		m_UseMask &= ~useMask;
		m_EnteringCount--;
		SetLight( false );
		SetSmog( false );
	}

	protected override void Awake()
	{
		base.Awake();
		m_UseMask = 0;
		m_EnteringCount = 0;
		// Static registry read by GetRandomDecoHouse; OnDestroy removes the instance again.
		decoHouses.Add( this );
		decoAnimation = GetComponent<Animation>();
	}

	void OnDestroy()
	{
		decoHouses.Remove( this );
	}

	public static HouseWithPhenom GetRandomDecoHouse()
	{
		if ( decoHouses.Count == 0 ) {
			return null;
		}
		// Keeps houses that still exist, have an objManager reporting IsFixed, and have at least
		// one free slot; the int Random.Range excludes its upper bound, so any kept index can be
		// chosen.
		var houses = decoHouses.Where( house => {
			if ( house == null ) {
				return false;
			}
			if ( house.objManager == null ) {
				return false;
			}
			if ( house.objManager.IsFixed() == false ) {
				return false;
			}
			return	( house.IsAllBusy() == false );
		} ).ToArray();
		if ( houses.Length <= 0 ) {
			return null;
		}
		return houses[ Random.Range( 0, houses.Length ) ];
	}

	///////////////////////////////////////////////////////////////////
	// Decoパーツ固有条件抽出
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		// すべて使用中なら参加失敗
		if ( IsAllBusy() ) {
			return null;
		}
		// Character offset from the house in parent space, compared below against each entry point
		// after RevisionTurn.
		Vector3 charaLocalPos = chara.transform.localPosition - transform.localPosition;
		// Slots are scanned in index order and the first one that is free and near enough is
		// claimed.
		for ( int i = 0; i < MAX_ACTION_COUNT; i++ ) {
			// 使用済みの場所なら次
			if ( IsBusyByEntryPoint( i ) ) {
				continue;
			}
			// 対象外の距離なら次
			Vector3 decoPartsPos  = RevisionTurn( m_EntryPoints[ i ] );
			// Squared distances avoid a square root; ENTRY_DISTANCE_LIMIT_SQR must hold the
			// squared limit.
			if ( ( decoPartsPos - charaLocalPos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}

			RoutineParam routineParam = new RoutineParam();
			routineParam.useMask = 1 << i;
			routineParam.entryPoint = TransformPoint( m_EntryPoints[ i ] );
			if ( i < MAX_ENTERING_AND_WINDOW_COUNT ) {
				routineParam.actionType = ActionType.WINDOW;
				// MemberwiseClone is shallow, so the clone shares the template's lists until
				// AdjustPosList replaces them with new ones; Vector3 fields are structs, so the
				// assignments below never reach the template.
				routineParam.enteringAndWindowParams = (EnteringAndWindow)m_EnteringAndWindowParam.Clone();
				routineParam.enteringAndWindowParams.toDoorPoints			= AdjustPosList( routineParam.enteringAndWindowParams.toDoorPoints, i );
				routineParam.enteringAndWindowParams.thresholdPoints 		= AdjustPosList( routineParam.enteringAndWindowParams.thresholdPoints, i );
				routineParam.enteringAndWindowParams.stayPoint 				= AdjustPos( routineParam.enteringAndWindowParams.stayPoint, i );
				routineParam.enteringAndWindowParams.windowFromPoint 		= AdjustPos( routineParam.enteringAndWindowParams.windowFromPoint, i );
				routineParam.enteringAndWindowParams.windowThresholdPoint	= AdjustPos( routineParam.enteringAndWindowParams.windowThresholdPoint, i );
				routineParam.enteringAndWindowParams.windowToPoint 			= AdjustPos( routineParam.enteringAndWindowParams.windowToPoint, i );

                // Slot offsets are applied in local coordinates first and only then converted with
                // TransformPoint, so the offset follows the house's orientation.
                routineParam.enteringAndWindowParams.toDoorPoints 			= TransformPointList( routineParam.enteringAndWindowParams.toDoorPoints );
                routineParam.enteringAndWindowParams.thresholdPoints 		= TransformPointList( routineParam.enteringAndWindowParams.thresholdPoints );
                routineParam.enteringAndWindowParams.stayPoint 				= TransformPoint( routineParam.enteringAndWindowParams.stayPoint);
                routineParam.enteringAndWindowParams.windowFromPoint 		= TransformPoint( routineParam.enteringAndWindowParams.windowFromPoint );
                routineParam.enteringAndWindowParams.windowThresholdPoint	= TransformPoint( routineParam.enteringAndWindowParams.windowThresholdPoint);
                routineParam.enteringAndWindowParams.windowToPoint 			= TransformPoint( routineParam.enteringAndWindowParams.windowToPoint );
            } else if ( i < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT ) {
				routineParam.actionType = ActionType.ENTERING;
				routineParam.enteringParams = (Entering)m_EnteringParam.Clone();
				routineParam.enteringParams.toDoorPoints	= AdjustPosList( routineParam.enteringParams.toDoorPoints, i );
				routineParam.enteringParams.thresholdPoints	= AdjustPosList( routineParam.enteringParams.thresholdPoints, i );
				routineParam.enteringParams.stayPoint		= AdjustPos( routineParam.enteringParams.stayPoint, i );
                routineParam.enteringParams.toDoorPoints = TransformPointList( routineParam.enteringParams.toDoorPoints);
                routineParam.enteringParams.thresholdPoints = TransformPointList( routineParam.enteringParams.thresholdPoints );
                routineParam.enteringParams.stayPoint = TransformPoint( routineParam.enteringParams.stayPoint );
            } else if ( i < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT ) {
				routineParam.actionType = ActionType.RIDE;
				routineParam.ridingParams = (Riding)m_RidingParam.Clone();
				routineParam.ridingParams.landingPoints	= AdjustPosArray( routineParam.ridingParams.landingPoints, i );
                routineParam.ridingParams.sleepPoint	= AdjustPos( routineParam.ridingParams.sleepPoint, i );
                routineParam.ridingParams.landingPoints = TransformPoint( routineParam.ridingParams.landingPoints );
				routineParam.ridingParams.sleepPoint	= TransformPoint( routineParam.ridingParams.sleepPoint);
			}
			// The slot is claimed before returning; whoever runs the routine must pass the same
			// useMask to Finish or the slot stays busy.
			m_UseMask |= routineParam.useMask;
			m_EnteringCount++;
			return CreateParam( CharacterState.Decoparts_HouseWithPhenom, routineParam );
		}
		return null;
	}


	public void PlayPhenomAnimation() {
		// The chosen clip is looked up at index 0 or 1, so the second branch expects at least two
		// names.
		if ( decoAnimation != null && m_PhenomAnimationNames.Count > 0 ) {
			if ( decoAnimation.isPlaying ) {
				decoAnimation.Stop();
			}
			// The comparison with ENTRY_DISTANCE_LIMIT_SQR picks the first or second clip; a
			// turned house plays the same clip name with "___turn" appended.
			if( Random.value > ENTRY_DISTANCE_LIMIT_SQR ) {
				if ( IsTurned() ) {
					decoAnimation.Play( m_PhenomAnimationNames[0] +"___turn" );
				}
				else {
					decoAnimation.Play( m_PhenomAnimationNames[0] );
				}
			}
			else {
				if ( IsTurned() ) {
					decoAnimation.Play( m_PhenomAnimationNames[1] + "___turn" );
				}
				else {
					decoAnimation.Play( m_PhenomAnimationNames[1] );
				}
			}
		}
	}

	/// <summary>
	/// Ambient animation is allowed only while no slot is in use.
	/// </summary>
	public override bool IsAnimationEnable()
	{
		return (IsBusy() == false);
	}

	/// <summary>
	/// Calls must pair, a true for each false, or the counter leaves animations locked or goes
	/// negative.
	/// </summary>
	public void RequestLockAnimation( bool isLock )
	{
		if ( isLock ) {
			m_LockRequestCount++;
		}
		else {
			m_LockRequestCount--;
		}
	}

	/// <summary>
	/// Shifts z by the slot's offset, e.g. offsets {0, 0.5, -0.5}, index 1 and z 2.0 give z 2.5.
	/// </summary>
	Vector3 AdjustPos( Vector3 pos, int index )
	{
		float adjust = 0;
		if ( index < offsetOfEachChara.Length ) {
			adjust = offsetOfEachChara.ElementAtOrDefault( index );
		}
		pos.z += adjust;
		return pos;
	}

	List<Vector3> AdjustPosList( List<Vector3> posList, int index )
	{
		List<Vector3> adjustedList = new List<Vector3>();
		foreach( Vector3 pos in posList ) {
			adjustedList.Add( AdjustPos( pos, index ) );
		}
		return adjustedList;
	}

	Vector3[] AdjustPosArray( Vector3[] array, int index )
	{
		Vector3[] adjustedArray = new Vector3[ array.Length ];
		for ( int i = 0; i < array.Length; i++ ) {
			adjustedArray[ i ] = AdjustPos( array[ i ], index );
		}
		return adjustedArray;
	}

	public void OpenDoor()
	{
		m_CloseDoorObjects.ForEach( o => o.SetActive( false ) );
		m_OpenDoorObjects.ForEach( o => o.SetActive( true ) );
		m_OpenDoorRequestCount++;
	}

	/// <summary>
	/// With two OpenDoor calls and one CloseDoor the count is still 1, so the door stays open until
	/// the second close.
	/// </summary>
	public void CloseDoor()
	{
		m_OpenDoorRequestCount--;
		if ( m_OpenDoorRequestCount == 0 ) {
			m_CloseDoorObjects.ForEach( o => o.SetActive( true ) );
			m_OpenDoorObjects.ForEach( o => o.SetActive( false ) );
		}
	}

	/// <summary>
	/// Zeroes the door counter and forces lights and smoke off regardless of m_EnteringCount,
	/// unlike CloseDoor, SetLight and SetSmog.
	/// </summary>
	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach( o => o.SetActive( true ) );
		m_OpenDoorObjects.ForEach( o => o.SetActive( false ) );
		SetLightForce( false );
		SetSmogForce( false );
	}

	public void ResetPhenomObject()
	{
		m_PhenomObjects.ForEach( o => o.SetActive( false ) );
		if ( decoAnimation.isPlaying ) {
			decoAnimation.Stop();
		}
	}

	public void OpenWindow()
	{
		m_CloseWindowObjects.ForEach( o => o.SetActive( false ) );
		m_OpenWindowObjects.ForEach( o => o.SetActive( true ) );
	}

	public void CloseWindow()
	{
		m_CloseWindowObjects.ForEach( o => o.SetActive( true ) );
		m_OpenWindowObjects.ForEach( o => o.SetActive( false ) );
	}

	/// <summary>
	/// Switching on always takes effect; switching off waits until m_EnteringCount is zero so one
	/// leaving visitor doesn't darken the house for the others.
	/// </summary>
	public void SetLight( bool isEnable )
	{
		if ( isEnable ) {
			m_LightOnObjects.ForEach( o => o.SetActive( true ) );
			m_LightOffObjects.ForEach( o => o.SetActive( false ) );
		}
		else {
			if ( m_EnteringCount == 0 ) {
				m_LightOnObjects.ForEach( o => o.SetActive( false ) );
				m_LightOffObjects.ForEach( o => o.SetActive( true ) );
			}
		}
	}

	void SetLightForce( bool isEnable )
	{
		m_LightOnObjects.ForEach( o => o.SetActive( isEnable ) );
		m_LightOffObjects.ForEach( o => o.SetActive( !isEnable ) );
	}

	public void SetSmog( bool isEnable )
	{
		m_SmokeParticles.ForEach( smoke => {
			if ( isEnable ) {
				smoke.emit = true;
			}
			else {
				if ( m_EnteringCount == 0 ) {
					smoke.emit = false;
				}
			}
		} );
	}

	void SetSmogForce( bool isEnable )
	{
		m_SmokeParticles.ForEach( smoke => smoke.emit = isEnable );
	}

	/// <summary>
	/// Lets a visitor exit at most once per m_ExitRoomInterval seconds and records the time on
	/// success, e.g. with interval 1 an exit at 10.0 refuses 10.5 and allows 11.1.
	/// </summary>
	public bool CanExitRoom()
	{
		if ( Time.time - m_LastExitTime > m_ExitRoomInterval ) {
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}

	public void PlayTapAnimation()
	{
		// Runs only when no animation is playing and no lock request is active; each tap clip
		// present is played.
		if ( IsAnimating() == false && IsLockingAnimation() == false ) {
			if ( GetComponent<Animation>().GetClip( "DecopartsTap" ) != null ) {
				GetComponent<Animation>().Play( "DecopartsTap" );
			}
			if ( GetComponent<Animation>().GetClip( "DecopartsTap2" ) != null ) {
				GetComponent<Animation>().Play( "DecopartsTap2" );
			}
		}
	}

	public void PlayAnimation()
	{
		if ( IsAnimating() || IsLockingAnimation() ) {
		}
		else {
			// Clip names are "DecoHouse" plus an index from the int Random.Range, whose upper
			// bound is excluded, e.g. 4 clips give DecoHouse0 to DecoHouse2.
			int AniNum = Random.Range( 0, GetComponent<Animation>().GetClipCount() - 1 );
			GetComponent<Animation>().Play( "DecoHouse" + AniNum );
		}
	}

	public bool IsAnimating()
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null; reporting
		// it as animating keeps callers from starting clips on it.
		if ( this == null ) {
			return true;
		}
		
		if ( decoAnimation.isPlaying ) {
			return true;
		}
		return false;
	}

	bool IsLockingAnimation()
	{
		if ( m_LockRequestCount > 0 ) {
			return true;
		}
		return false;
	}
}
