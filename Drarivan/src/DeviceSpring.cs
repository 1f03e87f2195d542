/*
 * Runs a spring pad that characters stand on and bounce from, with up to one user per entry point.
 * IsUsable claims a free entry slot by setting its bit in m_Used and registers the character.
 * Update then steps a state machine (READY, START, LOOP, WAIT, END) that advances only on flags
 * the character side sets. Entering LOOP with CharaStanding set starts WeightJumpRoutine, which
 * squashes and releases the weight objects jumpCount times while holding the first character on
 * top. Finish frees a slot, and Clear resets everything once no slot is in use, when the position
 * or turn changes, or while objManager is not fixed.
 */
using UnityEngine;

using System.Collections;

using System.Collections.Generic;

using System;

/// <summary>
/// Spring pad that compresses under a character and bounces them, driven by flags the character
/// side sets.
/// </summary>
public class DeviceSpring : DecopartsManager
{
	/// <summary>
	/// GetRouteParam looks routes up by this value, and WeightJumpRoutine asks only for IN.
	/// </summary>
	public enum ActionType
	{
		IN,
		NUM
	}

	/// <summary>
	/// IsOverState compares with &gt;=, so this declaration order is the order the device moves
	/// through.
	/// </summary>
	public enum STATE
	{
		READY,
		START,
		LOOP,
		WAIT,
		END,
		NUM,
	}

	/// <summary>
	/// IsUsable fills one of these for each claim and passes it to CreateParam; useFlag holds the
	/// single bit of the claimed slot.
	/// </summary>
	public class RoutineParam
	{
		public Vector3	entryPoint;
		public Vector3	actionPoint;

		public ActionType		actionType;
		public int				index;
		public int				useFlag;
		public RouteParam		param;
	}

	/// <summary>
	/// In WeightJumpRoutine, path[1] of the IN route is the point the character is held over, so
	/// that path needs at least two points.
	/// </summary>
	[System.Serializable]
	public class RouteParam
	{
		public ActionType	type;
		public Vector3[]		path;
		public int				index;
	}

	/// <summary>
	/// Entry point i pairs with routeParam[i] and with bit i of m_Used, so routeParam must be at
	/// least as long as entryPoints.
	/// </summary>
	public Vector3[]				entryPoints;
	public RouteParam[]				routeParam;

	/// <summary>
	/// Either weight object may be left unassigned; the scale setters then skip it.
	/// </summary>
	public GameObject				weightObj1;
	public GameObject				weightObj2;

	//----------
	public float		charaJumpTime;

	/// <summary>
	/// weightJumpTime is the length of the squash and weightJumpTime2 the length of the release in
	/// each bounce; jumpCount is the number of bounces.
	/// </summary>
	public float		weightJumpTime;
	public float		weightJumpTime2;
	public int			jumpCount;
	public float		jumpStartSpeed;
	public float		jumpSpeed;
	public float		gravity;

	public float		landing;

	public float		offsetHeight;
	/// <summary>
	/// jumpCancel is the fraction of each ease that plays frame by frame before the rest is
	/// finished in a single frame.
	/// </summary>
	public float		jumpCancel;

	//----------
	int m_Used = 0;
	int m_PrevUsed = 0;

	float m_WaitTime = 0f;
	float m_WaitTimeMax = 0f;

	/// <summary>
	/// Maximum squash: the spring scale goes down to 1 - 0.3 = 0.7.
	/// </summary>
	float m_Compress = -0.3f;

	/// <summary>
	/// Only Update advances this, and only Clear sets it back to READY.
	/// </summary>
	STATE				m_State = STATE.READY;

	Coroutine			m_WeightRoutine = null;

	//----------
	List<Character> m_CharaList = new List<Character>();

	//----------
	bool m_ReadyComplete = false;
	bool m_CharaFinish = false;
	bool m_CharaStanding = false;
	bool m_JumpFlag = false;
	bool m_CompressFlag = false;

	/// <summary>
	/// This is the last scale applied to the weights, and GetSpringHeight reads it; Clear sets it
	/// to 0, and SetWeightScale then sets it straight back to 1.
	/// </summary>
	float m_SpringScale = 0f;

	/// <summary>
	/// This is true only while a squash is playing in WeightJumpRoutine.
	/// </summary>
	bool m_ForceSpring = false;

	/// <summary>
	/// The character side sets this when it lands, and WeightJumpRoutine clears it each time it
	/// consumes a bounce.
	/// </summary>
	public bool CharaStanding
	{
		get
		{
			return m_CharaStanding;
		}

		set
		{
			m_CharaStanding = value;
		}
	}

	public bool JumpFlag
	{
		get
		{
			return m_JumpFlag;
		}

		set
		{
			m_JumpFlag = value;
		}
	}

	/// <summary>
	/// WeightJumpRoutine sets this once a squash finishes and clears it when the jump is taken.
	/// </summary>
	public bool CompressFlag
	{
		get
		{
			return m_CompressFlag;
		}

		set
		{
			m_CompressFlag = value;
		}
	}

