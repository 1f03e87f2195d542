/*
 * Hands out the entry points of a chocolate fountain to nearby characters and keeps each taken one
 * as a bit in used. With simultaneousUse off, one character takes the whole fountain; with it on,
 * each entry point is taken on its own. IsUsable sets the bit and packs that entry's points and
 * timings, plus the shared settings, into a RoutineParam. Finish clears the bit that the routine
 * gives back from that parameter.
 */
using UnityEngine;

/// <summary>
/// チョコレートの噴水
/// </summary>
public class ChocolateFountain : DecopartsManager {
    /// <summary>
    /// Chooses between one occupant for the whole fountain and one per entry point; every busy
    /// check below branches on this flag.
    /// </summary>
    [SerializeField]
    private bool simultaneousUse = false;

    [SerializeField]
    public Vector3[] entryPoints;


    [SerializeField]
    public Vector3[] middlePoints;
    [SerializeField]
    public Vector3[] actionPoints;

    public enum ActionType {
        SitAround = 0,
        SitSide,
    };
    [SerializeField]
    private ActionType[] ActionTypes;

    [SerializeField]
    private float[] sitTimes;
    [SerializeField]
    private float[] sitStartTimings;

    [SerializeField]
    private float shakeHandParsent = 0.5f;
    [SerializeField]
    private float minSitTime = 5.0f;
    [SerializeField]
    private float maxSitTime = 10.0f;

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_ChocolateFountain;

    [SerializeField]
    private GameObject m_Ripple;            // ユニットが入った時に表示する波紋

    //パラメータの構造体
    public class RoutineParam {
        public Vector3 entryPoint;       		// 近づく地点
        public Vector3 middlePoint;       		// 近づく地点
        public Vector3 actionPoint;				// 言葉を言う地点
        public ActionType actionType;			// 言葉を言う種類

        public float shakeHandParsent;
        public float actionTime;				// アクションの時間
        public float actionStartTiming;			// アクションの開始時間
        public GameObject ripple;				// 波紋オブジェクト
        public int useFlag;						// エントリーポイント
        public float minSitTime;
        public float maxSitTime;
    };
    private int used;

    //総エントリーポイントを返す
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(entryPoints);
    }

    public override bool IsBusy() {
        return used != 0;
    }

    public override bool IsAllBusy() {
        // In shared mode every bit must be set: with 3 entry points the full mask is (1 << 3) - 1
        // = 7.
        return (!simultaneousUse && used != 0) || (simultaneousUse && used == ((1 << entryPoints.Length) - 1));
    }

    public override bool IsPlayingAnimation() {
        return simultaneousUse ? IsAllBusy() : IsBusy();
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex) {
        if (simultaneousUse) {
            return (1 << entryPointIndex & used) != 0;
        }
        return used != 0;
    }

    protected override void Awake() {
        base.Awake();
        used = 0;
    }

    /// <summary>
    /// 最後のアクションに
    /// 終了フラグを貰う
    /// </summary>
    public void Finish(int useFlag) {// フラグ
        used &= ~useFlag;
    }


    //配置できるかどうか
    protected override Param IsUsable(Character chara) {
        if (!simultaneousUse && used != 0) {
            return null;
        }
        Vector3 pos = chara.transform.localPosition - transform.localPosition;
        // Entries are tried in index order, so the lowest free entry within range wins.
        for (int i = 0; i < entryPoints.Length; ++i) {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);      // 通てを考慮して座標を再計算す
            int useFlag = (1 << i);//エントリーポイントフラグ
            if ((useFlag & used) != 0) {//指定エントリーポイントに誰かいる
                continue;
            }
            // Uses the full 3D squared distance against the inherited ENTRY_DISTANCE_LIMIT_SQR.
            if ((entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {//ユニットと指定エントリーポイントの距離が大きい
                continue;
            }

            //使用
            used |= useFlag;
            //引数を作る
            RoutineParam param = new RoutineParam();
            param.entryPoint = TransformPoint(entryPoints[i]);
            param.middlePoint = TransformPoint(middlePoints[i]);
            param.actionPoint = TransformPoint(actionPoints[i]);
            param.actionType = ActionTypes[i];
            param.shakeHandParsent = shakeHandParsent;
            param.actionTime = sitTimes[i];
            param.actionStartTiming = sitStartTimings[i];
            param.ripple = m_Ripple;
            param.useFlag = useFlag;
            param.minSitTime = minSitTime;
            param.maxSitTime = maxSitTime;

            return this.CreateParam(changeState, param);
        }
        return null;
    }
}
