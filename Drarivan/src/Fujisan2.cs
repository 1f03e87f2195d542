/*
 * Climbing decoration that lets up to maxUseCount characters climb at once, each holding one bit
 * of m_UseMask. IsUsable claims the lowest free bit for a character standing near the turned entry
 * point. It builds a RoutineParam whose climb, summit, slide-start and slide points are shifted by
 * baseOffset times that bit index and put through TransformPoint, while the entry and exit points
 * are not shifted. The param goes to the Decoparts_ClimbMt state, and Finish with the same useFlag
 * frees the slot.
 */
using UnityEngine;

/// <summary>
/// 富士山(登山): 猫が登山道を登り、頂上でポーズをとってから、すべる経路で降りてくる。
/// 同時に maxUseCount 匹まで登れ、番号ごとに baseOffset ずつずらす。
/// </summary>
public class Fujisan2 : DecopartsManager
{
	public enum MoveType
	{
		Walk,
		Slide,
	}

	[System.Serializable]
	public class Route
	{
		public Vector3 p;				// 目標座標 (部品のローカル座標)
		public MoveType moveType;
		public float slideSpeed = 1f;
		public float charaRotate;
		public bool front;
		public bool reverseLR;
		public bool end;

		/// <summary>
		/// Every field is a value type, so this shallow copy is a full copy.
		/// </summary>
		public Route Clone() { return (Route)MemberwiseClone(); }
	}

	public class RoutineParam
	{
		public int useFlag;
		public Vector3 entryPoint;
		public Vector3[] toActionPoints;	// 頂上までの登山道
		public Vector3 actionPoint;			// 頂上
		public Vector3 startSlidePoint;		// 降り始める所
		public Route[] slide;				// 降りる経路
		public Vector3 exitPoint;
		public int climbTiredCount;			// ここまでは走って登り、その先は歩く
	}

	public Vector3 entryPoint;
	public Vector3[] toActionPoints = new Vector3[0];
	public Vector3 actionPoint;
	public Vector3 startSlidePoint;
	public Route[] slide = new Route[0];
	public Vector3 exitPoint;
	public int climbTiredCount = 2;
	public Vector3 sitdownOffset;
	public float sitdownTime = 0.3f;
	public int maxUseCount = 2;
	public Vector3 baseOffset = new Vector3(-0.2f, -0.1f, 0.012f);	// 番号ごとのずれ

	private int m_UseMask;

	public override Vector3[] GetEntryPoints() { return new Vector3[] { RevisionTurn(entryPoint) }; }
	public override bool IsBusy() { return m_UseMask != 0; }
	/// <summary>
	/// With maxUseCount 2 the full mask is (1 &lt;&lt; 2) - 1 = 3, binary 11.
	/// </summary>
	public override bool IsAllBusy() { return m_UseMask == (1 << maxUseCount) - 1; }
	public override bool IsPlayingAnimation() { return IsAllBusy(); }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return IsAllBusy(); }

	public void Finish(int useFlag)
	{
		// Clearing only the given bits frees that slot, and other climbers keep theirs.
		m_UseMask &= ~useFlag;
	}

	/// <summary>
	/// 動かされた時は山のアニメーションを止める
	/// </summary>
	public void OnDecopartsMoving()
	{
		Animation anim = GetComponent<Animation>();
		if (anim != null)
		{
			anim.Stop();
		}
	}

	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		Vector3 v = chara.transform.localPosition - transform.localPosition;
		if ((RevisionTurn(entryPoint) - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}
		// The lowest free number is used; its points are shifted by baseOffset times the number.
		int index = 0;
		while ((m_UseMask & (1 << index)) != 0)
		{
			index++;
		}
		m_UseMask |= 1 << index;
		// For index 1 with the default baseOffset, every shifted point moves by (-0.2, -0.1,
		// 0.012). Index 0 is not shifted.
		Vector3 offset = baseOffset * index;
		RoutineParam param = new RoutineParam();
		param.useFlag = 1 << index;
		param.entryPoint = TransformPoint(entryPoint);
		param.toActionPoints = System.Array.ConvertAll(toActionPoints, p => TransformPoint(p + offset));
		param.actionPoint = TransformPoint(actionPoint + offset);
		param.startSlidePoint = TransformPoint(startSlidePoint + offset);
		param.slide = System.Array.ConvertAll(slide, r =>
		{
			// Cloning leaves the serialized slide routes untouched while each copy gets its own
			// transformed point.
			Route c = r.Clone();
			c.p = TransformPoint(r.p + offset);
			return c;
		});
		param.exitPoint = TransformPoint(exitPoint);
		param.climbTiredCount = climbTiredCount;
		return CreateParam(CharacterState.Decoparts_ClimbMt, param);
	}
}
