/*
 * Hands characters one of several entry spots around a decoration and tracks claimed spots in the
 * m_Used bitmask, where bit n stands for entry n. IsUsable tries the spots in shuffled order,
 * claims the first free one within reach and returns a parameter bundle carrying that spot's
 * route. Finish releases the bit later. OnChangePosition, OnChangeTurn and Update while objManager
 * is not fixed all call Clear, which drops every claim at once.
 */
using UnityEngine;
using System.Collections.Generic;



/// <summary>
/// バレンタイン2017 車No装飾処理で使用する各パーツ
/// </summary>
public class Valentine17Wagon : DecopartsManager
{
    public enum ActionType
    {
        BACK,           //背面の徳利位置から
        FRONT,          //正面から乗り込む
        NUM,
    }

    [System.Serializable]
    public class RouteParam
    {
        public ActionType type;
        public Vector3[] path;
        public int index;
    }

    //==============================
    public Vector3[] entryPoints;
    public RouteParam[] routeParam;

    //==============================
    private int m_Used;
    private int m_PrevUsed;

    private float m_WaitTime;
    private float m_WaitTimeMax;


    private List<Character> m_CharaList = new List<Character>();

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public ActionType actionType;
        public int index;
        public int useFlag;
        public RouteParam param;
    }


    /// <summary>
    /// Resets both masks, the timers and the rider list; Finish also calls this once the last
    /// claimed bit is gone.
    /// </summary>
    private void Clear()
    {

        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0.0f;
        m_WaitTimeMax = 0.0f;
        m_CharaList.Clear();
    }




    /// <summary>
    /// Tests one bit of m_Used, so index 3 checks mask value 8.
    /// </summary>
    public bool IsActive(int index)
    {
        if ((m_Used & (1 << index)) != 0)
        {
            return true;
        }
        return false;
    }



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

    /// <summary>
    /// useFlag is the mask from the RoutineParam handed out earlier; clearing the last set bit also
    /// empties the rider list and timers through Clear.
    /// </summary>
    public void Finish(int useFlag, Character chara, int index)
    {
        m_Used &= ~useFlag;
        if (m_CharaList.Contains(chara))
            m_CharaList.Remove(chara);



        if (m_Used == 0)
        {
            Clear();
        }
    }

    protected override Param IsUsable(Character chara)
    {
        var offset = chara.transform.localPosition - this.transform.localPosition;
        // 順番をランダムにする
        int[] rand = new int[entryPoints.Length];
        // rand starts as 0..n-1 and each position is swapped with a random one, giving a permuted
        // visiting order; with no entry points both loops are skipped and null is returned.
        for (int i = 0; i < entryPoints.Length; i++) rand[i] = i;
        for (int i = 0; i < entryPoints.Length; i++)
        {
            int ran = UnityEngine.Random.Range(0, entryPoints.Length);
            var tmp = rand[i];
            rand[i] = rand[ran];
            rand[ran] = tmp;

        }

        for (int i = 0; i < entryPoints.Length; i++)
        {
            var deco = rand[i];
            var entryPoint = RevisionTurn(entryPoints[deco]);

            int flag = 1 << deco;

            if ((flag & m_Used) != 0)
            {
                continue;
            }

            float dist;
            {
                var v = entryPoint - offset;
                dist = new Vector2(v.x, (entryPoint - offset).y).sqrMagnitude;
            }
            // A spot further than 2 units away is skipped and the next one is tried.
            if (dist > 2.0f * 2.0f)
            {
                continue;
            }

            m_Used |= flag;

            var p = new RoutineParam();

            p.actionType = routeParam[deco].type;
            p.index = deco;
            p.useFlag = flag;
            // entryPoint is TransformPoint of the raw spot, while the distance test used
            // RevisionTurn; routeParam needs an element for every entry index.
            p.entryPoint = TransformPoint(entryPoints[deco]);
            p.param = routeParam[deco];

            if (!m_CharaList.Contains(chara))
                m_CharaList.Add(chara);

            return CreateParam(CharacterState.Decoparts_Valentine17Wagon, p);
        }
        return null;
    }

    public override void TapAction()
    {
        base.TapAction();
    }

    protected override void Update()
    {
        base.Update();

        // Every claim is dropped on each frame while the object is not fixed.
        if (!objManager.IsFixed())
        {
            Clear();
            return;
        }
    }
}
