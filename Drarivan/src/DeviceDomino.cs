/*
 * Runs a placeable domino device: a character claims the first free entry point within reach, and
 * that claim sets a bit in m_Used. Finish clears the bit, and the device resets once no claims
 * remain. StartDownRoutine starts one coroutine per domino, each delayed by its index. Each
 * coroutine steps its domino through its frames, holds it for three seconds, then plays the frames
 * back. The last domino raises DominoFinish and the first one clears it. Clear resets claims,
 * characters, dominoes and coroutines, and runs after position or turn changes and on every frame
 * the device is not fixed.
 */
using UnityEngine;

using System.Collections;

using System.Collections.Generic;

public class DeviceDomino : DecopartsManager
{
	public enum ActionType
	{
		IN,
		NUM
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

	public DeviceDominoSingle[]		dominoObjets;

	//----------
	public float dominoSpeed;
	public float dominoMax;
	public float dominoWait;
	public float[] dominoZ;

	//----------
	int m_Used = 0;
	int m_PrevUsed = 0;

	float m_WaitTime = 0f;
	float m_WaitTimeMax = 0f;

	/// <summary>
	/// Holds one slot per domino, allocated in Awake; StopDownRoutine checks for null so a Clear
	/// before allocation does nothing.
	/// </summary>
	Coroutine[]				m_DownCoroutine;

	List<Character> m_CharaList = new List<Character>();

	//----------
	bool					m_DominoFinish = false;

	//----------
	void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;

		m_WaitTime = 0f;
		m_WaitTimeMax = 0f;

		m_CharaList.Clear();

		//----------
		m_DominoFinish = false;

		//----------
		for (int i = 0; i < dominoObjets.Length; i++)
		{
			if (dominoObjets[i] != null)
				dominoObjets[i].Clear();
		}

		// Stopping the coroutines keeps them from re-animating dominoes that Clear has just reset.
		StopDownRoutine();
	}

	/// <summary>
	/// Returns the first route whose type matches, or null when none does.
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

	public bool DominoFinish
	{
		get
		{
			return m_DominoFinish;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		//----------
		m_DownCoroutine = new Coroutine[dominoObjets.Length];

		//----------
		for (int i = 0; i < dominoObjets.Length; i++)
		{
			if (dominoObjets[i] != null)
				dominoObjets[i].Init(dominoZ[i], dominoZ[dominoObjets.Length - (i + 1)]);
		}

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
		// Only the caller's bit is cleared, so releasing an already free point changes nothing.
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

			float dist = new Vector2((pos - charaPos).x, (pos - charaPos).y).sqrMagnitude;

			// Squared distance in x and y only, so 4 means within 2 units. A free point that is too
			// far is skipped and later entry points are still tried.
			if (dist > 4f)
				continue;

			// The point is claimed before returning so a second character cannot take the same
			// point.
			m_Used |= useFlag;

			RoutineParam param = new RoutineParam();
			// routeParam is read by the entry point index, so it needs at least as many elements
			// as entryPoints.
			param.actionType = routeParam[index].type;
			param.index = index;
			param.useFlag = useFlag;
			param.entryPoint = TransformPoint(entryPoints[index]);
			param.param = routeParam[index];

			if (!m_CharaList.Contains(chara))
				m_CharaList.Add(chara);

			return CreateParam(CharacterState.Decoparts_DeviceDomino, param);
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
	}

	public void StopDownRoutine()
	{
		if (m_DownCoroutine != null)
		{
			for (int i = 0; i < m_DownCoroutine.Length; i++)
				StopDownRoutine(i);
		}
	}

	public void StopDownRoutine(int index)
	{
		if (m_DownCoroutine != null && m_DownCoroutine[index] != null)
		{
			StopCoroutine(m_DownCoroutine[index]);
			m_DownCoroutine[index] = null;
		}
	}

	public void StartDownRoutine()
	{
		for (int i = 0; i < m_DownCoroutine.Length; i++)
		{
			StopDownRoutine(i);
			m_DownCoroutine[i] = StartCoroutine(DownRoutine(i));
		}
	}

	IEnumerator DownRoutine(int index)
	{
		var speed = dominoSpeed;
		var time = 0f;
		var max = dominoMax;

		// Delays each domino by index × max × dominoWait seconds; with max 0.1 and dominoWait 2,
		// domino 3 starts after 0.6 s.
		yield return new WaitForSeconds(index * (max * dominoWait));


		// Four frame steps, each held for max seconds; the domino at index 3 shows frame 4 instead
		// of frame 3 at its last step.
		for (int i = 0; i < 4; i++)
		{

			// ----------
			if (index == 3)
			{
				if (i == 3)
				{
					dominoObjets[index].SetFrameAnim(4);
				}
				else
				{
					dominoObjets[index].SetFrameAnim(i);
				}
			}
			else
			{
				dominoObjets[index].SetFrameAnim(i);
			}

			// ----------
			while (time < max)
			{
				// Clamping to max ends each hold exactly when time reaches max.
				time = Mathf.Min(time + Time.deltaTime, max);
				yield return null;
			}

			// ----------
			time = 0f;
			yield return null;
		}

		yield return null;

		// ----------
		if (index == dominoObjets.Length - 1)
			m_DominoFinish = true;

		yield return null;

		yield return new WaitForSeconds(3f);

		//----------
		for (int i = 3; i >= 0; i--)
		{

			// ----------
			if (index == 3)
			{
				if (i == 3)
				{
					dominoObjets[index].SetFrameAnim(4);
				}
				else
				{
					dominoObjets[index].SetFrameAnim(i);
				}
			}
			else
			{
				dominoObjets[index].SetFrameAnim(i);
			}

			// ----------
			while (time < max)
			{
				time = Mathf.Min(time + Time.deltaTime, max);
				yield return null;
			}

			// ----------
			time = 0f;
			yield return null;
		}

		yield return null;

		// ----------
		if (index == 0)
			m_DominoFinish = false;

		yield return null;
	}
}
