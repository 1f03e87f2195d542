/*
 * Runs a shaved-ice machine that serves one cat at a time. IsUsable checks the cat against each
 * turned entry point and marks the chosen index in the sits bit mask. It then gives the character
 * state a RoutineParam with that index's sit, sleep and exit points, the timings, a sleep roll and
 * the machine's sprite array. Finish clears the bit again. The busy queries all read sits, and the
 * other public methods play or stop the animation and particle and hide the ice and toppings.
 */
using UnityEngine;

//-------------------------------------------------------------------
//デコパーツ　かき氷機: the machine shaves ice with its animation and particles while a cat waits, then the cat
//jumps onto a seat and eats (or sleeps) until the ice has melted.
public class ShavedIceMachine : DecopartsManager
{
	[System.Serializable]
	public class OptionSprite
	{
		public exSprite sprite;
	}

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_ShavedIceMachine;
	[SerializeField]
	private Vector3[] entryPoints = null;		//入り口
	[SerializeField]
	private Vector3[] sitPoints = null;			//座る場所
	[SerializeField]
	private Vector3[] sleepPoints = null;		//寝る場所
	[SerializeField]
	private Vector3[] exitPoints = null;		//出口
	[SerializeField]
	private OptionSprite[] optionSprites = new OptionSprite[0];	//かき氷とトッピングの絵 (8枚)
	[SerializeField]
	private Color defaultColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	[SerializeField]
	private Animation decoAnimation = null;
	[SerializeField]
	private ParticleSystem decoParticle = null;
	[SerializeField]
	private float jumpHeightRate = 1.0f;
	[SerializeField]
	private float shavedIceTime = 2.0f;
	[SerializeField]
	private float actionMinTime = 5.0f;
	[SerializeField]
	private float actionMaxTime = 10.0f;
	[SerializeField]
	private float sleepingMinTime = 5.0f;
	[SerializeField]
	private float sleepingMaxTime = 10.0f;
	[SerializeField]
	private int sleepPro = 30;					//居眠りする確率

	/// <summary>
	/// Bit i set while entry point i is in use.
	/// </summary>
	private int sits = 0;

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 sitPoint;
		public Vector3 sleepPoint;
		public Vector3 exitPoint;
		public int useMask;
		public bool sleep;
		public float jumpHeightRate;
		public float shavedIceTime;
		public float actionMinTime;
		public float actionMaxTime;
		public float sleepingMinTime;
		public float sleepingMaxTime;
		public OptionSprite[] optionSprites;
		public Color defaultColor;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return sits != 0;
	}

	public override bool IsAllBusy()
	{
		// This is the mask of every entry bit. With two entry points it is (1 << 2) - 1 = 3, so
		// the machine counts as full only when bits 0 and 1 are both set.
		int busyFlag = (1 << entryPoints.Length) - 1;
		return (sits & busyFlag) == busyFlag;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (sits & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return decoAnimation != null && decoAnimation.isPlaying;
	}

	protected override void Awake()
	{
		base.Awake();
		sits = 0;
		ResetOptionSprites();
	}

	public void Finish(int useMask)
	{
		// Clears only the bits in useMask, so the mask from a RoutineParam frees just its own
		// entry point.
		sits &= ~useMask;
	}

	public void PlayDecoAnimation()
	{
		// Play is called only when nothing is running, so a repeated call leaves a running clip
		// alone.
		if (decoAnimation != null && !decoAnimation.isPlaying)
		{
			decoAnimation.Play();
		}
	}

	public void StopDecoAnimation()
	{
		if (decoAnimation != null)
		{
			decoAnimation.Stop();
		}
	}

	public void PlayDecoParticle()
	{
		if (decoParticle != null)
		{
			decoParticle.Play();
		}
	}

	public void StopDecoParticle()
	{
		if (decoParticle != null)
		{
			decoParticle.Stop();
		}
	}

	/// <summary>
	/// Hides the ice and toppings and puts back their starting colour.
	/// </summary>
	public void ResetOptionSprites()
	{
		foreach (OptionSprite option in optionSprites)
		{
			option.sprite.enabled = false;
			option.sprite.color = defaultColor;
		}
	}

	//-----------------------------------
	//デコパーツが使えるかどうかを返す
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// This is the cat's offset from the machine, compared with each entry point after
		// RevisionTurn. Comparing squared lengths avoids a square root.
		Vector3 target = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			int entryPointFlag = 1 << i;
			// The machine shaves for one cat at a time.
			if (sits != 0 || (entryPoint - target).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			RoutineParam param = new RoutineParam();
			param.entryPoint = entryPoint;
			// sitPoints, sleepPoints and exitPoints are read at the same index as entryPoints, so
			// each must be at least as long as entryPoints.
			param.sitPoint = RevisionTurn(sitPoints[i]);
			param.sleepPoint = RevisionTurn(sleepPoints[i]);
			param.exitPoint = RevisionTurn(exitPoints[i]);
			param.useMask = entryPointFlag;
			// Random.Range on ints returns 0 to 99, so sleepPro 30 makes about 30 of every 100
			// visits sleep. A value of 0 never sleeps and 100 always does.
			param.sleep = Random.Range(0, 100) < sleepPro;
			param.jumpHeightRate = jumpHeightRate;
			param.shavedIceTime = shavedIceTime;
			param.actionMinTime = actionMinTime;
			param.actionMaxTime = actionMaxTime;
			param.sleepingMinTime = sleepingMinTime;
			param.sleepingMaxTime = sleepingMaxTime;
			// The machine's own array is passed, not a copy, so sprites changed through the
			// routine are the same ones ResetOptionSprites puts back.
			param.optionSprites = optionSprites;
			param.defaultColor = defaultColor;
			sits |= param.useMask;
			return CreateParam(changeState, param);
		}
		return null;
	}
}
