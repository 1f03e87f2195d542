/*
 * Sets up a ride built on the shared RoundRide base for one kind of character state. Assign builds
 * a RoutineParam per character and hands it to _Assign. The overrides let the base read that
 * param's seat, its boarding decision and its get-off action.
 */
using UnityEngine;

/// <summary>
/// ミニ列車: 円周を回る車両(Train)に猫を乗せ、走り終えたら全員降ろす。最初の一匹は運転台で踊る
/// </summary>
public class TrainMini : RoundRide<Train, TrainMini.RoutineParam>
{
    [SerializeField] public Vector3 trainOffset = Vector3.zero;
    [SerializeField] public Vector3 trainCenterOffset = Vector3.zero;
    [SerializeField] public Vector3 trainPositionScale = new Vector3(1f, 1f, 0.25f);
    [SerializeField] public float trainMoveRadius = 2f;

    [SerializeField] public float charaScaleInTrain = 1f;

    [SerializeField] public float[] trainVelocity = { 30f, 60f, 120f };  // 車両の速度の候補

    [SerializeField] private Vector3[] thresholdPoints;                  // 踊る場所までの足場
    [SerializeField] private Vector3 actionPoint;                        // 踊る場所

    [SerializeField] public ImageDef[] defs;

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
    }

    public class RoutineParam
    {
        /// <summary>
        /// Assign never sets train; SeatOf reads it from here, so it must be filled before the base
        /// asks for the seat.
        /// </summary>
        public Train train;
        public int sitIndex;
        public float sitAngleOffset;
        public Vector3[] thresholdPoints;
        public Vector3 actionPoint;
        public CharacterState_Decoparts_TrainMini chara;
    }

    // 踊っている猫がいる
    public bool Dancing { get; set; }

    protected override CharacterState UseState { get { return CharacterState.Decoparts_TrainMini; } }
    protected override Train SeatOf(RoutineParam param) { return param.train; }
    /// <summary>
    /// Boarding is left to the character state, not decided by the ride.
    /// </summary>
    protected override bool DoesGetOn(RoutineParam param) { return param.chara.DoesGetOn; }
    protected override void GetOff(RoutineParam param) { param.chara.GetOff(); }

    // 踊る猫がいなければ踊り場への経路だけ渡す(席は取らない)
    protected override bool NeedsSeat { get { return Dancing; } }

    /// <summary>
    /// 踊る猫がいれば空いている車両の席を割り当てる。受付終了や満席なら null
    /// </summary>
    public RoutineParam Assign(CharacterState_Decoparts_TrainMini chara)
    {
        // Each call makes a new param, so characters never share one route or seat record.
        var param = new RoutineParam();
        param.chara = chara;
        // Both the step points and the dance point go through TransformPoint on every call.
        param.thresholdPoints = TransformPoint(thresholdPoints);
        param.actionPoint = TransformPoint(actionPoint);
        return _Assign(param);
    }
}
