/*
 * Lets a character sit on a rocking reindeer decoration and drives its rocking. Unless
 * simultaneousUse is set, IsUsable seats only one character at a time. It claims an entry point
 * bit in used, builds a RoutineParam with turn-corrected entry, sit, jump and exit points and
 * per-seat timings, and resets the angle on the RockingReindeerManager child. While a seat is
 * taken, Update advances angle by deltaTime and hands it to the manager, which picks sprite frames
 * and character transforms; the character state reads these through GetCatTransform. GetOn and
 * GetOff fill and empty the charas slot, and Finish frees the bit and resets angle.
 */
using UnityEngine;

public class RockingReindeer : DecopartsManager
{
	[SerializeField]
	private bool simultaneousUse;
	
	[SerializeField]
	public Vector3[] entryPoints;
	[SerializeField]
	public Vector3[] sitPoints;
	[SerializeField]
	public Vector3[] jumpPoints;
	[SerializeField]
	public Vector3[] exitPoints;
	
	[SerializeField]
	private GameObject head;
	[SerializeField]
	private GameObject body;
	/// <summary>
	/// Update only reads slot 0.
	/// </summary>
	private CharacterState_Decoparts_RockingReindeer[] charas = new CharacterState_Decoparts_RockingReindeer[1];
	
	[SerializeField]
	private float minSitTime = 5.0f;
	[SerializeField]
	private float maxSitTime = 10.0f;

	/// <summary>
	/// IsUsable reads both arrays with the entry point index, so each needs an element for every
	/// entry point.
	/// </summary>
	[SerializeField]
	private float[] sitTimes;
	[SerializeField]
	private float[] sitStartTimings;
	
	// 上下に動く速さと下がっていく遅さ
	[SerializeField]
	private float minAngle = 1.0f;
	[SerializeField]
	private float maxAngle = 2.0f;
	[SerializeField]
	private float slowSpeed = 11.0f;
	[SerializeField]
	private float slowDownDt = 0.5f;
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_RockingReindeer;

