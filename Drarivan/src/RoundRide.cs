/*
 * A generic base for rotating rides. Awake collects the seats, and Start launches an endless
 * Routine coroutine. Each round, Routine takes riders, closes, waits until every rider has
 * boarded, spins, slows down, tells riders to get off, waits for Release to empty the rider list,
 * and then resets the seats. Update pushes the current angle to every seat each frame. Subclasses
 * supply the use state, the seat of a rider, the boarding test and the get-off action.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Collections;
using System.Linq;

/// <summary>
/// 回る乗り物(コーヒーカップ、にゃんこライド、ミニ列車): 座席ユニット(TSeat)に猫を乗せ、
/// 回り終えたら全員降ろす
/// </summary>
public abstract class RoundRide<TSeat, TParam> : DecopartsManager
    where TSeat : Component, IRideSeat<TParam>
    where TParam : class
{
    [SerializeField] public Vector3 rotateCenter = Vector3.zero;

    [SerializeField] public Vector3 charaSitOffset;
    [SerializeField] public Vector3 charaPositionScale = new Vector3(1f, 1f, 0.25f);
    [SerializeField] public Vector3 charaPositonOffset;

    [SerializeField] public int handShakePersent1 = 50;                  // 手を振る座席になる確率
    [SerializeField] public int handShakePersent2 = 50;                  // 横向きで手を振る確率

    [SerializeField] public Vector3[] exitPoints;
    [SerializeField] public Vector3[] entryPoints;

    [SerializeField] private float angularForce = 3f;
    [SerializeField] private float maxAngularVelocity = 30f;
    [SerializeField] private float minRotateTime = 20f;
    [SerializeField] private float maxRotateTime = 30f;

    public Quaternion eyeRotate = Quaternion.Euler(-30f, 0, 0);

    private TSeat[] seats;
    private List<TParam> riders = new List<TParam>();
    /// <summary>
    /// The gate read by IsUsable and _Assign. Only Routine opens it, and it closes it once the wait
    /// for riders ends.
    /// </summary>
    private bool acceptable = false;
    /// <summary>
    /// Pushed forward by each assignment and checked by Routine through GameController.GetDiffTime.
    /// </summary>
    private long acceptLimit = 0;
    private float angle = 0f;

    /// <summary>
    /// The current speed as a fraction of maxAngularVelocity, from 0 to 1.
    /// </summary>
    public float VelocityPersent { get; private set; }

    protected abstract CharacterState UseState { get; }
    protected abstract TSeat SeatOf(TParam param);
    protected abstract bool DoesGetOn(TParam param);
    protected abstract void GetOff(TParam param);

    // 乗る猫に座席が要るか
    protected virtual bool NeedsSeat { get { return true; } }

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    public override bool IsAnimationEnable()
    {
        return riders.Count == 0;
    }

    protected override Param IsUsable(Character chara)
    {
        // A cat is refused while the ride is closed, or when it needs a seat and every seat is
        // full.
        if (!acceptable || (NeedsSeat && seats.All(seat => seat.Full)))
        {
            return null;
        }
        return CreateParam(UseState, null);
    }

    protected override void Awake()
    {
        base.Awake();
        seats = GetComponentsInChildren<TSeat>();
    }

    private void Start()
    {
        foreach (var seat in seats)
        {
            seat.ResetSitParam();
        }
        this.StartCoroutine(this.Routine());
    }

    /// <summary>
    /// 座席が要るなら空いている座席を割り当てて乗る猫に加える。受付終了や満席なら null
    /// </summary>
    protected TParam _Assign(TParam param)
    {
        if (!acceptable)
        {
            return null;
        }
        if (NeedsSeat)
        {
            var free = seats.Where(seat => !seat.Full).ToList();
            // A random free seat is tried once. If its Assign fails, the rider is refused rather
            // than tried on another seat.
            if (free.Count == 0 || !free.RandomElement().Assign(param))
            {
                return null;
            }
        }
        riders.Add(param);
        // 次の人が来るまで少し待つ
        acceptLimit = GameController.GetAfterTime(7);
        return param;
    }

    public void Release(TParam param)
    {
        // The rider is removed first, so only known riders free a seat, and a second Release of
        // the same rider does nothing.
        if (riders.Remove(param) && SeatOf(param) != null)
        {
            SeatOf(param).Release(param);
        }
    }

    private void _SetAngle(float a)
    {
        // Keeps the angle within a turn: 370 becomes 10. C# % keeps the sign, so -10 stays -10.
        angle = a % 360;
        foreach (var seat in seats)
        {
            seat.UpdateTransform(angle);
        }
    }

    protected override void Update()
    {
        base.Update();
        // Reapplied every frame, so the seats follow the angle that Routine changes.
        _SetAngle(angle);
        // While the ride's object is not fixed in place, its BGM is stopped.
        if (this.objManager != null && this.objManager.IsFixed() == false)
        {
            StopBGM();
        }
    }

    protected IEnumerator Routine()
    {
        _SetAngle(0f);
        VelocityPersent = 0f;
        while (true)
        {
            acceptable = true;
            // Waits while there is no rider, or while GetDiffTime(acceptLimit) is not above 0 and
            // some seat is free. A full ride ends the wait at once.
            while (riders.Count == 0 || (GameController.GetDiffTime(acceptLimit) <= 0 && !seats.All(seat => seat.Full)))
            {
                yield return null;
            }
            acceptable = false;
            // Boarding is waited out before seats start work. If every rider is released, the wait
            // ends with an empty list.
            while (!riders.All(r => DoesGetOn(r)) && riders.Count > 0)
            {
                yield return null;
            }

            foreach (var seat in seats)
            {
                seat.StartWork();
            }
            float velocity = 0f;
            float rotateTime = Random.Range(minRotateTime, maxRotateTime);
            Working = true;
            PlayBGM(true);
            // Speed grows by angularForce per second up to the cap: at 3 and 30, full speed comes
            // after 10 seconds of a 20 to 30 second run. The loop ends early when no riders
            // remain.
            while (rotateTime > 0f && riders.Count > 0)
            {
                float dt = Time.deltaTime;
                velocity = Mathf.Min(velocity + angularForce * dt, maxAngularVelocity);
                VelocityPersent = velocity / maxAngularVelocity;
                angle += velocity * dt;
                rotateTime -= dt;
                yield return null;
            }
            Working = false;
            // Slows at the same rate as it sped up, so from 30 it takes 10 seconds, and the angle
            // keeps advancing meanwhile.
            while (velocity > 0f)
            {
                float dt = Time.deltaTime;
                velocity = Mathf.Max(0f, velocity - angularForce * dt);
                VelocityPersent = velocity / maxAngularVelocity;
                angle += velocity * dt;
                yield return null;
            }
            StopBGM();

            foreach (var r in riders)
            {
                GetOff(r);
            }
            // The list empties only through Release, so each subclass's get-off handling must end
            // in it.
            while (riders.Count > 0)
            {
                yield return null;
            }
            // Seats are stopped and reset before the next round opens for riders.
            foreach (var seat in seats)
            {
                seat.StopWork();
                seat.ResetSitParam();
            }
        }
    }

    /// <summary>
    /// 入口から一番近い所まで走り、座席の横へ跳び乗る経路
    /// </summary>
    public MovePath GetGetOnPath(TParam param)
    {
        var points = new List<MovePath.Point>();
        Vector3 seatLocal = SeatOf(param).transform.localPosition;
        // The entry chosen is the one nearest the seat's turned position. The cat then jumps to
        // the seat's sit point, taken relative to the ride's local position.
        Vector3 entry = Util.GetNearPoint(RevisionTurn(seatLocal), entryPoints);
        points.Add(new MovePath.Point(TransformPoint(entry), MovePath.Type.Running));
        points.Add(new MovePath.Point(this.transform.localPosition + SeatOf(param).GetSitPoint(param), MovePath.Type.Jump));
        var path = new MovePath();
        path.points = points.ToArray();
        return path;
    }

    /// <summary>
    /// 座席から一番近い出口へ降りる経路
    /// </summary>
    public MovePath GetGetOffPath(TParam param)
    {
        // The exit chosen is the one nearest the seat's turned position, reached by running.
        Vector3 exit = Util.GetNearPoint(RevisionTurn(SeatOf(param).transform.localPosition), exitPoints);
        var path = new MovePath();
        path.points = new MovePath.Point[] { new MovePath.Point(TransformPoint(exit), MovePath.Type.Running) };
        return path;
    }
}
