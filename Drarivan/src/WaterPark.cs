/*
 * Hands each arriving character one of the configured action sequences, picked at random from
 * those no one is running; `used` holds one bit per entry of m_Actions. IsUsable deep-copies the
 * chosen Action so that its points can be passed through RevisionTurn without altering the
 * serialized template. It then sets the bit and wraps the copy with CreateParam, and the character
 * must later call Finish with the same usemask to free it. GetNearyFountain searches the fountain
 * components collected once in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 水遊び場: 猫は行動列(Action)の一つを割り当てられ、飛び石を渡ったり跳んだりする。跳び損ねると水に落ちる
/// </summary>
public class WaterPark : DecopartsManager
{
	public enum ACTION_TYPE
	{
		MOVE,
		GO_ACROSS,
		JUMP,
		EXIT,
		JUMP_COMPLETE,
		MISTAKE,
		SURPRISE,
	}

	[System.Serializable]
	public class ActionParam : System.ICloneable
	{
		public ACTION_TYPE ActionType;
		public Vector3 ActionPoint;		// 配置物からのオフセット
		public CharaAnime ActionAnime;

		public object Clone() { return MemberwiseClone(); }
	}

	[System.Serializable]
	public class Action : System.ICloneable
	{
		public ActionParam[] actionParam;
		public Vector3 mistakePoint;		// 落ちる位置
		public Vector3[] mistakeExitPoint;	// 落ちた後の出口
		public float Offset;				// 落ちた猫の水面からの奥行き

		public object Clone()
		{
			Action action = (Action)MemberwiseClone();
			// MemberwiseClone alone would share these arrays with the template, so rewriting
			// ActionPoint in IsUsable would change m_Actions itself; each ActionParam is cloned as
			// well.
			action.actionParam = actionParam.Select(p => (ActionParam)p.Clone()).ToArray();
			action.mistakeExitPoint = (Vector3[])mistakeExitPoint.Clone();
			return action;
		}
	}

	public class RoutineParam
	{
		public Action action;
		public int usemask;
	}

	public Vector3[] entryPoints;
	[SerializeField] private Action[] m_Actions;
	public GameObject ripple;			// 波紋エフェクト
	public Vector3 rippleOffset;
	[SerializeField] private Transform m_Water;
	private WaterParkFountainAnimation[] m_Fountains;
	private int used;

	public Transform CacheTrans { get; private set; }
	public Transform WaterTrans { get { return m_Water; } }

	protected override void Awake()
	{
		CacheTrans = transform;
		base.Awake();
		m_Fountains = GetComponentsInChildren<WaterParkFountainAnimation>(true);
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// Example with three actions: all busy means used == (1 << 3) - 1 = 7, binary 111.
		return used == (1 << m_Actions.Length) - 1;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// The index is ignored, so every entry point reports busy exactly when every action is
		// taken.
		return IsAllBusy();
	}

	protected override Param IsUsable(Character chara)
	{
		List<int> free = new List<int>();
		for (int i = 0; i < m_Actions.Length; i++) {
			if ((used & (1 << i)) == 0) {
				free.Add(i);
			}
		}
		if (free.Count == 0) {
			return null;
		}
		// Example: three actions with used = 101 leave free = [1], so n = 1, usemask = 2 and used
		// becomes 111. With none free, the method has already returned null.
		int n = free[Random.Range(0, free.Count)];
		RoutineParam param = new RoutineParam();
		param.action = (Action)m_Actions[n].Clone();
		foreach (var p in param.action.actionParam) {
			p.ActionPoint = RevisionTurn(p.ActionPoint);
		}
		param.action.mistakePoint = RevisionTurn(param.action.mistakePoint);
		param.action.mistakeExitPoint = RevisionTurn(param.action.mistakeExitPoint);
		param.usemask = 1 << n;
		used |= param.usemask;
		return CreateParam(CharacterState.Decoparts_WaterPark, param);
	}

	public void Finish(int usemask)
	{
		used &= ~usemask;
	}

	/// <summary>
	/// position (ワールド座標) に一番近い噴水。無ければ null
	/// </summary>
	public WaterParkFountainAnimation GetNearyFountain(Vector3 position)
	{
		WaterParkFountainAnimation nearest = null;
		float min = float.MaxValue;
		foreach (var fountain in m_Fountains) {
			float d = (fountain.transform.position - position).sqrMagnitude;
			if (d < min) {
				min = d;
				nearest = fountain;
			}
		}
		return nearest;
	}
}
