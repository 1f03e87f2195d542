/*
 * A decoration part whose entry points characters claim one at a time through a bitmask. A claim
 * gives the character a RoutineParam holding the entry and end points plus copies of the start and
 * reverse routes moved into world space. Door, window and light methods change the part's visuals
 * as a character moves. Finish releases one claim and KillPlay releases all of them, and either
 * one closes every door once no claim is left. A light switched on by LightUp is switched off by
 * Update after m_LightTime seconds.
 */
using UnityEngine;

/// <summary>
/// たくさん扉のある家: pets go along a route through the house, opening and closing its doors and
/// windows, sit, sleep or jump on the way, and come back by the reverse route.
/// </summary>
public class ManyDoorHouse : DecopartsManager
{
	public enum ActionState
	{
		RUN,
		WALK,
		CRAWL,
		SIT,
		OUTSIDE_SIT,
		ACTION,			// その場で待つ
		SLEEP,
		NORMAL_JUMP,
		JUMP,			// 窓を飛び抜ける
	}

	/// <summary>
	/// 扉 (窓): sprites for open and closed, and the animations that open and close it.
	/// </summary>
	[System.Serializable]
	public class Door
	{
		public enum State { OPEN, CLOSE }

		public GameObject openObject;
		public GameObject closeObject;
		public Animation doorAnimation;
		public string openClip;
		public string closeClip;
		public Animation windowAnimation;
		public string windowOpenClip;
		public string windowCloseClip;

		/// <summary>
		/// Not serialized, so every door starts CLOSE; each of the three door event methods keeps
		/// it in step with what they show.
		/// </summary>
		[System.NonSerialized] public State DoorState = State.CLOSE;
	}

	[System.Serializable]
	public class Route
	{
		public Vector3 Point;			// 部品のローカル座標
		public ActionState State;
		public float ReachTime = 1f;
		public float JumpSpeed = 7.2f;
		public bool IsSetFront;
		public int DoorIndex;
		public bool DoorOpen;
		public bool DoorClose;
		public bool AnimeDoorOpen;
		public bool AnimeDoorClose;
		public bool AnimeWindowOpen;
		public bool AnimeWindowClose;
		public bool end;

		/// <summary>
		/// Every field of Route is a value type, so this shallow copy can be changed without
		/// touching the template.
		/// </summary>
		public Route Clone() { return (Route)MemberwiseClone(); }
	}

	public class RoutineParam
	{
		public Vector3 EntryPoint;		// 部品からの相対位置
		public Vector3 EndPoint;
		public Route[] StartRoute;
		public Route[] ReverseRoute;
		public int index;
		public int useFlag;
	}

	[SerializeField] private Vector3[] m_EntryPoints;
	[SerializeField] private Vector3 m_EndPoint;
	[SerializeField] private Route[] m_StartRoute;
	[SerializeField] private Route[] m_ReverseRoute;
	[SerializeField] private Door[] m_Doors;
	[SerializeField] private GameObject m_Light;			// 明かり
	[SerializeField] private float m_LightTime = 10f;		// 明かりがついている時間
	[SerializeField] private float m_MinPlayTime = 3f;
	[SerializeField] private float m_MaxPlayTime = 8f;
	[SerializeField] public bool UseAnimationDoor;			// 扉をアニメーションで開閉する
	[SerializeField] public float WaitTimeOnTop = 0.5f;
	[SerializeField] public Vector3 JumpOffset;

