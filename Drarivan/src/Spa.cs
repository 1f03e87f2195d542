/*
 * Lets characters use a spa through numbered entry points, tracked as bits in used. IsUsable
 * claims the first free entry within reach, picks an action from that entry's index, and copies
 * the serialized tuning values into a RoutineParam; Finish clears the bit again. With
 * simultaneousUse off, one user blocks the whole spa; with it on, each entry is taken separately.
 * The optional dag and rice objects play animations and are hidden again when the last user
 * finishes.
 */
using UnityEngine;

public class Spa : DecopartsManager {
	[SerializeField]
	private bool simultaneousUse;
	[SerializeField]
	public Vector3[] entryPoints;
	[SerializeField]
	public Vector3[] middlePoints;
	[SerializeField]
	public Vector3[] preactionPoints;
	[SerializeField]
	public Vector3[] actionPoints;
	[SerializeField]
	private float minSitTime = 5.0f;
	[SerializeField]
	private float maxSitTime = 10.0f;
	[SerializeField]
	private float minSleepTime = 5.0f;
	[SerializeField]
	private float maxSleepTime = 10.0f;
	[SerializeField]
	private float minEnduranceTime = 0.1f;
	[SerializeField]
	private float maxEnduranceTime = 5.0f;
	[SerializeField]
	private float dagParsent = 0.06f;
	[SerializeField]
	private float riceParsent = 0.03f;
	[SerializeField]
	private int minTermCount = 2;
	[SerializeField]
	private int maxTermCount = 5;
	[SerializeField]
	private int minJumpCount = 3;
	[SerializeField]
	private int maxJumpCount = 5;
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Spa;
	[SerializeField]
	public float standParsent = 0.0f;
	[SerializeField]
	public GameObject dag;
	[SerializeField]
	public GameObject rice;
	
	public enum ActionType{
		SitFront,
		SitBack,
		Jump,
		Sleep,
	}
	
	/// <summary>
	/// Bit i set means entry i is in use; for example, entries 0 and 3 together give 9.
	/// </summary>
	private int used;
	
	public class RoutineParam{
		public Vector3 entryPoint;
		public Vector3 preactionPoint;
		public Vector3 actionPoint;
		public Vector3 middlePoint;
		public ActionType actionType;
		public float actionTime;
		public float situpTime;
		public float actionStartTiming;
		public float action2StartTiming;
		public float diveJumpHeight;
		public Vector3 diveLandingOffset;
		public int useFlag;
		public float minSitTime;
		public float maxSitTime;
		public float minSleepTime;
		public float maxSleepTime;
		public float minEnduranceTime;
		public float maxEnduranceTime;
		public float dagParsent;
		public float riceParsent;
		public int minTermCount;
		public int maxTermCount;
		public int minJumpCount;
		public int maxJumpCount;
		public float standParsent;
		public GameObject ripple;
	}
	[SerializeField]
	private GameObject rippleParticle;
	
	public enum DecopartsType
	{
		Default,
		RomanBath,
	}
	
	[SerializeField]
	private DecopartsType m_decotype = DecopartsType.Default;

