/*
 * Runs a clock decoration that characters can use: IsUsable gives a character one free entry slot
 * within reach and marks it in the used bitmask until Finish clears it, and the busy queries read
 * that same mask. The simultaneousUse flag decides whether one user blocks every slot or each slot
 * is held on its own. Separately, Update redraws the hands of every clock face from the system
 * time every fifth frame and starts a chime coroutine when the minute rolls over from 59 to 0.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CinderellaClockTower : DecopartsManager
{
    /// <summary>
    /// Hour and minute hand sprites of one clock face; every face gets the same angles.
    /// </summary>
    [Serializable]
    private class Clock
    {
        public exSprite minuteHand;
        public exSprite hourHand;
    }
    /// <summary>
    /// Waypoint list for one entry slot, wrapped in a class so the inspector can hold an array of
    /// these lists, which a plain jagged array would not allow.
    /// </summary>
    [Serializable]
    private class CharacterRoutes
    {
        public Vector3[] route;
    }

	[SerializeField] private SoundManager.SE timeSignalSE;
	[SerializeField] private Clock[] clocks;
    [SerializeField] private GameObject door_close;
    [SerializeField] private GameObject door_open;
    [SerializeField] private float timeSignalInterval;
    [SerializeField] private bool simultaneousUse;
    /// <summary>
    /// entryPoint, routePoints, actionPoint, landingPoint and exitPoint are parallel per slot:
    /// index i of each belongs to slot i, so the other arrays must be at least as long as
    /// entryPoint.
    /// </summary>
    [SerializeField] private Vector3[] entryPoint;
    [SerializeField] private CharacterRoutes[] routePoints;
    [SerializeField] private Vector3[] actionPoint;
    [SerializeField] private Vector3[] landingPoint;
    [SerializeField] private Vector3[] exitPoint;
    [SerializeField] private float minActionTime;
    [SerializeField] private float maxActionTime;
    [SerializeField] private CharacterState changeState = CharacterState.Decoparts_CinderellaClockTower;

    /// <summary>
    /// Bitmask of slots in use, with bit i for entry point i; e.g. 5 (binary 101) means slots 0 and
    /// 2 are taken.
    /// </summary>
    private int used;
    private List<bool> entry = new List<bool>();
    /// <summary>
    /// Minute seen on the previous clock update; starting at -1 means the first update can't chime.
    /// </summary>
    private int beforeMinute = -1;
    private Quaternion eyeRotateLeft, eyeRotateRight;

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoint);
    }

    public override bool IsBusy()
    {
        return 0 != used;
    }

    public override bool IsAllBusy()
    {
        // Without simultaneousUse any set bit blocks everything; with it all bits must be set,
        // e.g. three entry points need used == (1 << 3) - 1 == 7.
        return !simultaneousUse && 0 != used || simultaneousUse && used == (1 << entryPoint.Length) - 1;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return simultaneousUse ? 0 != ((1 << entryPointIndex) & used) : 0 != used;
    }

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

    /// <summary>
    /// useFlag is the mask from RoutineParam.useFlag; only those bits are cleared, so other slots
    /// stay held.
    /// </summary>
    public void Finish(int useFlag)
    {
        used &= ~useFlag;
    }

    protected override void Awake()
    {
        base.Awake();
        used = 0;
    }

    protected override Param IsUsable(Character chara)
    {
        if (!simultaneousUse && used != 0)
        {
            return null;
        }

        // Character offset from the decoration, in the same local frame as the turned entry
        // points.
        Vector3 pos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < entryPoint.Length; ++i)
        {
            // Every point goes through RevisionTurn, so the slot positions follow the decoration's
            // turn state.
            var entry = GetEntryPoints()[i];
            var action = RevisionTurn(actionPoint[i]);
            var landing = RevisionTurn(landingPoint[i]);
            var exit = RevisionTurn(exitPoint[i]);
            int useFlag = 1 << i;


            // 他のキャラが使用中ならば
            if ((useFlag & used) != 0)
            {
                continue;
            }

            //入り口地点から一定距離にキャラクターがいるか
            if ((entry - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }


            // 使用中のマーク
            used |= useFlag;

            // The slot bit is already set before the parameters are built, so the same slot can't
            // be handed out again until Finish clears it.
            var param = new RoutineParam();
            param.entryPoint   = entry;
            param.routes       = new Vector3[routePoints[i].route.Length];
            for (int j = 0; j < routePoints[i].route.Length; j++)
            {
                param.routes[j] = RevisionTurn(routePoints[i].route[j]);
            }
            param.actionPoint  = action;
            param.landingPoint = landing;
            param.exitPoint    = exit;
            param.minActionTime = minActionTime;
            param.maxActionTime = maxActionTime;
            param.useFlag      = useFlag;
            // isTop is true only for slot 0.
            param.isTop        = i == 0;
            param.doorClose    = door_close;
            param.doorOpen     = door_open;

            //ステートマシーンに渡すパラメーター型を作成
            return CreateParam(changeState, param);
        }

        return null;
    }

    // 針を動かす
    private Quaternion _CalculateHandRotate(float angle, bool left)
    {
        // The spin about z is applied first and the face's tilt after it, so the hand turns within
        // the face plane and the plane is then tilted.
        return (left ? eyeRotateLeft : eyeRotateRight) * 
            Quaternion.AngleAxis(angle, new Vector3(0, 0, 1));
    }
    private void _UpdateClock(float hAngle, float mAngle, Clock clock)
    {
        // A face whose parent sits at negative local x uses the left tilt; every other face uses
        // the right tilt.
        bool left = clock.hourHand.transform.parent.localPosition.x < 0;

        // Positions are zeroed each time so the hands stay pinned to the face centre; angles are
        // negated so a growing angle turns the hand against AngleAxis's positive sense.
        clock.hourHand.transform.localPosition = Vector3.zero;
        clock.hourHand.transform.localRotation = _CalculateHandRotate(-hAngle, left);

        clock.minuteHand.transform.localPosition = Vector3.zero;
        clock.minuteHand.transform.localRotation = _CalculateHandRotate(-mAngle, left);
    }

    private IEnumerator _PlaySE(int count)
    {
        // Hour 0 means twelve o'clock, so it gives twelve chimes; e.g. at 15:00 the caller passes
        // 15 % 12 = 3 chimes.
        if (count == 0)
        {
            count = 12;
        }
        for (int i = 0; i < count; i++)
        {
			// Each chime is followed by a wait of timeSignalInterval seconds, including after the
			// last one.
			SoundManager.GetInstance().Play(timeSignalSE, 0.8f, Time.frameCount);
			yield return new WaitForSeconds(timeSignalInterval);
        }
    }
    private void _UpdateClock()
    {
        DateTime time = DateTime.Now;
        int hour = time.Hour;
        int minute = time.Minute;
        int second = time.Second;
        // Half a degree per minute of the day: e.g. 15:30 gives (900 + 30) / 2 = 465, a full turn
        // plus 105, the same hand position as 3:30.
        float hAngle = (hour * 60 + minute) / 2;
        // Six degrees per minute plus a tenth of a degree per second: e.g. 30 min 20 s gives 180 +
        // 2 = 182.
        float mAngle = minute * 6 + second / 10f;

        // 1時間
        if (beforeMinute == 59 && minute == 0)
        {
			// Fires only when successive updates see minute 59 and then minute 0.
			StartCoroutine(_PlaySE(hour % 12));
        }
        beforeMinute = minute;

        foreach (var clock in clocks)
        {
            _UpdateClock(hAngle, mAngle, clock);
        }
    }

    public bool IsAnimating()
    {
        // Unity's overloaded == reports a destroyed component as null; a destroyed object or a
        // missing Animation counts as still animating.
        if (this == null)
        {
            return true;
        }
        Animation anime = GetComponent<Animation>();
        if (anime == null)
        {
            return true;
        }
        return anime.isPlaying;
    }

    void Start()
    {
        // Both faces are turned 45 degrees about Y (negative for left, positive for right) and
        // then tilted 30 degrees about X.
        eyeRotateLeft   = Quaternion.Euler(  30, 0,   0) * Quaternion.Euler(0, -45, 0);
        eyeRotateRight  = Quaternion.Euler(  30, 0,   0) * Quaternion.Euler(0,  45, 0);
    }

    protected override void Update()
    {
        base.Update();
        // base.Update runs every frame, while the clock is redrawn only on every fifth frame.
        if (Time.frameCount % 5 == 0)
        {
            _UpdateClock();
        }
    }

    /// <summary>
    /// Per-use data handed to the state machine through CreateParam; doorClose and doorOpen are the
    /// same shared objects for every slot.
    /// </summary>
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3[] routes;
        public Vector3 actionPoint;
        public Vector3 landingPoint;
        public Vector3 exitPoint;
        public float minActionTime;
        public float maxActionTime;
        public int useFlag;
        public bool isTop;
        public GameObject doorClose;
        public GameObject doorOpen;
    };
}
