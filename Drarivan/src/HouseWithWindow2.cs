/*
 * Manages a decorative house that characters can claim. Each claimable slot is an entry point
 * identified by one bit in m_UseMask. IsUsable gives a character the first free slot near it,
 * along with a cloned route that has the per-slot offset applied and is converted to world space.
 * Slot indices map to action kinds in order: the first MAX_ENTERING_AND_WINDOW_COUNT slots get
 * WINDOW, the next MAX_ENTERING_COUNT get ENTERING, and any after those get RIDE. Finish must be
 * called with the granted useMask to free the slot and let lights and smoke go out once nobody is
 * inside. Door, window and light visuals are shown by swapping which GameObjects are active, and a
 * static registry lets other code pick a random available house.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HouseWithWindow2 : DecopartsManager {

	[System.Serializable]
	public class EnteringAndWindow : System.ICloneable {
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public Vector3 stayPoint;
		public Vector3 windowFromPoint;
		public Vector3 windowThresholdPoint;
		public Vector3 windowToPoint;
		public bool isLieProne = false;
		public int minViewSec = 10;
		public int maxViewSec = 30;

		public object Clone() {
			return this.MemberwiseClone();
		}
	}

	[System.Serializable]
	public class Entering : System.ICloneable {
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public Vector3 stayPoint;
		public int minStaySec = 3;
		public int maxStaySec = 5;

		public object Clone() {
			return this.MemberwiseClone();
		}
	}

	[System.Serializable]
	public class Riding : System.ICloneable {
		public Vector3[] landingPoints;
		public Vector3 sleepPoint;
		public int minSleepSec = 10;
		public int maxSleepSec = 30;

		public object Clone() {
			return this.MemberwiseClone();
		}
	}

	public enum ActionType {
		RIDE,
		WINDOW,
		ENTERING,
	}

	/// <summary>
	/// Per-character result of IsUsable. Only the params object matching actionType is filled; the
	/// other two stay null.
	/// </summary>
	public class RoutineParam {
		public int index;
		public int useMask;
		public Vector3 entryPoint;
		public ActionType actionType;
		public EnteringAndWindow enteringAndWindowParams;
		public Entering enteringParams;
		public Riding ridingParams;
	}

	[SerializeField] private List<Vector3> m_EntryPoints;
	[SerializeField] private EnteringAndWindow m_EnteringAndWindowParam;
	[SerializeField] private Entering m_EnteringParam;
	[SerializeField] private Riding m_RidingParam;

	[SerializeField] private List<GameObject> m_CloseDoorObjects;
	[SerializeField] private List<GameObject> m_OpenDoorObjects;
	[SerializeField] private List<GameObject> m_LightOnObjects;
	[SerializeField] private List<GameObject> m_LightOffObjects;
	[SerializeField] private List<ParticleEmitter> m_SmokeParticles;
	[SerializeField] private List<GameObject> m_CloseWindowObjects;
	[SerializeField] private List<GameObject> m_OpenWindowObjects;

	/// <summary>
	/// With the default counts (1, 2, 0), slot 0 is WINDOW, slots 1 and 2 are ENTERING, and no slot
	/// is RIDE. MAX_ACTION_COUNT is 3.
	/// </summary>
	[SerializeField] private static int MAX_ENTERING_AND_WINDOW_COUNT = 1;
	[SerializeField] private static int MAX_ENTERING_COUNT = 2;
	[SerializeField] private static int MAX_RIDING_COUNT = 0;
	private static int MAX_ACTION_COUNT = MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;

	/// <summary>
	/// Extra local z offset per slot index, added before the route is converted to world space so
	/// characters sharing the house do not use identical points.
	/// </summary>
	[SerializeField] private float[] offsetOfEachChara = new float[MAX_ACTION_COUNT];

	/// <summary>
	/// Reference count of OpenDoor calls not yet matched by CloseDoor. The door only shows closed
	/// again when it returns to 0.
	/// </summary>
	private int m_OpenDoorRequestCount = 0;
	/// <summary>
	/// Number of slots currently granted. SetLight(false) and SetSmog(false) only switch off when
	/// this is 0.
	/// </summary>
	private int m_EnteringCount = 0;

	private int m_LockRequestCount = 0;

	private float m_LastExitTime = 0;
	[SerializeField] private float m_ExitRoomInterval = 1.0f;

	/// <summary>
	/// Bit i set means entry point i is taken. It is set in IsUsable and cleared in Finish.
	/// </summary>
	private int m_UseMask = 0;
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	public override bool IsBusy() {
		return (m_UseMask != 0);
	}

	public override bool IsAllBusy() {
		// Example: 3 entry points give mask 0b111 = 7. A m_UseMask of 5 (slots 0 and 2) is not all
		// busy.
		int mask = (1 << m_EntryPoints.Count) - 1;
		return ((m_UseMask & mask) == mask);
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		int mask = (1 << entryPointIndex);
		return ((m_UseMask & mask) != 0);
	}

	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	/// <summary>
	/// Releases the bits of the slot that IsUsable granted and lowers the occupancy count. The
	/// light and smoke calls then switch off only if that was the last occupant.
	/// </summary>
	public void Finish(int useMask) {
		m_UseMask &= ~useMask;
		m_EnteringCount--;

		SetLight(false);
		SetSmog(false);
	}

	/// <summary>
	/// Clears the counters and registers this instance so GetRandomDecoHouse can find it. OnDestroy
	/// removes it again.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		m_UseMask = 0;
		m_EnteringCount = 0;
		decoHouses.Add(this);
	}

	void OnDestroy() {
		decoHouses.Remove(this);
	}

	/// <summary>
	/// Shared across all instances. It holds every house that has run Awake and not yet been
	/// destroyed.
	/// </summary>
	private static List<HouseWithWindow2> decoHouses = new List<HouseWithWindow2>();

	public static HouseWithWindow2 GetRandomDecoHouse() {
		if (decoHouses.Count == 0) {
			return null;
		}
		// Skips destroyed houses (Unity's null check), houses without an objManager, houses whose
		// objManager is not fixed, and houses with every entry point taken.
		HouseWithWindow2[] enableHouses = 
			decoHouses.Where((HouseWithWindow2 house) => {
				if (house == null) return false;
				if (house.objManager == null) return false;
				if (!house.objManager.IsFixed()) return false;
				return (house.IsAllBusy() == false);
			}).ToArray();

		if (enableHouses.Length <= 0) {
			return null;
		}
        // Random.Range with ints excludes the upper bound, so any index from 0 to Length-1 can be
        // picked.
        return enableHouses[Random.Range(0, enableHouses.Length)];
    }

	protected override DecopartsManager.Param IsUsable(Character chara) {

		if (IsAllBusy()) return null;

		// Character position relative to the house, compared below against each turned entry
		// point.
		Vector3 distance = chara.transform.localPosition - this.transform.localPosition;

		for (int i = 0; i < MAX_ACTION_COUNT; i++) {

			// Slots are tried in index order, so the first free slot within
			// ENTRY_DISTANCE_LIMIT_SQR wins.
			if (IsBusyByEntryPoint(i)) continue;
		
			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			if ((entryPoint - distance).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

			RoutineParam routineParams = new RoutineParam();

			// Example: slot 2 gives useMask 4. The caller must pass this value back to Finish.
			routineParams.useMask = (1 << i);
			routineParams.entryPoint = TransformPoint(m_EntryPoints[i]);

			// The slot index picks the action kind. With the default counts, i = 0 is WINDOW and i
			// = 1 or 2 is ENTERING.
			if (i < MAX_ENTERING_AND_WINDOW_COUNT) {
				routineParams.actionType = ActionType.WINDOW;

				routineParams.enteringAndWindowParams = (EnteringAndWindow)m_EnteringAndWindowParam.Clone();
				// The offset is applied in local space first, then TransformPoint converts to
				// world space. This order keeps the z offset relative to the house rather than to
				// world axes.
				routineParams.enteringAndWindowParams.toDoorPoints = AdjustPosList(routineParams.enteringAndWindowParams.toDoorPoints, i);
				routineParams.enteringAndWindowParams.thresholdPoints = AdjustPosList(routineParams.enteringAndWindowParams.thresholdPoints, i);
				routineParams.enteringAndWindowParams.stayPoint = AdjustPos(routineParams.enteringAndWindowParams.stayPoint, i);
				routineParams.enteringAndWindowParams.windowFromPoint = AdjustPos(routineParams.enteringAndWindowParams.windowFromPoint, i);
				routineParams.enteringAndWindowParams.windowThresholdPoint = AdjustPos(routineParams.enteringAndWindowParams.windowThresholdPoint, i);
				routineParams.enteringAndWindowParams.windowToPoint = AdjustPos(routineParams.enteringAndWindowParams.windowToPoint, i);

				routineParams.enteringAndWindowParams.toDoorPoints = TransformPointList(routineParams.enteringAndWindowParams.toDoorPoints);
				routineParams.enteringAndWindowParams.thresholdPoints = TransformPointList(routineParams.enteringAndWindowParams.thresholdPoints);
				routineParams.enteringAndWindowParams.stayPoint = TransformPoint(routineParams.enteringAndWindowParams.stayPoint);
				routineParams.enteringAndWindowParams.windowFromPoint = TransformPoint(routineParams.enteringAndWindowParams.windowFromPoint);
				routineParams.enteringAndWindowParams.windowThresholdPoint = TransformPoint(routineParams.enteringAndWindowParams.windowThresholdPoint);
				routineParams.enteringAndWindowParams.windowToPoint = TransformPoint(routineParams.enteringAndWindowParams.windowToPoint);

			} else if (i < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT) {
				routineParams.actionType = ActionType.ENTERING;

				routineParams.enteringParams = (Entering)m_EnteringParam.Clone();
				routineParams.enteringParams.toDoorPoints = AdjustPosList(routineParams.enteringParams.toDoorPoints, i);
				routineParams.enteringParams.thresholdPoints = AdjustPosList(routineParams.enteringParams.thresholdPoints, i);
				routineParams.enteringParams.stayPoint = AdjustPos(routineParams.enteringParams.stayPoint, i);

				routineParams.enteringParams.toDoorPoints = TransformPointList(routineParams.enteringParams.toDoorPoints);
				routineParams.enteringParams.thresholdPoints = TransformPointList(routineParams.enteringParams.thresholdPoints);
				routineParams.enteringParams.stayPoint = TransformPoint(routineParams.enteringParams.stayPoint);

			} else if (i < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT) {
				routineParams.actionType = ActionType.RIDE;

				routineParams.ridingParams = (Riding)m_RidingParam.Clone();
				routineParams.ridingParams.landingPoints = AdjustPosArray(routineParams.ridingParams.landingPoints, i);
				routineParams.ridingParams.sleepPoint = AdjustPos(routineParams.ridingParams.sleepPoint, i);

				routineParams.ridingParams.landingPoints = TransformPoint(routineParams.ridingParams.landingPoints);
				routineParams.ridingParams.sleepPoint = TransformPoint(routineParams.ridingParams.sleepPoint);

			}

			// The slot is marked taken before the parameters are returned, so a second character
			// in the same frame cannot claim it.
			m_UseMask |= routineParams.useMask;
			m_EnteringCount++;

			return CreateParam(CharacterState.Decoparts_HouseWithWindow2, routineParams);

		}

		// No free slot was close enough to the character.
		return null;
	}

	public override bool IsAnimationEnable() {
		return !IsBusy();
	}

	/// <summary>
	/// Calls must be paired. Each lock request raises the counter, and animations stay blocked
	/// while it is above 0.
	/// </summary>
	public void RequestLockAnimation(bool isLock) {
		if (isLock) {
			m_LockRequestCount++;
		} else {
			m_LockRequestCount--;
		}
	}

	/// <summary>
	/// Indices beyond offsetOfEachChara get no offset. Example: offsets {0, 0.3, 0.6} move slot 2's
	/// points by +0.6 on z.
	/// </summary>
	private Vector3 AdjustPos(Vector3 pos, int index) {
		float offset = 0;
		if (index < offsetOfEachChara.Length) {
			offset = offsetOfEachChara.ElementAtOrDefault(index);
		}

		pos.z += offset;
		return pos;
	}

	/// <summary>
	/// Returns a new list so the template's list, shared through MemberwiseClone, is left
	/// unchanged.
	/// </summary>
	private List<Vector3> AdjustPosList(List<Vector3> posList, int index) {
		List<Vector3> result = new List<Vector3>();
		foreach (Vector3 pos in posList) {
			result.Add(AdjustPos(pos, index));
		}
		return result;
	}

	private Vector3[] AdjustPosArray(Vector3[] array, int index) {
		Vector3[] result = new Vector3[array.Length];
		for (int i = 0; i < array.Length; i++) {
			result[i] = AdjustPos(array[i], index);
		}
		return result;
	}

	/// <summary>
	/// Every call shows the open door and adds one request, even if the door is already open.
	/// </summary>
	public void OpenDoor() {
		m_CloseDoorObjects.ForEach(o => o.SetActive(false));
		m_OpenDoorObjects.ForEach(o => o.SetActive(true));
		m_OpenDoorRequestCount++;
	}

	/// <summary>
	/// Example: two OpenDoor calls followed by one CloseDoor leave the count at 1, so the door
	/// still shows open.
	/// </summary>
	public void CloseDoor() {
		m_OpenDoorRequestCount--;
		if (m_OpenDoorRequestCount == 0) {
			m_CloseDoorObjects.ForEach(o => o.SetActive(true));
			m_OpenDoorObjects.ForEach(o => o.SetActive(false));
		}
	}

	/// <summary>
	/// Forces everything to its idle look and drops pending door requests. Lights and smoke go off
	/// even if characters are still counted inside.
	/// </summary>
	public void ResetDoor() {
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach(o => o.SetActive(true));
		m_OpenDoorObjects.ForEach(o => o.SetActive(false));
		SetLightForce(false);
		SetSmogForce(false);
	}

	public void OpenWindow() {
		m_CloseWindowObjects.ForEach(o => o.SetActive(false));
		m_OpenWindowObjects.ForEach(o => o.SetActive(true));
	}

	public void CloseWindow() {
		m_CloseWindowObjects.ForEach(o => o.SetActive(true));
		m_OpenWindowObjects.ForEach(o => o.SetActive(false));
	}

	/// <summary>
	/// Turning on always takes effect. Turning off is ignored while any slot is still occupied.
	/// </summary>
	public void SetLight(bool isEnable) {
		if (isEnable) {
			m_LightOnObjects.ForEach(o => o.SetActive(true));
			m_LightOffObjects.ForEach(o => o.SetActive(false));
		} else if (!isEnable && m_EnteringCount == 0){
			m_LightOnObjects.ForEach(o => o.SetActive(false));
			m_LightOffObjects.ForEach(o => o.SetActive(true));
		}
	}

	private void SetLightForce(bool isEnable) {
		m_LightOnObjects.ForEach(o => o.SetActive(isEnable));
		m_LightOffObjects.ForEach(o => o.SetActive(!isEnable));
	}

	/// <summary>
	/// Uses the same occupancy rule as SetLight, applied to each smoke emitter.
	/// </summary>
	public void SetSmog(bool isEnable) {
		m_SmokeParticles.ForEach(smoke => {
			if (isEnable) {
				smoke.emit = true;
			} else if (!isEnable && m_EnteringCount == 0) {
				smoke.emit = false;
			}
		});
	}

	private void SetSmogForce(bool isEnable) {
		m_SmokeParticles.ForEach(smoke => {
			smoke.emit = isEnable;
		});
	}

	/// <summary>
	/// Throttles exits: it returns true at most once per m_ExitRoomInterval seconds and records the
	/// time only when it returns true.
	/// </summary>
	public bool CanExitRoom() {
		if (Time.time - m_LastExitTime > m_ExitRoomInterval) {
			m_LastExitTime = Time.time;
			return true;
		}

		return false;
	}

	/// <summary>
	/// IsAnimating reports true when the object or its Animation is gone, so nothing is played in
	/// that case.
	/// </summary>
	public void PlayTapAnimation() {
		if (!IsAnimating() && !IsLockingAnimation()) {
			if(GetComponent<Animation>().GetClip("DecopartsTap") != null)
				GetComponent<Animation>().Play("DecopartsTap");

			// With the default Animation.Play mode, clips on the same layer stop, so when both tap
			// clips exist this second call takes over.
			if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
				GetComponent<Animation>().Play("DecopartsTap2");
		}
	}

	public void PlayAnimation() {
		if (!IsAnimating() && !IsLockingAnimation()) {
			// Random.Range with ints excludes the upper bound. Example: with 4 clips, index is 0,
			// 1 or 2, and the clip played is named "DecoHouse" plus that number.
			int index = Random.Range(0, GetComponent<Animation>().GetClipCount()-1);
			GetComponent<Animation>().Play("DecoHouse" + index);
		}
	}

	/// <summary>
	/// Returns true, meaning busy, when the component is destroyed or has no Animation. This keeps
	/// the play methods from touching a missing component.
	/// </summary>
	public bool IsAnimating() {
		if (this == null) {
			return true;
		}
		Animation animation = GetComponent<Animation>();
		if (animation == null) {
			return true;
		}
		return animation.isPlaying;
	}

	private bool IsLockingAnimation() {
		return m_LockRequestCount > 0;
	}
}
