/*
 * Manages a castle gimmick with two routes chosen by entry index. Entry 0 walks in through
 * m_enterPoints and out along m_leavePoints, and entry 1 climbs m_climbPoints to m_singPoint and
 * returns to entry point 0. IsUsable claims the first free entry point in reach by setting its bit
 * in sits, and Finish clears it. Door objects and lump sprites are switched by callers through
 * OpenDoor, CloseDoor, SetLump and SetLumpAlpha.
 */
using System.Collections.Generic;
using UnityEngine;

//お城
public class StarFesCastle : DecopartsManager {

    // 入場可能範囲のレンジの2重線座標
    [SerializeField]
    private UnityEngine.Vector3[] entryPoints;

    // 登る時の線座標
    [SerializeField]
    private List<Vector3> m_climbPoints;

    // お歌う時の座標
    [SerializeField]
    private Vector3 m_singPoint;

    // 降りる時の線座標
    [SerializeField]
    private List<Vector3> m_enterPoints;

    // 下りた時の線座標
    [SerializeField]
    private List<Vector3> m_leavePoints;

    // アクションのタイプ
    public enum ActionType
    {
        /// <summary>
        /// ENTER and CLIMB match entry point indices 0 and 1, since IsUsable casts the index
        /// straight to this enum.
        /// </summary>
        ENTER,
        CLIMB,
        MAX,
    }

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_StarFesCastle;

    // 使用状態を管理するビットマスク
    private int sits;

    [SerializeField]
    private float m_climbWaitTime;

    [SerializeField]
    private float m_enterWaitTime;

    [SerializeField]
    private GameObject m_openedDoor;

    [SerializeField]
    private GameObject m_closedDoor;

    [SerializeField]
    private List<exSprite> m_lumpSprites;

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
        // With 2 entry points the full mask is 0b11, and the castle is full only when both routes
        // are claimed.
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

    /// <summary>
    /// The m_lumpSprites sprites are disabled before base.Awake runs, so the gimmick starts with
    /// them hidden.
    /// </summary>
    protected override void Awake() {
        // ギミック開始時の状態を設定する
        SetLump(false);
        base.Awake();

        // 使用状態を初期化する(使用していない)
        sits = 0;
    }

    public void Finish(int useMask) {
        // ギミックの使用状態を解除する
        sits &= ~(useMask);
    }

    /// <summary>
    /// Exactly one of the two door objects is left active; OpenDoor and CloseDoor swap which one.
    /// </summary>
    public void OpenDoor()
    {
        m_closedDoor.SetActive(false);
        m_openedDoor.SetActive(true);
    }
    public void CloseDoor()
    {
        m_closedDoor.SetActive(true);
        m_openedDoor.SetActive(false);
    }
    public void SetLump(bool isEnable) {
        foreach (exSprite sprite in m_lumpSprites) {
            sprite.enabled = isEnable;
        }
    }
    /// <summary>
    /// Sets every lump sprite to white with alpha a, replacing any earlier tint on those sprites.
    /// </summary>
    public void SetLumpAlpha(float a)
    {
        foreach (exSprite sprite in m_lumpSprites)
        {
            sprite.color = new Color(1f, 1f, 1f, a);
        }
    }

    // 他から呼び出される関数
    protected override DecopartsManager.Param IsUsable(Character chara) {
        // 使用されていなければ入場口を見つける
        Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
        for (int i = 0; i < entryPoints.Length; i++) {
            var entryPoint = RevisionTurn(entryPoints[i]);
            int checkMask = (1 << i);
            if ((sits & checkMask) != 0) {
                // 入場口が別のニャンズによって使用されていたら、入場しない
                continue;
            }

            // 現在位置から入場口までの距離が距離以上だったら入場口にいけない
            Vector2 range = new Vector2(entryPoint.x - charaPosition.x, entryPoint.y - charaPosition.y);
            // Squared 2D distance against the squared limit; an entry point out of reach is
            // skipped, and the next one is tried.
            if (range.sqrMagnitude > (ENTRY_DISTANCE_LIMIT_SQR)) {
                continue;
            }

            // 入場口制御で使用するデータ
            var param = new RoutineParam { type = (ActionType)i, entryPoint = entryPoint, useMask = checkMask };
            // Entry 0 waits m_enterWaitTime and uses the enter and leave paths. Every other index
            // waits m_climbWaitTime and builds the climb path below.
            param.waitTime = i == 0 ? m_enterWaitTime : m_climbWaitTime;
            if (i == 0) {
                foreach(var point in m_enterPoints) {
                    param.inPoints.Add(RevisionTurn(point));
                }
                foreach(var point in m_leavePoints) {
                    param.outPoints.Add(RevisionTurn(point));
                }
            } else {
                foreach(var point in m_climbPoints) {
                    param.inPoints.Add(RevisionTurn(point));
                }
                // The sing point is appended after the climb points so that it is the last
                // in-point. The single out-point leads back to entry point 0.
                param.inPoints.Add(RevisionTurn(m_singPoint));
                param.outPoints.Add(RevisionTurn(entryPoints[0]));
            }
            
            // 入場口で他のニャンズが使用しない様に使用中にする
            sits |= param.useMask;

 			return CreateParam(changeState, param);
        }
        return null;
    }

	/// <summary>
	/// inPoints and outPoints start empty for each request and are filled in IsUsable with points
	/// already passed through RevisionTurn.
	/// </summary>
	public class RoutineParam {
        public ActionType type;
        public Vector3 entryPoint;
        public int useMask;
        public float waitTime;
        public List<Vector3> inPoints = new List<Vector3>();
        public List<Vector3> outPoints = new List<Vector3>();
	}
}
