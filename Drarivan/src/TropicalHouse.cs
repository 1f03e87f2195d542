/*
 * IsUsable offers the house to a pet only when nobody is using it and the pet stands close enough
 * to the turned entry point. The pet then gets the climbing, in-house and descending routes as
 * world-space copies, and the part is marked used. Finish clears that use bit and closes the door
 * if it was left open. OpenDoor and CloseDoor are coroutines that end when the door animation
 * stops playing.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 南国の家: a pet climbs along the outside route; on the way it may crawl into the house through
/// the door (opening and closing it) and play there, or turn back, before jumping down again.
/// </summary>
public class TropicalHouse : DecopartsManager
{
	public enum ActionType
	{
		WALK,
		LOW_WALK,	// はって進む
		RUN,
		JUMP,
	}

	/// <summary>
	/// 経路の1座標
	/// </summary>
	[System.Serializable]
	public class Route
	{
		public Vector3 p;					// 目標座標 (部品のローカル座標)
		public ActionType actionType;
		public float charaRotate;
		public float runningSpeed = 1.0f;
		public bool inSideDoorAction;		// 扉の所
		public bool closeDoorAction;		// 扉を閉める所
		public bool reversePoint;			// 引き返せる所
		public bool end;					// 行動終了

		/// <summary>
		/// Every field of Route is a value type, so the shallow copy is fully independent of the
		/// serialized original.
		/// </summary>
		public Route Clone() { return (Route)MemberwiseClone(); }
	}

	public class RoutineParam
	{
		public Route[] routes;	// 登る経路
		public Route[] action;	// 家の中の経路
		public Route[] exit;	// 降りる経路
		public Vector3 entryPoint;
		public int useFlag;
	}

	[SerializeField] private Vector3 m_EntryPoint;
	[SerializeField] private Route[] m_Routes;
	[SerializeField] private Route[] m_Action;
	[SerializeField] private Route[] m_Exit;
	[SerializeField] private Animation m_DoorAnimation;
	[SerializeField] public Vector3 baseOffset = new Vector3(0f, 0f, 0.012f);	// 基準オフセット値
	[SerializeField] public Vector3 reverseBaseOffset;							// 家から出る時のオフセット
	[SerializeField] public Vector3 jumpOffset;									// ジャンプ地点オフセット値
	[SerializeField] public float jumpSpeed = 7.2f;
	[SerializeField] public float waitTimeOnTop = 0.5f;
	[SerializeField] public float minPlayTime = 5f;								// 家の中で遊ぶ時間
	[SerializeField] public float maxPlayTime = 10f;
	[SerializeField] public int roomPersent = 50;								// 家に入る確率
	[SerializeField] public int reverseParsent = 30;							// 引き返す確率

	[System.NonSerialized] public bool isDoorOpend;
	/// <summary>
	/// This holds use bits, and IsUsable only ever sets 1. The busy checks all treat any nonzero
	/// value as busy.
	/// </summary>
	private int used;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(new Vector3[] { m_EntryPoint }); }
	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy() { return used != 0; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return used != 0; }

	public void Finish(int useFlag)
	{
		// For example, used 1 and Finish(1) give 0, and the door closes if it is open. Finish(0)
		// changes nothing.
		used &= ~useFlag;
		if (used == 0 && isDoorOpend)
		{
			StartCoroutine(CloseDoor());
		}
	}

	public IEnumerator OpenDoor()
	{
		// The flag is set before the animation plays, so a Finish during the opening still closes
		// the door.
		isDoorOpend = true;
		m_DoorAnimation.Play("TropicalHouse_DoorOpen");
		while (m_DoorAnimation.isPlaying)
		{
			yield return null;
		}
	}

	public IEnumerator CloseDoor()
	{
		isDoorOpend = false;
		m_DoorAnimation.Play("TropicalHouse_DoorClose");
		while (m_DoorAnimation.isPlaying)
		{
			yield return null;
		}
	}

	Route[] _Normalize(Route[] routes)
	{
		// Copies are converted so that the serialized routes keep their local coordinates for the
		// next visit.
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
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		// The pet's offset from the part is compared with the entry point turned by RevisionTurn;
		// beyond ENTRY_DISTANCE_LIMIT_SQR, as a squared distance, the house is refused.
		if ((RevisionTurn(m_EntryPoint) - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}
		// The house is marked used before the routes are built, so no second pet can be accepted.
		used = 1;
		RoutineParam param = new RoutineParam();
		param.routes = _Normalize(m_Routes);
		param.action = _Normalize(m_Action);
		param.exit = _Normalize(m_Exit);
		param.entryPoint = TransformPoint(m_EntryPoint);
		param.useFlag = used;
		return CreateParam(CharacterState.Decoparts_TropicalHouse, param);
	}
}
