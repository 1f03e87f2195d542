/*
 * Lets characters claim viewing spots at the entry points, one bit each in used, with m_Users
 * recording who holds each spot. IsUsable gives a character the first free spot within
 * ENTRY_DISTANCE_LIMIT_SQR of it. The useFlag and index it returns must come back to Finish with
 * the same character, which frees the spot only for its holder.
 */
using UnityEngine;

/// <summary>
/// 雪だるま: pets come up to it, look at it and are glad.
/// </summary>
public class Winter17SnowMan : DecopartsManager
{
	public enum ActionType
	{
		APPROACH,	// 近寄って眺める
		NUM,
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public ActionType actionType;
		public int useFlag;
		public int index;
	}

	/// <summary>
	/// 移動ルート
	/// </summary>
	public class RouteParam
	{
		public Vector3[] points;
	}

	[SerializeField] private Vector3[] entryPoints;

	private int used;
	/// <summary>
	/// Indexed like entryPoints and sized in Awake.
	/// </summary>
	private Character[] m_Users;	// 入口ごとの利用キャラ

	protected override void Awake()
	{
		base.Awake();
		used = 0;
		m_Users = new Character[entryPoints.Length];
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy() { return used != 0; }
	public override bool IsAllBusy() { return used == (1 << entryPoints.Length) - 1; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return (used & (1 << entryPointIndex)) != 0; }

	/// <summary>
	/// Frees the spot, but only for the character that took it.
	/// </summary>
	public void Finish(int useFlag, Character chara, int index)
	{
		// A Finish call from another character, or one made after the spot was already freed,
		// leaves the spot as it is.
		if (m_Users[index] != chara)
		{
			return;
		}
		m_Users[index] = null;
		used &= ~useFlag;
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			int flag = 1 << i;
			if ((used & flag) != 0 || (RevisionTurn(entryPoints[i]) - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			used |= flag;
			m_Users[i] = chara;
			RoutineParam param = new RoutineParam();
			// The distance check uses the RevisionTurn point, but the stored entry point comes
			// from TransformPoint.
			param.entryPoint = TransformPoint(entryPoints[i]);
			param.actionType = ActionType.APPROACH;
			param.useFlag = flag;
			param.index = i;
			return CreateParam(CharacterState.Decoparts_Winter17SnowMan, param);
		}
		return null;
	}
}
