/*
 * Sand bath decoration. Slots are bits in sits; IsUsable takes the first free entry within reach
 * and passes that slot's Animation, timing and sleepPro into the routine. Finish clears the bit,
 * and PlayBeginAnimation and PlayEndAnimation play clips named from ANIM_PREFIX.
 */
using UnityEngine;

/// <summary>
/// Class of Decoparts SandBath
/// </summary>
public class SandBath : DecopartsManager{
	public enum SandBathType{
		DEFAULT = 0,
	}
	
	public class RoutineParam{
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public int useMask;
		public float minActionTime;
		public float maxActionTime;
		/// <summary>
		/// Copied as is from the serialized sleepPro for every slot.
		/// </summary>
		public int sleepPro;
		public SandBathType bathType;
		public Animation decoAnimation;
	}
	
	[SerializeField] private Vector3[] entryPoints;
	[SerializeField] private Vector3[] middlePoints;
	[SerializeField] private Vector3[] actionPoints;
	
	private int sits;
	
	[SerializeField] Animation[] sandBathAnimations;
	[SerializeField] SandBathType currentBathType;
	
	[SerializeField] CharacterState changeState = CharacterState.Decoparts_SandBath;
	[SerializeField] float sideSitTime = 0.8f;
	[SerializeField] float sideSitStartTiming = 0.7f;
	[SerializeField] float minSitTime = 5.0f;
	[SerializeField] float maxSitTime = 10.0f;
	[SerializeField] int sleepPro = 50;
	/// <summary>
	/// Left empty, both animation helpers do nothing.
	/// </summary>
	[SerializeField] string ANIM_PREFIX = string.Empty;
	
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn( entryPoints );
	}
	
	public override bool IsBusy() {
		return sits != 0;
	}
	
	public override bool IsAllBusy() {
		// Built from actionPoints, not entryPoints; with 2 action points the mask is 3.
		int mode = ( 1 << actionPoints.Length ) - 1;
		return ( sits & mode ) == mode;
	}
	
	public override bool IsBusyByEntryPoint( int entryPointIndex ) {
		return ( sits & ( 1 << entryPointIndex ) ) != 0;
	}
	
	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}
	
	public void PlayBeginAnimation( Animation anim ) {
		if( anim == null || ANIM_PREFIX == string.Empty ) return;
		anim.Stop();
		// Stops any running clip first, so the begin clip plays from its start.
		anim.Play( ANIM_PREFIX + "_Begin" );
	}
	
	public void PlayEndAnimation( Animation anim ) {
		if( anim == null || ANIM_PREFIX == string.Empty ) return;
		anim.Stop();
		anim.Play( ANIM_PREFIX + "_End" );
	}
	
	protected override void Awake() {
		base.Awake();
		sits = 0;
	}
	
	public void Finish( int useMask ) {
		sits &= ~useMask;
	}
	
	protected override Param IsUsable( Character chara ){
		
		Vector3 charaPos, entryPoint;
		float sqrDis;
		RoutineParam param;
		
		// 親からのオフセットを考慮する
		charaPos = chara.transform.localPosition - this.transform.localPosition;
		
		for( int idx = 0; idx < entryPoints.Length; ++idx )
		{
			entryPoint = RevisionTurn( entryPoints[idx] );
			int flag = 1 << idx;
			if( ( sits & flag ) != 0 ) continue;
			
			sqrDis = ( entryPoint - charaPos ).sqrMagnitude;
			if( sqrDis > ENTRY_DISTANCE_LIMIT_SQR ) continue;
			
			param = new RoutineParam();
			param.entryPoint	= entryPoint;
			param.middlePoint	= RevisionTurn( middlePoints[idx] );
			param.actionPoint	= RevisionTurn( actionPoints[idx] );
			param.useMask		= flag;
			param.minActionTime = minSitTime;
			param.maxActionTime = maxSitTime; 
			param.sleepPro		= sleepPro;
			param.bathType		= currentBathType;
			// sandBathAnimations needs an element for each entry index used.
			param.decoAnimation = sandBathAnimations[idx];
			// The slot is marked taken only once the parameters are built.
			sits |= param.useMask;
			return CreateParam( changeState, param );
		}
		return null;
	}
}
