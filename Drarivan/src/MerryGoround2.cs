/*
 * Runs a queue-fed ride cycle with MerryGoroundHorse2 horses, gated on objManager.IsFixed(). The
 * Routine waits until placement is fixed. If placement turns unfixed during any phase, flag drops
 * to false, the remaining phases are skipped, and Clear resets angle, speed, horses, riders and
 * BGM. Riders still use Assign and Release, and Update keeps rotateTransform and the horses in
 * step with Angle through _SetAngle.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class MerryGoround2 : DecopartsManager
{
    [SerializeField] public Vector3 rotateCenter = Vector3.zero;

    public float angularForce = 3f;
    public float maxAngularVelocity = 50f;

    [SerializeField] private float minRotateTime = 30f;
    [SerializeField] private float maxRotateTime = 50f;

    private Quaternion eyeRotate = Quaternion.Euler(-30f, 0, 0);
    private Quaternion rotateTransform = Quaternion.identity;

    private List<CharacterState_Decoparts_MerryGoround2> charas = new List<CharacterState_Decoparts_MerryGoround2>();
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

    private MerryGoroundHorse2[] horses;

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
    /// Open only during the accept phase; AcceptableFromQueue also checks capacity.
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
        this.horses = GetComponentsInChildren<MerryGoroundHorse2>();

        _SetFoundationPointOffset();
    }

    /// <summary>
    /// Each foundation angle becomes a point on a circle of houseMoveRadius with the angle negated,
    /// matching the horses. With radius 2, 180 degrees gives (-2, 0, 0).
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
        public MerryGoroundHorse2 horse;
    }

    /// <summary>
    /// Returns null when full. The horse is chosen before the rider is added, and each call pushes
    /// acceptLimit forward, delaying the close of acceptance for every new rider.
    /// </summary>
    public RoutineParam Assign(CharacterState_Decoparts_MerryGoround2 chara)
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
    /// Finds the free horse nearest the turn-corrected check point by squared distance of current
    /// local positions, so the result follows where the ride stopped. If no horse is free,
    /// Debug.Break breaks into the editor and null is returned.
    /// </summary>
    private MerryGoroundHorse2 _GetFreeHorse()
    {
        MerryGoroundHorse2 targetHorse = null;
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
    public void Release(CharacterState_Decoparts_MerryGoround2 state)
    {
        charas.Remove(state);
    }

    /// <summary>
    /// クリア状態
    /// </summary>
    private void Clear()
    {
        // Resets the ride to rest. Acceptance, angle, deadline and speed go back to zero, each
        // horse is cleared and repositioned by _SetAngle, and the rider list is emptied without
        // calling GetOff. BGM is stopped only if bgmPlayFlag shows the Routine started it. Because
        // charas is empty afterwards, the Routine's GetOff loop and wait that follow do nothing.
        this.acceptable = false;
        this.Angle = 0f;
        this.acceptLimit = 0;
        this.Working = false;
        this.VelocityPersent = 0;
        for (var i = 0; i < this.horses.Length; i++)
        {
            this.horses[i].Clear();
        }
        _SetAngle(this.Angle);
        this.charas.Clear();
        if(this.bgmPlayFlag){
          this.StopBGM();
        }
        this.bgmPlayFlag = false;
    }

    /// <summary>
    /// Wraps with % 360, so 365 becomes 5, then rebuilds the yaw-then-tilt rotation and repositions
    /// each horse.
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
        _SetAngle(this.Angle);
    }

    // ----------------------------------------------------------------------
    [HideInInspector] public float Angle = 0f;

    public float VelocityPersent { get; private set; }

    private long acceptLimit = 0;

    private bool bgmPlayFlag = false;

    protected IEnumerator Routine()
    {
        _SetAngle(0f);
        VelocityPersent = 0f;

        while (true)
        {
            // Stays true while placement is fixed; once it is false, every later loop in this pass
            // is skipped and the pass ends in Clear.
            var flag = true;

            // objManager.IsFixed() false で止める
            while (this.objManager.IsFixed() == false)
            {
                yield return null;
            }

            // 一応開いてるときだけ回る
            this.Angle = 0;
            // Zeroing Angle and yielding one frame lets Update snap the horses back to the start
            // before acceptance opens.
            yield return null;

            this.acceptable = true;
            while (flag)
            {
              if(this.objManager.IsFixed() == false){
                  flag = false;
                  break;
              }
              // Ends the accept phase once a rider is assigned and the deadline has expired, or
              // once the ride is full.
              if(charas.Count > 0 && GameController.GetDiffTime(acceptLimit) > 0){
                  break;
              }

              if (charas.Count == maxAcceptCharas)
              {
                  break;
              }

              yield return null;
            }

            this.acceptable = false;
            // Waits until every rider has got on. All() is true on an empty list, so this passes
            // at once if everyone has released.
            while (charas.All(chara => chara.DoesGetOn) == false && flag)
            {
              if(this.objManager.IsFixed() == false){
                  flag = false;
                  break;
              }

              yield return null;
            }

            float angularVelocity = 0;
            float rotateTime = Random.Range(minRotateTime, maxRotateTime);

            // Working is set even on an aborted pass, then cleared right after the skipped spin
            // loop; BGM starts only when flag holds.
            Working = true;
            if(flag){
              this.bgmPlayFlag = true;
              PlayBGM(true);
            }
            // Spins until the random time runs out, every rider leaves or placement becomes
            // unfixed; spin-up counts against rotateTime.
            while (rotateTime > 0f && charas.Count > 0 && flag)
            {
                if(this.objManager.IsFixed() == false){
                   flag = false;
                   break;
                }

                float dt = Time.deltaTime;

                if (angularVelocity < maxAngularVelocity)
                {
                    // With the default force of 3 and a 0.02 second frame, speed gains 0.06 each
                    // frame and reaches 50 after about 16.7 seconds.
                    angularVelocity = Mathf.Min(angularVelocity + angularForce * dt, maxAngularVelocity);
                }

                this.VelocityPersent = angularVelocity / this.maxAngularVelocity;

                this.Angle += angularVelocity * dt;
                rotateTime -= dt;

                yield return null;
            }

            Working = false;
            // Spin-down uses the same rate. If placement becomes unfixed here, the ride stops at
            // once through Clear instead of coasting.
            while (angularVelocity > 0f && flag)
            {
                if(this.objManager.IsFixed() == false){
                   flag = false;
                   break;
                }

                float dt = Time.deltaTime;

                angularVelocity = Mathf.Max(0, angularVelocity - angularForce * dt);
                this.VelocityPersent = angularVelocity / this.maxAngularVelocity;

                this.Angle += angularVelocity * dt;

                yield return null;
            }

            // オーディオStop
            if(!flag){
                this.Clear();
            }else{
                this.StopBGM();
            }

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

    public Vector3 GetHorsePosition(MerryGoroundHorse2 horse)
    {
        return this._GetHorsePosition(horse.PositionOffset);
    }

    /// <summary>
    /// Rotates the spoke offset by yaw then tilt, scales it, adds rotateCenter and passes the
    /// result through RevisionTurn. A zero offset gives just RevisionTurn(rotateCenter).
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
        /// <summary>
        /// 観覧船型 椅子
        /// </summary>
        public Vector3 benchCharaOffset;

        public Vector2 horseShadowOffset;
        public Vector2 benchShadowOffset;

        public bool benchFrontActive;
    }

    [SerializeField] private RotateDef[] rotateDefs;

    /// <summary>
    /// Returns the key nearest the wrapped angle. Angles outside the keys clamp to the first or
    /// last key, with no wrap between them, and ties at a midpoint go to the lower key. With keys
    /// 0, 90 and 180, an angle of 100 gives 90 because 270 is not below 200.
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
    /// Picks the foothold: the rotated, scaled foundation point nearest foundationCheckPoint at the
    /// current angle. The path runs entry points 0 through the one nearest that foothold, jumps on,
    /// then runs halfway out along the horse's spoke.
    /// </summary>
    public MovePath GetGetOnPath(MerryGoroundHorse2 targetHorse)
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
