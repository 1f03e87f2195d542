/*
 * Runs a decoration house that characters walk into. IsUsable admits a character standing near the
 * single entry point while there is room, counts it in m_EnteringCount and returns a RoutineParam
 * built from the inspector points and times. Finish lowers that count again, and IsBusy, IsAllBusy
 * and ToggleLightUp all read it, so the lit windows, light objects and particles follow occupancy.
 * OpenDoor and CloseDoor keep a request count so overlapping users share one door, and CloseDoor
 * restarts the random clip and sub-animation coroutines. Each instance registers in a static list
 * so GetRandomDecoHouse can pick one that is placed and not full.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using System.Linq;

public class DecoHouse : DecopartsManager {
    [SerializeField]
    protected Vector3 m_EntryPoint;
    [SerializeField]
    protected Vector3 m_ThresholdPoint;
    [SerializeField]
    protected Vector3 m_StayPoint;
    [SerializeField]
    protected float m_ThresholdPointReachTime = 0.8f;
    [SerializeField]
    protected float m_StayPointReachTime = 0.8f;
    [SerializeField]
    protected float m_StayAnimTime = 0.8f;
    [SerializeField]
    protected int m_MaxEnteringCount = 2;
    [SerializeField]
    protected GameObject m_CloseDoorObject;
    [SerializeField]
    protected GameObject m_OpenDoorObject;
    [SerializeField]
    protected GameObject m_LightUpWindow = null;
    [SerializeField]
    protected GameObject m_LightDownWindow = null;
    [SerializeField]
    protected Animation[] m_AnimationList;
    /// <summary>
    /// Number of characters currently admitted: Awake sets it to 0, only IsUsable raises it and
    /// only Finish lowers it.
    /// </summary>
    protected int m_EnteringCount;
    [SerializeField]
    private bool m_isAutoDirection = false;
    [SerializeField]
    protected int m_MinStayCount = 3;
    [SerializeField]
    protected int m_MaxStayCount = 5;
    [SerializeField]
    protected float m_ExitRoomInterval = 1.0f;
    [SerializeField]
    protected CharacterState changeState = CharacterState.Decoparts_DecoHouse;
    [SerializeField]
    private float m_AnimeMinTime = 4.0f;
    [SerializeField]
    private float m_AnimeMaxTime = 20.0f;
    [SerializeField]
    private bool m_isStayAnimation = true;
    [SerializeField]
    private List<GameObject> m_lightObjects = new List<GameObject>();
    [SerializeField]
    private List<GameObject> m_particles = new List<GameObject>();
    [SerializeField]
    private int m_subAnimeProb = 20;
    [SerializeField]
    private List<Animation> m_subAnimation = new List<Animation>();

    /// <summary>
    /// OpenDoor calls not yet matched by CloseDoor. The door model switches back to closed only
    /// when this returns to exactly 0, and ResetDoor forces it to 0.
    /// </summary>
    private int m_OpenDoorRequestCount;
    private int m_LockRequestCount;	//アニメを行うとポーズしかとれない例がたくさん出たので、ロックの仕組みつくった
    /// <summary>
    /// Time.time of the last exit CanExitRoom allowed. It starts at 0, so the first check passes
    /// once the game has run longer than m_ExitRoomInterval.
    /// </summary>
    private float m_LastExitTime;
    /// <summary>
    /// Handles kept so CloseDoor can stop a running coroutine before starting a new one, leaving at
    /// most one of each active.
    /// </summary>
    private Coroutine m_RandomAnimRoutine;
    private Coroutine m_RandomSubRoutine;

    /// <summary>
    /// Registry shared by every DecoHouse instance: Awake adds, OnDestroy removes,
    /// GetRandomDecoHouse reads. Static fields belong to their declaring class, so DecoHouse3 keeps
    /// its own list.
    /// </summary>
    private static List<DecoHouse> decoHouses = new List<DecoHouse>();

    /// <summary>
    /// The single entry point goes through RevisionTurn, like every point this class hands out.
    /// </summary>
    public override UnityEngine.Vector3[] GetEntryPoints()
    {
        return RevisionTurn(new Vector3[] {
            m_EntryPoint
        });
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
    /// With one entry point the index is ignored, and the answer is just whether the house is full.
    /// </summary>
    public override bool IsBusyByEntryPoint(int i)
    {
        return IsAllBusy();
    }
    
    /// <summary>
    /// Reports occupancy rather than clip playback: it is true only while the house is full.
    /// </summary>
    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>
    /// Called when a character leaves. The windows and lights update at once, but the particles go
    /// off only when the last occupant has left.
    /// </summary>
    public void Finish()
    {
        m_EnteringCount--;
        ToggleLightUp();

        if (!this.IsBusy())
        {
            foreach (var particle in m_particles)
            {
                particle.SetActive(false);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        
        m_EnteringCount = 0;
        decoHouses.Add(this);
    }

    private void OnDestroy()
    {
        decoHouses.Remove(this);
    }

    /// <summary>
    /// Picks uniformly among houses that still exist, have an objManager reporting IsFixed and have
    /// a free slot, and returns null when none qualify. Integer Random.Range excludes its upper
    /// bound, so with 3 candidates the index is 0, 1 or 2.
    /// </summary>
    public static DecoHouse GetRandomDecoHouse()
    {
        if (decoHouses.Count == 0)
        {
            return null;
        }

        DecoHouse[] houses = decoHouses.Where(
            (house) =>
            {
                // Unity's overloaded == also treats destroyed objects as null, so such entries are
                // skipped.
                if (house == null || house.objManager == null)
                {
                    return false;
                }

                if (!house.objManager.IsFixed())
                {
                    return false;
                }

                if (house.IsAllBusy())
                {
                    return false;
                }

                return true;
            }
            ).ToArray();

        if (houses.Length == 0)
        {
            return null;
        }

        return houses[UnityEngine.Random.Range(0, houses.Length)];
    }
    
    /// <summary>
    /// Admits a character or returns null. The squared distance between the turned entry point and
    /// the character's offset is checked against ENTRY_DISTANCE_LIMIT_SQR, which avoids a square
    /// root. On success the call itself claims a slot, and the slot stays taken until Finish is
    /// called.
    /// </summary>
    protected override Param IsUsable(Character chara)
    {
        if (IsAllBusy() == true)
        {
            return null;
        }

        // Both positions are localPosition values, so character and house are compared in their
        // parents' local spaces.
        Vector3 chara2dist = chara.transform.localPosition - transform.localPosition;

        Vector3 entryPoint = RevisionTurn(m_EntryPoint);

        if (0 < m_MaxEnteringCount)
        {
            Vector3 v = entryPoint - chara2dist;
            if (v.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                return null;
            }

			// Particles start only for the first entrant, before the count is raised. Finish turns
			// them off when the count falls back to 0.
			if (this.IsBusy() == false) {
                foreach (var particle in m_particles)
                {
                    particle.SetActive(true);
                }
            }
            m_EnteringCount++;
            // Points go through RevisionTurn like the entry point. The remaining fields copy the
            // current inspector values.
            var request = new RoutineParam()
            {
                entryPoint = entryPoint,
                thresholdPoint = RevisionTurn(m_ThresholdPoint),
                stayPoint = RevisionTurn(m_StayPoint),
                thresholdPointReachTime = m_ThresholdPointReachTime,
                stayPointReachTime = m_StayPointReachTime,
                stayAnimTime = m_StayAnimTime,
                isAutoDirection = m_isAutoDirection,
                minStayCount = m_MinStayCount,
                maxStayCount = m_MaxStayCount,
            };
            return CreateParam(changeState, request);
        }
        return null;
    }

    /// <summary>
    /// Nested lock: each true must be matched by a false. While any lock is outstanding, tap and
    /// stay clips are suppressed. Two locks followed by one unlock leave the count at 1.
    /// </summary>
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

    /// <summary>
    /// Opens the door, switches the light objects on and adds one request for CloseDoor to release.
    /// </summary>
    public void OpenDoor()
    {
        m_CloseDoorObject.SetActive(false);
        m_OpenDoorObject.SetActive(true);
        m_OpenDoorRequestCount++;

        foreach (var light in m_lightObjects)
        {
            light.SetActive(true);
        }
    }

    /// <summary>
    /// Releases one OpenDoor request. The lights then follow IsBusy rather than the door state. The
    /// previous coroutines are stopped before new ones start, so repeated closes never stack them.
    /// </summary>
    public void CloseDoor()
    {
        m_OpenDoorRequestCount--;

        if (m_OpenDoorRequestCount == 0)
        {
            m_CloseDoorObject.SetActive(true);
            m_OpenDoorObject.SetActive(false);
        }

        ToggleLightUp();
        if (m_RandomAnimRoutine != null)
        {
            StopCoroutine(m_RandomAnimRoutine);
        }
        m_RandomAnimRoutine = StartCoroutine(RandomAnimationPlay());
        if (m_RandomSubRoutine != null)
        {
            StopCoroutine(m_RandomSubRoutine);
        }
        m_RandomSubRoutine = StartCoroutine(RandomSubAnimation());
    }

    /// <summary>
    /// Forces the idle look whatever requests are outstanding: door closed, dark windows, lights
    /// off, the random clip coroutine stopped and every clip in m_AnimationList halted. The
    /// sub-animation coroutine ends by itself once IsBusy is false.
    /// </summary>
    public void ResetDoor()
    {
        m_OpenDoorRequestCount = 0;

        m_CloseDoorObject.SetActive(true);
        m_OpenDoorObject.SetActive(false);

        if( m_LightDownWindow != null && m_LightUpWindow != null )
        {
            m_LightUpWindow.SetActive(false);
            m_LightDownWindow.SetActive(true);
        }

        foreach (var light in m_lightObjects)
        {
            light.SetActive(false);
        }

        if (m_RandomAnimRoutine != null)
        {
            StopCoroutine(m_RandomAnimRoutine);
            m_RandomAnimRoutine = null;
        }
        StopAnimate();
    }

    /// <summary>
    /// Throttles exits: it returns true at most once per m_ExitRoomInterval and records the time
    /// when it does. With an interval of 1.0 and a last exit at 10.0, a call at 10.5 returns false,
    /// and a call at 11.2 returns true and moves the mark to 11.2.
    /// </summary>
    public bool CanExitRoom()
    {
        if (Time.time - m_LastExitTime > m_ExitRoomInterval)
        {
            m_LastExitTime = Time.time;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Skipped while any clip on this object plays or a lock is held. Each tap clip that exists is
    /// played, in order.
    /// </summary>
    public void PlayTapAnimation()
    {
        if (!IsAnimating() && !IsLockingAnimation())
        {
            if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
            {
                GetComponent<Animation>().Play("DecopartsTap");
            }
            if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
            {
                GetComponent<Animation>().Play("DecopartsTap2");
            }
        }
    }

    /// <summary>
    /// Stay clips are named DecoHouse plus an index. Integer Random.Range excludes its upper bound,
    /// so with 4 clips on the Animation the index is 0, 1 or 2.
    /// </summary>
    public virtual void PlayAnimation()
    {
        if (!IsAnimating() && !IsLockingAnimation()&& m_isStayAnimation == true)
        {
            var index = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);

            GetComponent<Animation>().Play("DecoHouse" + index);
        }
    }

    /// <summary>
    /// The windows swap only when both window objects are assigned; the light objects are set
    /// regardless.
    /// </summary>
    public virtual void ToggleLightUp()
    {
        if (m_LightDownWindow != null && m_LightUpWindow != null)
        {
            m_LightUpWindow.SetActive(IsBusy());
            m_LightDownWindow.SetActive(!IsBusy());
        }
        

        foreach (var light in m_lightObjects)
        {
            light.SetActive(IsBusy());
        }
    }

    /// <summary>
    /// Plays random clips for a random span between m_AnimeMinTime and m_AnimeMaxTime. With a
    /// 6-second span and 2-second clips, roughly three plays fit before the loop ends. A pick that
    /// is already playing costs only a one-frame wait.
    /// </summary>
    public virtual IEnumerator RandomAnimationPlay()
    {
        if (m_AnimationList.Length == 0)
        {
            yield return null;
            yield break;
        }

        var time = UnityEngine.Random.Range(m_AnimeMinTime, m_AnimeMaxTime);
        var t = 0.0f;
        while (t < time)
        {
            // t grows by one frame's delta per pass, plus the length of any clip waited for.
            t += Time.deltaTime;
            var count = UnityEngine.Random.Range(0, m_AnimationList.Length);

            if (m_AnimationList[count].isPlaying == false)
            {
                m_AnimationList[count].Play();
                yield return new WaitForSeconds(m_AnimationList[count].clip.length);
                t += m_AnimationList[count].clip.length;
            }
            else
            {
                yield return null;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Runs while the house is occupied. Every half second each idle sub-animation rolls 0 to 99
    /// and plays when the roll is at most m_subAnimeProb, so the default 20 gives 21 chances in
    /// 100.
    /// </summary>
    public virtual IEnumerator RandomSubAnimation()
    {
        if(m_subAnimation.Count == 0)
        {
            yield break;
        }
        
        while(this.IsBusy())
        {
            foreach(var anim in m_subAnimation)
            {
                if(anim.isPlaying)
                {
                    continue;
                }
                var p = UnityEngine.Random.Range(0, 100);
                if(p <= m_subAnimeProb)
                {
                    anim.Play();
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
        yield break;
    }

    private void StopAnimate()
    {
        if (m_AnimationList == null || m_AnimationList.Length == 0)
        {
            return;
        }

        for(int i = 0; i < m_AnimationList.Length; i++)
        {
            m_AnimationList[i].Stop();
        }
    }

    /// <summary>
    /// Returns true when this object is destroyed or has no Animation, so callers treat those cases
    /// as busy and skip playing.
    /// </summary>
    public bool IsAnimating()
    {
        if (this == null)
        {
            return true;
        }

        var animation = this.GetComponent<Animation>();
        if (animation == null)
        {
            return true;
        }

        return animation.isPlaying;
    }

    /// <summary>
    /// Any RequestLockAnimation(true) not yet matched by a false keeps this true.
    /// </summary>
    private bool IsLockingAnimation()
    {
        return m_LockRequestCount > 0;
    }

    /// <summary>
    /// Handed to the character routine through CreateParam. IsUsable fills every field, with the
    /// points already passed through RevisionTurn.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 thresholdPoint;
        public Vector3 stayPoint;
        public float thresholdPointReachTime;
        public float stayPointReachTime;
        public float stayAnimTime;
        public bool isAutoDirection;
        public int minStayCount;
        public int maxStayCount;
    }
}