	public bool CharaFinish
	{
		get
		{
			return m_CharaFinish;
		}

		set
		{
			m_CharaFinish = value;
		}
	}

	public bool ReadyComplete
	{
		get
		{
			return m_ReadyComplete;
		}

		set
		{
			m_ReadyComplete = value;
		}
	}

	public bool ForceSpring
	{
		get
		{
			return m_ForceSpring;
		}

		set
		{
			m_ForceSpring = value;
		}
	}

	//----------
	void Clear()
	{
		// Clear resets every slot, flag and the state.
		m_Used = 0;
		m_PrevUsed = 0;

		m_WaitTime = 0f;
		m_WaitTimeMax = 0f;

		m_CharaList.Clear();

		m_State = STATE.READY;

		ReadyComplete = false;
		CharaFinish = false;
		CharaStanding = false;
		JumpFlag = false;
		CompressFlag = false;

		m_SpringScale = 0f;

		m_ForceSpring = false;

		// The routine is stopped before the scale is reset; otherwise it would overwrite the scale
		// on the next frame.
		if (m_WeightRoutine != null)
		{
			StopCoroutine(m_WeightRoutine);
			m_WeightRoutine = null;
		}

		// With no argument this restores full height, scale 1.
		SetWeightScale();
	}

	/// <summary>
	/// This does a linear search and returns the first match, or null if there is none.
	/// </summary>
	public RouteParam GetRouteParam(ActionType type)
	{
		for (int i = 0; i < routeParam.Length; i++)
		{
			if (routeParam[i].type == type)
				return routeParam[i];
		}

		return null;
	}

