/*
 * A stove whose four corners act as separate entry points for nearby characters, each getting a
 * route for its corner. Claims are bits in m_Used per entry index: IsUsable picks the free points
 * in random order, Finish frees a bit and resets everything once no bit remains, and IsActive
 * reads a bit. Clear also switches the fire sprite off, and it runs on Awake, on position or turn
 * changes, and each frame while the layout is unfixed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Stove : DecopartsManager
{
	public enum ActionType
	{
		FRONT_LEFT = 0,
		FRONT_RIGHT = 1,
		BACK_LEFT = 2,
		BACK_RIGHT = 3,

		NUM,
	}

	[System.Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;
		public int index;
	}
	
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		
		public int index;
		public int useFlag;
		public RouteParam param;
	}

	public Vector3[] entryPoints;

	public RouteParam[] routeParam;
	
	private int m_Used;
	private int m_PrevUsed;

	private float m_WaitTime;
	private float m_WaitTimeMax;

	public exSprite fireSprite;

	private List<Character> m_CharaList = new List<Character>();

	private void Clear()
	{
		m_Used = 0x00000000;
		m_PrevUsed = 0x00000000;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;

		m_CharaList.Clear();
		
		// Each reset switches the fire off as well as dropping claims.
		SetActiveFire(false);
	}

	public bool IsActive(int index)
	{
		// Bit 1 << index per corner, so only indices 0–31 are distinct.
		if ((m_Used & (1 << index)) != 0)
		{
			return true;
		}

		return false;
	}

	override public Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	protected override void Awake()
	{
		base.Awake();

		Clear();
	}



	// ポジションが変更された
	protected override void OnChangePosition()
	{
		Clear();
	}

	// ターンが変更された
	protected override void OnChangeTurn()
	{
		Clear();
	}

	public void Finish(int useFlag, Character chara, int index)
	{
		// useFlag must be the routine's own flag, or a different corner is freed.
		m_Used &= ~useFlag;
		
		if (m_CharaList.Contains(chara))
		{
			m_CharaList.Remove(chara);
		}
		
		// When the last user leaves, the full reset also turns the fire off.
		if(m_Used == 0)
		{
			Clear();
		}
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		
		// 処理順をランダム化する
		int[] randomSort = new int[entryPoints.Length];
		for (int i=0; i<entryPoints.Length; i ++)
		{
			randomSort[i] = i;
		}
		
		// 生成したインデックスを入れ替える
		for (int i=0; i<entryPoints.Length; i ++)
		{
			// Each slot swaps with any slot, so a nearby character is not always given the lowest
			// free corner.
			int ran = UnityEngine.Random.Range(0, entryPoints.Length);
			
			int org = randomSort[i];
			
			randomSort[i] = randomSort[ran];
			
			randomSort[ran] = org;
		}
		
		for (int i=0; i<entryPoints.Length; i ++)
		{
			int index = randomSort[i];
			Vector3 entryPoint = RevisionTurn(entryPoints[index]);
			
			int usedFlag = 1 << index;
			
			// 使用されてるなら(誰かが待とうとしている)
			if ((usedFlag & m_Used) != 0)
			{
				continue;
			}

			Vector3 v = entryPoint - charaPos;
			// Squared XY distance; 4 means within 2 units, e.g. difference (1.2, 1.6) gives 1.44 +
			// 2.56 = 4, still accepted.
			float distance = new Vector2(v.x, (entryPoint - charaPos).y).sqrMagnitude;

			// 近かったら
			if (distance <= 4.0f)
			{
				// 使用
				m_Used |= usedFlag;

				RoutineParam routine = new RoutineParam();
				// routeParam is indexed by entry index, so it needs at least as many elements as
				// entryPoints.
				routine.actionType = routeParam[index].type;
				routine.index = index;
				routine.useFlag = usedFlag;
				routine.entryPoint = TransformPoint(entryPoints[index]);
				routine.param = routeParam[index];
				
				if (!m_CharaList.Contains(chara))
				{
					m_CharaList.Add(chara);
				}

				return CreateParam(CharacterState.Decoparts_Stove, routine);
			}
			else
			{
				continue;
			}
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

		// 配置状態が固定されてない場合、処理しない
		if (objManager.IsFixed() == false)
		{
			Clear();

			return;
		}
	}
	
	public void SetActiveFire(bool act)
	{
		// A missing sprite is skipped, so Clear can run without one.
		if(fireSprite != null)
		{
			fireSprite.gameObject.SetActive(act);
		}
	}
}
