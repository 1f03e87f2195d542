/*
 * Tracks which entry points of a deco part are taken in an int bit mask, where entry i owns bit 1
 * << i. When a character stands near a free entry, IsUsable reserves that entry and builds routine
 * parameters for the Decoparts_EndaiSparkler state. Apart from Awake, only Finish clears bits, so
 * a routine's useFlag must reach Finish or its entry stays busy. The per-entry arrays share the
 * index i, so sitPoints, the sit timings, fireworks and fireworkAnims need as many elements as
 * entryPoints, while divePoints may be shorter.
 */
using UnityEngine;

/// <summary>
/// 縁台と花火: 入口ごとに座って線香花火をするか、縁台に飛び込む
/// </summary>
public class EndaiSparkler : DecopartsManager
{
	public enum ActionType
	{
		Sit,
		Dive,
	}

	/// <summary>
	/// Everything one character needs for one visit, filled by IsUsable and passed to CreateParam.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public float actionTime;
		public float situpTime;
		public float actionStartTiming;
		public float action2StartTiming;
		public float diveJumpHeight;
		public Vector3 diveLandingOffset;
		/// <summary>
		/// The single bit of the entry taken; hand it to Finish to free the entry.
		/// </summary>
		public int useFlag;
		public float minSitTime;
		public float maxSitTime;
		public GameObject firework;			// 座った猫が持つ花火
		public exSpriteAnimation anim;		// 花火のアニメーション
	}

	[SerializeField] private float minSitTime = 5.0f;
	[SerializeField] private float maxSitTime = 10.0f;
	/// <summary>
	/// Compared with Random.value, so 0.3 picks a dive on about three visits in ten, where a dive
	/// is possible.
	/// </summary>
	[SerializeField] private float diveParsent = 0.3f;	// ダイブする確率
	[SerializeField] public Vector3[] entryPoints;
	[SerializeField] public Vector3[] sitPoints;
	/// <summary>
	/// A zero vector marks an entry with no dive, as does an index past the end of the array.
	/// </summary>
	[SerializeField] public Vector3[] divePoints;
	[SerializeField] private float[] sitTimes;
	[SerializeField] private float[] sitStartTimings;
	[SerializeField] private float[] diveTimes;
	[SerializeField] private float[] diveStartTimings;
	[SerializeField] private float[] diveJumpHeight;
	[SerializeField] private float[] diveAnimeSwitchTimings;
	[SerializeField] private float[] diveSitupTimes;
	[SerializeField] private Vector3[] diveLandingOffset;
	[SerializeField] private GameObject[] fireworks;
	[SerializeField] private exSpriteAnimation[] fireworkAnims;
	[SerializeField] private ParticleSystem dustParticle;
	/// <summary>
	/// Bit mask of taken entries: bit i set means entryPoints[i] is taken.
	/// </summary>
	private int used;

	public void EmmitDustParticle()
	{
		if (dustParticle != null) {
			dustParticle.Play();
		}
	}

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool IsBusy() { return used != 0; }
	/// <summary>
	/// With three entries the full mask is (1 &lt;&lt; 3) - 1 = 7, binary 111.
	/// </summary>
	public override bool IsAllBusy() { return used == (1 << entryPoints.Length) - 1; }
	public override bool IsPlayingAnimation() { return IsAllBusy(); }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return (used & (1 << entryPointIndex)) != 0; }

	protected override void Awake()
	{
		base.Awake();
		used = 0;
		foreach (var firework in fireworks) {
			firework.SetActive(false);
		}
	}

	public void Finish(int useFlag)
	{
		// Clears only the given bits: used 0b101 with useFlag 0b001 leaves 0b100, so entry 2 stays
		// taken.
		used &= ~useFlag;
	}

	protected override Param IsUsable(Character chara)
	{
		// Relative to this part, so it can be compared with the entry offsets.
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i) {
			int useFlag = 1 << i;
			Vector3 entry = RevisionTurn(entryPoints[i]);
			// Comparing squared lengths avoids a square root.
			if ((useFlag & used) != 0 || (entry - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			// Reserved at once, so the first free, near entry wins and no later character can take
			// it.
			used |= useFlag;

			var param = new RoutineParam();
			bool canDive = i < divePoints.Length && divePoints[i] != Vector3.zero;
			if (canDive && Random.value < diveParsent) {
				param.actionType = ActionType.Dive;
				param.actionPoint = RevisionTurn(divePoints[i]);
				param.actionStartTiming = diveStartTimings[i];
				param.actionTime = diveTimes[i];
				param.situpTime = diveSitupTimes[i];
				param.action2StartTiming = diveAnimeSwitchTimings[i];
				param.diveJumpHeight = diveJumpHeight[i];
				param.diveLandingOffset = diveLandingOffset[i];
			}
			else {
				param.actionType = ActionType.Sit;
				param.actionPoint = RevisionTurn(sitPoints[i]);
				param.actionStartTiming = sitStartTimings[i];
				param.actionTime = sitTimes[i];
				// Sit uses sitTimes for both action and sit-up time; the dive fields keep their
				// defaults.
				param.situpTime = sitTimes[i];
			}
			param.entryPoint = entry;
			param.useFlag = useFlag;
			param.minSitTime = minSitTime;
			param.maxSitTime = maxSitTime;
			param.firework = fireworks[i];
			param.anim = fireworkAnims[i];
			return CreateParam(CharacterState.Decoparts_EndaiSparkler, param);
		}
		// Null when no free entry is close enough.
		return null;
	}
}