	/// <summary>
	/// For example, index 2 tests mask 4.
	/// </summary>
	public bool IsActive(int index)
	{
		if ((m_Used & (1 << index)) != 0)
			return true;

		return false;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	protected override void Awake()
	{
		base.Awake();

		//----------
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

	/// <summary>
	/// Only the useFlag bits are cleared. With m_Used 3 and useFlag 1 the result is 2, so the
	/// device keeps running.
	/// </summary>
	public void Finish(int useFlag, Character chara, int index)
	{
		m_Used &= ~useFlag;

		// ----------
		if (m_CharaList.Contains(chara))
			m_CharaList.Remove(chara);

		// ----------
		if (m_Used == 0)
			Clear();
	}

	/// <summary>
	/// A slot is chosen by comparing only x and y with the turned entry point, and the first free
	/// slot in range is claimed. The method returns null if none qualifies.
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;

		for (int i = 0; i < entryPoints.Length; i++)
		{
			int index = i;
			Vector3 pos = RevisionTurn(entryPoints[index]);
			int useFlag = 1 << index;

			if ((useFlag & m_Used) != 0)
				continue;

			float dist = new Vector2((pos - charaPos).x, (pos - charaPos).y).sqrMagnitude;

			// This is a squared distance, so 4 means a radius of 2 units.
			if (dist > 4f)
				continue;

			// The bit is set before returning so that no second character can claim the same slot.
			m_Used |= useFlag;

			RoutineParam param = new RoutineParam();
			param.actionType = routeParam[index].type;
			param.index = index;
			param.useFlag = useFlag;
			param.entryPoint = TransformPoint(entryPoints[index]);
			param.param = routeParam[index];

			// The Contains check keeps duplicates out, but only the first character in the list is
			// moved by the spring.
			if (!m_CharaList.Contains(chara))
				m_CharaList.Add(chara);

			return CreateParam(CharacterState.Decoparts_DeviceSpring, param);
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

		//----------
		if (!objManager.IsFixed())
		{
			// While objManager is not fixed, the device is cleared every frame, so any bounce is
			// cancelled and the state stays READY.
			Clear();
			return;
		}

		//----------
		switch (m_State)
		{
			case STATE.READY:
				if (ReadyComplete)
					m_State = STATE.START;

				break;

			// START lasts exactly one frame.
			case STATE.START:
				m_State = STATE.LOOP;
				break;

			case STATE.LOOP:
				if (CharaStanding)
				{
					// WeightJumpRoutine is started once, and the move to WAIT keeps it from being
					// restarted.
					StartWeightJump();
					m_State = STATE.WAIT;
				}

				break;

			case STATE.WAIT:
				if (CharaFinish)
					m_State = STATE.END;

				break;

			// END holds until Clear runs.
			case STATE.END:
				break;
		}
	}

	/// <summary>
	/// For example, in WAIT, IsOverState(LOOP) is true and IsOverState(END) is false.
	/// </summary>
	public bool IsOverState(STATE state)
	{
		if (m_State >= state)
			return true;

		return false;
	}

	public bool CheckState(STATE state)
	{
		if (m_State == state)
			return true;

		return false;
	}

	void SetWeightScale(float scale = 1f)
	{
		m_SpringScale = scale;

		SetWeight1Scale(scale);
		SetWeight2Scale(scale);
	}

	void SetWeight1Scale(float scale)
	{
		if(weightObj1 != null)
		{
			weightObj1.transform.localScale = new Vector3(1f, scale, 1f);
			// Scaling shrinks around the pivot, so the body is moved up: at scale 0.7 it rises 0.7
			// * 0.3 = 0.21.
			weightObj1.transform.localPosition = new Vector3(0f, 0.7f * (1f - scale), 0f);

			// ----------
			Transform standObj = weightObj1.transform.FindChild("Stand");

			// The Stand child is optional.
			if (standObj != null)
			{
				// The Stand child is scaled inversely, 1.3 at body scale 0.7, so it stays the same
				// size on screen.
				standObj.localScale = new Vector3(1f, 1f + (1f - scale), 1f);
			}
		}
	}

	void SetWeight2Scale(float scale)
	{
		if (weightObj2 != null)
		{
			weightObj2.transform.localScale = new Vector3(1f, scale, 1f);
			weightObj2.transform.localPosition = new Vector3(0f, 0.7f * (1f - scale), 0f);

			// ----------
			Transform standObj = weightObj2.transform.FindChild("Stand");

			if (standObj != null)
			{
				standObj.localScale = new Vector3(1f, 1f + (1f - scale), 1f);
			}
		}
	}

	/// <summary>
	/// Does nothing while no character is registered.
	/// </summary>
	void SetCharaPosition(Vector3 pos)
	{
		if (m_CharaList.Count <= 0)
			return;

		// World position here, unlike the seesaw which sets local position.
		m_CharaList[0].transform.position = pos;
	}

	Vector3 GetCharaPosition()
	{
		if (m_CharaList.Count <= 0)
			return Vector3.zero;

		return m_CharaList[0].transform.position;
	}

	//----------
	void StartWeightJump()
	{
		// Any previous routine is stopped so that two routines never write the scale at once.
		if (m_WeightRoutine != null)
		{
			StopCoroutine(m_WeightRoutine);
			m_WeightRoutine = null;
		}

		m_WeightRoutine = StartCoroutine(WeightJumpRoutine());
	}

	IEnumerator WeightJumpRoutine()
	{
		float jumpTime = weightJumpTime;
		float jumpTime2 = weightJumpTime2;

		float weightScale = 0f;

		Vector3 pos = Vector3.zero;
		Vector3 offset = Vector3.zero;

		// The route is looked up once; if it is null, pos stays at the world origin.
		RouteParam param = GetRouteParam(ActionType.IN);

		// ----------
		for (int i = 0; i < jumpCount; i++)
		{
			float time = 0f;

			//----------
			ForceSpring = true;

			if (param != null)
				pos = TransformPoint(param.path[1]);

			// Mathf.Min clamps time, so the last step lands on t = 1 exactly and the scale ends at
			// 0.7.
			while (time < jumpTime)
			{
				time = Mathf.Min(time + Time.deltaTime, jumpTime);

				// Elastic ease from 0 to -0.3, offset by 1, so the scale settles at 0.7.
				weightScale = Tween.easeOutElastic(0f, m_Compress, time / jumpTime) + 1f;

				SetWeightScale(weightScale);

				offset = pos;
				// Spring height falls from offsetHeight * 0.3 to 0 during the squash, so the
				// character sinks with the top of the spring.
				offset.y += GetSpringHeight();

				SetCharaPosition(offset);

				// Once time passes jumpTime * jumpCancel, the loop runs without yielding and snaps
				// to the end in one frame; with jumpCancel 1 the full ease plays.
				if(time < jumpTime * jumpCancel)
					yield return null;
			}

			//----------
			ForceSpring = false;

			CompressFlag = true;

			//----------
			while (!CharaStanding)
				yield return null;

			// JumpFlag is only read here, so a jump signal that arrived before landing passes at
			// once.
			while (!JumpFlag)
				yield return null;

			// Flags are consumed here so the next bounce waits for fresh signals.
			CharaStanding = false;
			JumpFlag = false;
			CompressFlag = false;

			time = 0f;

			// The character is not repositioned during the release.
			while (time < jumpTime2)
			{
				time = Mathf.Min(time + Time.deltaTime, jumpTime2);

				// Release eases from 0.7 back to full scale 1.
				weightScale = Tween.easeOutElastic(m_Compress, 0f, time / jumpTime2) + 1f;

				SetWeightScale(weightScale);

				if (time < jumpTime2 * jumpCancel)
					yield return null;
			}

			// Each bounce ends only when the character lands again.
			while (!CharaStanding)
				yield return null;
		}

		// With jumpCount 0 no bounce runs, and the state then waits in WAIT for CharaFinish.
		yield return null;
	}

	/// <summary>
	/// The height rises linearly with scale: at scale 0.85 with offsetHeight 2 it is 1.7 - 1.4 =
	/// 0.3.
	/// </summary>
	public float GetSpringHeight()
	{
		// Zero at full squash and offsetHeight * 0.3 at rest: with offsetHeight 2 and scale 1, 2 -
		// 1.4 = 0.6.
		return offsetHeight * (m_SpringScale) - (offsetHeight * (1f + m_Compress));
	}
}
