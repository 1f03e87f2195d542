/*
 * Runs a wooden tub decoration with several entry points, one bit of m_Used each, all sharing the
 * single IN action. IsUsable scans the spots in index order and claims the first free one within a
 * 2-unit radius. Finish releases the bit, and once every spot is free the state is cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class HotSpring16WoodTub : DecopartsManager {

    public enum ActionType
	{
		IN,		// 入浴中
		NUM,
	}

	public class RoutineParam {
		/// <summary>
		/// 利用開始座標（玄関マット）
		/// </summary>
		public Vector3				entryPoint;
		
		/// <summary>
		/// アクション座標
		/// </summary>
		public Vector3				actionPoint;
		
		/// <summary>
		/// アクション種別
		/// </summary>
        public ActionType           actionType;

		public int					index;
		public int					useFlag;
        public RouteParam           param;
	}

    [System.Serializable]
    public class RouteParam {
        /// <summary>
        /// 行動パターン
        /// </summary>
        public ActionType       type;
        public Vector3[]        path;       // 座標群
        public int              index;      // 配置場所
    }

    public Vector3[] entryPoints;
    public RouteParam[] routeParam;

    // 使用中か？
	private int m_Used;
	private int m_PrevUsed;
    // 待機時間
    private float m_WaitTime;
    private float m_WaitTimeMax;
    private List<Character> m_CharaList = new List<Character>();

	/// <summary>
	/// Empties occupancy and the character list, so every spot becomes free again.
	/// </summary>
	private void Clear() {
		m_Used = 0;
		m_PrevUsed = 0;
        m_WaitTime = 0f;
        m_WaitTimeMax = 0f;

        m_CharaList.Clear();
	}

	/// <summary>
	/// 設定パラメータ取得
	/// </summary>
    public RouteParam GetRouteParam(ActionType type) {
        // Matches on type only and returns the first hit, so every spot shares the same route.
        for (int i = 0; i < routeParam.Length; ++ i) {
            if (routeParam[i].type == type) {
                return routeParam[i];
            }
        }
        return null;
	}
	
	/// <summary>
	/// 指定したインデックスのアクティブ判定.
	/// </summary>
	/// <returns><c>true</c>, if active was ised, <c>false</c> otherwise.</returns>
	/// <param name="index">Index.</param>
    public bool IsActive(int index) {
		if ((m_Used & (1 << index)) != 0) {
			return true;
		}
		return false;
	}

	public override Vector3[] GetEntryPoints() {
        return RevisionTurn(entryPoints);
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		
		Clear();
	}
	
	protected override void OnChangePosition() {
		Clear();
    }
    
    protected override void OnChangeTurn() {
		Clear();
	}

	/// <summary>
	/// 利用終了
	/// </summary>
	/// <param name="useFlag">Use flag.</param>
	public void Finish(int useFlag, Character chara, int index) {
		// Clears only the caller's bit; other occupied spots stay claimed.
		m_Used &= ~useFlag;
		if (m_CharaList.Contains(chara)) {
			m_CharaList.Remove(chara);
		}
        if (m_Used == 0) {
            Clear();
        }
	}

	protected override Param IsUsable(Character chara) {
		Vector3 posOffset = (chara.transform.localPosition - transform.localPosition);
		// Spots are scanned in index order, so the lowest-numbered free spot within reach wins.
		for (int n = 0; n < entryPoints.Length; ++ n) {
			int index = n;
			Vector3 actionPoint = RevisionTurn(entryPoints[index]);
			int useFlag = 1 << index;
			
			// 利用中か判定
			if ((useFlag & m_Used) != 0) {
				continue;
			}
			Vector3 diff = actionPoint - posOffset;
			// Squared x/y distance with a radius of 2 units. Spots that are too far are skipped and
			// the search goes on to the next one.
			float distance = new Vector2(diff.x, (actionPoint - posOffset).y).sqrMagnitude;
			if (distance > 4f) {
				continue;
			}
			m_Used |= useFlag;

			RoutineParam routineParam = new RoutineParam();
			routineParam.actionType = ActionType.IN;
			routineParam.index = index;
			routineParam.useFlag = useFlag;
			routineParam.entryPoint = TransformPoint(entryPoints[index]);
			// The route is looked up by action type, not by spot index.
			routineParam.param = GetRouteParam(routineParam.actionType);
            if (!m_CharaList.Contains(chara)) {
                m_CharaList.Add(chara);
            }
			return CreateParam(CharacterState.Decoparts_HotSpring16WoodTub, routineParam);
		}
		return null;
	}

	public override void TapAction() {
		base.TapAction();
	}

	protected override void Update() {
		base.Update();
		
        // While not fixed, occupancy is reset every frame, freeing all spots.
        if (!objManager.IsFixed ()) {
            Clear();
            return;
        }

    }
}
