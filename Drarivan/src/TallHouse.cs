/*
 * Runs a house decoration that characters use through four entry slots: the first two send a
 * character inside, and the last two send it onto the balcony for a ride. IsUsable gives the first
 * free slot within reach of the character, marks that slot in a bit mask and returns a routine
 * parameter. Finish later clears the bit. Lights and smoke switch off only once nobody is inside,
 * and OpenDoor and CloseDoor count requests before the door is shown closed. A static list of live
 * houses lets GetRandomDecoHouse pick one that is fixed and has a free slot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TallHouse : DecopartsManager {
    static readonly int MAX_ENTERING_COUNT = 2;
	static readonly int MAX_RIDE_COUNT = 2;

	/// <summary>
	/// Slots 0 and 1 are entering slots and slots 2 and 3 are ride slots, so IsUsable tries four
	/// slots in all.
	/// </summary>
	static readonly int MAX_ACTION_COUNT = MAX_ENTERING_COUNT + MAX_RIDE_COUNT;

    [SerializeField]
    List<Vector3> m_EntryPoints;
    [SerializeField]
    EnteringParams m_EnteringParams;
    [SerializeField]
    RideParams m_RideParams;

    [SerializeField]
    List<GameObject> m_CloseDoorObjects;
    [SerializeField]
    List<GameObject> m_OpenDoorObjects;

    [SerializeField]
    List<GameObject> m_LightOnObjects;
    [SerializeField]
    List<GameObject> m_LightOffObjects;

    [SerializeField]
    List<ParticleEmitter> m_SmokeParticles;

    [SerializeField]
    float m_ExitRoomInterval = 1.0f;

    /// <summary>
    /// OpenDoor raises this and CloseDoor lowers it. The door is shown closed only when the count
    /// gets back to zero, and ResetDoor forces it to zero.
    /// </summary>
    int m_OpenDoorRequestCount;

    /// <summary>
    /// Counts the characters now in entering slots. While it is above zero, SetLight and SetSmog
    /// ignore requests to switch off.
    /// </summary>
    int m_EnteringCount;
    /// <summary>
    /// Counts the lock holders registered through RequestLockAnimation. While it is above zero,
    /// PlayAnimation and PlayTapAnimation do nothing.
    /// </summary>
    int m_LockRequestCount;

    /// <summary>
    /// Time of the last exit that CanExitRoom granted.
    /// </summary>
    float m_LastExitTime;

    /// <summary>
    /// Bit i is set while entry slot i is taken; for example, 0b0101 means slots 0 and 2 are in
    /// use.
    /// </summary>
    int m_UseMask;

    public enum ActionType {
        RIDE,
        ENTERING,
    };

    /// <summary>
    /// Per-character data handed out by IsUsable. actionType decides whether the entering fields or
    /// the ride fields are filled.
    /// </summary>
    public class RoutineParam {
        public ActionType actionType;
        public int useMask;
        public Vector3 entryPoint;

        // about entering
        public Vector3 thresholdPoint;
        public Vector3 stayPoint;
        public int minStayCount;
        public int maxStayCount;
        public float stayAnimTime;

        // about ride
        public Vector3 landingPoint;
        public Vector3 sleepPoint;
        public Vector3 sitPoint;

        public int minSleepSec = 10;
        public int maxSleepSec = 30;

        public float sitTime = 0.5f;
        public float sitStartTiming = 0.5f;
    };

    [System.Serializable]
    public class EnteringParams {
        public Vector3 m_ThresholdPoint;
        public Vector3 m_StayPoint;
        public int m_MinStayCount = 3;
        public int m_MaxStayCount = 5;
        public float stayAnimTime = 0.8f;
    }

    [System.Serializable]
    public class RideParams {
        public List<Vector3> m_LandingPoints;
        public List<Vector3> m_SleepPoints;
        public List<Vector3> m_SitPoints;

        public int m_MinSleepSec = 10;
        public int m_MaxSleepSec = 30;

        public float m_SitTime = 0.5f;
        public float m_SitStartTiming = 0.5f;
    }

    /// <summary>
    /// Holds every awake TallHouse: Awake adds it and OnDestroy removes it, so GetRandomDecoHouse
    /// can choose among them.
    /// </summary>
    static List<TallHouse> decoHouses = new List<TallHouse>();

    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(m_EntryPoints.ToArray());
    }

    public override bool IsBusy() {
        return m_UseMask != 0;
    }

    public override bool IsAllBusy() {
        // With four entry points the mask is (1 << 4) - 1 = 15, so the house counts as all busy
        // only when all four bits are set.
        int mask = (1 << m_EntryPoints.Count) - 1;

        return (m_UseMask & mask) == mask;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex) {
        return (m_UseMask & (1 << entryPointIndex)) != 0;
    }

    public override bool IsPlayingAnimation() {
        return IsAllBusy();
    }

    /// <summary>
    /// Releases the slots in useMask. If any entering slot (bits 0 and 1, mask 3) is among them,
    /// the inside count drops by one. Lights and smoke then go off only if nobody is still inside.
    /// </summary>
    public void Finish(int useMask) {
        m_UseMask &= ~useMask;

        if ((useMask & ((1 << MAX_ENTERING_COUNT) - 1)) != 0) {
            m_EnteringCount--;
        }

        SetLight(false);
        SetSmog(false);
    }

    protected override void Awake() {
        base.Awake();
        m_UseMask = 0;
        m_EnteringCount = 0;
        decoHouses.Add(this);
    }

    void OnDestroy() {
        decoHouses.Remove(this);
    }

    public static TallHouse GetRandomDecoHouse() {
        if (decoHouses.Count == 0) {
            return null;
        }

        // Keeps houses that do not compare equal to null, whose object manager reports fixed, and
        // that have at least one free slot.
        TallHouse[] uses = (
                               from house in decoHouses
                               where house != null
                               where house.objManager != null
                               where house.objManager.IsFixed()
                               where !house.IsAllBusy()
                               select house
                           ).ToArray();

        if (uses.Length > 0) {
            // Random.Range with int bounds excludes the upper bound, so any index from 0 to Length
            // - 1 can be chosen.
            return uses[Random.Range(0, uses.Length)];
        }

        return null;
    }

    protected override Param IsUsable(Character chara) {
        if (IsAllBusy()) {
            return null;
        }

        Vector3 relative = chara.transform.localPosition - transform.localPosition;

        // Slots are tried in order from 0 to 3, so the first free slot near the character wins.
        // m_EntryPoints must hold at least four points for this indexing to work.
        for (int i = 0; i < MAX_ACTION_COUNT; i++) {
            if (IsBusyByEntryPoint(i)) {
                continue;
            }
            // The distance test uses the turned point, which is in the same house-relative space
            // as relative. The parameter gets the TransformPoint version instead.
            Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
            if ((entryPoint - relative).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }

            RoutineParam param = new RoutineParam();
            param.entryPoint = TransformPoint(m_EntryPoints[i]);
            switch (i) {
            case 0:        // through entering point
            case 1:        // through entering point

            {
                // Counted here, when the slot is handed out, and uncounted in Finish.
                m_EnteringCount++;
                param.actionType = ActionType.ENTERING;
                param.thresholdPoint = TransformPoint(m_EnteringParams.m_ThresholdPoint);
                param.stayPoint = TransformPoint(m_EnteringParams.m_StayPoint);
                param.stayAnimTime = m_EnteringParams.stayAnimTime;
                param.minStayCount = m_EnteringParams.m_MinStayCount;
                param.maxStayCount = m_EnteringParams.m_MaxStayCount;


            }
            break;
            case 2:        // through balcony point
            case 3:        // through balcony point
            {
                param.actionType = ActionType.RIDE;
                // Slots 2 and 3 map to index 0 and 1 of the landing, sleep and sit lists.
                param.landingPoint = TransformPoint(m_RideParams.m_LandingPoints[i - MAX_ENTERING_COUNT]);
                param.sleepPoint = TransformPoint(m_RideParams.m_SleepPoints[i - MAX_ENTERING_COUNT]);
                param.sitPoint = TransformPoint(m_RideParams.m_SitPoints[i - MAX_ENTERING_COUNT]);
                param.minSleepSec = m_RideParams.m_MinSleepSec;
                param.maxSleepSec = m_RideParams.m_MaxSleepSec;
                param.sitTime = m_RideParams.m_SitTime;
                param.sitStartTiming = m_RideParams.m_SitStartTiming;
            }
            break;
            }
            param.useMask = (1 << i);

            // The slot is marked before returning, so no second character gets it until Finish
            // clears the bit.
            m_UseMask |= param.useMask;

            return CreateParam(CharacterState.Decoparts_TallHouse, param);
        }
        return null;
    }

    public void RequestLockAnimation(bool isLock) {
        if (isLock) {
            m_LockRequestCount++;
        } else {
            m_LockRequestCount--;
        }
    }

    /// <summary>
    /// A request to switch on always applies. A request to switch off is ignored while anyone is
    /// inside, so a ride character finishing does not darken the house for a character still
    /// inside.
    /// </summary>
    public void SetLight(bool isEnable) {
        if (isEnable) {
            m_LightOnObjects.ForEach(o => o.SetActive(true));
            m_LightOffObjects.ForEach(o => o.SetActive(false));
        } else {
            if (!isEnable && m_EnteringCount == 0) {
                m_LightOnObjects.ForEach(o => o.SetActive(false));
                m_LightOffObjects.ForEach(o => o.SetActive(true));
            }
        }
    }

    /// <summary>
    /// Unlike SetLight, this ignores the inside count; ResetDoor calls it.
    /// </summary>
    void SetLightForce(bool isEnable) {
        m_LightOnObjects.ForEach(o => o.SetActive(isEnable));
        m_LightOffObjects.ForEach(o => o.SetActive(!isEnable));
    }

    /// <summary>
    /// Starting the smoke always applies, but stopping it is ignored while any character is inside.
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

    /// <summary>
    /// Sets every emitter regardless of the inside count; ResetDoor calls it.
    /// </summary>
    void SetSmogForce(bool isEnable) {
        m_SmokeParticles.ForEach(smoke => {
            smoke.emit = isEnable;
        });
    }

    /// <summary>
    /// Grants an exit at most once per m_ExitRoomInterval seconds and records the time only when it
    /// grants one. For example, with an interval of 1.0 and the last exit at 5.0, a call at 5.5
    /// returns false, while a call at 6.1 returns true and moves the mark to 6.1.
    /// </summary>
    public bool CanExitRoom() {
        if (Time.time - m_LastExitTime > m_ExitRoomInterval) {
            m_LastExitTime = Time.time;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Does nothing while an animation is playing or locked. Otherwise it plays each tap clip that
    /// exists on the Animation component.
    /// </summary>
    public void PlayTapAnimation() {
        if (IsAnimating() || IsLockingAnimation()) {
            return;
        }

        if (GetComponent<Animation>().GetClip("DecopartsTap") != null) {
            GetComponent<Animation>().Play("DecopartsTap");
        }
        if (GetComponent<Animation>().GetClip("DecopartsTap2") != null) {
            GetComponent<Animation>().Play("DecopartsTap2");
        }
    }

    public void PlayAnimation() {
        if (IsAnimating() || IsLockingAnimation()) {
            return;
        }

        // The int upper bound is excluded, so with 5 clips en runs from 0 to 3 and the clip played
        // is DecoTallHouse0 to DecoTallHouse3.
        int en = Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
        GetComponent<Animation>().Play("DecoTallHouse" + en);
    }

    public void OpenDoor() {
        m_CloseDoorObjects.ForEach(o => o.SetActive(false));
        m_OpenDoorObjects.ForEach(o => o.SetActive(true));
        m_OpenDoorRequestCount++;
    }

    /// <summary>
    /// Only the CloseDoor that matches the last OpenDoor shows the closed door; two OpenDoor calls
    /// need two CloseDoor calls.
    /// </summary>
    public void CloseDoor() {
        m_OpenDoorRequestCount--;

        if (m_OpenDoorRequestCount == 0) {
            m_CloseDoorObjects.ForEach(o => o.SetActive(true));
            m_OpenDoorObjects.ForEach(o => o.SetActive(false));
        }
    }

    /// <summary>
    /// Zeroes the door count and forces the door, lights and smoke back to the idle look, whoever
    /// is still inside.
    /// </summary>
    public void ResetDoor() {
        m_OpenDoorRequestCount = 0;

        m_CloseDoorObjects.ForEach(o => o.SetActive(true));
        m_OpenDoorObjects.ForEach(o => o.SetActive(false));

        SetLightForce(false);
        SetSmogForce(false);
    }

    /// <summary>
    /// Returns true when the house has been destroyed or has no Animation component, so the play
    /// methods treat that case as busy and return early.
    /// </summary>
    public bool IsAnimating() {
        if (this == null) {
            return true;
        }

        Animation anim = GetComponent<Animation>();
        if (anim == null) {
            return true;
        }

        return anim.isPlaying;
    }

    bool IsLockingAnimation() {
        return m_LockRequestCount > 0;
    }
}
