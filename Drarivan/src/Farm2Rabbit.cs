/*
 * Controls two rabbit sprite animations and hands out entry-point slots to characters. IsUsable
 * claims the first free slot in entryPoints order that lies within 2 units of a character, marking
 * it in the bitmask m_Used and adding the character to m_CharaList. Finish releases the slot.
 * Update plays the front and roof clips on separate random 10 to 20 second timers. Clear drops all
 * claims, redraws the timers and stops both sprites on Awake, on position or turn changes, and on
 * every frame the object is not fixed.
 */
using System.Collections.Generic;
using UnityEngine;


public class Farm2Rabbit : DecopartsManager
{
	public enum ActionType
	{
		IN,

		NUM
	};

	[System.Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;
		public int index;
	};

	public Vector3[] entryPoints;
	public RouteParam[] routeParam;
	/// <summary>
	/// Either sprite may be left unassigned, because every use is null-checked.
	/// </summary>
	public exSpriteAnimation frontAnim;
	public exSpriteAnimation roofAnim;

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public int index;
		public int useFlag;
		public RouteParam param;
	};

	/// <summary>
	/// Bit i is set while slot i of entryPoints is claimed.
	/// </summary>
	private int m_Used;
	private int m_PrevUsed;
	private float m_WaitTime;
	private float m_WaitTimeMax;
	/// <summary>
	/// Countdowns in seconds to the next front or roof clip.
	/// </summary>
	private float m_FrontAnimTime;
	private float m_RoofAnimTime;
	private List<Character> m_CharaList = new List<Character>();
	/// <summary>
	/// This also stops a clip that is playing midway, so the rabbits restart from idle after the
	/// object moves or turns.
	/// </summary>
	private void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;

		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;

		m_FrontAnimTime = UnityEngine.Random.Range(10.0f, 20.0f);
		m_RoofAnimTime = UnityEngine.Random.Range(10.0f, 20.0f);

		m_CharaList.Clear();

		if (frontAnim != null) {
			frontAnim.Stop();
		}
		if (roofAnim != null)
		{
			roofAnim.Stop();
		}
	}

	public RouteParam GetRouteParam(ActionType type)
	{
		for (int i = 0; i < routeParam.Length; i++) {
			if (routeParam[i].type == type) {
				return routeParam[i];
			}
		}
		return null;
	}

	public bool IsActive(int index)
	{
		if ((m_Used & (1 << index)) != 0) {
			return true;
		}
		return false;
	}

	//-------------------------------------------------------------
	// Decoparts
	//-------------------------------------------------------------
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
		// Only the bits in useFlag are removed; the character is removed if present and ignored
		// otherwise.
		m_Used &= ~useFlag;
		if (m_CharaList.Contains(chara)) {
			m_CharaList.Remove(chara);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 baseLocalPosition = chara.transform.localPosition - base.transform.localPosition;

		for (int i = 0; i < entryPoints.Length; i++) {
			int index = i;
			Vector3 entryPoint = RevisionTurn(entryPoints[index]);
			// Example: slot 3 uses mask 8.
			int useFlag = (1 << index);

			// 使用済みチェック
			if ((useFlag & m_Used) != 0) continue;

			// エリア内判定
			float sqrMag = (new Vector2((entryPoint - baseLocalPosition).x, (entryPoint - baseLocalPosition).y)).sqrMagnitude;
			// The test uses the XY plane and squared radius 4. An offset of (0, 2) gives exactly 4
			// and is accepted.
			if (sqrMag <= 4.0f) {
				// The slot is claimed immediately, so later callers skip it until Finish.
				m_Used |= useFlag;

				RoutineParam rp = new RoutineParam();
				rp.actionType = ActionType.IN;
				rp.index = index;
				rp.useFlag = useFlag;
				rp.entryPoint = TransformPoint(entryPoints[index]);
				rp.param = GetRouteParam(rp.actionType);
				{
					if (!m_CharaList.Contains(chara)) {
						m_CharaList.Add(chara);
					}
				}
				return CreateParam(CharacterState.Decoparts_Farm2Rabbit, rp);
			} else {
				continue;
			}
		}
		// Returned when no free slot is in range.
		return null;
	}

	public override void TapAction()
	{
		base.TapAction();
	}

	protected override void Update()
	{
		base.Update();

		if (!objManager.IsFixed()) {
			Clear();
			return;
		}

		m_FrontAnimTime -= Time.deltaTime;
		m_RoofAnimTime -= Time.deltaTime;

		if (m_FrontAnimTime <= 0.0f) {
			// The timer restarts even when the sprite is missing.
			m_FrontAnimTime = UnityEngine.Random.Range(10.0f, 20.0f);

			if (frontAnim != null) {
				frontAnim.Play("FARM2RABBIT_SpriteAnimation_Brown");
			}
		}

		if (m_RoofAnimTime <= 0.0f) {
			m_RoofAnimTime = UnityEngine.Random.Range(10.0f, 20.0f);

			if (roofAnim != null) {
				roofAnim.Play("FARM2RABBIT_SpriteAnimation_Gray");
			}
		}
	}
}
