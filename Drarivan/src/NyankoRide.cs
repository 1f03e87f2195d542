/*
 * Configures a round ride that seats cats on Ride objects through the generic RoundRide base.
 * Assign builds a RoutineParam holding the character state and the dance path, then passes it to
 * the base's _Assign, whose result is returned as is. The overridden hooks read the param back:
 * its ride is the seat, and getting on or off is asked of, or sent to, the stored character state.
 * So every param those hooks see must carry a non-null chara.
 */
using UnityEngine;

/// <summary>
/// にゃんこライド: 円周を上下しながら回る座席(Ride)に猫を乗せ、回り終えたら全員降ろす
/// </summary>
public class NyankoRide : RoundRide<Ride, NyankoRide.RoutineParam>
{
    [SerializeField] public Vector3 rideOffset = Vector3.zero;
    [SerializeField] public Vector3 rideCenterOffset = Vector3.zero;
    [SerializeField] public Vector3 ridePositionScale = new Vector3(1f, 1f, 0.25f);
    [SerializeField] public float rideMoveRadius = 2f;

    [SerializeField] public float charaScaleInride = 1f;

    [SerializeField] public float[] rideVelocity = { 30f, 60f, 120f };   // 座席の速度の候補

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

    // 踊っている猫がいる
    public bool Dancing { get; set; }

    protected override CharacterState UseState { get { return CharacterState.Decoparts_NyankoRide; } }
    protected override Ride SeatOf(RoutineParam param) { return param.ride; }
    protected override bool DoesGetOn(RoutineParam param) { return param.chara.DoesGetOn; }
    protected override void GetOff(RoutineParam param) { param.chara.GetOff(); }

    /// <summary>
    /// 空いている座席を割り当てる。受付終了や満席なら null
    /// </summary>
    public RoutineParam Assign(CharacterState_Decoparts_NyankoRide chara)
    {
        var param = new RoutineParam();
        param.chara = chara;
        // The dance path and spot go through TransformPoint at the moment the seat is handed out;
        // ride, sitIndex and sitAngleOffset are not filled in here.
        param.thresholdPoints = TransformPoint(thresholdPoints);
        param.actionPoint = TransformPoint(actionPoint);
        return _Assign(param);
    }
}
