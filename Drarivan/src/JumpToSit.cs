/*
 * Decoration part with a single landing point per routine. Reservations set bits in used, which
 * the busy queries read and Finish clears with the returned useFlag. Without simultaneousUse, one
 * reservation makes the whole part busy. IsUsable picks the first free entry point near the
 * character and copies the m_Param[0] template. It converts the copy's points with RevisionTurn
 * and fills in the slot bit and sit-time range before passing it to CreateParam.
 */
using UnityEngine;

public class JumpToSit : DecopartsManager
{
	[SerializeField]
	private bool							simultaneousUse = false;

	public	Vector3[]					entryPoints;

	private float[]						sitTimes;

	private float[]						sitStartTimings;

	[System.Serializable]
	public class Route : System.ICloneable
	{
		public	Vector3		p;

		public	bool		turn;
		public	bool		front;
		public	bool		end;

		public object Clone()
		{
			return this.MemberwiseClone();
		}
	};

	// ジャンプしてのった後にどのアクションを取るか
	public enum ActionType
	{
		Sit,
	};

	// ルートパラメータ
	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		// 到着場所
		public	Vector3		entryPoint;

		// ジャンプ先の場所
		public	Vector3		landingPoint;

		// アクションを起こす場所
		public	Vector3		actionPoint;

		// 飛び乗った後のアクションタイプ
		public ActionType	actionType;

		// アクション中の再生時間
		public float		actionTime;

		// 起き上がる動作の再生時間
		public float		situpTime;

		// ぽよよん を予約する時間(ジャンプ直後から)
		public	float		actionStartTiming;

		// 起き上がる動作を予約する時間(ぽよよん を予約してから)
		public float		action2StartTiming;

		// このパーツが使用しているフラグ
		public int			useFlag;

		public float		minSitTime;

		public float		maxSitTime;

		private static Route[]	RoutesClone(Route[] routes)
		{
			Route[]	clone = new Route[routes.Length];
			for (int i = 0; i < clone.Length; i++) {
				clone[i] = (Route)routes[i].Clone();
			}
			return clone;
		}

		/// <summary>
		/// A shallow copy is enough because every field is a value type, so changes to the copy
		/// never reach the template.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	};

	// ルートパラメータ配列
	public RoutineParam[]	m_Param;

	// 使用中フラグ
	private int		used;

	/// <summary>
	/// IsUsable writes these into each copy, replacing whatever the template holds.
	/// </summary>
	private	float	minSitTime = 5.0f;
	private float	maxSitTime = 10.0f;

	[SerializeField]
	private CharacterState			changeState = CharacterState.Decoparts_JumpToSit;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// With two entry points, simultaneous mode needs used == 0b11; otherwise any set bit makes
		// the part all busy.
		return (!simultaneousUse && (used != 0)) || (simultaneousUse && (used == ((1 << entryPoints.Length)-1)));
	}

	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse) {
			return ((1 << entryPointIndex) & used) != 0;
		}

		return used != 0;
	}

	protected override void Awake()
	{
		base.Awake();

		used = 0;
	}

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	protected override Param IsUsable(Character chara)
	{
		// In single-user mode, a held bit rejects every character before any distance is checked.
		if (!simultaneousUse && (used != 0)) {
			return null;
		}
		// Positions are compared in the parent's local space against ENTRY_DISTANCE_LIMIT_SQR, a
		// squared distance, so no square root is taken.
		Vector3 localCharaPos = chara.transform.localPosition - transform.localPosition;

		// 距離制限を満たしてて、空いている入口を探す
		for (int i = 0; i < entryPoints.Length; i++) {
			Vector3 myEntryPoint = RevisionTurn(entryPoints[i]);
			int bit = 1 << i;

			// 使ってるなら見ない
			if ((bit & used) != 0) {
				continue;
			}

			if ((myEntryPoint - localCharaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			// 使用開始
			used |= bit;

			// ルートを渡す
			RoutineParam retval_param = (RoutineParam)m_Param[0].Clone();

			retval_param.entryPoint		= RevisionTurn(retval_param.entryPoint);
			retval_param.actionPoint	= RevisionTurn(retval_param.actionPoint);
			retval_param.landingPoint	= RevisionTurn(retval_param.landingPoint);

			// Finish must receive this bit to free the entry point again.
			retval_param.useFlag		= bit;

			retval_param.minSitTime		= minSitTime;
			retval_param.maxSitTime		= maxSitTime;

			return CreateParam(changeState, retval_param);
		}

		return null;
	}
}