	/// <summary>
	/// Bit i is set while entry point i is claimed; with three entry points, all busy is 0b111 = 7.
	/// </summary>
	private int used;
	private float m_LightOffTime;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(m_EntryPoints); }
	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy() { return used == (1 << m_EntryPoints.Length) - 1; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return (used & (1 << entryPointIndex)) != 0; }

	public void Finish(int useFlag, int index)
	{
		// Clears only the caller's bit, so other claims stay; doors close only after the last
		// character leaves.
		used &= ~useFlag;
		if (used == 0)
		{
			_CloseAll();
		}
	}

	/// <summary>
	/// 部品が動かされた: everyone leaves and every door closes.
	/// </summary>
	public void KillPlay()
	{
		used = 0;
		_CloseAll();
	}

	void _CloseAll()
	{
		for (int i = 0; i < m_Doors.Length; i++)
		{
			// Passing close = true swaps to the closed sprites without playing any animation.
			DoorEvents(i, true);
		}
	}

	public Door GetCurrentDoor(int index) { return m_Doors[index]; }

	public float GetPlayTime() { return Random.Range(m_MinPlayTime, m_MaxPlayTime); }

	/// <summary>
	/// 扉を開ける/閉める (絵を切り替える)
	/// </summary>
	public void DoorEvents(int index, bool close)
	{
		Door door = m_Doors[index];
		door.DoorState = close ? Door.State.CLOSE : Door.State.OPEN;
		door.openObject.SetActive(!close);
		door.closeObject.SetActive(close);
	}

	public void DoorAnimeEvents(int index, bool close)
	{
		Door door = m_Doors[index];
		door.DoorState = close ? Door.State.CLOSE : Door.State.OPEN;
		door.doorAnimation.Play(close ? door.closeClip : door.openClip);
	}

	public void WindowAnimeEvents(int index, bool close)
	{
		Door door = m_Doors[index];
		door.DoorState = close ? Door.State.CLOSE : Door.State.OPEN;
		door.windowAnimation.Play(close ? door.windowCloseClip : door.windowOpenClip);
	}

	/// <summary>
	/// 扉のアニメーションの長さ
	/// </summary>
	public float GetAnimationClip(int index, bool close)
	{
		Door door = m_Doors[index];
		return _Length(door.doorAnimation, close ? door.closeClip : door.openClip);
	}

	public float GetAnimationWindowClip(int index, bool close)
	{
		Door door = m_Doors[index];
		return _Length(door.windowAnimation, close ? door.windowCloseClip : door.windowOpenClip);
	}

	static float _Length(Animation anim, string clip)
	{
		// The indexer returns null for a clip the Animation doesn't have, and the length then
		// counts as 0.
		AnimationState state = anim[clip];
		return state != null ? state.length : 0f;
	}

	/// <summary>
	/// 明かりをつける (しばらくすると消える)
	/// </summary>
	public void LightUp()
	{
		m_Light.SetActive(true);
		// Calling again while lit pushes the off time to m_LightTime from now.
		m_LightOffTime = Time.time + m_LightTime;
	}

	protected override void Update()
	{
		base.Update();
		// The activeSelf check stops SetActive(false) from being called every frame once the light
		// is already off.
		if (m_Light.activeSelf && Time.time >= m_LightOffTime)
		{
			m_Light.SetActive(false);
		}
	}

	Route[] _Normalize(Route[] routes)
	{
		// The serialized routes keep part-local points, and each claim gets its own converted
		// copies.
		return System.Array.ConvertAll(routes, r =>
		{
			Route c = r.Clone();
			c.Point = TransformPoint(r.Point);
			return c;
		});
	}

	protected override Param IsUsable(Character chara)
	{
		// The character's offset from the part, compared with each rotation-corrected entry point.
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < m_EntryPoints.Length; ++i)
		{
			int flag = 1 << i;
			Vector3 entry = RevisionTurn(m_EntryPoints[i]);
			// Skips entries that are already claimed or too far away; squared lengths avoid a
			// square root.
			if ((used & flag) != 0 || (entry - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			// The lowest free entry in range wins and is marked busy before the param is built.
			used |= flag;
			RoutineParam param = new RoutineParam();
			param.EntryPoint = entry;
			param.EndPoint = RevisionTurn(m_EndPoint);
			param.StartRoute = _Normalize(m_StartRoute);
			param.ReverseRoute = _Normalize(m_ReverseRoute);
			param.index = i;
			param.useFlag = flag;
			return CreateParam(CharacterState.Decoparts_ManyDoorHouse, param);
		}
		// No entry was both free and in range, so the character can't use the part.
		return null;
	}
}
