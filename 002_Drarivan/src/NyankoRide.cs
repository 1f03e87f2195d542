using UnityEngine;

using System.Collections.Generic;
using System.Collections;
using System.Linq;

/// <summary>
/// にゃんこライド: 円周を上下しながら回る座席(Ride)に猫を乗せ、回り終えたら全員降ろす
/// </summary>
public class NyankoRide : DecopartsManager
{
    [SerializeField] public Vector3 rotateCenter = Vector3.zero;
    [SerializeField] public Vector3 rideOffset = Vector3.zero;
    [SerializeField] public Vector3 rideCenterOffset = Vector3.zero;
    [SerializeField] public Vector3 ridePositionScale = new Vector3(1f, 1f, 0.25f);
    [SerializeField] public float rideMoveRadius = 2f;

    [SerializeField] public Vector3 charaSitOffset;
    [SerializeField] public Vector3 charaPositionScale = new Vector3(1f, 1f, 0.25f);
    [SerializeField] public Vector3 charaPositonOffset;
    [SerializeField] public float charaScaleInride = 1f;

    [SerializeField] public float[] rideVelocity = { 30f, 60f, 120f };   // 座席の速度の候補
    [SerializeField] public int handShakePersent1 = 50;                  // 手を振る座席になる確率
    [SerializeField] public int handShakePersent2 = 50;                  // 横向きで手を振る確率

    [SerializeField] public Vector3[] exitPoints;
    [SerializeField] public Vector3[] entryPoints;
    [SerializeField] private Vector3[] thresholdPoints;                  // 踊る場所までの足場
    [SerializeField] private Vector3 actionPoint;                        // 踊る場所

    [SerializeField] private float angularForce = 3f;
    [SerializeField] private float maxAngularVelocity = 30f;
    [SerializeField] private float minRotateTime = 20f;
    [SerializeField] private float maxRotateTime = 30f;

    [SerializeField] public ImageDef[] defs;

    public Quaternion eyeRotate = Quaternion.Euler(-30f, 0, 0);

    [System.Serializable]
    public class ImageDef
    {
        public float angle;
        public bool turned;
        public bool left;
        public bool front;
        public string[] imageName;
        public Vector3[] position;
        public Vector3 charaOffset;
        public CharaAnime charaAnime;
        public Vector2 strutScale;
        public Vector3 strutPosition;
        public bool poleTuned;
        public string[] poleImageName;
        public Vector3[] polePosition;
    }

    public class RoutineParam
    {
        public Ride ride;
        public int sitIndex;
        public float sitAngleOffset;
        public Vector3[] thresholdPoints;
        public Vector3 actionPoint;
        public CharacterState_Decoparts_NyankoRide chara;
    }

    private Ride[] rides;
    private List<RoutineParam> riders = new List<RoutineParam>();
    private bool acceptable = false;
    private long acceptLimit = 0;
    private float angle = 0f;

    // 踊っている猫がいる
    public bool Dancing { get; set; }

    public float VelocityPersent { get; private set; }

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
        if (!acceptable || rides.All(ride => ride.Full))
        {
            return null;
        }
        return CreateParam(CharacterState.Decoparts_NyankoRide, null);
    }

    protected override void Awake()
    {
        base.Awake();
        rides = GetComponentsInChildren<Ride>();
    }

    private void Start()
    {
        foreach (var ride in rides)
        {
            ride.ResetSitParam();
        }
        this.StartCoroutine(this.Routine());
    }

    /// <summary>
    /// 空いている座席を割り当てる。受付終了や満席なら null
    /// </summary>
    public RoutineParam Assign(CharacterState_Decoparts_NyankoRide chara)
    {
        if (!acceptable)
        {
            return null;
        }
        var param = new RoutineParam();
        param.chara = chara;
        param.thresholdPoints = TransformPoint(thresholdPoints);
        param.actionPoint = TransformPoint(actionPoint);
        var free = rides.Where(ride => !ride.Full).ToList();
        if (free.Count == 0 || !free.RandomElement().Assign(param))
        {
            return null;
        }
        riders.Add(param);
        // 次の人が来るまで少し待つ
        acceptLimit = GameController.GetAfterTime(7);
        return param;
    }

    public void Release(RoutineParam param)
    {
        if (riders.Remove(param) && param.ride != null)
        {
            param.ride.Release(param);
        }
    }

    private void _SetAngle(float a)
    {
        angle = a % 360;
        foreach (var ride in rides)
        {
            ride.UpdateTransform(angle);
        }
    }

    protected override void Update()
    {
        base.Update();
        _SetAngle(angle);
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
            while (riders.Count == 0 || (GameController.GetDiffTime(acceptLimit) <= 0 && !rides.All(ride => ride.Full)))
            {
                yield return null;
            }
            acceptable = false;
            while (!riders.All(r => r.chara.DoesGetOn) && riders.Count > 0)
            {
                yield return null;
            }

            foreach (var ride in rides)
            {
                ride.StartWork();
            }
            float velocity = 0f;
            float rotateTime = Random.Range(minRotateTime, maxRotateTime);
            Working = true;
            PlayBGM(true);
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
                r.chara.GetOff();
            }
            while (riders.Count > 0)
            {
                yield return null;
            }
            foreach (var ride in rides)
            {
                ride.StopWork();
                ride.ResetSitParam();
            }
        }
    }

    /// <summary>
    /// 入口から一番近い所まで走り、座席の横へ跳び乗る経路
    /// </summary>
    public MovePath GetGetOnPath(RoutineParam param)
    {
        var points = new List<MovePath.Point>();
        Vector3 rideLocal = param.ride.transform.localPosition;
        Vector3 entry = Util.GetNearPoint(RevisionTurn(rideLocal), entryPoints);
        points.Add(new MovePath.Point(TransformPoint(entry), MovePath.Type.Running));
        points.Add(new MovePath.Point(this.transform.localPosition + param.ride.GetSitPoint(param), MovePath.Type.Jump));
        var path = new MovePath();
        path.points = points.ToArray();
        return path;
    }

    /// <summary>
    /// 座席から一番近い出口へ降りる経路
    /// </summary>
    public MovePath GetGetOffPath(RoutineParam param)
    {
        Vector3 exit = Util.GetNearPoint(RevisionTurn(param.ride.transform.localPosition), exitPoints);
        var path = new MovePath();
        path.points = new MovePath.Point[] { new MovePath.Point(TransformPoint(exit), MovePath.Type.Running) };
        return path;
    }
}
