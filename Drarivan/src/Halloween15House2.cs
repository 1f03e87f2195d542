/*
 * Runs a haunted-house decoration for one character at a time. IsUsable checks that the character
 * is near the entry point, marks the house as taken, and returns a RoutineParam holding
 * world-space copies of the outward and return routes. While the character walks, GimikEventCall
 * either toggles the lights or plays the gimmick animations forwards or backwards for a given
 * time. Finish clears the use flag and turns the lights off once no user remains. StopAllGimik
 * stops pending animations and switches the lights off at once.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ハロウィンのおばけ屋敷: 猫が経路をたどり、途中の仕掛け(明かりのスイッチ、動く仕掛け)を動かし、
/// 引き返す所からは帰りの経路で戻る。一度に一匹。
/// </summary>
public class Halloween15House2 : DecopartsManager
{
	public enum ActionType
	{
		NONE,
		WALK,
		RUN,
		JUMP,
		ACTION,		// 仕掛けを動かす
		WAIT,
		SLEEP,
		SIT,
	}

	public enum GimikType
	{
		NONE,
		LIGHT,		// 明かりのスイッチ
		ANIMATION,	// 動く仕掛け
	}

	/// <summary>
	/// 経路の1座標
	/// </summary>
	[System.Serializable]
	public class Route
	{
		public Vector3 p;					// 目標座標 (部品のローカル座標)
		public ActionType actionType;
		public GimikType gimikType;
		public float waitTime;				// 仕掛けを動かすまでの時間、仕掛けが動く時間
		public float actionTime;			// 寝る・座る場所へ移る時間
		public bool reversePoint;			// 引き返す所
		public bool end;					// 行動終了

		/// <summary>
		/// MemberwiseClone makes a shallow copy, but every Route field is a value type, so a change
		/// to the clone never reaches the serialized route.
		/// </summary>
		public Route Clone() { return (Route)MemberwiseClone(); }
	}

	public class RoutineParam
	{
		public Route[] routes;	// 行きの経路
		public Route[] exit;	// 帰りの経路
		public Vector3 entryPoint;
		public int useFlag;
	}

	[SerializeField] private Vector3 m_EntryPoint;
	[SerializeField] private Route[] m_Routes = new Route[0];
	[SerializeField] private Route[] m_Exit = new Route[0];
	[SerializeField] private GameObject[] m_LightOnObjects = new GameObject[0];
	[SerializeField] private GameObject[] m_LightOffObjects = new GameObject[0];
	[SerializeField] private Animation[] m_GimikAnimations = new Animation[0];
	[SerializeField] public Vector3 baseOffset = new Vector3(0f, 0f, 0.012f);	// 基準オフセット値
	[SerializeField] public Vector3 jumpOffset;									// ジャンプ地点オフセット値
	[SerializeField] public float jumpSpeed = 7.2f;
	[SerializeField] public float waitTimeOnTop = 0.5f;
	[SerializeField] public float minPlayTime = 5f;								// 寝る・待つ時間
	[SerializeField] public float maxPlayTime = 10f;

	/// <summary>
	/// Used as a bit mask that Finish clears with the caller's flag. Only bit 1 is ever set here,
	/// so any non-zero value means the house is taken.
	/// </summary>
	private int used;
	private bool m_Lighting;

	public bool Lighting
	{
		get { return m_Lighting; }
		// All on objects and all off objects are set on every assignment, even when the value is
		// unchanged, so setting false on Finish always matches the objects to the flag.
		set
		{
			m_Lighting = value;
			foreach (var obj in m_LightOnObjects) obj.SetActive(value);
			foreach (var obj in m_LightOffObjects) obj.SetActive(!value);
		}
	}

	public override Vector3[] GetEntryPoints() { return RevisionTurn(new Vector3[] { m_EntryPoint }); }
	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy() { return used != 0; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return used != 0; }

	protected virtual CharacterState UseState { get { return CharacterState.Decoparts_Halloween15House2; } }

	public void Finish(int useFlag)
	{
		// Only the bits in useFlag are cleared. With used 1 and useFlag 1 the result is 0, which
		// turns the lights off.
		used &= ~useFlag;
		if (used == 0)
		{
			Lighting = false;
		}
	}

	/// <summary>
	/// 仕掛けを動かす。明かりは押すたびに切り替わり、動く仕掛けは time 秒動く(帰りは逆に動く)
	/// </summary>
	public void GimikEventCall(GimikType type, float time, bool reverse)
	{
		switch (type)
		{
		case GimikType.LIGHT:
			Lighting = !Lighting;
			break;
		case GimikType.ANIMATION:
			StartCoroutine(_PlayGimik(time, reverse));
			break;
		}
	}

	/// <summary>
	/// Each animation with a clip starts at time 0 with speed 1, or, in reverse, at its clip length
	/// with speed -1. After time seconds every animation is stopped wherever it has reached,
	/// including those skipped for having no clip.
	/// </summary>
	IEnumerator _PlayGimik(float time, bool reverse)
	{
		foreach (var anim in m_GimikAnimations)
		{
			if (anim.clip == null)
			{
				continue;
			}
			anim.Play();
			AnimationState state = anim[anim.clip.name];
			state.speed = reverse ? -1f : 1f;
			state.time = reverse ? state.length : 0f;
		}
		yield return new WaitForSeconds(time);
		foreach (var anim in m_GimikAnimations) anim.Stop();
	}

	public void StopAllGimik()
	{
		// Cancels any _PlayGimik still waiting, so a later Stop from that coroutine cannot reach
		// animations that are reused afterwards.
		StopAllCoroutines();
		foreach (var anim in m_GimikAnimations) anim.Stop();
		Lighting = false;
	}

	/// <summary>
	/// Returns copies with each point moved from the part's local coordinates through
	/// TransformPoint, leaving m_Routes and m_Exit untouched for the next user.
	/// </summary>
	Route[] _Normalize(Route[] routes)
	{
		return System.Array.ConvertAll(routes, r =>
		{
			Route c = r.Clone();
			c.p = TransformPoint(r.p);
			return c;
		});
	}

	protected override Param IsUsable(Character chara)
	{
		if (used != 0)
		{
			return null;
		}
		// The character offset from the part is compared with the rotated entry point. The squared
		// distance is tested against a squared limit, so no square root is needed.
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		if ((RevisionTurn(m_EntryPoint) - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}
		// The house is marked taken before the param is built. The useFlag of 1 placed in the
		// param is the value Finish expects back.
		used = 1;
		RoutineParam param = new RoutineParam();
		param.routes = _Normalize(m_Routes);
		param.exit = _Normalize(m_Exit);
		param.entryPoint = TransformPoint(m_EntryPoint);
		param.useFlag = used;
		return CreateParam(UseState, param);
	}
}