	public bool HasRomanBath(){
		return m_decotype == DecopartsType.RomanBath;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy(){
		return (used != 0);
	}
	
	public override bool IsAllBusy(){
		if(simultaneousUse == false && used != 0){
			return true;
		}else if(simultaneousUse == true && used == (1 << entryPoints.Length) - 1){
			return true;
		}
		return false;
	}
	
	public override bool IsPlayingAnimation()
	{
		if(simultaneousUse == false){
			return IsBusy();
		}else{
			return IsAllBusy();
		}
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex){
		if(simultaneousUse == true){
			// Gives a per-entry answer only when simultaneousUse is on. Otherwise any user makes
			// every entry busy.
			return ((1 << entryPointIndex & used) != 0);
		}
		return (used != 0);
	}
	
	public void PlayRippleSound()
	{
		// The sound plays only while the spa's renderer is visible to some camera.
		if(GetComponent<Renderer>().isVisible){
			SoundManager sound = EL_Singleton<SoundManager>.GetInstance();
			sound.Play(SoundManager.SE.Ripple, -1);
		}
	}

	bool _HasAnimationComp(){
		return dag != null && rice != null;
	}

	public void OptionReset(){
		// Both objects are hidden only when both are assigned; if either is missing, neither is
		// touched.
		if (_HasAnimationComp()) {
			dag.SetActive(false);
			rice.SetActive(false);
		}
	}

	public void DagAnimationPlay(){
		if(dag != null){
			dag.SetActive(true);
			dag.GetComponent<Animation>().Play("Spa_dag");
		}
	}

	public void RiceAnimationPlay(){
		if(rice != null){
			rice.SetActive(true);
			rice.GetComponent<Animation>().Play("Spa_rice");
		}
	}

	protected override void Awake(){
		base.Awake();
		
		used = 0;
	}
	
	public void Finish(int useFlag){
		used &= ~useFlag;
		// Dag and rice are hidden only after the last user leaves.
		if (used == 0) {
			OptionReset();
		}
	}

	protected override Param IsUsable(Character chara){
		// A single-use spa refuses everyone while it is occupied, before any distance work is
		// done.
		if(simultaneousUse == false && used != 0){
			return null;
		}

		Vector3 characterPos = chara.transform.localPosition - transform.localPosition;
		
		for(int i=0; i<entryPoints.Length; ++i){
			Vector3 entry = RevisionTurn(entryPoints[i]);
			
			int mask = 1 << i;
			if((mask & used) != 0){
				continue;
			}
			
			//入口距離取得
			if((entry - characterPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR){
				continue;
			}
			// Unlike the rocket's check, this distance uses all three axes. The first free entry
			// within ENTRY_DISTANCE_LIMIT_SQR is claimed here.
			used |= mask;
			
			RoutineParam routineParam = new RoutineParam();
			routineParam.actionPoint = RevisionTurn(actionPoints[i]);
			routineParam.preactionPoint = RevisionTurn(preactionPoints[i]);
			routineParam.entryPoint = entry;
			// The action depends only on the entry index: 0 to 2 jump, 3 sleeps, 4 and 5 sit
			// facing back, and 6 and above sit facing front.
			if(i == 0 || i == 1 || i == 2){
				routineParam.actionType = Spa.ActionType.Jump;
			}else if(i == 3){
				routineParam.actionType = Spa.ActionType.Sleep;
			}else if(i == 4 || i == 5){
				routineParam.actionType = Spa.ActionType.SitBack;
			}else{
				routineParam.actionType = Spa.ActionType.SitFront;
			}

			if (HasRomanBath()) {
				// middlePoints is read only for a RomanBath, so other spas may leave it shorter
				// than entryPoints. actionPoints and preactionPoints must cover every entry.
				routineParam.middlePoint = RevisionTurn(middlePoints[i]);
			}
			// Finish must receive this mask to free the entry.
			routineParam.useFlag = mask;
			
			// The tuning values are copied into the param, so each routine carries its own time
			// and count ranges and its own dag, rice and stand values.
			routineParam.minSitTime = minSitTime;
			routineParam.maxSitTime = maxSitTime;
			routineParam.minSleepTime = minSleepTime;
			routineParam.maxSleepTime = maxSleepTime;
			routineParam.minEnduranceTime = minEnduranceTime;
			routineParam.maxEnduranceTime = maxEnduranceTime;
			routineParam.minTermCount = minTermCount;
			routineParam.maxTermCount = maxTermCount;
			routineParam.minJumpCount = minJumpCount;
			routineParam.maxJumpCount = maxJumpCount;
			routineParam.dagParsent = dagParsent;
			routineParam.riceParsent = riceParsent;
			routineParam.standParsent = standParsent;
			routineParam.ripple = rippleParticle;
			
			return CreateParam(changeState, routineParam);
		}
		
		return null;
	}
}
