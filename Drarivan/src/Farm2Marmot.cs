/*
 * Animates four marmots and hands out occupancy of entry-point slots to characters. IsUsable
 * claims the first free slot within 2 units of a character and records it in the bitmask m_Used
 * and in m_CharaList, and Finish releases that slot again. Update runs four independent countdowns
 * and replays each marmot's jump animation when its countdown expires. Clear resets the slots, the
 * character list, the timers and the animations on Awake, on position or turn changes, and on
 * every frame the object is not fixed.
 */
using System.Collections.Generic;
using UnityEngine;


public class Farm2Marmot : DecopartsManager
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

	/// <summary>
	/// Local offsets of the usable slots; slot i owns bit 1 &lt;&lt; i in m_Used.
	/// </summary>
	public Vector3[] entryPoints;
	public RouteParam[] routeParam;
	public Animation brownAnim;
	public Animation buchiAnim;
	public Animation creamAnim;
	public Animation orangeAnim;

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
	/// Occupancy bitmask: IsUsable sets one bit per claimed slot, Finish clears single bits and
	/// Clear zeroes it.
	/// </summary>
	private int m_Used;
	private int m_PrevUsed;
	private float m_WaitTime;
	private float m_WaitTimeMax;
	/// <summary>
	/// Characters currently holding a slot; the Contains checks keep each character in the list
	/// once.
	/// </summary>
	private List<Character> m_CharaList = new List<Character>();
	/// <summary>
	/// Seconds left before each marmot jumps again, drawn from 5 to 10 so the four animals jump out
	/// of step.
	/// </summary>
	private float m_BrownAnimTime;
	private float m_BuchiAnimTime;
	private float m_CreamAnimTime;
	private float m_OrangeAnimTime;

	/// <summary>
	/// Both a position or turn change and an unfixed frame drop every claim, so characters lose
	/// their slots without Finish being called.
	/// </summary>
	private void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;

		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;

		m_CharaList.Clear();

		m_BrownAnimTime = UnityEngine.Random.Range(5.0f, 10.0f);
		m_BuchiAnimTime = UnityEngine.Random.Range(5.0f, 10.0f);
		m_CreamAnimTime = UnityEngine.Random.Range(5.0f, 10.0f);
		m_OrangeAnimTime = UnityEngine.Random.Range(5.0f, 10.0f);

		PlaAnim( brownAnim, false );
		PlaAnim( buchiAnim, false );
		PlaAnim( creamAnim, false );
		PlaAnim( orangeAnim, false );
	}

	/// <summary>
	/// Both branches rewind FARM2MARMOT_Jump to its start: true sets speed 1 and plays, false sets
	/// speed 0 and stops; an unassigned Animation is skipped.
	/// </summary>
	private void PlaAnim(Animation anim, bool play)
	{
		if (play) {
			if (anim != null) {
				anim["FARM2MARMOT_Jump"].normalizedTime = 0.0f;
				anim["FARM2MARMOT_Jump"].speed = 1.0f;
				anim.Play();
			}
		} else {
			if (anim != null) {
				anim["FARM2MARMOT_Jump"].normalizedTime = 0.0f;
				anim["FARM2MARMOT_Jump"].speed = 0.0f;
				anim.Stop();
			}
		}
	}

	public RouteParam GetRouteParam(ActionType type)
	{
		// Linear scan that returns the first entry of the requested type, or null if no entry
		// matches; routeParam must be assigned.
		for (int i = 0; i < routeParam.Length; i++) {
			if (routeParam[i].type == type) {
				return routeParam[i];
			}
		}
		return null;
	}

	public bool IsActive(int index)
	{
		// Example: index 2 tests mask 4 (binary 100).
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
		// Clears only the bits in useFlag, the value IsUsable stored in RoutineParam.useFlag, so
		// other slots stay claimed.
		m_Used &= ~useFlag;
		if (m_CharaList.Contains(chara)) {
			m_CharaList.Remove(chara);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		// The character's position relative to this object, measured in the same frame as the
		// turn-adjusted entry points.
		Vector3 baseLocalPosition = chara.transform.localPosition - base.transform.localPosition;

		for (int i = 0; i < entryPoints.Length; i++) {
			int index = i;
			Vector3 entryPoint = RevisionTurn(entryPoints[index]);
			int useFlag = (1 << index);

			// 使用済みチェック
			if ((useFlag & m_Used) != 0) continue;

			// エリア内判定
			float sqrMag = (new Vector2((entryPoint - baseLocalPosition).x, (entryPoint - baseLocalPosition).y)).sqrMagnitude;
			// Only X and Y count, and 4 is the squared radius 2. Example: an offset of (1, 1)
			// gives 2 and is accepted; (2, 1) gives 5 and is skipped.
			if (sqrMag <= 4.0f) {
				// The slot is marked before returning, so no other character can take it until
				// Finish.
				m_Used |= useFlag;

				RoutineParam rp = new RoutineParam();
				rp.actionType = ActionType.IN;
				rp.index = index;
				rp.useFlag = useFlag;
				// The stored point is the raw offset passed through TransformPoint, not the
				// turn-adjusted point used for the distance test.
				rp.entryPoint = TransformPoint(entryPoints[index]);
				rp.param = GetRouteParam(rp.actionType);
				{
					if (!m_CharaList.Contains(chara)) {
						m_CharaList.Add(chara);
					}
				}
				return CreateParam(CharacterState.Decoparts_Farm2Marmot, rp);
			} else {
				continue;
			}
		}
		// Reached when every slot is taken or none is in range.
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

		m_BrownAnimTime -= Time.deltaTime;
		m_BuchiAnimTime -= Time.deltaTime;
		m_CreamAnimTime -= Time.deltaTime;
		m_OrangeAnimTime -= Time.deltaTime;

		// An overshot timer is reset to a new random delay; the overshoot is discarded.
		if (m_BrownAnimTime <= 0.0f) {
			m_BrownAnimTime = UnityEngine.Random.Range(5.0f, 10.0f);
			PlaAnim( brownAnim, true );
		}

		if (m_BuchiAnimTime <= 0.0f) {
			m_BuchiAnimTime = UnityEngine.Random.Range(5.0f, 10.0f);
			PlaAnim( buchiAnim, true );
		}

		if (m_CreamAnimTime <= 0.0f) {
			m_CreamAnimTime = UnityEngine.Random.Range(5.0f, 10.0f);
			PlaAnim( creamAnim, true );
		}

		if (m_OrangeAnimTime <= 0.0f) {
			m_OrangeAnimTime = UnityEngine.Random.Range(5.0f, 10.0f);
			PlaAnim( orangeAnim, true );
		}
	}
}
