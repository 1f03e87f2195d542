/*
 * Admits one pet at a time. IsUsable claims the single use bit and stores a route for that
 * character in m_Pending. Assign later hands that same route over, building a fresh one if none is
 * waiting. Finish clears both the bit and the flag that Accept sets.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 高台の神社: one pet at a time climbs the steps along a set route, rings the bell and worships,
/// then comes back down.
/// </summary>
public class ShrineUpland : DecopartsManager
{
	public enum MoveState
	{
		WAIT,		// 祈りモーションへの移行待ち
		ACTION,		// 経路を進む
		FINISH,		// 戻る
		ABORT,
	}

	/// <summary>
	/// 経路の1歩
	/// </summary>
	[System.Serializable]
	public class ActionParam
	{
		public Vector3 p;				// 行き先 (部品のローカル座標)
		public CharaAnime anime;		// 移動中/停止中のアニメ
		public float speed = 1f;
		public float charaRotate;
		public bool isRight;			// 向きを反転する
		public bool isFront;
		public bool isStay;				// その場で止まって演じる
		public bool isEnd;				// 戻る時はここまで

		public ActionParam Clone() { return (ActionParam)MemberwiseClone(); }
	}

	public class RoutineParam
	{
		public List<ActionParam> actions;
		public Vector3 endPoint;
		public Vector3 exitPoint;
		public int useMask;
	}

	[SerializeField] private Vector3 m_EntryPoint;
	[SerializeField] private Vector3 m_EndPoint;
	[SerializeField] private Vector3 m_ExitPoint;
	[SerializeField] private List<ActionParam> m_Actions = new List<ActionParam>();
	[SerializeField] private Animation m_BellAnimation;

	private int m_UseBit;
	private bool m_Accepted;
	private Dictionary<Character, RoutineParam> m_Pending = new Dictionary<Character, RoutineParam>();

	public override Vector3[] GetEntryPoints() { return RevisionTurn(new Vector3[] { m_EntryPoint }); }
	public override bool IsBusy() { return m_UseBit != 0; }
	public override bool IsAllBusy() { return m_UseBit != 0; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return m_UseBit != 0; }
	/// <summary>
	/// Follows m_Accepted, so it turns true on Accept and false on Finish rather than tracking the
	/// bell animation.
	/// </summary>
	public override bool IsPlayingAnimation() { return m_Accepted; }

	/// <summary>
	/// Hands the character the route made for it when it was let in.
	/// </summary>
	public RoutineParam Assign(Character chara)
	{
		RoutineParam param;
		// A character with no pending route still gets one, but no use bit is set for it here.
		if (!m_Pending.TryGetValue(chara, out param))
		{
			param = _CreateParam();
		}
		// Removing the entry means a second Assign for the same character builds a new route.
		m_Pending.Remove(chara);
		return param;
	}

	/// <summary>
	/// 参拝者が来た
	/// </summary>
	public void Accept()
	{
		m_Accepted = true;
	}

	public void Finish(int useMask)
	{
		m_UseBit &= ~useMask;
		m_Accepted = false;
	}

	public void PlayBellAnimation()
	{
		m_BellAnimation.Play();
	}

	public void StopBellAnimation()
	{
		m_BellAnimation.Stop();
	}

	RoutineParam _CreateParam()
	{
		RoutineParam param = new RoutineParam();
		// Each step is cloned before its point is moved to world space, so the serialized
		// m_Actions keep their local points.
		param.actions = m_Actions.ConvertAll(a =>
		{
			ActionParam c = a.Clone();
			c.p = TransformPoint(a.p);
			return c;
		});
		param.endPoint = TransformPoint(m_EndPoint);
		param.exitPoint = TransformPoint(m_ExitPoint);
		// Always bit 0, since there is only one entry point.
		param.useMask = 1;
		return param;
	}

	protected override Param IsUsable(Character chara)
	{
		if (m_UseBit != 0)
		{
			return null;
		}
		Vector3 distance = chara.transform.localPosition - transform.localPosition;
		if ((RevisionTurn(m_EntryPoint) - distance).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}
		RoutineParam param = _CreateParam();
		m_UseBit = param.useMask;
		// The indexer assignment replaces any route already waiting for this character.
		m_Pending[chara] = param;
		return CreateParam(CharacterState.Decoparts_ShrineUpland, param);
	}
}
