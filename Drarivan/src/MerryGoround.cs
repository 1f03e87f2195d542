/*
 * Runs a rotating ride that riders join through a QueueSystem. The Routine coroutine accepts
 * riders until the first one's wait deadline passes or every seat fills, waits for all of them to
 * get on, spins up, spins for a random time, spins down and sends everyone off. Riders call Assign
 * to get a free horse and Release when they leave, and both edit the charas list that the Routine
 * polls. Update feeds Angle to _SetAngle, which rebuilds rotateTransform and makes every child
 * horse reposition itself.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class MerryGoround : DecopartsManager
{
    [SerializeField] public Vector3 rotateCenter = Vector3.zero;

    /// <summary>
    /// Acceleration and deceleration in degrees per second squared. At 3, with a maximum of 50,
    /// spinning up takes about 16.7 seconds and stopping takes the same.
    /// </summary>
    public float angularForce = 3f;
    public float maxAngularVelocity = 50f;

    [SerializeField] private float minRotateTime = 30f;
    [SerializeField] private float maxRotateTime = 50f;

    /// <summary>
    /// The tilt is applied after the yaw, so points on the horizontal circle gain a vertical
    /// component as they move between front and back.
    /// </summary>
    private Quaternion eyeRotate = Quaternion.Euler(-30f, 0, 0);
    private Quaternion rotateTransform = Quaternion.identity;

    private List<CharacterState_Decoparts_MerryGoround> charas = new List<CharacterState_Decoparts_MerryGoround>();
    [SerializeField] private int maxAcceptCharas = 3;

    [SerializeField] public Vector3 situpOffset;
    [SerializeField] public Vector3 housePositionScale = new Vector3(1f, 1f, 0.25f);
    [SerializeField] public float houseMoveRadius = 2f;

    [SerializeField] public Vector3[] exitPoints;

    [SerializeField] private float[] foundationPointAngle;
    private Vector3[] foundationPointOffset;

    [SerializeField] public Vector3[] foundationEntryPoints;
    [SerializeField] private Vector3 foundationCheckPoint;

    private QueueSystem queue;

    private MerryGoroundHorse[] horses;

    // ここから----------------------------------------------------------------------

    public override Vector3[] GetEntryPoints()
    {
        return queue.GetEntryPoints();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return queue.IsBusyByEntryPoint(entryPointIndex);
    }

    public override bool UsedQueueSystem() { return true; }

    protected override Param IsUsable(Character chara)
    {
        return queue.IsUsable(chara);
    }

    /// <summary>
    /// True only during the Routine's accept phase; AcceptableFromQueue also needs a free seat.
    /// </summary>
    private bool acceptable = false;
    public override bool AcceptableFromQueue()
    {
        return acceptable && charas.Count < maxAcceptCharas;
    }

    public override bool IsBusy()
    {
        // 何をやっているかを 自分から外に出したくない
        return false;
    }

    public override bool IsAllBusy()
    {
        // 何をやっているかを 自分から外に出したくない
        return false;
    }

    public override bool IsPlayingAnimation()
    {
        // 何をやっているかを 自分から外に出したくない
        return false;
    }

    public override bool IsAnimationEnable()
    {
        return this.charas.Count == 0;
    }

    protected override void Awake()
    {
        base.Awake();

        this.queue = GetComponent<QueueSystem>();
        this.horses = GetComponentsInChildren<MerryGoroundHorse>();

        _SetFoundationPointOffset();
    }

    /// <summary>
    /// Puts each foundation angle on a circle of houseMoveRadius, with the angle negated as the
    /// horses do. With radius 2, 90 degrees gives (0, 0, -2). The radius is read only once, here in
    /// Awake.
    /// </summary>
    private void _SetFoundationPointOffset()
    {
        this.foundationPointOffset = this.foundationPointAngle
            .Select(angle =>
            {
                float radian = -angle * Mathf.Deg2Rad;
                return new Vector3(
                    Mathf.Cos(radian) * this.houseMoveRadius,
                    0,
                    Mathf.Sin(radian) * this.houseMoveRadius
                );
            })
            .ToArray();
    }

    private void Start()
    {
        this.StartCoroutine(this.Routine());
    }

    // ----------------------------------------------------------------------
    public class RoutineParam
    {
        public MerryGoroundHorse horse;
    }

    /// <summary>
    /// Returns null when every seat is taken; otherwise it picks the horse before the rider is
    /// added. Each call resets acceptLimit, so every new rider delays the end of the accept phase.
    /// </summary>
    public RoutineParam Assign(CharacterState_Decoparts_MerryGoround chara)
    {
        if (charas.Count >= maxAcceptCharas)
        {
            return null;
        }

        var param = new RoutineParam();
        param.horse = _GetFreeHorse();

        this.charas.Add(chara);

        // 一人めが入った際に 次の人が入るまで少し待つために時刻を登録しておく
        acceptLimit = GameController.GetAfterTime(7);

        return param;
    }

    /// <summary>
    /// Among horses no rider holds, takes the one whose current local position is nearest the
    /// turn-corrected check point, comparing squared distances. If none is free, Debug.Break pauses
    /// the editor player and null is returned.
    /// </summary>
    private MerryGoroundHorse _GetFreeHorse()
    {
        MerryGoroundHorse targetHorse = null;
        var chackPoint = RevisionTurn(foundationCheckPoint);
        float minDistance = float.MaxValue;

        foreach (var horse in horses)
        {
            if (charas.Any(chara => chara.GetHorse() == horse))
            {
                continue;
            }

            float distance = (horse.transform.localPosition - chackPoint).sqrMagnitude;
            if (distance >= minDistance)
            {
                continue;
            }

            minDistance = distance;
            targetHorse = horse;
        }

        if (targetHorse == null)
        {
            Debug.Break();
        }

        return targetHorse;
    }

    /// <summary>
    /// CharacterState_Decoparts_MerryGoround から呼び出される
    /// </summary>
    /// <param name="state"></param>
    public void Release(CharacterState_Decoparts_MerryGoround state)
    {
        charas.Remove(state);
    }

    /// <summary>
    /// The % keeps the angle below 360, so 370 becomes 10. Angle only grows from 0, so it stays
    /// non-negative. In the product, yaw is applied before tilt.
    /// </summary>
    private void _SetAngle(float angle)
    {
        this.Angle = angle % 360;

        this.rotateTransform = this.eyeRotate * Quaternion.AngleAxis(this.Angle, Vector3.up);

        foreach (var horse in horses)
        {
            horse.UpdateTransform();
        }
    }

    protected override void Update()
    {
        base.Update();
        // Reapplying the angle every frame lets the Routine just add to Angle. Horses show the
        // change one frame later because the coroutine resumes after Update.
        _SetAngle(this.Angle);

        // 配置が確定していなければBGMを止める
        if(this.objManager != null && this.objManager.IsFixed() == false){
            StopBGM();
        }
    }

    // ----------------------------------------------------------------------
    [HideInInspector] public float Angle = 0f;

    /// <summary>
    /// Speed as a fraction of maxAngularVelocity, 0 at rest and 1 at full speed; horses scale their
    /// bobbing by it.
    /// </summary>
    public float VelocityPersent { get; private set; }

    private long acceptLimit = 0;

    protected IEnumerator Routine()
    {
        _SetAngle(0f);
        VelocityPersent = 0f;

        while (true)
        {
            this.acceptable = true;
            while (true)
            {
                if (charas.Count > 0 && GameController.GetDiffTime(acceptLimit) > 0)
                {
                    break;
                }

                if (charas.Count == maxAcceptCharas)
                {
                    break;
                }

                yield return null;
            }

            this.acceptable = false;
            // All() is true on an empty list, so if every rider has released by now the Routine
            // moves on, and the spin loop below exits at once.
            while (charas.All(chara => chara.DoesGetOn) == false)
            {
                yield return null;
            }

            float angularVelocity = 0;
            float rotateTime = Random.Range(minRotateTime, maxRotateTime);

            Working = true;
            PlayBGM(true);
            // Stops early if all riders leave; time spent spinning up counts against rotateTime.
            while (rotateTime > 0f && charas.Count > 0)
            {
                float dt = Time.deltaTime;

                if (angularVelocity < maxAngularVelocity)
                {
                    angularVelocity = Mathf.Min(angularVelocity + angularForce * dt, maxAngularVelocity);
                }

                this.VelocityPersent = angularVelocity / this.maxAngularVelocity;

                this.Angle += angularVelocity * dt;
                rotateTime -= dt;

                yield return null;
            }

            Working = false;
            while (angularVelocity > 0f)
            {
                float dt = Time.deltaTime;

                angularVelocity = Mathf.Max(0, angularVelocity - angularForce * dt);
                this.VelocityPersent = angularVelocity / this.maxAngularVelocity;

                this.Angle += angularVelocity * dt;

                yield return null;
            }

            // オーディオStop
            StopBGM();

            // ルーチンが終わってから GetOff
            foreach (var chara in charas)
            {
                chara.GetOff();
            }

            while (charas.Count > 0)
            {
                yield return null;
            }
        }
    }

    public Vector3 GetHorsePosition(MerryGoroundHorse horse)
    {
        return this._GetHorsePosition(horse.PositionOffset);
    }

    /// <summary>
    /// Applies yaw then tilt, scales per axis, adds rotateCenter, then passes the result through
    /// RevisionTurn. At Angle 0 the offset (2, 0, 0) lies on the tilt axis and stays (2, 0, 0). At
    /// Angle 90 it becomes (0, -1, -0.43) with the default scale.
    /// </summary>
    public Vector3 _GetHorsePosition(Vector3 p)
    {
        p = this.rotateTransform * p;
        return RevisionTurn(Vector3.Scale(p, this.housePositionScale) + this.rotateCenter);
    }

    [System.Serializable]
    public class RotateDef
    {
        public float angle;
        public int spriteIndex;
        public bool turn;

        public Character.DIRECTION charaDirection;
        public CharaAnime charaAnime;
        public Vector3 charaOffset;
    }

    [SerializeField] private RotateDef[] rotateDefs;

    /// <summary>
    /// Returns the entry with the nearest angle, assuming rotateDefs is sorted ascending. An angle
    /// below the first key gives the first entry, and one at or past the last key gives the last.
    /// Comparing sums avoids dividing. With keys 0, 45 and 90, an angle of 30 yields 45, and
    /// exactly 22.5 yields 0 because ties go to the lower key.
    /// </summary>
    public RotateDef GetRotateDef(float angle)
    {
        var ans = this.rotateDefs[0];
        angle = angle % 360f;

        if (angle <= this.rotateDefs[0].angle)
        {
            ans = this.rotateDefs[0];
        }
        else if (this.rotateDefs[this.rotateDefs.Length - 1].angle <= angle)
        {
            ans = this.rotateDefs[this.rotateDefs.Length - 1];
        }
        else
        {
            for (int i = 1; i < this.rotateDefs.Length; i++)
            {
                float lowerRange = this.rotateDefs[i - 1].angle;
                float upperRange = this.rotateDefs[i].angle;

                if (angle < lowerRange || upperRange < angle)
                {
                    continue;
                }

                if ((lowerRange + upperRange) < (angle + angle))
                {
                    ans = this.rotateDefs[i];
                }
                else
                {
                    ans = this.rotateDefs[i - 1];
                }

                break;
            }
        }

        return ans;
    }

    /// <summary>
    /// Runs through the entry points from index 0 to the one nearest the chosen foothold, then
    /// jumps onto it, then runs to the midpoint of the horse's spoke. The foothold is the
    /// foundation point closest to foundationCheckPoint at the current angle.
    /// </summary>
    public MovePath GetGetOnPath(MerryGoroundHorse targetHorse)
    {
        var points = new List<MovePath.Point>();

        Vector3 nearFoundationPoint = Util.GetNearPoint(this.foundationCheckPoint, foundationPointOffset.Select(offset =>
        {
            return Vector3.Scale(this.rotateTransform * offset + this.rotateCenter, this.housePositionScale);
        }).ToArray());

        int lastIndex = Util.GetNearPointIndex(nearFoundationPoint, this.foundationEntryPoints);
        for (int i = 0; i <= lastIndex; i++)
        {
            Vector3 point = TransformPoint(this.foundationEntryPoints[i]);
            points.Add(new MovePath.Point(point, MovePath.Type.Running));
        }

        points.Add(new MovePath.Point(TransformPoint(nearFoundationPoint), MovePath.Type.Jump));
        points.Add(new MovePath.Point(this.transform.localPosition + _GetHorsePosition(targetHorse.PositionOffset * 0.5f), MovePath.Type.Running));

        var path = new MovePath();
        path.points = points.ToArray();
        return path;
    }
}
