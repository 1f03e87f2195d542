/*
 * Runs a rain-shelter decoration that gives characters one of its entry points and drives the
 * shared visuals while anyone is inside: door, window, light, smoke, rain drops and the hanging
 * figure's clip. IsUsable reserves a free entry point by setting its bit in m_UseMask and counting
 * the occupant in m_EnteringCount. Finish clears the bit and the count, and the light, smoke and
 * rain animations switch off once nothing remains. Door opening is reference-counted, so the door
 * closes only after every OpenDoor has a matching CloseDoor. Each live instance sits in a static
 * list that GetRandomDecoHouse picks from.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RainShelterHouse : DecopartsManager
{
    [SerializeField] private float m_ExitRoomInterval = 1.0f;
    /// <summary>
    /// Copied into each RoutineParam by IsUsable; this class reads them nowhere else.
    /// </summary>
    [SerializeField] private float m_MinRainDropInterval = 0.5f;
    [SerializeField] private float m_MaxRainDropInterval = 1.5f;
    [SerializeField] private float m_RainDropInterval = 1.5f;

    [SerializeField] private static int MAX_SITTING_COUNT = 1;
    [SerializeField] private static int MAX_ENTERING_COUNT = 1;
    [SerializeField] private static int MAX_RIDING_COUNT = 0;
    /// <summary>
    /// Static initializers run in declaration order, so this sums the three values above: with 1, 1
    /// and 0 it is 2.
    /// </summary>
    private static int MAX_ACTION_COUNT = MAX_SITTING_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;

    /// <summary>
    /// Local offsets; each point's list index is also its bit in m_UseMask, and in IsUsable index 0
    /// selects entering and index 1 selects sitting.
    /// </summary>
    [SerializeField] private List<Vector3> m_EntryPoints;

    [SerializeField] private GameObject m_RainLine;
    [SerializeField] private List<Transform> m_RainLinePoints;

    [SerializeField] private GameObject m_RainDrop;
    [SerializeField] private List<Transform> m_RainDropPoints;

    [SerializeField] private Animation m_TeruNyankoAnimation;

    [SerializeField] private Sitting m_SittingParam;
    [SerializeField] private Entering m_EnteringParam;

    [SerializeField] private List<GameObject> m_CloseDoorObjects;
    [SerializeField] private List<GameObject> m_OpenDoorObjects;

    [SerializeField] private List<GameObject> m_LightOnObjects;
    [SerializeField] private List<GameObject> m_LightOffObjects;

    [SerializeField] private List<ParticleEmitter> m_SmokeParticles;

    [SerializeField] private List<GameObject> m_CloseWindowObjects;
    [SerializeField] private List<GameObject> m_OpenWindowObjects;

    [SerializeField] private List<exSpriteAnimation> m_RainDropAnimation;

    /// <summary>
    /// Number of OpenDoor calls not yet matched by CloseDoor; ResetDoor sets it back to 0.
    /// </summary>
    private int m_OpenDoorRequestCount;

    public enum ActionType
    {
        RIDE,
        SIT,
        ENTERING,
    }

    /// <summary>
    /// Built per reservation in IsUsable and handed to CreateParam; its points are already
    /// converted with TransformPoint, and only the parameter object for the chosen action type is
    /// filled.
    /// </summary>
    public class RoutineParam
    {
        public int index;
        public int useMask;
        public Vector3 entryPoint;
        public ActionType actionType;
        public Sitting sittingParams;
        public Entering enteringParams;
        public float minRainDropInterval;
        public float maxRainDropInterval;
    }

    [System.Serializable]
    public class Sitting : System.ICloneable
    {
        public Vector3 thresholdPoint;
        public Vector3 sitPoint;
        public Vector3 windowFromPoint;
        public Vector3 windowThresholdPoint;
        public Vector3 windowToPoint;
        public int minViewSec = 10;
        public int maxViewSec = 30;

        /// <summary>
        /// All fields are value types, so the copy shares nothing with the serialized template and
        /// IsUsable can rewrite its points freely.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    [System.Serializable]
    public class Entering : System.ICloneable
    {
        public Vector3 thresholdPoint;
        public Vector3 stayPoint;
        public Vector3 sitPoint;
        public int minStaySec = 3;
        public int maxStaySec = 5;
        public float sitTime = 0.1f;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// Reservations made by IsUsable minus calls to Finish; SetLight(false) and SetSmog(false) only
    /// take effect while it is 0.
    /// </summary>
    private int m_EnteringCount;
    /// <summary>
    /// Net count of RequestLockAnimation(true) over RequestLockAnimation(false); while above 0,
    /// PlayTapAnimation and PlayAnimation do nothing.
    /// </summary>
    private int m_LockRequestCount;
    private float m_LastExitTime;
    private float m_NextRainDropTime;

    /// <summary>
    /// One bit per entry point index; a set bit means that point is reserved.
    /// </summary>
    private int m_UseMask;

    /// <summary>
    /// Shared by all instances: each house adds itself in Awake and removes itself in OnDestroy.
    /// </summary>
    private static List<RainShelterHouse> decoHouses = new List<RainShelterHouse>();

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_EntryPoints.ToArray());
    }

    public override bool IsBusy()
    {
        return m_UseMask != 0;
    }

    public override bool IsAllBusy()
    {
        // One bit per entry point, e.g. two points give (1 << 2) - 1 = 3, so the house counts as
        // fully busy only when bits 0 and 1 are both set.
        int allBit = (1 << m_EntryPoints.Count) - 1;
        return (m_UseMask & allBit) == allBit;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        int bit = 1 << entryPointIndex;
        return (m_UseMask & bit) != 0;
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    public void Finish(int useMask)
    {
        // Clears only this occupant's bits, leaving other reserved points set.
        m_UseMask &= ~useMask;

        m_EnteringCount--;

        // These switch off only if m_EnteringCount has now reached 0; with another occupant still
        // counted, light and smoke stay on.
        SetLight(false);
        SetSmog(false);

        // 小屋を誰も使ってなかったらアニメーションを消す
        if (m_UseMask == 0)
        {
            StopRainDropAnimation();
            StopTeruAnimation();
        }
    }

    protected override void Awake()
    {
        base.Awake();

        m_UseMask = 0;
        m_EnteringCount = 0;

        decoHouses.Add(this);
    }

    protected override void Update()
    {
        base.Update();

        // While any entry point is reserved, a new CreateRainDrop coroutine starts once every
        // m_RainDropInterval seconds. Each one spawns its drop m_RainDropInterval seconds after it starts.
        if (m_UseMask <= 0) return;
        if (Time.time < m_NextRainDropTime) return;

        m_NextRainDropTime = Time.time + m_RainDropInterval;
        StartCoroutine(CreateRainDrop());
    }

    private void OnDestroy()
    {
        decoHouses.Remove(this);
    }

    public static RainShelterHouse GetRandomDecoHouse()
    {
        if (decoHouses.Count == 0)
        {
            return null;
        }

        var sqrt = decoHouses.Where((house) =>
        {
            // Unity objects compare equal to null once destroyed, so a destroyed house still in
            // the list is skipped.
            if (house == null) return false;
            if (house.objManager == null) return false;
            if (!house.objManager.IsFixed()) return false;
            return !house.IsAllBusy();
        }).ToArray();

        // Integer Random.Range excludes the upper bound, so the index runs from 0 to Length - 1
        // with equal chance.
        return sqrt.Length > 0 ? sqrt[Random.Range(0, sqrt.Length)] : null;
    }

    /// <summary>
    /// Walks the entry points in index order and reserves the first one that is free and within
    /// ENTRY_DISTANCE_LIMIT_SQR of the character, comparing in the house's local frame after
    /// RevisionTurn. Returns null when all points are taken or none is close enough. Reserving sets
    /// the bit and increments m_EnteringCount here, so each non-null result is paired with a later
    /// Finish call.
    /// </summary>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if (IsAllBusy()) return null;

        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < m_EntryPoints.Count; ++i)
        {
            if (IsBusyByEntryPoint(i)) continue;

            Vector3 entryPos = RevisionTurn(m_EntryPoints[i]);

            // Both sides are squared distances, which avoids a square root.
            if ((entryPos - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

            var param = new RoutineParam();
            param.useMask = (1 << i);
            param.entryPoint = TransformPoint(m_EntryPoints[i]);
            param.minRainDropInterval = m_MinRainDropInterval;
            param.maxRainDropInterval = m_MaxRainDropInterval;

            // Index 0 is the entering route and index 1 the sitting route; any other index leaves
            // actionType at its default RIDE and both parameter objects null.
            switch (i)
            {
                    case 0:
                        param.actionType = ActionType.ENTERING;
                        // Works on a clone so the converted world points go into a per-visit copy
                        // and m_EnteringParam keeps its local offsets.
                        param.enteringParams = (Entering)m_EnteringParam.Clone();
                        param.enteringParams.thresholdPoint = TransformPoint(param.enteringParams.thresholdPoint);
                        param.enteringParams.stayPoint = TransformPoint(param.enteringParams.stayPoint);
                        param.enteringParams.sitPoint = TransformPoint(param.enteringParams.sitPoint);
                        break;
                    case 1:
                        param.actionType = ActionType.SIT;
                        // Only the threshold and sit points are converted; the three window points
                        // keep the template values.
                        param.sittingParams = (Sitting)m_SittingParam.Clone();
                        param.sittingParams.thresholdPoint = TransformPoint(param.sittingParams.thresholdPoint);
                        param.sittingParams.sitPoint = TransformPoint(param.sittingParams.sitPoint);
                        break;
            }

            // The point is reserved before CreateParam returns, so a second character tested in
            // the same frame sees it as taken.
            m_UseMask |= param.useMask;
            m_EnteringCount++;

            return CreateParam(CharacterState.Decoparts_RainShelterHouse, param);
        }

        return null;
    }

    public override bool IsAnimationEnable()
    {
        return !IsBusy();
    }

    /// <summary>
    /// Calls are counted, not toggled: two true calls need two false calls before animations
    /// unlock.
    /// </summary>
    public void RequestLockAnimation(bool isLock)
    {
        if (isLock)
        {
            ++m_LockRequestCount;
        }
        else
        {
            --m_LockRequestCount;
        }
    }

    /// <summary>
    /// Each call adds one request, and the open-door objects are shown on every call.
    /// </summary>
    public void OpenDoor()
    {
        m_CloseDoorObjects.ForEach(o => o.SetActive(false));
        m_OpenDoorObjects.ForEach(o => o.SetActive(true));
        ++m_OpenDoorRequestCount;
    }

    public void CloseDoor()
    {
        // The closed door returns only when the count reaches exactly 0; e.g. two OpenDoor calls
        // need two CloseDoor calls.
        --m_OpenDoorRequestCount;

        if (m_OpenDoorRequestCount == 0)
        {
            m_CloseDoorObjects.ForEach(o => o.SetActive(true));
            m_OpenDoorObjects.ForEach(o => o.SetActive(false));
        }
    }

    /// <summary>
    /// Drops all outstanding door requests and forces light and smoke off regardless of
    /// m_EnteringCount.
    /// </summary>
    public void ResetDoor()
    {
        m_OpenDoorRequestCount = 0;
        m_CloseDoorObjects.ForEach(o => o.SetActive(true));
        m_OpenDoorObjects.ForEach(o => o.SetActive(false));

        SetLightForce(false);
        SetSmogForce(false);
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

    /// <summary>
    /// Turning on always applies; turning off applies only when m_EnteringCount is 0, so one
    /// occupant leaving does not darken the house while another is still counted.
    /// </summary>
    public void SetLight(bool isEnable)
    {
        if (isEnable)
        {
            m_LightOnObjects.ForEach(o => o.SetActive(true));
            m_LightOffObjects.ForEach(o => o.SetActive(false));
        }
        else if (!isEnable && m_EnteringCount == 0)
        {
            m_LightOnObjects.ForEach(o => o.SetActive(false));
            m_LightOffObjects.ForEach(o => o.SetActive(true));
        }
    }

    private void SetLightForce(bool isEnable)
    {
        m_LightOnObjects.ForEach(o => o.SetActive(isEnable));
        m_LightOffObjects.ForEach(o => o.SetActive(!isEnable));
    }

    /// <summary>
    /// Same rule as SetLight, applied to each emitter's emit flag.
    /// </summary>
    public void SetSmog(bool isEnable)
    {
        m_SmokeParticles.ForEach(smoke =>
        {
            if (isEnable)
            {
                smoke.emit = true;
            }
            else if (!isEnable && m_EnteringCount == 0)
            {
                smoke.emit = false;
            }
        });
    }

    private void SetSmogForce(bool isEnable)
    {
        m_SmokeParticles.ForEach(smoke => smoke.emit = isEnable);
    }

    /// <summary>
    /// Returns true at most once per m_ExitRoomInterval seconds and records the time only on
    /// success, so a refused call does not push the next allowed time back.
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
    /// When both clips exist, the second Play call replaces the first, since Animation.Play by
    /// default stops other clips on the same layer.
    /// </summary>
    public void PlayTapAnimation()
    {
        if (IsAnimating()) return;
        if (IsLockingAnimation()) return;

        if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
        {
            GetComponent<Animation>().Play("DecopartsTap");
        }

        if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
        {
            GetComponent<Animation>().Play("DecopartsTap2");
        }
    }

    public void PlayAnimation()
    {
        if (IsAnimating()) return;
        if (IsLockingAnimation()) return;

        // Integer Random.Range excludes its max, so with N clips this picks 0 to N-2; e.g. 4 clips
        // give DecoHouse0 to DecoHouse2.
        int randomID = Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
        GetComponent<Animation>().Play("DecoHouse" + randomID);
    }

    /// <summary>
    /// Activates each rain-drop sprite before playing its default clip; StopRainDropAnimation stops
    /// it and deactivates it again.
    /// </summary>
    public void PlayRainDropAnimation()
    {
        if (m_RainDropAnimation != null)
        {
            foreach (var animation in m_RainDropAnimation)
            {
                animation.gameObject.SetActive(true);
                animation.Play(animation.defaultAnimation.name);
            }
        }
    }

    public void StopRainDropAnimation()
    {
        if (m_RainDropAnimation != null)
        {
            foreach (var animation in m_RainDropAnimation)
            {
                animation.Stop();
                animation.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The isPlaying check keeps a running clip from restarting.
    /// </summary>
    public void PlayTeruAnimation()
    {
        if (!m_TeruNyankoAnimation.isPlaying)
        {
            m_TeruNyankoAnimation.Play("TeruNyanko");
        }
    }

    public void StopTeruAnimation()
    {
        if (m_TeruNyankoAnimation.isPlaying)
        {
            m_TeruNyankoAnimation.Stop();
        }
    }

    /// <summary>
    /// Waits m_RainDropInterval, then spawns a rain line and a rain drop as children of the house.
    /// One random index is used for both point lists, so m_RainLinePoints needs at least as many
    /// entries as m_RainDropPoints. The coroutine then stays alive until the rain line object is
    /// destroyed.
    /// </summary>
    public IEnumerator CreateRainDrop()
    {
        yield return new WaitForSeconds(m_RainDropInterval);

        int randomId = Random.Range(0, m_RainDropPoints.Count);

        GameObject rainline = Instantiate(m_RainLine);
        rainline.transform.parent = transform;
        rainline.transform.localPosition = m_RainLinePoints[randomId].transform.localPosition;
        
        GameObject raindrop = Instantiate(m_RainDrop);
        raindrop.transform.parent = transform;
        raindrop.transform.localPosition = m_RainDropPoints[randomId].transform.localPosition;

        // Relies on Unity's destroyed-object null comparison to end once the rain line is gone.
        while (rainline != null)
        {
            yield return null;
        }
    }

    /// <summary>
    /// A destroyed house or one without an Animation component counts as animating, which makes
    /// both Play methods return early.
    /// </summary>
    public bool IsAnimating()
    {
        if (this == null) return true;

        Animation animation = GetComponent<Animation>();
        if (animation == null) return true;

        return animation.isPlaying;
    }

    private bool IsLockingAnimation()
    {
        return m_LockRequestCount > 0;
    }
}
