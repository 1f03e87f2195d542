using UnityEngine;

using System.Collections.Generic;
using System.Collections;
using System.Linq;

/// <summary>
/// コーヒーカップ: 回転台の上のカップ(Cup)に猫を乗せ、台を回して止まったら全員降ろす
/// </summary>
public class CoffeeCup : DecopartsManager
{
    [SerializeField] public Vector3 rotateCenter = Vector3.zero;
    [SerializeField] public Vector3 cupOffset = Vector3.zero;
    [SerializeField] public Vector3 cupCenterOffset = Vector3.zero;
    [SerializeField] public Vector3 cupPositionScale = new Vector3(1f, 1f, 0.25f);
    [SerializeField] public float cupMoveRadius = 2f;

    [SerializeField] public Vector3 charaSitOffset;
    [SerializeField] public Vector3 charaPositionScale = new Vector3(1f, 1f, 0.25f);
    [SerializeField] public Vector3 charaPositonOffset;
    [SerializeField] public float charaScaleInCup = 1f;

    [SerializeField] public float[] CupVelocity = { 30f, 60f, 120f };   // カップの自転速度の候補
    [SerializeField] public int handShakePersent1 = 50;                  // 手を振るカップになる確率
    [SerializeField] public int handShakePersent2 = 50;                  // 横向きで手を振る確率

    [SerializeField] public Vector3[] exitPoints;
    [SerializeField] public Vector3[] entryPoints;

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
        public string[] imageName;
        public Vector3[] position;
        public Vector3 charaOffset;
        public CharaAnime charaAnime;
    }

    public class RoutineParam
    {
        public Cup cup;
        public int sitIndex;
        public float sitAngleOffset;
        public CharacterState_Decoparts_CoffeeCup chara;
    }

    private Cup[] cups;
    private List<RoutineParam> riders = new List<RoutineParam>();
    private bool acceptable = false;
    private long acceptLimit = 0;
    private float angle = 0f;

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
        if (!acceptable || cups.All(cup => cup.Full))
        {
            return null;
        }
        return CreateParam(CharacterState.Decoparts_CoffeeCup, null);
    }

    protected override void Awake()
    {
        base.Awake();
        cups = GetComponentsInChildren<Cup>();
    }

    private void Start()
    {
        foreach (var cup in cups)
        {
            cup.ResetSitParam();
        }
        this.StartCoroutine(this.Routine());
    }

    /// <summary>
    /// 空いているカップの席を割り当てる。満席や受付終了なら null
    /// </summary>
    public RoutineParam Assign(CharacterState_Decoparts_CoffeeCup chara)
    {
        if (!acceptable)
        {
            return null;
        }
        var param = new RoutineParam();
        param.chara = chara;
        var free = cups.Where(cup => !cup.Full).ToList();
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
        if (riders.Remove(param))
        {
            param.cup.Release(param);
        }
    }

    private void _SetAngle(float a)
    {
        angle = a % 360;
        foreach (var cup in cups)
        {
            cup.UpdateTransform(angle);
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
            while (riders.Count == 0 || (GameController.GetDiffTime(acceptLimit) <= 0 && !cups.All(cup => cup.Full)))
            {
                yield return null;
            }
            acceptable = false;
            while (!riders.All(r => r.chara.DoesGetOn) && riders.Count > 0)
            {
                yield return null;
            }

            foreach (var cup in cups)
            {
                cup.StartWork();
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
            foreach (var cup in cups)
            {
                cup.StopWork();
                cup.ResetSitParam();
            }
        }
    }

    /// <summary>
    /// 入口から一番近い台の縁まで走り、カップの横へ跳び乗る経路
    /// </summary>
    public MovePath GetGetOnPath(RoutineParam param)
    {
        var points = new List<MovePath.Point>();
        Vector3 cupLocal = param.cup.transform.localPosition;
        Vector3 entry = Util.GetNearPoint(RevisionTurn(cupLocal), entryPoints);
        points.Add(new MovePath.Point(TransformPoint(entry), MovePath.Type.Running));
        points.Add(new MovePath.Point(this.transform.localPosition + param.cup.GetSitPoint(param), MovePath.Type.Jump));
        var path = new MovePath();
        path.points = points.ToArray();
        return path;
    }

    /// <summary>
    /// カップから一番近い出口へ降りる経路
    /// </summary>
    public MovePath GetGetOffPath(RoutineParam param)
    {
        Vector3 exit = Util.GetNearPoint(RevisionTurn(param.cup.transform.localPosition), exitPoints);
        var path = new MovePath();
        path.points = new MovePath.Point[] { new MovePath.Point(TransformPoint(exit), MovePath.Type.Running) };
        return path;
    }
}
