/*
 * Gives each entry point to at most one character at a time and sends that character along its
 * route. Bit 1 << i of m_used marks entry i as taken. IsUsable sets that bit for the first free
 * entry near the character, then builds a RoutineParam from the matching m_actParams element and a
 * random wait. Finish(index) clears the bit, and Awake, moving or turning the decoration clear
 * every bit.
 */
using UnityEngine;

public class CommonDeco : DecopartsManager {

	[System.Serializable]
	public class Parameter
	{
		public Vector3[] movePoints;
		public Vector3 viewPos;		// 시선. 타니카시 과 보괴
		public Vector3 endPoint;
	};

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3[] movePoints;
		public Vector3 viewPos;
		public Vector3 endPoint;
		public float waitTime;

		public int index;
	};

	[SerializeField] private Vector3[] m_entryPoints;			// 엔트리 포인트. (이동모션 도착 위치)
	[SerializeField] private Parameter[] m_actParams;
	[SerializeField] private CharacterState m_charaState = CharacterState.Decoparts_CommonPleasure;
	[SerializeField] private float m_waitTimeMin = 10.0f;
	[SerializeField] private float m_waitTimeMax = 30.0f;

	/// <summary>
	/// Bit i is set while entry i is claimed.
	/// </summary>
	private int m_used;		// AllMask (option1 | option2 | option3 ...)

	//---------------------------------------------
	// initializer.
	//---------------------------------------------
	private void Clear()
	{
		// フラグは全て初期化。
		m_used = 0;
	}

	//-----------------------------------------------
	// override : getter
	//-----------------------------------------------
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_entryPoints);
	}
	
	//-----------------------------------------------
	// override : function.
	//-----------------------------------------------
	protected override void Awake()
	{
		base.Awake();

		// フラグクリア
		Clear();
	}

	//-----------------------------------------------
	// override : event.
	//-----------------------------------------------
	protected override void OnChangePosition()
	{
		// Moving or turning the decoration releases every claim.
		Clear();
	}

	protected override void OnChangeTurn()
	{
		Clear();
	}

	//-----------------------------------------------
	// public : function.
	//-----------------------------------------------
	public virtual void Finish(int index)
	{
		// The & 31 keeps the shift between 0 and 31; for example, index 33 clears bit 1.
		m_used &= ~(1 << (index & 31));
	}

	//-----------------------------------------------
	// override : function.
	//-----------------------------------------------
	protected override Param IsUsable(Character chara)
	{
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;

		for (int i = 0; i < m_entryPoints.Length; ++i)
		{
			int index = i;
			Vector3 start = RevisionTurn(m_entryPoints[index]);

			int myFlag = (1 << index);

			// 既にキャラクターがこのデコを使用している場合
			if ((myFlag & m_used) != 0) {
				continue;
			}

			// エントリーポイントと自分自身の座標を比較
			float entryDist = (new Vector2(start.x, start.y) - new Vector2(charaPos.x, charaPos.y)).sqrMagnitude;
			if (entryDist > 0.3f) {
				continue;
			}

			// ここまで来たら使用可能
			m_used |= myFlag;

			RoutineParam param = new RoutineParam();
			param.index = index;
			// The distance test uses turn-corrected points, while the values handed on are built
			// by TransformPoint from the stored points.
			param.entryPoint = TransformPoint(m_entryPoints[index]);
			
			Parameter actParam = m_actParams[index];
			param.movePoints = TransformPoint(actParam.movePoints);
			param.endPoint = TransformPoint(actParam.endPoint);
			param.viewPos = TransformPoint(actParam.viewPos);
			// The float overload of Random.Range includes both ends, so the wait falls between 10
			// and 30 with the defaults.
			param.waitTime = UnityEngine.Random.Range(m_waitTimeMin, m_waitTimeMax);

			return CreateParam(m_charaState, param);
		}
		
		return null;
	}
}
