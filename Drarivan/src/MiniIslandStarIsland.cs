/*
 * Hands out the entry points of a decoration to nearby characters and tracks taken points as bits
 * in an integer mask. IsUsable visits the entry points in shuffled order, takes the first free
 * point within the distance limit, sets its bit, and returns a routine with the route entry at the
 * same index. Finish clears that bit and removes the character from the list. Awake and any
 * position or turn change wipe the mask and the list through Clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MiniIslandStarIsland : DecopartsManager
{
    //============================================================
    // 定義.
    //============================================================
    public enum ActionType
    {
        CHAIR,
        GLAD,
        JUMP,
        
        NUM
    }

    //============================================================
    // ActionType毎のパラメータ
    //============================================================
    [Serializable]
    public class RouteParam
    {
        public ActionType type;
        public UnityEngine.Vector3[] path;
    }

    //============================================================
    // パラメーター
    //============================================================
    public class RoutineParam
    {
        public ActionType actionType;
        public Vector3 entryPoint;  //!< 参加ポイント
        public int index;           //!< 何人目の参加者
        public int useFlag;
        public MiniIslandStarIsland.RouteParam routeParam;
    }

    //============================================================
    // インスペクタ設定.
    //============================================================
    public Vector3[] entryPoints; //!< 参加していいポジション

    /// <summary>
    /// アクションパラメータ
    /// </summary>
    public RouteParam[] routeParam;

    public GameObject ripple; //!< 波紋エフェクト

    //============================================================
    // メンバー
    //============================================================
    private List<Character> m_CharaList = new List<Character>();
    /// <summary>
    /// Bit i set means entry point i is taken. C# masks shift counts to five bits, so only indices
    /// 0 to 31 get distinct bits.
    /// </summary>
    private int m_Used;
    private float m_WaitTime;
    private float m_WaitTimeMax;

    //============================================================
    // メンバー関数.
    //============================================================
    private void Clear()
    {
        m_CharaList.Clear();

        this.m_Used = 0;
        this.m_WaitTime = 0.0f;
        this.m_WaitTimeMax = 0.0f;
    }

    /// <summary>
    /// Linear search that returns the first entry whose type matches, or null if none does.
    /// </summary>
    public MiniIslandStarIsland.RouteParam GetRouteParam(MiniIslandStarIsland.ActionType type)
    {
        for (int i = 0; i < this.routeParam.Length; i++)
        {
            if (this.routeParam[i].type == type) {
                return this.routeParam[i];
            }
        }

        return null;
    }

    //============================================================
    // OverrideMethod.
    //============================================================
    // スポーンポイント取得
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    protected override void Awake()
    {
        base.Awake();

        Clear();
    }

    protected override void OnChangePosition()
    {
        Clear();
    }

    protected override void OnChangeTurn()
    {
        Clear();
    }

    public void Finish(int useFlag, Character chara, int index)
    {
        // Clears only the bits present in useFlag, so the flag from a routine frees exactly that
        // routine's point.
        m_Used &= ~useFlag;
        if (m_CharaList.Contains(chara))
        {
            m_CharaList.Remove(chara);
        }
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        int[] numbers = new int[entryPoints.Length];
        int loop;
        // 番号配列に値代入.
        for (loop = 0; loop < numbers.Length; ++loop)
        {
            numbers[loop] = loop;
        }

        // 番号シャッフル.
        int shuffleLoop;
        int randomIndex;
        int _swapNumber;
        // Swaps each slot with a slot picked from the whole array. Every index still appears
        // exactly once, so the loop below tries every point in a random order.
        for (shuffleLoop = 0; shuffleLoop < numbers.Length; ++shuffleLoop)
        {
            randomIndex = UnityEngine.Random.Range(0, numbers.Length);

            _swapNumber = numbers[shuffleLoop];
            numbers[shuffleLoop] = numbers[randomIndex];
            numbers[randomIndex] = _swapNumber;
        }

        var offset = chara.transform.localPosition - this.transform.localPosition;
        for (int ii = 0; ii < entryPoints.Length; ii++)
        {
            int index = numbers[ii];
            Vector3 entryPoint = RevisionTurn(entryPoints[index]);

            // Example: index 2 gives useFlag 4. If m_Used is 5 (points 0 and 2 taken), the AND
            // gives 4 and this point is skipped.
            int useFlag = 1 << index;
            if ((useFlag & m_Used) != 0)
            {
                continue;
            }
            var pointOffset = entryPoint - offset;
            // Only x and y count, and the squared length is compared with 5.3, which allows about
            // 2.3 units.
            float distance = new Vector2(pointOffset.x, (entryPoint - offset).y).sqrMagnitude;
            if (distance > 5.3f)
            {
                continue;
            }
            // The bit is set before the routine is built, so a later call cannot be given the same
            // point until Finish or Clear releases it.
            m_Used |= useFlag;

            MiniIslandStarIsland.RoutineParam param = new MiniIslandStarIsland.RoutineParam();
            param.index = index;
            param.useFlag = useFlag;
            param.entryPoint = TransformPoint(entryPoints[index]);
            param.actionType = this.routeParam[index].type;
            param.routeParam = this.routeParam[index];

            // Keeps a character from being listed twice when it is admitted again.
            if (!m_CharaList.Contains(chara))
            {
                m_CharaList.Add(chara);
            }
            return CreateParam(CharacterState.Decoparts_MiniIslandStarIsland, param);
        }

        // Reached when every point is taken or every free point is too far away.
        return null;
    }

    protected override void Update()
    {
        base.Update();
    }
}
