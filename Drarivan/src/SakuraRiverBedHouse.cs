/*
 * Controls a riverbed house decoration whose entry points characters claim, tracked in a bitmask.
 * Door, window, light and smoke states are driven by counters. Entry point 0 sends a character in
 * to sit with the entering parameters and entry point 1 sends one to sleep, each with a clone
 * whose points are moved by TransformPoint. Callers open and close the door through a request
 * count, and Finish releases mask bits and lowers light and smoke once nobody is inside. A static
 * list of live houses lets GetRandomDecoHouse pick one that is placed and not fully occupied.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SakuraRiverBedHouse : DecopartsManager
{
	[SerializeField]
	static private int MAX_SLEEP_COUNT = 1;	// じゃあ私寝るね
	[SerializeField]
	static private int MAX_ENTERING_COUNT = 1;	// 入っていいね
	[SerializeField]
    static private int MAX_RIDING_COUNT = 0;	// 座っていい? 
	static private int MAX_ACTION_COUNT = MAX_SLEEP_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;
    
	[System.Serializable]
	public class SleepParam : System.ICloneable
	{
		public Vector3 thresholdPoint;
		public Vector3 sleepPoint;

		public int minViewSec = 10;
		public int maxViewSec = 30;

		#region ICloneable メンバ
		/// <summary>
		/// MemberwiseClone is shallow, which is enough here since every field is a value type.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
		#endregion
	};

	[System.Serializable]
	public class Entering : System.ICloneable
	{
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public Vector3 teaPoint;

		public int minStaySec = 3;
		public int maxStaySec = 5;
		public float sitTime = 0.1f;
		#region ICloneable メンバ
		public object Clone()
		{
			return this.MemberwiseClone();
		}
		#endregion
	};

	[System.Serializable]
	public class Riding : System.ICloneable
	{
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public Vector3 teaPoint;

		public int minSleepSec = 10;
		public int maxSleepSec = 30;
		public float sitTime = 0.1f;
		#region ICloneable メンバ
		public object Clone()
		{
			return this.MemberwiseClone();
		}
		#endregion
	};

	[SerializeField]
	private List<Vector3> m_EntryPoints;

	[SerializeField]
	private float m_ExitRoomInterval = 1f;

	[SerializeField]
	private SleepParam m_sleepParam;
	[SerializeField]
	private Entering m_EnteringParam;
	[SerializeField]
	private Riding m_RidingParam;


	[SerializeField]
	private GameObject m_closeDoorObject;
	[SerializeField]
	private GameObject m_openDoorObject;

	[SerializeField]
	private List<GameObject> m_LightOnObjects;
	[SerializeField]
	private List<GameObject> m_LightOffObjects;
	[SerializeField]
	private List<ParticleEmitter> m_SmokeParticles;
	[SerializeField]
	private List<GameObject> m_CloseWindowObjects;
	[SerializeField]
	private List<GameObject> m_OpenWindowObjects;
	readonly string DOOR_ANIME_NAME = "_Door";
	readonly string DOOR_OPEN = "_Open";
	readonly string DOOR_CLOSE = "_Close";
	readonly string DOOR_TURN = "___turn";
	[SerializeField]
	private Animation m_DoorAnimation;


	/// <summary>
	/// Number of outstanding OpenDoor calls; the door shows open while it is above zero, so
	/// OpenDoor and CloseDoor must be paired.
	/// </summary>
	private int m_OpenDoorRequestCount = 0;
	/// <summary>
	/// Characters currently inside; SetLight(false) and SetSmog(false) only act when it is zero.
	/// </summary>
	private int m_EnteringCount = 0;

	/// <summary>
	/// While above zero, tap and idle animations are suppressed, so RequestLockAnimation(true) and
	/// RequestLockAnimation(false) must be paired.
	/// </summary>
	private int m_LockRequestCount = 0;

	/// <summary>
	/// Time.time of the last allowed exit, used by CanExitRoom to space exits apart.
	/// </summary>
	private float m_LastExitTime = 0;

	public enum ActionType
	{
		SLEEP = 0,
		SIT,
	};

	public class RoutineParam
	{
		public int index;
		public int useMask;
		public Vector3 entryPoint;
		public ActionType actionType;
		public SleepParam sleepParams;
		public Entering enteringParams;
		public Riding ridingParams;
	};

	/// <summary>
	/// Bit i is set while entry point i is claimed.
	/// </summary>
	private int m_UseMask = 0;

	override public Vector3[] GetEntryPoints()
	{
        return RevisionTurn(this.m_EntryPoints.ToArray());
	}
	public override bool IsBusy ()
	{
		return ! (m_UseMask == 0);
	}
	
    public override bool IsAllBusy()
    {
        // Builds a mask with one bit per entry point: with 2 entry points it is 3, so the house is
        // full only when bits 0 and 1 are both set.
        var checkMask = (1 << m_EntryPoints.Count) - 1;
        return (m_UseMask & checkMask) == checkMask;
    }

	public override bool IsBusyByEntryPoint (int entryPointIndex)
	{
		return !((m_UseMask & (1 << entryPointIndex)) == 0);
	}

	public override bool IsPlayingAnimation ()
	{
        // DecopartsManager.IsBuysyの代わり
        // 常にtrueを返すのは変と思われるので、IsAllBusy
        return IsAllBusy();
	}

	/// <summary>
	/// Clears the caller's bits and lowers the count before the light and smoke calls, so the last
	/// character to leave turns them off.
	/// </summary>
	public void Finish(int useMask)
	{
		m_UseMask &= ~useMask;
		m_EnteringCount --;
		SetLight (false);
		SetSmog (false);
	}

	//---------------------------------
	override protected void Awake()
	{
		base.Awake ();
		m_UseMask = 0;
		m_EnteringCount = 0;

		// Registered here and removed in OnDestroy, so the static list holds houses that have
		// woken and not yet been destroyed.
		decoHouses.Add (this);
	}

	static List<SakuraRiverBedHouse> decoHouses = new List<SakuraRiverBedHouse>();
	void OnDestroy()
	{
		decoHouses.Remove (this);
	}

	public static SakuraRiverBedHouse GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0) {
			return null;
		}
		// Filters out destroyed houses, houses without an object manager, unplaced ones and full
		// ones, then picks uniformly among the rest; null when none remain.
		SakuraRiverBedHouse[] houses = decoHouses.Where(house => house != null && house.objManager != null && house.objManager.IsFixed() && !house.IsAllBusy()).ToArray();
		if(houses.Length <= 0) {
			return null;
		}
		return houses [UnityEngine.Random.Range (0, houses.Length)];
	}

	override protected Param IsUsable(Character chara)
	{
		if(IsAllBusy())
		{
			return null;
		}


	    var pos = chara.transform.localPosition - transform.localPosition;
		for(int  i=0;i<m_EntryPoints.Count;++i)
		{
			// 一個ずつ当たった方が処理が軽くなるけどね・・・・
			// たまには当たらなくてもいいよね・・・・?
			if(IsBusyByEntryPoint(i))
			{
				continue;
			}
			// ちょっと入り口がちかすぎる
			{
				var entryPoint = RevisionTurn(m_EntryPoints[i]);
				var size = entryPoint - pos;
				float d = size.sqrMagnitude;
				if(d > ENTRY_DISTANCE_LIMIT_SQR)
				{
					continue;
				}
			}

			var routineParam = new RoutineParam();

			routineParam.useMask = (1 << i);
			// The entry point passed on uses TransformPoint on the unturned point, while the
			// distance test above uses RevisionTurn.
			routineParam.entryPoint = TransformPoint(m_EntryPoints[i]);


			switch(i)
			{
			case 0:
				{
					routineParam.actionType = ActionType.SIT;

					// Cloned so the world-space conversion below does not overwrite the serialized
					// local points.
					routineParam.enteringParams = (Entering)m_EnteringParam.Clone();
					routineParam.enteringParams.thresholdPoint = TransformPoint(routineParam.enteringParams.thresholdPoint);
					routineParam.enteringParams.stayPoint = TransformPoint(routineParam.enteringParams.stayPoint);
					routineParam.enteringParams.teaPoint = TransformPoint(routineParam.enteringParams.teaPoint);
				}
				break;
			case 1:
				{
					routineParam.actionType = ActionType.SLEEP;
					
					routineParam.sleepParams = (SleepParam)m_sleepParam.Clone();
					routineParam.sleepParams.thresholdPoint = TransformPoint(routineParam.sleepParams.thresholdPoint);
					routineParam.sleepParams.sleepPoint = TransformPoint(routineParam.sleepParams.sleepPoint);
				}
				break;
			}
			// The claim is recorded at once, so the next character checked skips this entry point.
			m_UseMask |= routineParam.useMask;
			m_EnteringCount ++;
			return CreateParam(CharacterState.Decoparts_SakuraRiverBedHouse, routineParam);
		}
		return null;
	}

//--------------------------------------
	public override bool IsAnimationEnable()
	{
		// Animations are allowed only while no entry point is claimed.
		return ! IsBusy();
	}

	public void RequestLockAnimation(bool isLock)
	{
		if (isLock) {
			m_LockRequestCount++;
		}
		else {
			m_LockRequestCount--;
		}

	}

//--------------------------------------
	public void OpenDoor()
	{
		// Only the first open request swaps the objects; later ones just add to the count.
		if (!m_openDoorObject.activeInHierarchy) {
			m_openDoorObject.SetActive (true);
			m_closeDoorObject.SetActive (false);
		}
		m_OpenDoorRequestCount++;
	}
	public void CloseDoor()
	{
        // The door closes once the count reaches zero or below, so an extra CloseDoor leaves it
        // closed.
        m_OpenDoorRequestCount--;
        if (m_OpenDoorRequestCount <= 0)
        {
            m_openDoorObject.SetActive(false);
            m_closeDoorObject.SetActive(true);
        }
	}

	/// <summary>
	/// Clears every request and forces door, light and smoke off, whoever is inside.
	/// </summary>
	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		m_openDoorObject.SetActive (false);
		m_closeDoorObject.SetActive (true);
		SetLightForce (false);
		SetSmogForce (false);
	}

	public void OpenWindow()
	{
		m_CloseWindowObjects.ForEach(o => o.SetActive(false));
		m_OpenWindowObjects.ForEach(o => o.SetActive(true));
	}
	public void CloseWindow()
	{
		m_CloseWindowObjects.ForEach(o => o.SetActive(true));
		m_OpenWindowObjects.ForEach(o => o.SetActive(false));
	}

	public void SetLight(bool isEnable)
	{

		if (isEnable) {
			m_LightOnObjects.ForEach (o => o.SetActive (true));
			m_LightOffObjects.ForEach (o => o.SetActive (false));
		}
		else {
			// Turning off is skipped while anyone is still inside; turning on always applies.
			if (isEnable == false && m_EnteringCount == 0) {
				m_LightOnObjects.ForEach (o => o.SetActive (false));
				m_LightOffObjects.ForEach (o => o.SetActive (true));
			}
		}
	}

	private void SetLightForce(bool isEnable)
	{
		m_LightOnObjects.ForEach (o => o.SetActive (isEnable));
		m_LightOffObjects.ForEach (o => o.SetActive (!isEnable));
	}

	public void SetSmog(bool isEnable)
	{
		m_SmokeParticles.ForEach (smoke => 
		                          {
			if (isEnable) {
				smoke.emit = true;
			}
			else {
				if (isEnable == false && m_EnteringCount == 0) {
					smoke.emit = false;
				}
			}
		}
		);
	}

	private void SetSmogForce(bool isEnable)
	{
		// Unlike SetSmog this ignores m_EnteringCount.
		m_SmokeParticles.ForEach (smoke => smoke.emit = isEnable);
	}

	public bool CanExitRoom()
	{
		// Allows one exit per interval: with the default 1 s, a call at 5.0 after an exit at 4.5
		// returns false and leaves the timestamp unchanged.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval) {
			m_LastExitTime = Time.time;
			return true;
		}

		return false;
	}

	public void PlayTapAnimation()
	{
		// 家がタップされました

		if (! IsAnimating() && !IsLockingAnimation()
		    ) {
			// Both tap clips are played if present; Animation.Play in its default mode stops other
			// clips in the same layer, so the second ends up playing when both exist.
			if (GetComponent<Animation> ().GetClip ("DecopartsTap") != null) {
				GetComponent<Animation> ().Play ("DecopartsTap");
			}
			if (GetComponent<Animation> ().GetClip ("DecopartsTap2") != null) {
				GetComponent<Animation> ().Play ("DecopartsTap2");
			}
		}
	}

	public void PlayAnimation()
	{
		if (! IsAnimating () && !IsLockingAnimation()) {
			// The int Range excludes its upper bound, so with N clips the pick is 0 to N-2 and the
			// name "DecoHouse" + clipIndex must exist.
			int clipIndex = UnityEngine.Random.Range (0, GetComponent<Animation>().GetClipCount() - 1);
			GetComponent<Animation> ().Play ("DecoHouse" + clipIndex);
		}
	}
	
	public bool IsAnimating()
	{
		// Always false, so the play guards here depend only on the lock count.
		return false;
	}

	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
