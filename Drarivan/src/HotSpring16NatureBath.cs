/*
 * Runs a bath decoration with several spots, one bit of m_Used per entry point. IsUsable tries the
 * spots in a shuffled order and hands the character the first free one within reach. Finish frees
 * the bit, and once no spot is taken the state is cleared. A leaf sprite fades out while any user
 * has requested it through SetLeafFlag, and ripple particles are spawned after a per-request
 * delay.
 */
using UnityEngine;
using System.Collections.Generic;

public class HotSpring16NatureBath : DecopartsManager {

    public enum ActionType
	{
		BATH_LEFT,		// 入浴中(左)
        BATH_RIGHT,     // 入浴中(右)
        STAND,          // 直立してる中(右)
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

    public ParticleEmitter rippleDecoPrefab;
    public exSprite leafSprite;
    private bool m_LeafFlag;
    private float m_LeafTime;
    /// <summary>
    /// Counter driven by SetLeafFlag; m_LeafFlag is true only while it is positive.
    /// </summary>
    private int m_LeafCount;
    private List<RippleData> m_RippleList = new List<RippleData>();

    public class RippleData {
        public float time;
        public Vector3 pos;
        public ParticleEmitter particle;

        /// <summary>
        /// Returns true once the delay has expired and the particle was spawned, telling
        /// RippleUpdate to drop the entry; if Instantiate yields null the entry is retried next
        /// frame.
        /// </summary>
        public bool Update() {
            time -= Time.deltaTime;
            if (time <= 0f) {
                ParticleEmitter ripple = Instantiate(particle);
                if (ripple != null) {
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple);
                    ripple.transform.localPosition = Vector3.zero;
                    ripple.transform.position = pos + new Vector3(0f, 0f, -0.02f);
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// With flag true the leaf fade time and sprite color are kept, so the leaf does not snap back
    /// to opaque when the last user leaves; pending ripples are always discarded.
    /// </summary>
    private void Clear(bool flag = false) {
		m_Used = 0;
		m_PrevUsed = 0;
        m_WaitTime = 0f;
        m_WaitTimeMax = 0f;
        m_LeafFlag = false;
        m_LeafCount = 0;
        m_RippleList.Clear();

        m_CharaList.Clear();
        if (!flag) {
            m_LeafTime = 0f;
            if (leafSprite != null) {
                leafSprite.color = Color.white;
            }
        }
	}

	/// <summary>
	/// 設定パラメータ取得
	/// </summary>
    public RouteParam GetRouteParam(ActionType type, int index) {
        for (int i = 0; i < routeParam.Length; ++ i) {
            if (routeParam[i].type == type && routeParam[i].index == index) {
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
		// Tests bit index of m_Used; for example, index 2 checks value 4.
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
		m_Used &= ~useFlag;
		if (m_CharaList.Contains(chara)) {
			m_CharaList.Remove(chara);
		}
        // After the last spot is freed, the state is cleared while the leaf fade is kept.
        if (m_Used == 0) {
            Clear(true);
        }
	}
	
	protected override Param IsUsable(Character chara) {
		Vector3 posOffset = (chara.transform.localPosition - transform.localPosition);
		int[] indexList = new int[entryPoints.Length];
		for (int i = 0; i < indexList.Length; ++ i) {
			indexList[i] = i;
		}
		// Every position is swapped with a random position, so free spots are tried in a random
		// order rather than always lowest first.
		for (int i = 0; i < indexList.Length; ++ i) {
			int swapIndex = Random.Range(0, indexList.Length);
			int tmp = indexList[i];
			indexList[i] = indexList[swapIndex];
			indexList[swapIndex] = tmp;
		}
		for (int n = 0; n < entryPoints.Length; ++ n) {
			
			int index = indexList[n];
			
			Vector3 actionPoint = RevisionTurn(entryPoints[index]);
			
			int useFlag = 1 << index;
			
			// 利用中か判定
			if ((useFlag & m_Used) != 0) {
				continue;
			}
			Vector3 diff = actionPoint - posOffset;
			float distance = new Vector2(diff.x, (actionPoint - posOffset).y).sqrMagnitude;
			// Squared distance in x and y only; 4 means a radius of 2 units. A free spot that is
			// too far is skipped, so a later spot that is closer can still be chosen.
			if (distance > 4f) {
				continue;
			}
            // The bit is claimed before returning so the same spot cannot be handed out twice.
            m_Used |= useFlag;
                
            RoutineParam routineParam = new RoutineParam();
            routineParam.index = index;
            routineParam.useFlag = useFlag;
            routineParam.entryPoint = TransformPoint(entryPoints[index]);
            // routeParam is indexed by entry point index, so it needs at least as many elements as
            // entryPoints, in the same order.
            routineParam.actionType = routeParam[index].type;
            routineParam.param = routeParam[index];
            if (!m_CharaList.Contains(chara)) {
                m_CharaList.Add(chara);
            }
			return CreateParam(CharacterState.Decoparts_HotSpring16NatureBath, routineParam);
		}
		return null;
	}

	public override void TapAction() {
		base.TapAction();
	}

	protected override void Update() {
		base.Update();
		
        // While not fixed, occupancy, leaf and ripple state are wiped every frame and nothing else
        // updates.
        if (!objManager.IsFixed ()) {
            Clear();
            return;
        }

        LeafUpdate();
        RippleUpdate();
    }

    /// <summary>
    /// Counts overlapping requests: two true calls followed by one false call keep the leaf hidden
    /// until a second false call arrives.
    /// </summary>
    public void SetLeafFlag(bool flag) {
        if (flag) {
            m_LeafCount++;
        } else {
            m_LeafCount--;
        }
        if (m_LeafCount <= 0) {
            m_LeafFlag = false;
        } else {
            m_LeafFlag = true;
        }
    }

    /// <summary>
    /// While the flag is set, the leaf fades toward transparent over 0.5 s, and it fades back when
    /// the flag clears; for example, 0.2 s in gives factor 0.4 and alpha 0.6.
    /// </summary>
    private void LeafUpdate() {
        float timeMax = 0.5f;
        if (!m_LeafFlag) {
            m_LeafTime -= Time.deltaTime;
            if (m_LeafTime <= 0) {
                m_LeafTime = 0;
            }
        } else {
            m_LeafTime += Time.deltaTime;
            if (m_LeafTime >= timeMax) {
                m_LeafTime = timeMax;
            }
        }
        if (leafSprite != null) {
            leafSprite.color = Color.Lerp(Color.white, new Color(1f, 1f, 1f, 0f), (m_LeafTime / timeMax));
        }
    }

    private void RippleUpdate() {
        for (int i = 0; i < m_RippleList.Count; ++ i) {
            if (m_RippleList[i].Update()) {
                // Stepping i back after RemoveAt keeps the element that shifts into slot i from
                // being skipped.
                m_RippleList.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Each call queues its own ripple 2 s later, so several can be pending at once.
    /// </summary>
    public void CreateRipple(Vector3 pos) {
        RippleData data = new RippleData();
        data.particle = rippleDecoPrefab;
        data.pos = pos + new Vector3(0, 0, -0.1f);
        data.time = 2f;
        m_RippleList.Add(data);
    }
}
