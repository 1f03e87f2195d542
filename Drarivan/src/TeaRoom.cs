/*
 * Runs a small house decoration that characters can enter or sit at, along with its door, lights,
 * chimney smoke and windows. IsUsable claims an entry-point bit in m_UseMask and counts the
 * visitor in m_EnteringCount. Entry 0 yields an ENTERING plan and entry 1 a SIT plan, with
 * template points converted through TransformPoint. The character routine then drives the door
 * coroutines, SetLight, SetSmog and the window toggles, and calls Finish to release its bit.
 * Finish also turns lights and smoke off once no visitor remains. A static list of live instances
 * lets GetRandomDecoHouse pick a placed house that is not full.
 */
using System.Linq;

public class TeaRoom : DecopartsManager
{
    /// <summary>
    /// Sitting, Entering and Riding are templates set in the inspector. IsUsable clones them for
    /// each visit, so converting their points leaves the serialized originals untouched.
    /// </summary>
    [System.Serializable]
    public class Sitting : System.ICloneable
    {
        public UnityEngine.Vector3 thresholdPoint;
        public UnityEngine.Vector3 sitPoint;
        public int minViewSec = 10;
        public int maxViewSec = 30;
        public UnityEngine.Vector3 windowFromPoint;
        public UnityEngine.Vector3 windowThresholdPoint;
        public UnityEngine.Vector3 windowToPoint;

        /// <summary>
        /// MemberwiseClone is shallow, but every field here is a value type, so the copy shares
        /// nothing with the template.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    [System.Serializable]
    public class Entering : System.ICloneable
    {
        public UnityEngine.Vector3 thresholdPoint;
        public UnityEngine.Vector3 stayPoint;
        public UnityEngine.Vector3 teaPoint;
        public int minStaySec = 3;
        public int maxStaySec = 5;
        public float sitTime = 0.1f;

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    [System.Serializable]
    public class Riding : System.ICloneable
    {
        public UnityEngine.Vector3 thresholdPoint;
        public UnityEngine.Vector3 stayPoint;
        public UnityEngine.Vector3 teaPoint;
        public int minSleepSec = 10;
        public int maxSleepSec = 30;
        public float sitTime = 0.1f;

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    public enum ActionType
    {
        RIDE,
        SIT,
        ENTERING,
    }

    /// <summary>
    /// Only the params object that matches actionType is filled; the others stay null.
    /// </summary>
    public class RoutineParam
    {
        public int index;
        public int useMask;
        public UnityEngine.Vector3 entryPoint;
        public ActionType actionType;
        public Sitting sittingParams;
        public Entering enteringParams;
        public Riding ridingParams;
    }

    [UnityEngine.SerializeField]
    System.Collections.Generic.List<UnityEngine.Vector3> m_EntryPoints;

    [UnityEngine.SerializeField]
    Sitting m_SittingParam;

    [UnityEngine.SerializeField]
    Entering m_EnteringParam;

    [UnityEngine.SerializeField]
    Riding m_RidingParam;

    [UnityEngine.SerializeField]
    System.Collections.Generic.List<UnityEngine.GameObject> m_CloseDoorObjects;

    [UnityEngine.SerializeField]
    System.Collections.Generic.List<UnityEngine.GameObject> m_OpenDoorObjects;

    [UnityEngine.SerializeField]
    System.Collections.Generic.List<UnityEngine.GameObject> m_LightOnObjects;

    [UnityEngine.SerializeField]
    System.Collections.Generic.List<UnityEngine.GameObject> m_LightOffObjects;

    [UnityEngine.SerializeField]
    System.Collections.Generic.List<UnityEngine.ParticleEmitter> m_SmokeParticles;

    [UnityEngine.SerializeField]
    System.Collections.Generic.List<UnityEngine.GameObject> m_CloseWindowObjects;

    [UnityEngine.SerializeField]
    System.Collections.Generic.List<UnityEngine.GameObject> m_OpenWindowObjects;

    [UnityEngine.SerializeField]
    UnityEngine.Animation m_DoorAnimation;

    /// <summary>
    /// Door clip names are built as the object name + _Door + _Open or _Close, with ___turn
    /// appended when the object has been turned.
    /// </summary>
    readonly string DOOR_ANIME_NAME = "_Door";
    readonly string DOOR_OPEN = "_Open";
    readonly string DOOR_CLOSE = "_Close";
    readonly string DOOR_TURN = "___turn";

    /// <summary>
    /// Counts OpenDoor calls not yet matched by CloseDoor; the close clip plays only when this
    /// count drops to zero.
    /// </summary>
    int m_OpenDoorRequestCount;
    /// <summary>
    /// Number of visitors claimed by IsUsable and not yet released by Finish. Lights and smoke are
    /// only switched off while it is zero.
    /// </summary>
    int m_EnteringCount;
    /// <summary>
    /// Raised and lowered by RequestLockAnimation; while it is above zero, tap and idle animations
    /// are skipped.
    /// </summary>
    int m_LockRequestCount;
    /// <summary>
    /// Time.time of the last exit granted by CanExitRoom.
    /// </summary>
    float m_LastExitTime;
    int m_UseMask;

