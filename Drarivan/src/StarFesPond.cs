/*
 * Runs a pond gimmick with two actions: entry 0 rides the boat and entry 1 jumps from the edge.
 * IsUsable claims the first free entry point in reach, sets its bit in sits, and passes the
 * matching jump points and waits through CreateParam. Finish releases the bit. Callers drive the
 * boat's Animation through PlayBoatAnim and StopBoatAnim, and spawn splashes with PlaySplash.
 */
using System.Collections.Generic;
using UnityEngine;

// スター☆フェスの池に新設する遊具
public class StarFesPond : DecopartsManager {

    // 入場可能範囲のレンジの2重線座標(0がボート、1が立つ場所)
    [SerializeField]
    private UnityEngine.Vector3[] entryPoints;

    // 使用状態を管理するビットマスク
    private int sits;

    // ボート用AnimationComponent
    [SerializeField]
    private Animation m_boatAnimation;

    // ボートAnimationの名前
    static readonly string[] m_boatAnimName ={
        "Boat_Staying",
        "Boat_Landing"
    };

    // ボート用AnimationのComponent位置
    private Vector3 m_animBasePos = Vector3.zero;

    // ボートジャンプの着地点
    [SerializeField]
    private Vector3[] m_boatJumpPoints;

    // ボートジャンプの待機時間
    [SerializeField]
    private float[] m_boatJumpWaits;

    // 淵ジャンプの着地点
    [SerializeField]
    private Vector3[] m_jumpEdgePoints;

    // 淵ジャンプの待機時間
    [SerializeField]
    private float[] m_jumpEdgeWaits;

    // 水しぶき用オブジェクト
    [SerializeField]
    private GameObject m_splashPrefab;

    // 水しぶき発生位置
    [SerializeField]
    private Vector3[] m_splashPosition;

    //アクション用パラメータ
    //ボート上で待機して、ジャンプする時間
    [SerializeField]
    private float minSitTime = 5f;
    //ボート上で待機して、ジャンプする時間
    [SerializeField]
    private float maxSitTime = 10f;

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_StarFesPond;

    // アクションのタイプ
    public enum ActionType {
        BOAT,
        STEP_EDGE,
        MAX,
    }

    // ボートアニメのタイプ
    public enum BoatAnimType {
        /// <summary>
        /// STAY and LANDING index m_boatAnimName in order, giving 0 and 1.
        /// </summary>
        STAY,
        LANDING,
        MAX,
    }

    // 入場制御に入る際の位置
    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(entryPoints);
    }

    // まだ誰が使用しているか？
    public override bool IsBusy()
    {
        return sits != 0;
    }

    // すべて使用中かどうか
    public override bool IsAllBusy() {
        // With 2 entry points the full mask is 0b11.
        int sitMask = (1 << entryPoints.Length) - 1;
        return (sits & sitMask) == sitMask;
    }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return (sits & (1 << entryPointIndex)) != 0;
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    protected override void Awake() {
        base.Awake();

        // 使用状態を初期化する(使用していない)
        sits = 0;
    }

    public void Finish(int useMask) {
        // ギミックの使用状態を解除する
        sits &= ~(useMask);
    }

    // 引数に応じボートのAnimをスタートする
    public void PlayBoatAnim(BoatAnimType _type) {
        m_boatAnimation.Play(m_boatAnimName[(int)_type]);
        // The boat's local position is recorded right after Play, so StopBoatAnim can put the boat
        // back there.
        m_animBasePos = m_boatAnimation.transform.localPosition;
    }

    // ボートのAnimを強制的に停止し、位置をアニメ開始位置に戻す
    public void StopBoatAnim() {
        // Stopping and resetting happen only while a clip is playing; otherwise the boat stays
        // where it is.
        if (m_boatAnimation.isPlaying) {
            m_boatAnimation.Stop();
            m_boatAnimation.transform.localPosition = m_animBasePos;
        }
    }

    // ボートのトランスフォームを取得する
    public Transform GetBoatTrans() {
        return m_boatAnimation.transform;
    }

    // 水しぶきを発生させるPrefab
    public void PlaySplash() {
        // With no prefab set, no splash is spawned and no sound is played.
        if (m_splashPrefab == null) {
            return;
        }
        // Spawns one splash per configured position, each parented to this object and placed after
        // RevisionTurn, like the entry points.
        foreach (var position in m_splashPosition) {
            var splash = Instantiate(m_splashPrefab);
            splash.transform.parent = transform;
            splash.transform.localPosition = RevisionTurn(position);
        }

        // The ripple sound is played once per call, after all splashes are spawned.
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
    }

    // 他から呼び出される関数
    protected override DecopartsManager.Param IsUsable(Character chara) {
        // 使用されていなければ入場口を見つける
        Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
        for (int i = 0; i < entryPoints.Length; i++) {
            var entryPoint = RevisionTurn(entryPoints[i]);
            int checkMask = (1 << i);

            // i >= 2は使用不能
            if (i >= 2) {
                // Only entries 0 and 1 can be claimed. The loop stops at index 2, so extra entry
                // points are never handed out.
                break;
            }

            if ((sits & checkMask) != 0) {
                // 入場口が別のニャンズによって使用されていたら、入場しない
                continue;
            }

            // 現在位置から入場口までの距離が距離以上だったら入場口にいけない
            float sqrLength = (new Vector2(entryPoint.x - charaPosition.x, entryPoint.y - charaPosition.y)).sqrMagnitude;
            // Squared 2D distance against the squared limit; z is ignored, and an entry point out
            // of reach is skipped.
            if (sqrLength > ENTRY_DISTANCE_LIMIT_SQR) {
                continue;
            }

            // ジャンプ先リストの登録
            var param = new RoutineParam { entryPoint = entryPoint, actionType = (ActionType)i, useMask = checkMask, jumpWaitTimes = (i == 0 ? m_boatJumpWaits : m_jumpEdgeWaits) };
            var points = i == 0 ? m_boatJumpPoints : m_jumpEdgePoints;
            foreach(var pos in points)
            {
                param.jumpPoints.Add(RevisionTurn(pos));
            }
            // 入場口で他のニャンズが使用しない様に使用中にする
            sits |= param.useMask;

 			return CreateParam(changeState, param);
        }
        return null;
    }

	public class RoutineParam {
        public Vector3 entryPoint;
        public float[] jumpWaitTimes;
        public int useMask;
        public ActionType actionType;
        public List<Vector3> jumpPoints = new List<Vector3>();
	}
}
