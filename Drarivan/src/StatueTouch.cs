/*
 * A touch statue that hands out entry points to nearby characters and, once placed, plays a set of
 * extra animations after random delays. Claims are bits in m_Used per entry index, set by
 * IsUsable, cleared by Finish and read by IsActive. Clear drops claims and rerolls the animation
 * delays on Awake, on position or turn changes, and each frame while the layout is unfixed, so the
 * delays only start counting down once placement is fixed.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatueTouch : DecopartsManager
{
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
		
		public float timeMin;
		public float timeMax;
		public int index;
		public int useFlag;
		public RouteParam param;
	}
	
	public enum ActionType
	{
		LEFT,
		RIGHT,

		NUM,
	}

	public Vector3[] entryPoints;
	public RouteParam[] routeParam;
	public bool reversFlag;
	private int m_Used;
	private int m_PrevUsed;

	private float m_WaitTime;
	private float m_WaitTimeMax;
	
	public float timeMin = 1.5f;
	public float timeMax = 2.0f;
	
	public Animation[] randomAnim;
	private float[] m_randomAnimTime;

	private List<Character> m_CharaList = new List<Character>();

	private void Clear()
	{
		m_Used = 0x00000000;
		m_PrevUsed = 0x00000000;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;

		m_CharaList.Clear();
		
		m_randomAnimTime = null;
		// randomAnim must be assigned; an empty array leaves m_randomAnimTime null, which Update
		// never touches because its loop runs zero times.
		if(randomAnim.Length > 0)
		{
			m_randomAnimTime = new float[randomAnim.Length];
			for(int i = 0; i < m_randomAnimTime.Length; i++)
			{
				// Each animation gets its own delay between 1 and 2 seconds.
				m_randomAnimTime[i] = Random.Range(1.0f, 2.0f);
			}
		}
	}

	public RouteParam GetRouteParam(ActionType type)
	{
		for (int i=0; i<routeParam.Length; i ++)
		{
			if (routeParam[i].type == type)
			{
				return routeParam[i];
			}
		}
		
		return null;
	}

	public bool IsActive(int index)
	{
		// Bit 1 << index per entry, so only entry indices 0–31 are distinct.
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
		// Frees only the bit passed in, which must be the routine's useFlag.
		m_Used &= ~useFlag;
		
		if (m_CharaList.Contains(chara))
		{
			m_CharaList.Remove(chara);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		
		for (int i=0; i<entryPoints.Length; i ++)
		{
			int index = i;
			Vector3 entryPoint = RevisionTurn(entryPoints[index]);
			
			int usedFlag = 1 << index;
			
			// 使用されてるなら(誰かが待とうとしている)
			if ((usedFlag & m_Used) != 0)
			{
				continue;
			}

			Vector3 v = entryPoint - charaPos;
			// Squared XY distance; 4 means within 2 units, e.g. offset difference (1, 1.5) gives
			// 3.25 and claims the point.
			float distance = new Vector2(v.x, (entryPoint - charaPos).y).sqrMagnitude;

			// 近かったら
			if (distance <= 4.0f)
			{
				// 使用
				m_Used |= usedFlag;

				RoutineParam routine = new RoutineParam();
				// The action comes from routeParam at the same index, so routeParam needs at least
				// as many elements as entryPoints.
				routine.actionType = routeParam[index].type;
				routine.index = index;
				routine.useFlag = usedFlag;
				routine.timeMin = timeMin;
				routine.timeMax = timeMax;
				routine.entryPoint = TransformPoint(entryPoints[index]);
				// Looks up the first route of that type, which may be a different element than
				// routeParam[index] if types repeat.
				routine.param = GetRouteParam(routine.actionType);
				
				if (!m_CharaList.Contains(chara))
				{
					m_CharaList.Add(chara);
				}

				return CreateParam(CharacterState.Decoparts_StatueTouch, routine);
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
		
		for(int i = 0; i < randomAnim.Length; i++)
		{
			// Timers are never reset after expiry, so once a delay runs out the animation is
			// restarted whenever it is not playing.
			m_randomAnimTime[i] -= Time.deltaTime;
			if(m_randomAnimTime[i] <= 0 && !randomAnim[i].isPlaying)
			{
				randomAnim[i].Play();
			}
		}
	}
}
