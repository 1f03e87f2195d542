/*
 * Runs a seesaw device whose entry points are claimed by proximity into an m_Used bitmask. Update
 * advances a state machine, READY, START, LOOP, WAIT, END, by at most one step per frame. It is
 * driven by flags that SetReadyComplete, SetCharaStanding and SetCharaFinish set. In LOOP, a
 * standing character starts WeightJumpRoutine, which bounces weightObj jumpCount times. Each
 * descent near landing2 switches to the Play2 animation, and each later jump waits for Play1.
 * Clear resets state, flags, the weight coroutine, the animation and the weight position, and runs
 * after position or turn changes, on the last release, and while the device is not fixed.
 */
using UnityEngine;

using System.Collections;

using System.Collections.Generic;

using System;

public class DeviceSeesaw : DecopartsManager
{
	public enum ActionType
	{
		IN,
		NUM
	}

	public enum STATE
	{
		READY,
		START,
		LOOP,
		WAIT,
		END,
		NUM,
	}

	public class RoutineParam
	{
		public Vector3	entryPoint;
		public Vector3	actionPoint;

		public ActionType		actionType;
		public int				index;
		public int				useFlag;
		public RouteParam		param;
	}

	[System.Serializable]
	public class RouteParam
	{
		public ActionType	type;
		public Vector3[]		path;
		public int				index;
	}

	public Vector3[]				entryPoints;
	public RouteParam[]				routeParam;

	public GameObject				weightObj;
	public exSpriteAnimation		seesawAnimation;

	/// <summary>
	/// The resting local position, captured in Awake; weightPos returns it through RevisionTurn.
	/// </summary>
	Vector3 m_WeightPos = Vector3.zero;

	//----------
	public float		charaJumpTime;

	public float		weightJumpTime;
	public int			jumpCount;
	public float		jumpStartSpeed;
	public float		jumpSpeed;
	public float		gravity;

	public float		landing;
	public float		landing2;

	//----------
	int m_Used = 0;
	int m_PrevUsed = 0;

	float m_WaitTime = 0f;
	float m_WaitTimeMax = 0f;

	/// <summary>
	/// States are declared in progression order, which IsOverState depends on.
	/// </summary>
	STATE				m_State = STATE.READY;

	Coroutine			m_WeightRoutine = null;

	//----------
	List<Character> m_CharaList = new List<Character>();

	//----------
	bool m_CharaStanding = false;
	bool m_ReadyComplete = false;
	bool m_CharaFinish = false;

	Coroutine m_JumpCoroutine;

	public Vector3 weightPos
	{
		get
		{
			return RevisionTurn(m_WeightPos);
		}
	}

	//----------
	void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;

		m_WaitTime = 0f;
		m_WaitTimeMax = 0f;

		m_CharaList.Clear();

		m_State = STATE.READY;

		m_CharaStanding = false;
		m_ReadyComplete = false;
		m_CharaFinish = false;

		if (m_WeightRoutine != null)
		{
			StopCoroutine(m_WeightRoutine);
			m_WeightRoutine = null;
		}

		PlaySeesawAnimation("DEVICESEESAW_SpriteAnimation_Wait");

