/*
 * Hands out this decoration's entry points to characters one at a time, and records which entries
 * are taken as bits in m_Used. IsUsable tries the entries in shuffled order. It reserves the first
 * free entry within reach of the character and wraps it in a parameter for the
 * Decoparts_BreadCornet state. Finish releases the bit again. Moving or turning the object calls
 * Clear, which drops every reservation and the character list.
 */
using UnityEngine;
using System.Collections.Generic;

public class BreadCornet : DecopartsManager
{
    public enum ActionType
    {
        BRIDGE1,
        NUM
    }

    public class RoutineParam
    {
        public ActionType actionType;
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public int index;
        public int useFlag;

        public RouteParam routeParam;
    }

    [System.Serializable]
    public class RouteParam
    {
        public ActionType type;
        public Vector3[] path;
    }

    public Vector3[] entryPoints;
    public RouteParam[] routeParam;

    private int m_Used;
    private int m_PrevUsed;
    private float m_WaitTime;
    private float m_WaitTimeMax;
    private List<Character> m_CharaList = new List<Character>();

    private void Clear()
    {
        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0;
        m_WaitTimeMax = 0;
        m_CharaList.Clear();
    }

    /// <summary>
    /// Linear search by type: the first match wins when several entries share a type, and null
    /// comes back when none matches, so a caller using the returned RouteParam must allow for null.
    /// </summary>
    public RouteParam GetRouteParam(ActionType type)
    {
        for(int i = 0; i < routeParam.Length; ++i){
            if(routeParam[i].type == type)
                return routeParam[i];
        }
        return null;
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

    public void Finish(int useFlag, Character chara, int index)
    {
        // Clears the entry bit that IsUsable stored in RoutineParam.useFlag, so that entry can be
        // reserved again, and drops the character from the list if it is there.
        m_Used &= ~useFlag;
        if(m_CharaList.Contains(chara))
            m_CharaList.Remove(chara);
    }

    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        // The table starts as the identity 0..n-1 and is rebuilt on each call, so the swap loop
        // below only reorders entry indexes and never loses or repeats one.
        int[] indexTable = new int[entryPoints.Length];
        for(int i = 0; i < indexTable.Length; ++i)
            indexTable[i] = i;

        // スワップしながら入り口ポイントをシャッフル
        for(int i = 0; i < indexTable.Length; ++i){
            int r = Random.Range(0, indexTable.Length);
            int temp = indexTable[i];
            indexTable[i] = indexTable[r];
            indexTable[r] = temp;
        }
        
        // The character's position relative to this object, in the same local frame as the
        // turn-corrected entry points it is compared with.
        Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
        // シャッフルした番号でやる気を使わせる入り口探し
        for(int i = 0; i < entryPoints.Length; ++i){
            int index = indexTable[i];
            Vector3 entryPoint = RevisionTurn(entryPoints[index]);
            // Each entry owns one bit: index 0 gives 1, index 3 gives 8.
            int useFlag = (1 << index);

            // 使われてるかどうか
            if((useFlag & m_Used) != 0)
                continue;

            // 距離が遠い
            float distance = new Vector2((entryPoint - charaPos).x, (entryPoint - charaPos).y).sqrMagnitude;
            // Only x and y count here. The squared limit 3.3 allows about 1.82 units, e.g. an
            // offset of (1, 1.5) gives 1 + 2.25 = 3.25 and passes.
            if(distance > 3.3f)
                continue;
            
            // The bit is set before the parameter is built, so a second character asking in the
            // same frame skips this entry.
            m_Used |= useFlag;

            var param = new RoutineParam();
            param.index = index;
            param.useFlag = useFlag;
            param.entryPoint = TransformPoint(entryPoints[index]);
            // routeParam is indexed by entry index here, so it needs at least as many elements as
            // entryPoints; the type read from it is then looked up again through GetRouteParam.
            param.actionType = routeParam[index].type;
            param.routeParam = GetRouteParam(routeParam[index].type);

            if(!m_CharaList.Contains(chara))
                m_CharaList.Add(chara);
            
            return CreateParam(CharacterState.Decoparts_BreadCornet, param);
        }
        
        //使えそうな入り口がなかったので終わり。
        return null;
    }

    protected override void Update()
    {
        base.Update();
    }
}
