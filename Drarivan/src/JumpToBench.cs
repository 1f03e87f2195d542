/*
 * Decoration part whose per-entry routes are authored in m_Param and cloned on each reservation,
 * so IsUsable leaves the stored templates unchanged. Without simultaneousUse, any reservation
 * makes the whole part busy; with it, each entry point has its own bit in used. IsUsable picks the
 * first free entry point near the character, deep-clones its RoutineParam and converts the points.
 * It returns the clone with the slot bit, which the character hands back to Finish.
 * EmmitDustParticle plays the optional dust effect.
 */
using UnityEngine;

public class JumpToBench : DecopartsManager
{
	[SerializeField]
	private bool simultaneousUse = false;

	public	Vector3[]		entryPoints;

	public	Vector3[]		sitPoints;

	public	Vector3[]		divePoints;
	public	Vector3[]		sleepPoints;

	private float[]			sitTimes;
	private float[]			sitStartTimings;

	private	float			diveParsent;
	private	float[]			diveTimes;
	private float[]			diveStartTimings;
	private float[]			diveJumpHeight;
	private float[]			diveAnimeSwitchTimings;
	private float[]			diveSitupTimes;
	private Vector3[]		diveLandingOffset;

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
		Dive,
	};

	// ルートパラメータ
	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		// 到着場所
		public	Vector3		entryPoint;

		// ジャンプ先の場所
		public	Route[]		landingPoints;

		// アクションを起こす場所
		public	Vector3		actionPoint;

		// 寝る場所
		public	Vector3		sleepPoint;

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

		// ダイブして飛び上がる高さ
		public	float		diveJumpHeight;

		// 高さが足りない時の着地誤差
		public Vector3		diveLandingOffset;

		// このパーツが使用しているフラグ
		public int			useFlag;

		public float		minSitTime;

		public float		maxSitTime;


		/// <summary>
		/// Copies each Route so that converting landing points in the clone leaves the template's
		/// routes unchanged.
		/// </summary>
		private static Route[]	RoutesClone(Route[] routes)
		{
			Route[]	clone = new Route[routes.Length];
			for (int i = 0; i < clone.Length; i++) {
				clone[i] = (Route)routes[i].Clone();
			}
			return clone;
		}
		public object Clone()
		{
			// MemberwiseClone copies the vector and number fields but shares the landingPoints
			// array, so that array is replaced with a per-element copy.
			RoutineParam param = (RoutineParam)this.MemberwiseClone();
			param.landingPoints	= RoutesClone(this.landingPoints);

			return param;
		}
	};

	// ルートパラメータ配列
	public RoutineParam[]	m_Param;

	// 使用中フラグ
	private int		used;

	[SerializeField]
	private ParticleSystem	dustParticle;

	/// <summary>
	/// IsUsable writes these into each clone, replacing any minSitTime or maxSitTime stored in
	/// m_Param.
	/// </summary>
	private	float	minSitTime = 5.0f;
	private float	maxSitTime = 10.0f;

	[SerializeField]
	private CharacterState			changeState = CharacterState.Decoparts_JumpToBench;

	public void EmmitDustParticle()
	{
		if (dustParticle != null) {
			dustParticle.Play();
		}
	}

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
		// With three entry points, single-user mode is all busy once used is non-zero, while
		// simultaneous mode needs used == 0b111.
		return (!simultaneousUse && (used != 0)) || (simultaneousUse && (used == ((1 << entryPoints.Length)-1)));
	}

	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Without simultaneousUse, one reservation blocks every entry point.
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
		// Matches IsAllBusy for single-user mode, rejecting every character before the distance
		// loop.
		if (!simultaneousUse && (used != 0)) {
			return null;
		}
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
			RoutineParam retval_param = (RoutineParam)m_Param[i].Clone();

			// entryPoint and actionPoint get RevisionTurn, while the landing routes get
			// TransformPoint in _NormalizeRoutes; sleepPoint is passed on as authored.
			retval_param.entryPoint		= RevisionTurn(retval_param.entryPoint);
			retval_param.actionPoint	= RevisionTurn(retval_param.actionPoint);

			// Changes the cloned Route objects in place, which is safe only because Clone copied
			// them.
			_NormalizeRoutes(retval_param.landingPoints);

			retval_param.useFlag		= bit;

			retval_param.minSitTime		= minSitTime;
			retval_param.maxSitTime		= maxSitTime;

			return CreateParam(changeState, retval_param);
		}

		return null;
	}

	private void _NormalizeRoutes(Route[] routes)
	{
		for (int j = 0; j < routes.Length; j++) {
			routes[j].p = TransformPoint(routes[j].p);
		}
	}
}