		// Clear returns the weight to its resting point after any jump in progress is stopped.
		SetWeightPosition(weightPos);
	}

	public RouteParam GetRouteParam(ActionType type)
	{
		for (int i = 0; i < routeParam.Length; i++)
		{
			if (routeParam[i].type == type)
				return routeParam[i];
		}

		return null;
	}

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

		if (weightObj != null)
			m_WeightPos = weightObj.transform.localPosition;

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

	public void Finish(int useFlag, Character chara, int index)
	{
		// As with the dominoes, only the caller's bit is released, and an empty mask resets
		// everything.
		m_Used &= ~useFlag;

		// ----------
		if (m_CharaList.Contains(chara))
			m_CharaList.Remove(chara);

		// ----------
		if (m_Used == 0)
			Clear();
	}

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

			// Squared planar distance: 4 means a 2-unit radius. A free point beyond it is skipped
			// and later points are still tried.
			float dist = new Vector2((pos - charaPos).x, (pos - charaPos).y).sqrMagnitude;

			// Squared distance 4 means a 2-unit radius in x and y only.
			if (dist > 4f)
				continue;

			m_Used |= useFlag;

			RoutineParam param = new RoutineParam();
			param.actionType = routeParam[index].type;
			param.index = index;
			param.useFlag = useFlag;
			param.entryPoint = TransformPoint(entryPoints[index]);
			param.param = routeParam[index];

			if (!m_CharaList.Contains(chara))
				m_CharaList.Add(chara);

			return CreateParam(CharacterState.Decoparts_DeviceSeesaw, param);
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
			Clear();
			return;
		}

		//----------
		switch (m_State)
		{
			case STATE.READY:
				if (m_ReadyComplete)
					m_State = STATE.START;

				break;

			case STATE.START:
				// START lasts exactly one frame before LOOP.
				m_State = STATE.LOOP;
				break;

			case STATE.LOOP:
				if (m_CharaStanding)
				{
					// The jump starts once, on the LOOP-to-WAIT transition; WAIT never restarts
					// it.
					StartWeightJump();
					m_State = STATE.WAIT;
				}

				break;

			case STATE.WAIT:
				if (m_CharaFinish)
					m_State = STATE.END;

				break;

			case STATE.END:
				break;
		}
	}

	public void PlaySeesawAnimation(string animName)
	{
		if (seesawAnimation != null && !seesawAnimation.IsPlaying(animName))
			seesawAnimation.Play(animName);
	}

	/// <summary>
	/// Compares by declaration order; in WAIT, IsOverState(LOOP) is true and IsOverState(END) is
	/// false.
	/// </summary>
	public bool IsOverState(DeviceSeesaw.STATE state)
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

	void SetWeightPosition(Vector3 pos, bool force = false)
	{
		if(weightObj != null)
			weightObj.transform.localPosition = pos;
	}

	void SetCharaPosition(Vector3 pos, bool force = false)
	{
		// Unless forced, an empty character list leaves positions unchanged; only the first listed
		// character is moved.
		if (!force && m_CharaList.Count <= 0)
			return;

		m_CharaList[0].transform.localPosition = TransformPoint(pos);
	}

	//----------
	void StartWeightJump()
	{
		if (m_WeightRoutine != null)
		{
			StopCoroutine(m_WeightRoutine);
			m_WeightRoutine = null;
		}

		m_WeightRoutine = StartCoroutine(WeightJumpRoutine());
	}

	IEnumerator WeightJumpRoutine()
	{
		if (weightObj == null)
			yield break;

		for (int i = 0; i < jumpCount; i++)
		{
			// Ensures Play2 starts at most once per jump.
			bool tempFlag = true;

			//----------
			yield return StartCoroutine(JumpRoutine(weightObj, weightPos, weightPos, jumpStartSpeed, gravity, 1f, (nowSpeed, height) =>
			{
				if (nowSpeed < 0 && height <= landing2)
				{
					if (tempFlag)
					{
						tempFlag = false;
						PlaySeesawAnimation("DEVICESEESAW_SpriteAnimation_Play2");
					}
				}
			}));

			yield return null;

			// Before the next jump, waits until Play1 is playing with a frame index of 0 or more.
			while (true)
			{
				if (seesawAnimation != null && seesawAnimation.IsPlaying("DEVICESEESAW_SpriteAnimation_Play1"))
				{
					int index = seesawAnimation.GetCurFrameIndex();

					if (index >= 0)
						break;
				}

				yield return null;
			}
		}

		yield return null;
	}

	public void SetReadyComplete(bool flag)
	{
		m_ReadyComplete = flag;
	}

	public void SetCharaStanding(bool flag)
	{
		m_CharaStanding = flag;
	}

	public void SetCharaFinish(bool flag)
	{
		m_CharaFinish = flag;
	}

	public bool CheckSeesawAnimation(string animeName)
	{
		if (seesawAnimation != null && seesawAnimation.IsPlaying(animeName))
		{
			int idx = seesawAnimation.GetCurFrameIndex();

			if (idx >= 0)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Each frame, gravity × deltaTime is subtracted from the speed, and the speed is added to
	/// height without deltaTime scaling. With speed 0.5, gravity 10 and deltaTime 0.02, height goes
	/// 0.3, 0.4, 0.3, then 0. The height stays at 0 until time reaches max, and only then does the
	/// routine end.
	/// </summary>
	IEnumerator JumpRoutine(GameObject obj, Vector3 pos1, Vector3 pos2, float speed, float gravity, float max = 1f, Action<float, float> _onUpdate = null)
	{
		float time = 0f;
		float height = 0f;

		float nowSpeed = speed;

		while (true)
		{
			nowSpeed -= gravity * Time.deltaTime;
			// Clamping at zero keeps the weight from sinking below its resting point.
			height = Mathf.Max(height + nowSpeed, 0f);

			time = Mathf.Min(time + Time.deltaTime, max);

			// The lerp uses time / max, so max must be nonzero.
			Vector3 pos = Vector3.Lerp(pos1, pos2, time / max);
			SetWeightPosition(pos + new Vector3(0f, height, 0f));

			if (_onUpdate != null)
				_onUpdate(nowSpeed, height);

			if (height <= 0f && time >= max)
			{
				// On the final frame the callback runs a second time with the landed values.
				if (_onUpdate != null)
					_onUpdate(nowSpeed, height);
				height = 0f;
				break;
			}

			yield return null;
		}
	}
}