	private int currentFrame = 0;
	/// <summary>
	/// Current rocking angle passed to the manager; set to 0 again by Finish.
	/// </summary>
	private float angle = 0.0f;
	
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public Vector3 jumpPoint;
		public Vector3 exitPoint;
		public ActionType actionType;
		public float actionTime;
		public float situpTime;
		public float actionStartTiming;
		public float action2StartTiming;
		public int useFlag;
		public float minSitTime;
		public float maxSitTime;
		public int index;
		public bool landing;
	}
	
	public enum ActionType
	{
		Sit,
	}
	
	private int used;
	private bool landing;
	
	private RockingReindeerManager manager;
	private exSprite headSprite;
	private exSprite bodySprite;
	private exAtlas atlas;
	
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}
	
	/**
		椅子に乗っている人の変換行列を返す
	*/
	public RockingReindeerManager.CharaTransform GetCatTransform(RoutineParam param)
	{
		return manager.GetCharaTransform(param.index);
	}

	public void SetBodyTransform()
	{
		manager.SetSaddlePosition();
	}

	public void GetOn(CharacterState_Decoparts_RockingReindeer chara, RoutineParam param)
	{
		this.charas[param.index] = chara;
	}

	public void GetOff(RoutineParam param)
	{
		if (this.charas[param.index] != null)
		{
			this.charas[param.index] = null;
		}
	}
	
	public void SetDefaultSprite()
	{
		this.headSprite.SetSprite(this.atlas, this.atlas.GetIndexByName("RockingReindeerFront01"), true);
		this.bodySprite.SetSprite(this.atlas, this.atlas.GetIndexByName("RockingReindeerSit01"), true);
	}
	
	protected override void Update()
	{
		base.Update();
		
		// There is nothing to animate while no seat is taken.
		if (this.used <= 0) return;
		
		
		// Once angle reaches maxAngle it wraps to minAngle, so rocking loops between the two. With
		// the defaults 1 and 2, angle climbs from 0 to 2, then returns to 1 and repeats.
		if (this.angle >= maxAngle)
		{
			this.angle = minAngle;
		}
		
		float dt = Time.deltaTime;
		// Rocking starts only after the rider has landed; before the exit begins, angle grows by
		// plain deltaTime each frame.
		if ( this.charas[0] != null && this.charas[0].Landing && this.charas[0].Exit == false )
		{
			this.manager.SetAngle(this.angle);
			this.angle += dt;
		}
		else if (this.charas[0] != null && this.charas[0].Landing && this.charas[0].Exit == true)
		{
			this.manager.SetAngle(this.angle);
			
			// The step factor is InverseLerp(maxAngle, slowSpeed, angle) × slowDownDt + (1 −
			// slowDownDt). The wrap above keeps angle below maxAngle here, so InverseLerp clamps
			// to 0 and, with the default 0.5, each step is deltaTime × 0.5.
			dt *= Mathf.InverseLerp( maxAngle , slowSpeed, this.angle ) * slowDownDt + (1.0f - slowDownDt);
			this.angle += dt;
		}
		
	}
	
	public override bool IsBusy ()
	{
		return this.used != 0;
	}
	
	public override bool IsAllBusy () {
		// Without simultaneousUse, any taken seat makes it fully busy; with it, every bit must be
		// set. For example, 3 entry points need used == 7.
		return (simultaneousUse == false && this.used != 0 ) || (simultaneousUse == true && this.used == ( (1 << this.entryPoints.Length) - 1) );
	}
	
	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}
	
	/// <summary>
	/// Seats are tracked one by one only with simultaneousUse; otherwise any occupancy blocks every
	/// entry point.
	/// </summary>
	public override bool IsBusyByEntryPoint (int entryPointIndex)
	{
		if (simultaneousUse == true )
		{
			return ((1 << entryPointIndex) & used) != 0;
		}
		return this.used != 0;
	}
	
	protected override void Awake ()
	{
		base.Awake ();
		
		this.used = 0;

		this.headSprite = head.GetComponent<exSprite>();
		this.bodySprite = body.GetComponent<exSprite>();
		// Both head and body sprites in SetDefaultSprite are drawn from the head sprite's atlas.
		this.atlas = this.headSprite.atlas;
		
		// The manager is looked up among the children; SetAngle, GetCatTransform and
		// SetBodyTransform all depend on it.
		manager = GetComponentInChildren<RockingReindeerManager>();
	}
	
	public void Finish (RoutineParam param)
	{
		// Masking with 0x1f keeps the shift within the 0 to 31 bits of an int.
		this.used &= ~(1 << (param.index & 0x1f));

		angle = 0.0f;
	}
	
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if( simultaneousUse == false && this.used != 0) {
			return null;
		}
		
		Vector3 dist = chara.transform.localPosition - this.transform.localPosition;
		for (int i = 0; i < this.entryPoints.Length; ++i)
		{
			// jumpPoints and exitPoints are read with the same index i, so each needs an element
			// for every entry point.
			Vector3 entryPoint = RevisionTurn(this.entryPoints[i]);
			Vector3 jumpPoint = RevisionTurn(this.jumpPoints[i]);
			Vector3 exitPoint = RevisionTurn(this.exitPoints[i]);

			int index = 1 << i;
			if ((index & this.used) != 0)
				continue;

			if ((entryPoint - dist).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;

			this.used |= index;
			
			RockingReindeer.RoutineParam param = new RockingReindeer.RoutineParam();
			
			bool _isUsableSitPoint = true;
			bool sit = i < this.sitPoints.Length && this.sitPoints[ i ] != Vector3.zero;
			if( sit == true ) {
				_isUsableSitPoint = sit;
			}
			
			if( _isUsableSitPoint == true ) {
				// actionTime and situpTime both take the same sitTimes value for this seat.
				param.actionStartTiming = this.sitStartTimings[i];
				param.actionTime = this.sitTimes[i];
				param.situpTime = this.sitTimes[i];
				param.actionPoint = RevisionTurn(this.sitPoints[i]);
				
				param.entryPoint = entryPoint;
				param.jumpPoint = jumpPoint;
				param.exitPoint = exitPoint;
				param.actionType = ActionType.Sit;
			}
			
			
			param.useFlag = index;
			param.minSitTime = this.minSitTime;
			param.maxSitTime = this.maxSitTime;
			param.index = i;
			
			param.landing = landing;
			
			// Each new rider starts at angle 0, so the first swing climbs all the way to maxAngle
			// before Update's first wrap.
			this.manager.SetAngle(0.0f);
			
			return CreateParam(changeState, param);
		}
		
		return null;
	}
}
