/*
 * Manages a sittable decoration whose main sprite and overlay mask switch between two atlas
 * entries depending on whether the object is turned. Update reapplies scale, sprite and mask
 * position every frame and pushes both sprites through dynamic loading. IsUsable claims the first
 * free entry point within range by setting its bit in used and returns a RoutineParam with that
 * seat's points. The routine then releases the seat through Finish with the same useMask.
 */
using UnityEngine;

public class LoveObjet : DecopartsManager
{
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 sitPoint;
		public Vector3 offsetPoint;
		public Vector3 maskOffset;
		public float sitTime;
		public float sitStartTiming;
		public int useMask;
		public float minActionTime;
		public float maxActionTime;
	}

	private const string defaultTexture = "Item1533";

	private const string turnedTexture = "LOVEOBJET_L";

	private const string defaultMaskTexture = "LOVEOBJET_R_mask";

	private const string turnedMaskTexture = "LOVEOBJET_L_mask";

	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_LoveObjet;

	[SerializeField]
	private float sitTime = 0.8f;

	[SerializeField]
	private float sitStartTimiing = 0.7f;

	[SerializeField]
	private float sideSitTime = 0.8f;

	[SerializeField]
	private float sideSitStartTiming = 0.7f;

	[SerializeField]
	private float minSitTime = 5f;

	[SerializeField]
	private float maxSitTime = 10f;

	[SerializeField]
	private float minSleepTime = 10f;

	[SerializeField]
	private float maxSleepTime = 15f;

	[SerializeField]
	private bool simultaneousUse;

	[SerializeField]
	private Vector3[] entryPoints;

	[SerializeField]
	private Vector3[] jumpPoints;

	[SerializeField]
	private Vector3[] sitPoints;

	[SerializeField]
	private Vector3[] offsetPoints;

	[SerializeField]
	private Vector3 maskOffset;

	[SerializeField]
	private Vector3 defaultMaskOffset;

	[SerializeField]
	private Vector2 textureScale = new Vector3(0.032f, 0.032f);

	/// <summary>
	/// Bitmask of claimed seats, with bit i standing for entry point i.
	/// </summary>
	private int used;

	[SerializeField]
	private GameObject mask;

	/// <summary>
	/// Taken from the main sprite in Awake, so both sprites look up their names in the same atlas.
	/// </summary>
	private exAtlas atlas;

	private exSprite loveObjetSprite;

	private exSprite maskObjectSprite;

	public override Vector3[] GetEntryPoints()
	{
		return entryPoints;
	}

	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy()
	{
		// Under simultaneous use the object is fully busy only when every entry bit is set, e.g.
		// two points need used == 3; otherwise any claim blocks it.
		return !simultaneousUse && used != 0 || simultaneousUse && used == (1 << entryPoints.Length) - 1;
	}

	public override bool IsPlayingAnimation()
	{
		return (!simultaneousUse) ? IsBusy() : IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
		{
			return ((1 << entryPointIndex) & used) != 0;
		}
		return used != 0;
	}

	protected override void Awake()
	{
		base.Awake();
		loveObjetSprite = base.transform.GetComponent<exSprite>();
		// Awake depends on mask being assigned and carrying an exSprite.
		maskObjectSprite = mask.transform.GetComponent<exSprite>();
		atlas = loveObjetSprite.atlas;
		used = 0;
	}

	protected override void Update()
	{
		base.Update();
		// Scale, sprite and mask position are reapplied every frame, so a turn shows on the next
		// Update without a separate callback.
		loveObjetSprite.scale = textureScale;
		maskObjectSprite.scale = textureScale;
		if (objManager.HasTurned)
		{
			loveObjetSprite.SetSprite(atlas, atlas.GetIndexByName(turnedTexture));
			maskObjectSprite.SetSprite(atlas, atlas.GetIndexByName(turnedMaskTexture));
			mask.transform.localPosition = maskOffset;
		}
		else
		{
			loveObjetSprite.SetSprite(atlas, atlas.GetIndexByName(defaultTexture));
			maskObjectSprite.SetSprite(atlas, atlas.GetIndexByName(defaultMaskTexture));
			mask.transform.localPosition = defaultMaskOffset;
		}
		// Loading is requested at immediate priority each frame, and a blit-complete notice is
		// sent for each sprite whose load has finished.
		loveObjetSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
		maskObjectSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
		if (loveObjetSprite.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(loveObjetSprite);
		}
		if (maskObjectSprite.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(maskObjectSprite);
		}
	}

	public void Finish(int useMask)
	{
		used &= ~useMask;
	}

	protected override Param IsUsable(Character chara)
	{
		var currentPos = chara.transform.localPosition - transform.localPosition;

		for (var index = 0; index < entryPoints.Length; index++)
		{
			// Entry points are compared without turn correction, matching what GetEntryPoints
			// returns.
			var entry = entryPoints[index];

			var useFlag = (1 << index);

			if ((used & useFlag) != 0) continue; // 使用中

			if ((entry - currentPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

			RoutineParam param = new RoutineParam();
			param.entryPoint = entry;
			param.sitStartTiming = sitStartTimiing;
			// The jump, sit and offset arrays are indexed in parallel with entryPoints, so each
			// needs at least as many elements.
			param.jumpPoint = jumpPoints[index];
			param.sitTime = sitTime;
			param.sitPoint = sitPoints[index];
			param.offsetPoint = offsetPoints[index];
			param.maskOffset = maskOffset;
			param.useMask = useFlag;
			param.minActionTime = minSitTime;
			param.maxActionTime = maxSitTime;

			// The bit is set just before returning, so this seat is skipped on later calls until
			// Finish clears it.
			used |= param.useMask;
			return CreateParam(changeState, param);
		}

		return null;
	}
}
