/*
 * Specializes RoundRide for a cup ride. RoutineParam carries each rider's Cup, seat index, angle
 * offset and character state, and the overrides give the base class its state, seat, get-on check
 * and get-off call. Assign wraps a character in a RoutineParam and passes it to _Assign.
 */
using UnityEngine;

/// <summary>
/// コーヒーカップ: 回転台の上のカップ(Cup)に猫を乗せ、台を回して止まったら全員降ろす
/// </summary>
public class CoffeeCup : RoundRide<Cup, CoffeeCup.RoutineParam>
{
    [SerializeField] public Vector3 cupOffset = Vector3.zero;
    [SerializeField] public Vector3 cupCenterOffset = Vector3.zero;
    [SerializeField] public Vector3 cupPositionScale = new Vector3(1f, 1f, 0.25f);
    [SerializeField] public float cupMoveRadius = 2f;

    [SerializeField] public float charaScaleInCup = 1f;

    /// <summary>
    /// Serialized, so a value set in the Inspector replaces these three defaults.
    /// </summary>
    [SerializeField] public float[] CupVelocity = { 30f, 60f, 120f };   // カップの自転速度の候補

    [SerializeField] public ImageDef[] defs;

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

    protected override CharacterState UseState { get { return CharacterState.Decoparts_CoffeeCup; } }
    protected override Cup SeatOf(RoutineParam param) { return param.cup; }
    protected override bool DoesGetOn(RoutineParam param) { return param.chara.DoesGetOn; }
    /// <summary>
    /// Getting off is handed to the character state, not done by the ride.
    /// </summary>
    protected override void GetOff(RoutineParam param) { param.chara.GetOff(); }

    /// <summary>
    /// 空いているカップの席を割り当てる。満席や受付終了なら null
    /// </summary>
    public RoutineParam Assign(CharacterState_Decoparts_CoffeeCup chara)
    {
        // Only chara is set here; cup, sitIndex and sitAngleOffset keep their default values.
        var param = new RoutineParam();
        param.chara = chara;
        return _Assign(param);
    }
}
