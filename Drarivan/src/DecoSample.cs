/*
 * Hands out fixed standing slots around the decoration to characters, one bit of m_Used per slot.
 * IsUsable takes the character's offset from the decoration and looks for the first free slot
 * whose turn-corrected entry point lies within 2 units in the XY plane. On a hit it sets the
 * slot's bit, records the character and returns a routine parameter built from the routeParam
 * entry with the same index. Finish clears the bit and forgets the character. Moving or turning
 * the decoration, or any frame where its placement is not fixed, clears every slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecoSample : DecopartsManager {

    [System.Serializable]
    public class RouteParam
    {
        public ActionType type;
        public Vector3[] path;
        /// <summary>
        /// Slot index this route belongs to; GetRouteParam matches on type only, not on this value.
        /// </summary>
        public int index;
    }

    public class RoutineParam {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public ActionType actionType;
        public int index;
        /// <summary>
        /// Single-bit mask for the slot, passed back to Finish to release it.
        /// </summary>
        public int useFlag;
        public RouteParam param;
    }

    public enum ActionType {
        IN,

        NUM
    }

    public Vector3[] entryPoints;

    public RouteParam[] routeParam;

    /// <summary>
    /// Bit i set means entry slot i is taken, so at most 32 slots can be told apart.
    /// </summary>
    int m_Used;

    int m_PrevUsed;

    List<Character> m_CharaList = new List<Character>();

	float m_WaitTime;
	float m_WaitTimeMax;

    void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0;
        m_WaitTimeMax = 0;
		m_CharaList.Clear();
	}

    /// <summary>
    /// Linear search that returns the first entry with the given type, or null if none matches.
    /// </summary>
    public RouteParam GetRouteParam( ActionType type )
    {
        for( int ii = 0; ii < routeParam.Length; ii++ )
        {
            if( routeParam[ii].type == type )
                return routeParam[ii];
        }

        return null;
    }

    /// <summary>
    /// C# masks the shift count to its low 5 bits, so index 32 tests the same bit as index 0.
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

    override protected void OnChangePosition()
    {
        Clear();
    }

    override protected void OnChangeTurn()
    {
        Clear();
    }

    public void Finish(int useFlag, Character chara, int index)
    {
        // ビットを落とす.
        m_Used &= ~useFlag;
		
		// キー削除.
		if( m_CharaList.Contains(chara) )
			m_CharaList.Remove(chara);
    }

    protected override Param IsUsable(Character chara)
    {
        // 再配置対象キャラクターとの位置関係で持ち場を決める.
		// キャラクター位置の解決.
		Vector3 cp = chara.transform.localPosition - this.transform.localPosition;
		
		// Slots are tried in order; a free slot that is too far is skipped, so a later, closer
		// slot can still be offered.
		for( int ii = 0; ii < entryPoints.Length; ii++ )
        {
		    int index = ii;
            // ターン補正を通す.
		    Vector3 ep = RevisionTurn(entryPoints[index]);
		
			int useFlag = 1 << index;
			
			// 使用中かどうか.
			if((useFlag & m_Used) != 0)
				continue;

			// 距離チェック.
			float distance;
			
			// Squared XY distance, compared against 2 * 2 so no square root is needed. For
			// example, a slot at (1,1) from the character gives 2 and is taken, while (2,1) gives
			// 5 and is skipped.
			distance = ((Vector2)(ep - cp)).sqrMagnitude;
			
			// 距離が遠すぎる
			if( distance > (float)( 2 * 2) )
				continue;
			
			m_Used |= useFlag;

			// ルーチン作成.
			RoutineParam routineParam = new RoutineParam();

			// routeParam is indexed by slot number, so it must have at least as many entries as
			// entryPoints.
			routineParam.actionType = routeParam[index].type;
			routineParam.index = index;
			routineParam.useFlag = useFlag;
			routineParam.entryPoint = TransformPoint(entryPoints[index]);
                        
            routineParam.param = routeParam[index];

			if( !m_CharaList.Contains(chara))
   				m_CharaList.Add(chara);

            return CreateParam(CharacterState.Decoparts_DecoSample, routineParam);
        }

		return null;
    }

    public override void TapAction()
    {
        base.TapAction();
    }

    /// <summary>
    /// While the placement is not fixed the slots are cleared on every frame, not just once.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if( !objManager.IsFixed() )
        {
            // 配置移動時は、一度念の為Clearする.
            Clear();
            return;
        }
    }
}
