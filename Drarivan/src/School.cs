/*
 * Runs a school decoration that characters walk into, either one at a time or with one character
 * per entry slot depending on simultaneousUse. IsUsable finds a free slot near the character and
 * marks it taken in isEntry and enteringCount. It then returns a RoutineParam holding
 * turn-adjusted route points and a random animation, and Finish(index) or Finish() releases slots
 * later. Door and window visuals are reference counted through OpenDoor/CloseDoor and
 * OpenWindow/CloseWindow. Every fifth frame Update sets the clock hands from the system time and
 * starts a chime coroutine on the hour.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class School : DecopartsManager {

    /// <summary>
    /// Hand sprites of one clock face, repositioned and rotated by _UpdateClock.
    /// </summary>
    [Serializable]
    class Clock {
        public exSprite minuteHand = null;
        public exSprite hourHand = null;
    }

    [Serializable]
    class CharacterRoutes {
        public Vector3[] route = null;
    }

    /// <summary>
    /// Route handed to the character for one slot; pointIndex is the same slot index that isEntry
    /// and Finish(index) use, and the points have already been passed through RevisionTurn.
    /// </summary>
    public class RoutineParam {
        public int pointIndex = 0;
        public Vector3 entryPoint = Vector3.zero;
        public Vector3[] inPoints = null;
        public Vector3 actionWaitPoint = Vector3.zero;
        public Vector3 actionPoint = Vector3.zero;
        public Vector3[] outPoints = null;
        public Vector3 exitPoint = Vector3.zero;

        public CharaAnime anime;

        public float minActionTime = 0.0f;
        public float maxActionTime = 0.0f;
    };


    /// <summary>
    /// When true, each entry slot is tracked separately and the part is busy only when every slot
    /// is taken; when false, a single entering character makes it busy.
    /// </summary>
    [SerializeField]
    bool simultaneousUse = false;

    /// <summary>
    /// Per-slot points indexed by entry slot: entryPoint, actionWaitPoint, actionPoint and
    /// exitPoint need at least attracts elements, because IsUsable indexes them for every slot.
    /// inPoints and outPoints are shared by all slots.
    /// </summary>
    [SerializeField]
    Vector3[] entryPoint = null;
    [SerializeField]
    Vector3[] inPoints = null;
    [SerializeField]
    Vector3[] outPoints = null;
    [SerializeField]
    Vector3[] actionWaitPoint = null;
    [SerializeField]
    Vector3[] actionPoint = null;
    [SerializeField]
    Vector3[] exitPoint = null;

    [SerializeField]
    CharaAnime[] charaAnime = null;

    [SerializeField]
    float minActionTime = 0.0f;
    [SerializeField]
    float maxActionTime = 0.0f;

    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_School;

    [SerializeField]
    GameObject door_close = null;
    [SerializeField]
    GameObject door_open = null;
    [SerializeField]
    GameObject window_close = null;
    [SerializeField]
    GameObject window_open = null;

    [SerializeField]
    Clock[] clocks = null;

    [SerializeField]
    SoundManager.SE timeSignalSE = SoundManager.SE.None;
    [SerializeField]
    float timeSignalInterval = 0.0f;

    /// <summary>
    /// Slots handed out and not yet finished; Finish(index) keeps it from going below zero.
    /// </summary>
    int enteringCount = 0;
    /// <summary>
    /// Open requests not yet matched by a close, for the door and the window respectively.
    /// </summary>
    int openingDoorCount = 0;
    int actionCount = 0;

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoint);
    }

    public override bool IsBusy()
    {
        if (simultaneousUse)
            return this.IsAllBusy();

        return (enteringCount > 0);
    }

    public override bool IsAllBusy()
    {
        return (enteringCount >= attracts);
    }

    /// <summary>
    /// One flag per slot, filled to attracts entries in Awake; true while a character holds that
    /// slot.
    /// </summary>
    List<bool> isEntry = new List<bool>();

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // Only in simultaneous mode is a slot checked on its own; otherwise any entering character
        // blocks every slot.
        if (simultaneousUse)
            return isEntry[entryPointIndex];

        return IsBusy();
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>
    /// Releases one slot; the clamp keeps a repeated Finish from driving the count negative.
    /// </summary>
    public void Finish(int index)
    {
        --enteringCount;
        if (enteringCount < 0)
            enteringCount = 0;

        isEntry[index] = false;
    }

    /// <summary>
    /// Releases all slots and forces the door and window closed: with the counters at zero, each
    /// Close call takes its counter to -1, which reaches the closing branch and resets it to 0.
    /// </summary>
    public void Finish()
    {
        enteringCount = 0;

        for (int i = 0; i < attracts; ++i)
            isEntry[i] = false;

        openingDoorCount = 0;
        actionCount = 0;
        this.CloseDoor();
        this.CloseWindow();
    }

    protected override void Awake()
    {
        base.Awake();

        enteringCount = 0;

        // isEntry must be filled here before IsUsable, Finish or IsBusyByEntryPoint index it by
        // slot.
        for (int i = 0; i < attracts; ++i)
            isEntry.Add(false);

        this.CloseDoor();
        this.CloseWindow();
    }

    /// <summary>
    /// Returns true when the component has been destroyed (Unity's overloaded null check) or has no
    /// Animation, so both cases read as still animating.
    /// </summary>
    public bool IsAnimating()
    {
        if(this == null)
            return true;
        Animation animation = this.GetComponent<Animation>();

        if(animation == null)
            return true;

        return animation.isPlaying;
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // In single-use mode a busy part accepts nobody; in simultaneous mode the free slots are
        // searched below.
        if(simultaneousUse == false && IsBusy() == true)
            return null;

        // Character position relative to this part, compared with the entry points in the same
        // local frame.
        Vector3 charaPos = chara.transform.localPosition - base.transform.localPosition;

        // The first free slot whose entry point lies within the entry distance limit wins; if no
        // slot qualifies, nothing is claimed and null is returned.
        for (int i = 0; i < attracts; ++i) {

            if (isEntry[i]) {
                continue;
            }

            Vector3 entryPos = GetEntryPoints()[i];
            Vector3 waitPos = RevisionTurn(actionWaitPoint[i]);
            Vector3 actionPos = RevisionTurn(actionPoint[i]);
            Vector3 exitPos = RevisionTurn(exitPoint[i]);

            if ((entryPos - charaPos).sqrMagnitude > DecopartsManager.ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }

            // The slot is claimed before the parameter is built and stays taken until Finish is
            // called for it.
            ++enteringCount;
            isEntry[i] = true;

            RoutineParam r = new RoutineParam();
            r.pointIndex = i;
            r.entryPoint = entryPos;
            r.inPoints = RevisionTurn(inPoints);
            r.actionWaitPoint = waitPos;
            r.actionPoint = actionPos;
            r.outPoints = RevisionTurn(outPoints);
            r.exitPoint = exitPos;

            // A null or empty charaAnime array falls back to Wait.
            if(charaAnime != null && charaAnime.Length > 0) {
                r.anime = charaAnime[UnityEngine.Random.Range(0, charaAnime.Length)];
            } else {
                r.anime = CharaAnime.Wait;
            }

            r.minActionTime = minActionTime;
            r.maxActionTime = maxActionTime;

            return CreateParam(changeState, r);
        }


        return null;
    }

    public void OpenDoor()
    {
        // Each open adds one, and the door shows closed again only after as many CloseDoor calls;
        // two OpenDoor calls followed by one CloseDoor leave it open with a count of 1.
        ++openingDoorCount;

        door_close.SetActive(false);
        door_open.SetActive(true);
    }

    public void CloseDoor()
    {
        --openingDoorCount;

        if(openingDoorCount <= 0)
        {
            door_close.SetActive(true);
            door_open.SetActive(false);

            openingDoorCount = 0;
        }
    }
    
    public void OpenWindow()
    {
        // Counts like the door: the window closes only when the count falls to zero or below, and
        // the count is then reset to 0.
        ++actionCount;

        window_close.SetActive(false);
        window_open.SetActive(true);
    }

    public void CloseWindow()
    {
        --actionCount;

        if(actionCount <= 0)
        {
            window_close.SetActive(true);
            window_open.SetActive(false);

            actionCount = 0;
        }
    }

    Quaternion eyeRotateLeft = Quaternion.identity;
    Quaternion eyeRotateRight = Quaternion.identity;

	void Start () {
        // Fixed base orientations for clocks on the left and right; _CalculateHandRotate
        // multiplies one of them by a rotation about the local Z axis.
        eyeRotateLeft = Quaternion.Euler(30.0f, 0.0f, 0.0f) * Quaternion.Euler(0.0f, -45.0f, 0.0f);
        eyeRotateRight = Quaternion.Euler(30.0f, 0.0f, 0.0f) * Quaternion.Euler(0.0f, 45.0f, 0.0f);
    }

    Quaternion _CalculateHandRotate(float angle, bool left)
    {
        return (
           (left ? eyeRotateLeft : eyeRotateRight) 
           * Quaternion.AngleAxis(angle, new Vector3(0,0,1))
        );
    }

    void _UpdateClock(float hAngle, float mAngle, Clock clock)
    {
        // A clock whose parent sits at negative local x uses the left orientation.
        bool isLeft = clock.hourHand.transform.parent.localPosition.x < 0.0f;

        clock.hourHand.transform.localPosition = Vector3.zero;
        clock.hourHand.transform.localRotation = _CalculateHandRotate(-hAngle, isLeft);
        clock.minuteHand.transform.localPosition = Vector3.zero;
        clock.minuteHand.transform.localRotation = _CalculateHandRotate(-mAngle, isLeft);
    }

    /// <summary>
    /// Plays the chime count times, timeSignalInterval seconds apart; a count of 0 becomes 12, so
    /// midnight and noon get 12 chimes.
    /// </summary>
    IEnumerator _PlaySE(int count)
    {
        if (count == 0) count = 12;

        for (int c = 0; c < count; ++c)
        {
            SoundManager.GetInstance().Play(this.timeSignalSE, 0.8f, Time.frameCount);
            yield return new WaitForSeconds(this.timeSignalInterval);
        }
    }

    int beforeMinute = -1;

    void _UpdateClock()
    {
        DateTimeOffset dateTime = DateTime.Now;

        int h = dateTime.Hour;
        int m = dateTime.Minute;
        int s = dateTime.Second;

        // Hour hand: 0.5 degree per minute, computed in integers so half degrees are dropped, e.g.
        // 3:31 gives (180 + 31) / 2 = 105. Minute hand: 6 degrees per minute plus 0.1 per second,
        // e.g. minute 30, second 30 gives 183.
        float hAngle = (h * 60 + m) / 2;
        float mAngle = m * 6 + s / 10.0f;

        // The chime fires when the minute read changes from 59 to 0; since the clock is read only
        // every fifth frame, this relies on beforeMinute holding the previous reading.
        if(beforeMinute == 59 && m == 0)
            StartCoroutine(_PlaySE(h % 12));

        beforeMinute = m;

        foreach (var clock in clocks)
            _UpdateClock(hAngle, mAngle, clock);
    }

    protected override void Update()
    {
        base.Update();

        // The clock hands are refreshed every fifth frame rather than every frame.
        if( (Time.frameCount % 5) == 0 )
            _UpdateClock();
    }
}
