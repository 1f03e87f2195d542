/*
 * A stage that gathers several characters onto routes and then drives a shared show of fire,
 * lights, fireworks and BGM. Awake builds the entry points from routeParam, whose order fixes each
 * route's bit. IsUsable claims bits in m_Used, and the first claimant rolls the stairs dance,
 * switches the lights off and starts fading the fire. Update counts seconds while route 0 is
 * claimed, and it locks out new users once every claimed route has reported ready through SetReady
 * or 15 seconds have passed. FireUpdate and LightUpdate advance the states set by ReqFireState and
 * ReqLight. Clear resets everything when the last user finishes and on any position or turn
 * change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Sports16Stage : DecopartsManager
{
	public class RoutineParam
	{
		public ActionType actionType;

		public Vector3 entryPoint;

		public Vector3 actionPoint;

		public int index;

		/// <summary>
		/// The single bit 1 &lt;&lt; index, to be passed back to Finish.
		/// </summary>
		public int useFlag;

		public RouteParam routeParam;
	}

	[Serializable]
	public class RouteParam
	{
		public ActionType type;

		public Vector3 entryPoint;

		public Vector3[] path;
	}

	[Serializable]
	public class FireWorksDefine
	{
		public Fireworks Prefab;

		/// <summary>
		/// The chance out of 100, rolled every frame during BIG_START, of spawning one extra
		/// firework.
		/// </summary>
		public int RandomPercent;

		public List<Vector3> PositionList;
	}

	public enum ActionType
	{
		FIRE,
		STAIRS_1,
		STAIRS_2,
		STAIRS_3,
		STAGE_1,
		STAGE_2,
		STAGE_3,
		STAGE_4,
		GUEST_LEFT_1,
		GUEST_LEFT_2,
		GUEST_LEFT_3,
		GUEST_LEFT_4,
		GUEST_RIGHT_1,
		GUEST_RIGHT_2,
		GUEST_RIGHT_3,
		GUEST_RIGHT_4,
		NUM
	}

	public enum FIRE_STATE
	{
		WAIT,
		SMALL_START,
		BIG_START,
		STOP,
		NUM
	}

	public enum LIGHT_STATE
	{
		WAIT,
		ROLL,
		ALL,
		NUM
	}

	/// <summary>
	/// The number of fireworks spawned at once when BIG_START is requested.
	/// </summary>
	private static int FIREWORKS_COUNT = 5;

	/// <summary>
	/// Durations in seconds of the fire's fade-in, growth and fade-out.
	/// </summary>
	private const float FireStartTime = 0.2f;

	private const float FireBigStartTime = 0.25f;

	private const float FireStopTime = 1f;

	public RouteParam[] routeParam;

	public exSprite fireSpriteAnim;

	public exSprite[] lightSprite;

	public FireWorksDefine m_FireWorksDefine;

	/// <summary>
	/// One bit per claimed route. m_Ready holds the bits reported through SetReady(true).
	/// </summary>
	private int m_Used;

	private int m_Ready;

	private bool m_LockFlag;

	private float m_TimeOut;

	private int m_PrevUsed;

	private float m_WaitTime;

	private float m_WaitTimeMax;

	private Vector3[] m_EntryPoints;

	private float m_FireAnimTime;

	private FIRE_STATE m_FireState;

	/// <summary>
	/// Alpha 0, so the fire is fully transparent.
	/// </summary>
	private Color FireDefColor = new Color(1f, 1f, 1f, 0f);

	private Color FireColor = new Color(1f, 1f, 1f, 1f);

	private LIGHT_STATE m_LightState;

	private float m_LightTime;

	private int m_LightIndex;

	private int m_LightOldIndex;

	private CharaAnime m_StairsAnime;

	private List<Character> m_CharaList = new List<Character>();

	/// <summary>
	/// The fire's full scale, captured in Awake. The small fire uses half of it.
	/// </summary>
	private Vector2 m_FireScale = Vector2.one;

	private void Clear()
	{
		m_Used = 0;
		m_Ready = 0;
		m_LockFlag = false;
		m_TimeOut = 0f;
		m_PrevUsed = 0;
		m_WaitTime = 0f;
		m_WaitTimeMax = 0f;
		m_FireAnimTime = 0f;
		m_FireState = FIRE_STATE.WAIT;
		m_LightState = LIGHT_STATE.WAIT;
		m_LightTime = 0f;
		m_LightIndex = 0;
		// Starts at the last light, so the first roll step switches that light off.
		m_LightOldIndex = lightSprite.Length - 1;
		m_StairsAnime = CharaAnime.None;
		m_CharaList.Clear();
		if (fireSpriteAnim != null)
		{
			fireSpriteAnim.color = FireColor;
		}
		// Switches every light on. The light state was already set to WAIT above.
		SetLight(act: true);
		aStopBGM();
	}

	public void aPlayBGM()
	{
		PlayBGM(true);
	}

	public void aStopBGM()
	{
		StopBGM();
	}

	public bool IsLightState(LIGHT_STATE state)
	{
		if (m_LightState == state)
		{
			return true;
		}
		return false;
	}

	private void SetLight(bool act)
	{
		// Only switching the lights off forces WAIT.
		if (!act)
		{
			m_LightState = LIGHT_STATE.WAIT;
		}
		if (lightSprite == null)
		{
			return;
		}
		for (int i = 0; i < lightSprite.Length; i++)
		{
			if (lightSprite[i] != null)
			{
				lightSprite[i].gameObject.SetActive(act);
			}
		}
	}

	public RouteParam GetRouteParam(ActionType type)
	{
		for (int i = 0; i < routeParam.Length; i++)
		{
			if (routeParam[i].type == type)
			{
				return routeParam[i];
			}
		}
		return null;
	}

	public override Vector3[] GetEntryPoints()
	{
		// Every entry point is reported at this object's origin, matching IsUsable, which tests
		// RevisionTurn(Vector3.zero) for every index.
		Vector3[] points = new Vector3[m_EntryPoints.Length];
		for (int i = 0; i < points.Length; i++)
		{
			points[i] = Vector3.zero;
		}
		return points;
	}

	protected override void Awake()
	{
		base.Awake();
		m_EntryPoints = new Vector3[routeParam.Length];
		for (int i = 0; i < routeParam.Length; i++)
		{
			m_EntryPoints[i] = routeParam[i].entryPoint;
		}
		if (fireSpriteAnim != null)
		{
			m_FireScale = fireSpriteAnim.scale;
		}
		SoundDelayLoad(SoundManager.SE.Sports16Stage);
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
		// When this releases the last claim, the whole stage is reset.
		m_Used &= ~useFlag;
		if (m_CharaList.Contains(chara))
		{
			chara.transform.localRotation = Quaternion.identity;
			m_CharaList.Remove(chara);
		}
		if (m_Used == 0)
		{
			Clear();
		}
	}

	/// <summary>
	/// Passing false releases the route's claim in m_Used and leaves m_Ready unchanged.
	/// </summary>
	public void SetReady(bool act, int index)
	{
		int bit = 1 << index;
		if (act)
		{
			m_Ready |= bit;
		}
		else
		{
			m_Used &= ~bit;
		}
	}

	/// <summary>
	/// Tests m_Used, so this is true as soon as the route is claimed.
	/// </summary>
	public bool IsReady(int index)
	{
		int bit = 1 << index;
		if ((bit & m_Used) != 0)
		{
			return true;
		}
		return false;
	}

	public bool IsTimeOut()
	{
		if (m_TimeOut >= 15f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// For example, m_Used 0b101 with m_Ready 0b101 is true. Any extra bit in m_Ready makes it
	/// false.
	/// </summary>
	public bool IsAllReady()
	{
		if (m_Used != 0 && m_Used == m_Ready)
		{
			return true;
		}
		return false;
	}

	protected override Param IsUsable(Character chara)
	{
		if (m_LockFlag)
		{
			return null;
		}
		Vector3 charaPos = chara.transform.localPosition - base.transform.localPosition;
		for (int i = 0; i < m_EntryPoints.Length; i++)
		{
			int index = i;
			// Every index tests the same point, so a character in reach takes the lowest free bit.
			Vector3 entryPoint = RevisionTurn(Vector3.zero);
			int useFlag = 1 << index;
			if ((useFlag & m_Used) != 0)
			{
				continue;
			}
			// Compares only x and y. A squared distance up to 1.3 counts as in reach.
			Vector2 v = new Vector2(entryPoint.x - charaPos.x, (entryPoint - charaPos).y);
			float sqrMagnitude = v.sqrMagnitude;
			if (sqrMagnitude > 1.3f)
			{
				continue;
			}
			// The first claimant starts the show.
			if (m_Used == 0)
			{
				UpdateStairsAnime();
				SetLight(act: false);
				ReqFireState(FIRE_STATE.STOP);
			}
			m_Used |= useFlag;
			RoutineParam routineParam = new RoutineParam();
			routineParam.index = index;
			routineParam.useFlag = useFlag;
			routineParam.entryPoint = TransformPoint(m_EntryPoints[index]);
			routineParam.actionType = routeParam[index].type;
			// Returns the first route with this type, which is routeParam[index] itself unless an
			// earlier route shares the type.
			routineParam.routeParam = GetRouteParam(routeParam[index].type);
			if (!m_CharaList.Contains(chara))
			{
				m_CharaList.Add(chara);
			}
			return CreateParam(CharacterState.Decoparts_Sports16Stage, routineParam);
		}
		return null;
	}

	protected override void Update()
	{
		base.Update();
		// The timer is reset only by Clear.
		if (IsReady(0))
		{
			m_TimeOut += Time.deltaTime;
		}
		if (IsAllReady() || IsTimeOut())
		{
			// The lock holds until Clear.
			m_LockFlag = true;
		}
		FireUpdate();
		LightUpdate();
	}

	public void ReqFireState(FIRE_STATE state)
	{
		if (state == FIRE_STATE.BIG_START)
		{
			m_FireAnimTime = 0f;
			PlayFireworks();
		}
		m_FireState = state;
	}

	private void FireUpdate()
	{
		switch (m_FireState)
		{
		case FIRE_STATE.WAIT:
			break;
		case FIRE_STATE.SMALL_START:
			m_FireAnimTime += Time.deltaTime;
			if (FireStartTime <= m_FireAnimTime)
			{
				m_FireAnimTime = FireStartTime;
			}
			// The fire shows at half scale and fades in. For example, 0.1 seconds into the fade
			// gives alpha 0.5.
			fireSpriteAnim.scale = m_FireScale * 0.5f;
			fireSpriteAnim.color = Color.Lerp(FireDefColor, FireColor, m_FireAnimTime / FireStartTime);
			break;
		case FIRE_STATE.BIG_START:
			m_FireAnimTime += Time.deltaTime;
			if (FireBigStartTime <= m_FireAnimTime)
			{
				m_FireAnimTime = FireBigStartTime;
			}
			// Grows from half to full scale over 0.25 seconds, with a chance each frame of a
			// random firework.
			fireSpriteAnim.scale = Vector2.Lerp(m_FireScale * 0.5f, m_FireScale, m_FireAnimTime / FireBigStartTime);
			PlayFireworksRandome();
			break;
		case FIRE_STATE.STOP:
			m_FireAnimTime += Time.deltaTime;
			if (FireStopTime <= m_FireAnimTime)
			{
				m_FireAnimTime = FireStopTime;
			}
			// Fades the alpha out over 1 second and leaves the scale as it is.
			fireSpriteAnim.color = Color.Lerp(FireColor, FireDefColor, m_FireAnimTime / FireStopTime);
			break;
		}
	}

	public void ReqLight(LIGHT_STATE state)
	{
		if (state == LIGHT_STATE.ROLL)
		{
			// Only the old index is reset. m_LightIndex carries on from where it stopped.
			m_LightOldIndex = lightSprite.Length - 1;
		}
		m_LightState = state;
	}

	private void LightUpdate()
	{
		switch (m_LightState)
		{
		case LIGHT_STATE.WAIT:
			break;
		case LIGHT_STATE.ROLL:
			m_LightTime += Time.deltaTime;
			// Every 0.1 seconds the next light turns on and the previous one turns off, wrapping
			// around. With 4 lights: 0 on and 3 off, then 1 on and 0 off.
			if (0.1f <= m_LightTime)
			{
				lightSprite[m_LightIndex].gameObject.SetActive(true);
				lightSprite[m_LightOldIndex].gameObject.SetActive(false);
				m_LightOldIndex = m_LightIndex;
				m_LightIndex++;
				if (lightSprite.Length <= m_LightIndex)
				{
					m_LightIndex = 0;
				}
				m_LightTime = 0f;
			}
			break;
		case LIGHT_STATE.ALL:
			if (lightSprite != null)
			{
				for (int i = 0; i < lightSprite.Length; i++)
				{
					if (lightSprite[i] != null && !lightSprite[i].gameObject.activeInHierarchy)
					{
						lightSprite[i].gameObject.SetActive(true);
					}
				}
			}
			break;
		}
	}

	private void UpdateStairsAnime()
	{
		int roll = UnityEngine.Random.Range(0, 100);
		// The integer Range gives 0 to 99. That is 34 values for Sing (0–33), 33 for HipDance and
		// 33 for FastTurn.
		if (roll <= 33)
		{
			m_StairsAnime = CharaAnime.Sing;
		}
		else if (roll <= 66)
		{
			m_StairsAnime = CharaAnime.HipDance;
		}
		else
		{
			m_StairsAnime = CharaAnime.FastTurn;
		}
	}

	public CharaAnime GetStairsAnime()
	{
		return m_StairsAnime;
	}

	public void PlayFireworks()
	{
		for (int i = 0; i < FIREWORKS_COUNT; i++)
		{
			GenerateFireworks();
		}
	}

	public void PlayFireworksRandome()
	{
		// An integer from 0 to 99. A RandomPercent of 10 passes for rolls 0 to 9, a 10% chance per
		// frame.
		float roll = UnityEngine.Random.Range(0, 100);
		if (roll < m_FireWorksDefine.RandomPercent)
		{
			GenerateFireworks();
		}
	}

	private void GenerateFireworks()
	{
		int index = UnityEngine.Random.Range(0, m_FireWorksDefine.PositionList.Count);
		Fireworks fireworks = UnityEngine.Object.Instantiate(m_FireWorksDefine.Prefab);
		// Placed under the Root/Fireworks child, at a randomly chosen local position from
		// PositionList.
		fireworks.transform.parent = base.transform.FindChild("Root/Fireworks");
		fireworks.transform.localPosition = m_FireWorksDefine.PositionList[index];
		fireworks.gameObject.SetActive(true);
	}
}