    [UnityEngine.SerializeField]
    float m_ExitRoomInterval = 1.0f;

    [UnityEngine.SerializeField]
    static int MAX_SITTING_COUNT = 1;

    [UnityEngine.SerializeField]
    static int MAX_ENTERING_COUNT = 1;

    [UnityEngine.SerializeField]
    static int MAX_RIDING_COUNT = 0;

    static int MAX_ACTION_COUNT = MAX_SITTING_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;
    /// <summary>
    /// Static and shared by all instances: Awake adds each house and OnDestroy removes it.
    /// </summary>
    static System.Collections.Generic.List<TeaRoom> decoHouses = new System.Collections.Generic.List<TeaRoom>();

    public
    override UnityEngine.Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints.ToArray());
    }

    public override bool IsBusy()
    {
        return (m_UseMask != 0);
    }

    public override bool IsAllBusy()
    {
        // One bit per entry point, so 2 entry points give the mask 3.
        var m = (1 << m_EntryPoints.Count) - 1;
        return ((m_UseMask & m) == m);
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return ((m_UseMask & (1 << entryPointIndex)) != 0);
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    public void Finish(int useMask)
    {
        m_UseMask &= ~useMask;
        // Each Finish undoes one IsUsable increment. SetLight(false) and SetSmog(false) only take
        // effect once the count reaches zero.
        m_EnteringCount--;

        SetLight(false);
        SetSmog(false);
    }

    protected override void Awake()
    {
        base.Awake();
        m_UseMask = 0;
        m_EnteringCount = 0;

        decoHouses.Add(this);
    }

    void OnDestroy()
    {
        // Keeps the static list from holding destroyed houses; GetRandomDecoHouse also filters out
        // Unity-null entries.
        decoHouses.Remove(this);
    }

    public static TeaRoom GetRandomDecoHouse()
    {
        if (decoHouses.Count == 0)
        {
            return null;
        }

        // Drops destroyed entries, houses whose objManager is missing or not fixed, and full
        // houses. Random.Range on ints excludes the upper bound, so every remaining house can be
        // picked.
        var houses = decoHouses.Where(house => house != null && (house.objManager != null && house.objManager.IsFixed()) && !house.IsAllBusy()).ToArray();

        if (houses.Length <= 0)
        {
            return null;
        }

        return houses[UnityEngine.Random.Range(0, houses.Length)];
    }

    protected override Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }

        var charaPos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < m_EntryPoints.Count; ++i)
        {
            if (IsBusyByEntryPoint(i))
            {
                continue;
            }

            var entryPoint = RevisionTurn(m_EntryPoints[i]);

            if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }

            var decoparts = new RoutineParam();
            decoparts.useMask = 1 << i;
            // The stored entry point and the cloned template points go through TransformPoint,
            // unlike the RevisionTurn value used for the distance check.
            decoparts.entryPoint = TransformPoint(m_EntryPoints[i]);

            // Only indices 0 and 1 get an action. Any further entry point keeps actionType at its
            // default of RIDE, with every params field null.
            switch (i)
            {
                case 0:
                    decoparts.actionType = ActionType.ENTERING;
                    decoparts.enteringParams = (Entering)m_EnteringParam.Clone();
                    decoparts.enteringParams.thresholdPoint = TransformPoint(decoparts.enteringParams.thresholdPoint);
                    decoparts.enteringParams.stayPoint = TransformPoint(decoparts.enteringParams.stayPoint);
                    decoparts.enteringParams.teaPoint = TransformPoint(decoparts.enteringParams.teaPoint);
                    break;
                case 1:
                    decoparts.actionType = ActionType.SIT;
                    decoparts.sittingParams = (Sitting)m_SittingParam.Clone();
                    decoparts.sittingParams.thresholdPoint = TransformPoint(decoparts.sittingParams.thresholdPoint);
                    decoparts.sittingParams.sitPoint = TransformPoint(decoparts.sittingParams.sitPoint);
                    break;
            }

            // The claim and the visitor count are both taken before returning, and Finish reverses
            // both.
            m_UseMask |= decoparts.useMask;
            m_EnteringCount++;

