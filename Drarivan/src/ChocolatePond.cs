/*
 * Manages a chocolate pond whose entry points are claimed by nearby characters, each one held as a
 * bit in used. simultaneousUse chooses between one occupant for the whole pond and one per entry
 * point. IsUsable builds a RoutineParam for the first free entry within range; for bridge walks it
 * shifts the points along z by a per-entry offset. Finish frees the bit. The part also spawns
 * heart effects on request: Update removes each one once its animation stops, and Clear destroys
 * them all and resets the two bridge flags when the part is moved or turned.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// チョコレートの池
/// </summary>
public class ChocolatePond : DecopartsManager {
    [SerializeField]
    private bool simultaneousUse = false;

    [SerializeField]
    public Vector3[] entryPoints;

    [SerializeField]
    public Vector3[] middlePoints;
    [SerializeField]
    public Vector3[] actionPoints;

    public enum ActionType {
        WalkThroughBridge = 0,
        WatchFishes,
        SleepNearbyPond,
    };
    [SerializeField]
    private ActionType[] ActionTypes;

    [SerializeField]
    private GameObject m_HeartEffectPrefab;
    [SerializeField]
    private GameObject m_Ripple;            // ユニットが入った時に表示する波紋

    /// <summary>
    /// Extra z offset per entry index, used for bridge walks; indexes past the end of the array get
    /// no offset.
    /// </summary>
    [SerializeField]
    private float[] offsetOfEachChara;

    //パラメータの構造体
    public class RoutineParam {
        public Vector3 entryPoint;       		// 近づく地点
        public Vector3 middlePoint;       		// 近づく地点
        public Vector3 actionPoint;				// 言葉を言う地点
        public ActionType actionType;			// 言葉を言う種類

        public GameObject ripple;				// 波紋オブジェクト
        public int useFlag;						// エントリーポイント

        public float minActionTime;
        public float maxActionTime;
        public int index;//何番目か
    };
    /// <summary>
    /// Bit i is set while entry point i is taken.
    /// </summary>
    private int used;
    private bool m_Bridge1Flag;
    private bool m_Bridge2Flag;
    [SerializeField]
    public MakeRoute[]	m_BridgeRoute;
    [SerializeField]
    public int Prob_tumble = 30;
	[SerializeField]
	public int StopCenterBridge = 25;

    [SerializeField]
    private float minActionTime = 5.0f;
    [SerializeField]
    private float maxActionTime = 10.0f;

    /// <summary>
    /// Holds every heart made by CreateHeartEffect so that UpdateEffect and Clear can destroy them.
    /// </summary>
    private List<GameObject> m_HeartEffectList = new List<GameObject>();

    private CharacterState changeState = CharacterState.Decoparts_ChocolatePond;
    #region var

    public bool Bridge1Flag {
        get { return m_Bridge1Flag; }
        set { m_Bridge1Flag = value; }
    }

    public bool Bridge2Flag {
        get { return m_Bridge2Flag; }
        set { m_Bridge2Flag = value; }
    }

    #endregion

    //総エントリーポイントを返す
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(entryPoints);
    }

    public override bool IsBusy() {
        return used != 0;
    }

    public override bool IsAllBusy() {
        // In shared mode the pond is full only when every entry bit is set, e.g. 7 for three entry
        // points.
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

    private Vector3 AdjustPos(Vector3 pos, int index) {
        // Example: with offsetOfEachChara = {0.2, -0.2}, entry 1's point moves by -0.2 in z and
        // entry 2's point is left unchanged.
        var offset = 0.0f;
        if (index < offsetOfEachChara.Length) {
            offset = offsetOfEachChara.ElementAtOrDefault(index);
        }
        pos.z += offset;

        return pos;
    }

    public Vector3[] AdjustPosArray(Vector3[] array, int index) {
        // Returns a new array, so the caller's points are not modified.
        Vector3[] adjustedArray = new Vector3[array.Length];
        for (int i = 0; i < array.Length; ++i) {
            adjustedArray[i] = AdjustPos(array[i], index);
        }
        return adjustedArray;
    }

    protected override void Awake() {
        base.Awake();
        used = 0;
    }

    /// <summary>
    /// 最後のアクションに終了フラグを貰う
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
        for (int i = 0; i < entryPoints.Length; ++i) {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);      // 通てを考慮して座標を再計算す
            int useFlag = (1 << i);//エントリーポイントフラグ
            if ((useFlag & used) != 0) {//指定エントリーポイントに誰かいる
                continue;
            }
            // Uses a literal squared limit of 2, i.e. a radius of about 1.41. An offset of (1, 1,
            // 0) gives exactly 2 and passes; (1, 1, 0.5) gives 2.25 and is rejected.
            if ((entryPoint - pos).sqrMagnitude > 2.0f) {//ユニットと指定エントリーポイントの距離が大きい
                continue;
            }

            //使用
            used |= useFlag;
            //引数を作る
            RoutineParam param = new RoutineParam();

            Vector3 middlePoint;
            Vector3 actionPoint;
            // Only bridge walks get the per-entry z offset on their middle and action points; the
            // entry point itself is never shifted.
            if (ActionTypes[i] == ActionType.WalkThroughBridge) {
                middlePoint = AdjustPos(middlePoints[i], i);
                actionPoint = AdjustPos(actionPoints[i], i);

                param.entryPoint = TransformPoint(entryPoints[i]);
                param.middlePoint = TransformPoint(middlePoint);
                param.actionPoint = TransformPoint(actionPoint);
            }
            else {
                param.entryPoint = TransformPoint(entryPoints[i]);
                param.middlePoint = TransformPoint(middlePoints[i]);
                param.actionPoint = TransformPoint(actionPoints[i]);
            }

            param.actionType = ActionTypes[i];
            param.ripple = m_Ripple;
            param.useFlag = useFlag;
            param.minActionTime = minActionTime;
            param.maxActionTime = maxActionTime;
            // Carries the entry index to the routine; it equals the bit position of useFlag.
            param.index = i;

            return this.CreateParam(changeState, param);
        }
        return null;
    }

	//位置の変更通知を受けとる
    protected override void OnChangePosition() {
        Clear();
    }

	//反転の変更通知を受けとる
    protected override void OnChangeTurn() {
        Clear();
    }

    /// <summary>
    /// Leaves used untouched, so characters already on the pond keep their claims after a move or
    /// turn.
    /// </summary>
    void Clear() {
        m_Bridge1Flag = false;
        m_Bridge2Flag = false;

        for (int i = 0; i < m_HeartEffectList.Count; ++i) {
            if (m_HeartEffectList[i] != null) {
                Destroy(m_HeartEffectList[i]);
            }
        }
        m_HeartEffectList.Clear();
    }


    [System.Serializable]
    public class MakeRoute
    {
        public Vector3[] m_Route;
        public  Vector3[] getRoute()
        {
            // An empty route is reported as null, so callers can treat null as "no route".
            if (m_Route.Length < 1)
            {
                return (null);
            }
            return (m_Route);
        }
    }

    

    public bool CreateHeartEffect(Vector3 pos) {
        // Without a prefab nothing is spawned, and false tells the caller that no heart was made.
        if (m_HeartEffectPrefab == null) {
            return false;
        }
        GameObject heart = GameObject.Instantiate(m_HeartEffectPrefab);
        if (heart == null) {
            return false;
        }
        // Parented to this part's parent, so pos is read in the same local space as
        // transform.localPosition.
        heart.transform.parent = transform.parent;
        heart.transform.localPosition = pos;
        m_HeartEffectList.Add(heart);
        return true;
    }

    protected override void Update() {
        base.Update();

        UpdateEffect();
    }

    private void UpdateEffect() {
        for (int i = 0; i < m_HeartEffectList.Count; ++i) {
            if (m_HeartEffectList[i] != null) {
                Animation anim = m_HeartEffectList[i].GetComponent<Animation>();
                if (anim != null) {
                    // A heart is removed once its Animation stops playing; hearts without an
                    // Animation stay until Clear.
                    if (!anim.isPlaying) {
                        Destroy(m_HeartEffectList[i]);
                        m_HeartEffectList.RemoveAt(i);
                        // Steps back after RemoveAt so the element that moved into slot i is not
                        // skipped.
                        i--;
                    }
                }
            }
        }
    }
}
