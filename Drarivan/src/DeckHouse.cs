/*
 * Lets characters walk routes through a deck house, one character per route. Each ActionRoute
 * supplies an entry point, a list of points to pass and an exit point. isEntry holds one flag per
 * route, and enteringCount counts the flags that are set. IsUsable claims the first free route
 * whose entry lies within the distance limit and returns the turned points in a RoutineParam, with
 * entryIndex for release. Finish(index) frees one route, while the parameterless Finish frees them
 * all and closes both doors, which the Open and Close methods switch as paired objects.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// デッキハウスの動作
/// </summary>
public class DeckHouse : DecopartsManager
{
    public enum DecoType
    {
        NORMAL_DECK = 0,    // 通常
        FESLOGHOUSE = 1,    // フェスお疲れ様会場
    }

    [System.Serializable]
    public class ActionRoute
    {
        public Vector3 entryPoint;
        public List<Vector3> actionPoint;// 登場からの散歩地点
        public Vector3 exitPoint;
    }

    public enum ActionType
    {
        IN_HOUSE = 0,
        IN_HOUSE_TO_DECK = 1,
        DECK = 2,
        END = 3,
    }

    public class RoutineParam
    {
        public int entryIndex;
        /// <summary>
        /// リトル達が登場する位置
        /// </summary>
        public Vector3 entryPoint;

        /// <summary>
        /// 経由ポイント
        /// </summary>
        public List<Vector3> actionPoint;

        /// <summary>
        /// リトル達が退場する位置
        /// </summary>
        public Vector3 exitPoint;
    }

    [SerializeField]
    private List<ActionRoute> actionRoute = null;
    /// <summary>
    /// 現在のデコの種類
    /// </summary>
    [SerializeField]
    public DecoType currentDecoType = DecoType.NORMAL_DECK;

    [SerializeField]
    CharacterState changeState = CharacterState.Decoparts_DeckHouse;


    public GameObject m_closeDoor;
    public GameObject m_openDoor;

    public GameObject m_closeDeckDoor;
    public GameObject m_openDeckDoor;

    /// <summary>
    /// 滞在時間（割る2）
    /// </summary>
    public float m_ActionTimeJumpStone = 1.0f;

    /// <summary>
    /// Awake fills this with one false per route, so IsBusyByEntryPoint and IsUsable can index it
    /// by route number.
    /// </summary>
    private List<bool> isEntry = new List<bool>();
    private int enteringCount = 0;

    public override Vector3[] GetEntryPoints()
    {
        List<Vector3> points = new List<Vector3>();
        foreach (ActionRoute action in actionRoute)
        {
            points.Add(action.entryPoint);
        }
        return RevisionTurn(points.ToArray());
    }

    /// <summary>
    /// ビジー状態
    /// </summary>
    /// <returns>trueで使用中</returns>
    public override bool IsBusy()
    {
        return enteringCount > 0;
    }

    /// <summary>
    /// ビジー状態
    /// </summary>
    /// <returns>trueですべて使用中</returns>
    public override bool IsAllBusy()
    {
        // True once the count reaches the number of routes, e.g. three routes and three entrants.
        return enteringCount >= actionRoute.Count;
    }

    /// <summary>
    /// ビジー状態
    /// </summary>
    /// <returns>true使用</returns>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return isEntry[entryPointIndex];
    }

    public void Finish()
    {
        // Resets every route at once, whatever Finish(index) calls are still outstanding.
        enteringCount = 0;
        for (int i = 0; i < actionRoute.Count; ++i)
        {
            isEntry[i] = false;
        }
        CloseDoor();
        CloseDeckDoor();
    }

    /// <summary>
    /// ユーザ終了処理
    /// </summary>
    public void Finish(int index)
    {
        // Undoes both updates that IsUsable made for the route at index.
        enteringCount--;
        isEntry[index] = false;
    }

    protected override void Awake()
    {
        base.Awake();
        enteringCount = 0;
        for (int i = 0; i < actionRoute.Count; ++i)
        {
            isEntry.Add(false);
        }
    }

    protected override Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }
        Vector3 charaPosition = chara.transform.localPosition - this.transform.localPosition;
        for (int i = 0; i < actionRoute.Count; ++i)
        {
            if (isEntry[i])
            {
                continue;
            }

            // GetEntryPoints rebuilds the whole array on each call, so this entry point is already
            // passed through RevisionTurn like the points below.
            Vector3 entryPoint = GetEntryPoints()[i];
            List<Vector3> actionPoints = actionRoute[i].actionPoint;
            Vector3 exitPoint = actionRoute[i].exitPoint;

            // Routes whose entry lies beyond the limit are skipped, so a far character can leave
            // free routes unclaimed and get null.
            if ((entryPoint - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }
            // The route is claimed before the param is returned, so the next caller skips it.
            isEntry[i] = true;
            enteringCount++;
            var param = new RoutineParam();
            param.entryIndex = i;
            param.entryPoint = entryPoint;
            List<Vector3> ap = new List<Vector3>();
            for (int j = 0; j < actionPoints.Count; ++j)
            {
                // Action points are turn-corrected, and so is the exit point below.
                ap.Add(RevisionTurn(actionPoints[j]));
            }
            param.actionPoint = ap;
            param.exitPoint = RevisionTurn(exitPoint);

            return CreateParam(changeState, param);
        }
        return null;
    }

    public bool IsAnimating()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null; in that
        // case, and when no Animation component exists, the house reports itself as animating.
        if (this == null)
        {
            return true;
        }

        var animation = GetComponent<Animation>();
        if (animation == null)
        {
            return true;
        }

        return animation.isPlaying;
    }

    public void OpenDoor()
    {
        // Each door pair shows exactly one of its two objects; the parameterless Finish restores
        // both closed states.
        m_closeDoor.SetActive(false);
        m_openDoor.SetActive(true);
    }

    public void CloseDoor()
    {
        m_closeDoor.SetActive(true);
        m_openDoor.SetActive(false);
    }

    public void OpenDeckDoor()
    {
        m_closeDeckDoor.SetActive(false);
        m_openDeckDoor.SetActive(true);
    }

    public void CloseDeckDoor()
    {
        m_closeDeckDoor.SetActive(true);
        m_openDeckDoor.SetActive(false);
    }
}