            return CreateParam(CharacterState.Decoparts_TeaRoom, decoparts);
        }

        return null;
    }

    public override bool IsAnimationEnable()
    {
        // Ambient animation is allowed only while nobody is using the house.
        return !IsBusy();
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

    public System.Collections.IEnumerator OpenDoor()
    {
        // ドアを開ける
        var doorAnimationName = name + DOOR_ANIME_NAME + DOOR_OPEN;
        if (objManager.HasTurned)
        {
            doorAnimationName += DOOR_TURN;
        }

        // The request is always counted; the clip starts only when the door is idle. Either way the
        // coroutine then waits until this clip stops playing.
        m_OpenDoorRequestCount++;
        if (!m_DoorAnimation.isPlaying)
        {
            m_DoorAnimation.Play(doorAnimationName);
            // One frame passes after the clip starts before the loop below polls it.
            yield return null;
        }

        // If another door clip was already playing, no new clip started, and this loop exits at
        // once unless that clip has the same name.
        while (m_DoorAnimation.IsPlaying(doorAnimationName))
        {
            yield return null;
        }

        yield return null;
    }

    public System.Collections.IEnumerator CloseDoor()
    {
        // ドアを閉じる
        m_OpenDoorRequestCount--;

        // Only the CloseDoor that matches the last open request plays the close clip, and only if
        // the door is idle; the count drops either way.
        if (m_OpenDoorRequestCount == 0)
        {
            var doorAnimationName = name + DOOR_ANIME_NAME + DOOR_CLOSE;
            if (objManager.HasTurned)
            {
                doorAnimationName += DOOR_TURN;
            }

            if (!m_DoorAnimation.isPlaying)
            {
                m_DoorAnimation.Play(doorAnimationName);
                yield return null;
            }
        }

        yield return null;
    }

    public void ResetDoor()
    {
        // Clears every pending open request and forces lights and smoke off, whatever
        // m_EnteringCount holds.
        m_OpenDoorRequestCount = 0;
        m_DoorAnimation.Stop();
        m_DoorAnimation.transform.localPosition = UnityEngine.Vector3.zero;

        SetLightForce(false);
        SetSmogForce(false);
    }

    public void OpenWindow()
    {
        // Closed and open window objects are always toggled as opposites.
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
        // 部屋の照明
        if (isEnable)
        {
            m_LightOnObjects.ForEach(o => o.SetActive(true));
            m_LightOffObjects.ForEach(o => o.SetActive(false));
        }
        else
        {
            // Switching off is skipped while any visitor is still counted, so one guest leaving
            // does not darken the room for another.
            if (!isEnable && m_EnteringCount == 0)
            {
                m_LightOnObjects.ForEach(o => o.SetActive(false));
                m_LightOffObjects.ForEach(o => o.SetActive(true));
            }
        }
    }

    void SetLightForce(bool isEnable)
    {
        // Sets both lists directly and ignores m_EnteringCount; within this class only ResetDoor
        // calls it.
        m_LightOnObjects.ForEach(o => o.SetActive(isEnable));
        m_LightOffObjects.ForEach(o => o.SetActive(!isEnable));
    }

    public void SetSmog(bool isEnable)
    {
        m_SmokeParticles.ForEach(
            smoke =>
            {
                if (isEnable)
                {
                    smoke.emit = true;
                }
                else
                {
                    // Same rule as SetLight: emission stops only when m_EnteringCount is zero.
                    if (!isEnable && m_EnteringCount == 0)
                    {
                        smoke.emit = false;
                    }
                }
            }
        );
    }

    void SetSmogForce(bool isEnable)
    {
        m_SmokeParticles.ForEach(smoke => smoke.emit = isEnable);
    }

    public bool CanExitRoom()
    {
        // Grants at most one exit per m_ExitRoomInterval across all callers. With 1.0 seconds, a
        // call at 5.0 succeeds and records 5.0, a call at 5.6 fails, and a call at 6.1 succeeds.
        if (UnityEngine.Time.time - m_LastExitTime > m_ExitRoomInterval)
        {
            m_LastExitTime = UnityEngine.Time.time;
            return true;
        }

        return false;
    }

    public void PlayTapAnimation()
    {
        if (!IsAnimating() && !IsLockingAnimation())
        {
            // Each tap clip is optional and is played only if the Animation component has it.
            if (GetComponent<UnityEngine.Animation>().GetClip("DecopartsTap") != null)
            {
                GetComponent<UnityEngine.Animation>().Play("DecopartsTap");
            }

            if (GetComponent<UnityEngine.Animation>().GetClip("DecopartsTap2") != null)
            {
                GetComponent<UnityEngine.Animation>().Play("DecopartsTap2");
            }
        }
    }

    public void PlayAnimation()
    {
        if (!IsAnimating() && !IsLockingAnimation())
        {
            // Integer Range excludes the upper bound, so with 4 clips a is 0, 1 or 2, giving the
            // names DecoHouse0 to DecoHouse2.
            var a = UnityEngine.Random.Range(0, GetComponent<UnityEngine.Animation>().GetClipCount() - 1);
            GetComponent<UnityEngine.Animation>().Play("DecoHouse" + a);
        }
    }

    public bool IsAnimating()
    {
        // As in TeaCup, a destroyed object or a missing Animation counts as animating, which stops
        // PlayAnimation and PlayTapAnimation from starting anything.
        if (this == null)
        {
            return true;
        }

        var anime = GetComponent<UnityEngine.Animation>();
        if (anime == null)
        {
            return true;
        }

        return anime.isPlaying;
    }

    bool IsLockingAnimation()
    {
        return m_LockRequestCount > 0;
    }
}
