/*
 * Runs a red carpet decoration that admits characters at its entry points, sorts them into
 * performers and visitors, and drives a group show with lights and confetti. IsUsable claims a
 * free entry point near a character by setting that point's bit in a use mask. It returns a
 * RoutineParam whose index picks the role: indices below three are performers. Finish clears those
 * bits again. Characters add themselves to the performer or visitor set. Each frame, Update reads
 * their routine states: after a waiting window it aborts everyone if fewer than three performers
 * are registered, otherwise it starts the walk to the stairs and then runs lights and confetti.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FilmRedCarpet : DecopartsManager {
	/// <summary>
	/// Seconds counted since someone first registered. It goes back to 0 whenever both sets are
	/// empty.
	/// </summary>
	private float m_ReceivableCharacterTimeNow = 0;
	[SerializeField]
	public float m_ReceivableCharacterTimeMax = 10f;
	[HideInInspector]
	public bool m_IsReceivableCharacter = true;
	[SerializeField]
	public List<Vector3> m_EntryPoints;
	[SerializeField]
	public List<Vector3> m_NextEntryPoints;
	[SerializeField]
	public List<Vector3> m_VisitorPoint;
	[SerializeField]
	public List<Vector3> m_ToStairsPoint;
	[SerializeField]
	public List<Vector3> m_StageEndPoint;
	[SerializeField]
	public Vector3 m_LeftAudienceLookPoint;
	[SerializeField]
	public Vector3 m_RighAudienceLookPoint;
	[SerializeField]
	public Vector3 m_AllAudienceLookPoint;
	[SerializeField]
	private LightParam m_LightParam;
	[SerializeField]
	private List<ConfettiOption> m_ConfettiOptions;
	[SerializeField]
	private Transform m_ConfettiParent;
	/// <summary>
	/// Bit i is set while entry point i is claimed. For example, claimed points 0 and 3 give 0b1001
	/// = 9.
	/// </summary>
	private int m_UseMask;

	private HashSet<CharacterState_Decoparts_FilmRedCarpet> m_RegistedPerformer = new HashSet<CharacterState_Decoparts_FilmRedCarpet>();
	/// <summary>
	/// Entry indices 0 to 2 are performer slots. Visitor indices start here, which is why
	/// GetVisitorPoint subtracts this value.
	/// </summary>
	private static int MAX_PERFORMER_COUNT = 3;
	private HashSet<CharacterState_Decoparts_FilmRedCarpet> m_RegistedVisitor = new HashSet<CharacterState_Decoparts_FilmRedCarpet>();

	//入口返還
	public override Vector3[] GetEntryPoints(){
		return RevisionTurn(this.m_EntryPoints.ToArray ());
	}

	//使用中か
	public override bool IsBusy() {
		return(m_UseMask != 0);
	}

	public override bool IsAllBusy() {
		// With 5 entry points, (1 << 5) - 1 = 31, so all five low bits must be set.
		int busy_mask = (1 << this.m_EntryPoints.Count) - 1;
		return (this.m_UseMask & busy_mask) == busy_mask;
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex ) {
		return ( (this.m_UseMask & (1 << entryPointIndex)) != 0 );
	}

	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	public void Finish( int useMask )
	{
		// Clears only the bits in the given mask, normally the useMask from a RoutineParam, and
		// leaves other claims in place.
		this.m_UseMask &= ~useMask;
	}

	protected override void Update() {
		base.Update();
		// While placement is not fixed, the lights are reset every frame and the show never
		// advances.
		if(!this.objManager.IsFixed()){
			//現在まだ配置途中
			this.ResetLightUp();
			return;
		}

		if(this.m_RegistedPerformer.Count == 0 && this.m_RegistedVisitor.Count == 0){
			//誰もいない
			this.m_ReceivableCharacterTimeNow = 0f;
			this.m_IsReceivableCharacter = true;

			//ライトリセット
			DeleteConfettiParticle();
			this.ResetLightUp();

			return;
		}

		// The window gives more characters time to register before the performer count is checked.
		if(this.m_ReceivableCharacterTimeNow < this.m_ReceivableCharacterTimeMax){
			//受け入れ待ち時間中
			this.m_ReceivableCharacterTimeNow += Time.deltaTime;
			return;
		}

		// After the window, too few performers makes every registered character abort. This check
		// repeats every frame while the shortfall lasts.
		if(this.m_RegistedPerformer.Count < MAX_PERFORMER_COUNT){
			//演者が足りていない状態
			this.m_RegistedPerformer.ToList().ForEach(o=> o.m_NowState = CharacterState_Decoparts_FilmRedCarpet.RoutineState.ABORT);
			this.m_RegistedVisitor.ToList().ForEach(o=> o.m_NowState = CharacterState_Decoparts_FilmRedCarpet.RoutineState.ABORT);
			return;
		}

		// Only one branch runs per frame because of the else-if chain. Confetti spawns with a 1%
		// chance per frame while any performer heads to the stairs, and with a 10% chance during
		// the finale or exit.
		if(this.IsAllWaitAction()){
			//welcomeアクション終了 このタイミングで移動とライトアップ開始
			this.StartToStairs();
			this.PlayLightUp();
			this.m_IsReceivableCharacter = false;
		}else if(this.IsAnyPerformerToStairs()){
			if(UnityEngine.Random.Range(0f,1f) < 0.01f) this.PlayConfettiParticles();
		}else if (this.IsAllPerformerFinale() || this.IsAnyPerformerExiting()){
			this.PlayBlinkLight();
			if(UnityEngine.Random.Range(0f,1f) < 0.1f) this.PlayConfettiParticles();
		}
	}

	public Vector3 GetEntryPoint(int index){
		return TransformPoint(this.m_EntryPoints[index]);
	}

	public Vector3 GetNextEntryPoint(int index){
		return TransformPoint(this.m_NextEntryPoints[index]);
	}

	public Vector3 GetVisitorPoint(int index){
		// The index is an entry index, so entry 3 maps to visitor point 0, entry 4 to visitor
		// point 1.
		return TransformPoint(this.m_VisitorPoint[index - MAX_PERFORMER_COUNT]);
	}

	public Vector3 GetToStairsPoint(int index){
		return TransformPoint(this.m_ToStairsPoint[index]);
	}

	public Vector3 GetStageEndPoint(int index){
		return TransformPoint(this.m_StageEndPoint[index]);
	}

	public Vector3 GetLeftLookPoint(){
		return TransformPoint(this.m_LeftAudienceLookPoint);
	}

	public Vector3 GetRightLookPoint(){
		return TransformPoint(this.m_RighAudienceLookPoint);
	}

	public Vector3 GetAllAudienceLookPoint(){
		return TransformPoint(this.m_AllAudienceLookPoint);
	}

	private void StartToStairs(){
		this.m_RegistedPerformer.ToList().ForEach(o=>o.OnToStairs());
		this.m_RegistedVisitor.ToList().ForEach(o=>o.OnToStairs());
	}

	public CharacterState_Decoparts_FilmRedCarpet GetRandomPerformer(){
		// The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
		// Count-1. HashSet order is not fixed, which adds no bias to the pick.
		int randomIndex = UnityEngine.Random.Range(0, this.m_RegistedPerformer.Count());
		return this.m_RegistedPerformer.ToList()[randomIndex];
	}

	/********** 演者・ゲスト混在 **********/

	public bool IsAllWaitAction(){
		// All returns true on an empty set, so having no visitors never blocks this check.
		return this.m_RegistedPerformer.All(i => i.m_NowState == CharacterState_Decoparts_FilmRedCarpet.RoutineState.WAITACTION) 
				&& this.m_RegistedVisitor.All(i => i.m_NowState == CharacterState_Decoparts_FilmRedCarpet.RoutineState.WAITACTION);
	}

	/********** 演者のみ **********/

	public bool IsAllPerformerPodiumOrFinale(){
		return this.m_RegistedPerformer.All(i => i.m_NowState == CharacterState_Decoparts_FilmRedCarpet.RoutineState.WAITALLPODIUM || i.m_NowState == CharacterState_Decoparts_FilmRedCarpet.RoutineState.FINALE);
	}

	public bool IsAllPerformerFinale(){
		return this.m_RegistedPerformer.All(i => i.m_NowState == CharacterState_Decoparts_FilmRedCarpet.RoutineState.FINALE);
	}

	public bool IsAnyPerformerToStairs(){
		return this.m_RegistedPerformer.Any(i => i.m_NowState == CharacterState_Decoparts_FilmRedCarpet.RoutineState.TOSTAIRS);
	}

	public bool IsAnyPerformerExiting(){
		return this.m_RegistedPerformer.Any(i => i.m_NowState == CharacterState_Decoparts_FilmRedCarpet.RoutineState.EXIT);
	}

	public bool IsAllPerformerExit(){
		// True as soon as no performers are registered.
		return this.m_RegistedPerformer.Count() == 0;
	}

	/********** 登録 **********/

	public void Register(CharacterState_Decoparts_FilmRedCarpet chara, RoleType type){
		// Any role other than Performer is treated as a visitor.
		if(type == RoleType.Performer) RegisterPerformer(chara);
		else RegisterVisitor(chara);
	}

	public void Unregisiter(CharacterState_Decoparts_FilmRedCarpet chara, RoleType type){
		if(type == RoleType.Performer) UnregisterPerformer(chara);
		else UnregisterVisitor(chara);
	}

	private void RegisterPerformer(CharacterState_Decoparts_FilmRedCarpet chara){
		// Registering the same character twice has no effect.
		if(!this.m_RegistedPerformer.Contains(chara)) this.m_RegistedPerformer.Add (chara);
	}

	private void UnregisterPerformer(CharacterState_Decoparts_FilmRedCarpet chara){
		if(this.m_RegistedPerformer.Contains(chara)) this.m_RegistedPerformer.Remove (chara);
	}

	private void RegisterVisitor(CharacterState_Decoparts_FilmRedCarpet chara){
		if(!this.m_RegistedVisitor.Contains(chara)) this.m_RegistedVisitor.Add (chara);
	}

	private void UnregisterVisitor(CharacterState_Decoparts_FilmRedCarpet chara){
		if(this.m_RegistedVisitor.Contains(chara)) this.m_RegistedVisitor.Remove (chara);
	}

	private void PlayConfettiParticles(){
		List<ConfettiOption> options = new List<ConfettiOption>();
		for(int i=0; i < this.m_ConfettiOptions.Count; i++){
			// Only options whose isTurn matches the current orientation are kept. After shuffling,
			// the first one is spawned.
			if(this.m_ConfettiOptions[i].isTurn == this.IsTurned()){
				options.Add(this.m_ConfettiOptions[i]);
			}
		}

		ArrayUtility_.Shuffle(options);
		GameObject newObj = GameObject.Instantiate<GameObject>(options[0].Prefab);
		newObj.SetParent(this.m_ConfettiParent);
		// The stored position is mirrored by RevisionTurn and applied relative to the confetti
		// parent.
		newObj.transform.localPosition = this.RevisionTurn(options[0].Position);
		newObj.SetActive(true);
	}

	private void DeleteConfettiParticle(){
		// Removes every spawned confetti object. Update calls this each frame while the carpet is
		// empty.
		foreach(Transform child in this.m_ConfettiParent){
			GameObject.Destroy(child.gameObject);
		}
	}

	private void PlayLightUp(){
		if( !this.m_LightParam.target.IsPlaying("3305_FILMREDCARPET_Light_on_anim") ) {
			this.m_LightParam.target.Play("3305_FILMREDCARPET_Light_on_anim");
		}
	}

	private void PlayBlinkLight(){
		// Update calls this every frame during the finale, so the IsPlaying check stops the blink
		// from restarting each frame.
		if( !this.m_LightParam.target.IsPlaying("3305_FILMREDCARPET_Light_blink_anim") ) {
			this.m_LightParam.target.Play("3305_FILMREDCARPET_Light_blink_anim");
		}
	}

	private void ResetLightUp(){
		// This has no IsPlaying guard, so the reset animation restarts on every call.
		this.m_LightParam.target.Play("3305_FILMREDCARPET_Light_reset_anim");
	}

	private void PlayLightDown(){
		// The off animation only starts while the light sprite is fully opaque.
		if( !this.m_LightParam.target.IsPlaying("3305_FILMREDCARPET_Light_off_anim") && this.m_LightParam.targetSprite.color.a == 1f) {
			this.m_LightParam.target.Play("3305_FILMREDCARPET_Light_off_anim");
		}
	}

	protected override Param IsUsable( Character chara ) {
		if ( this.IsAllBusy() ) return null;
		// Distances are compared in the parent's local space, with entry points mirrored to match
		// the current orientation.
		Vector3 relativePos = chara.transform.localPosition - this.transform.localPosition;
		for ( int i = 0; i < this.m_EntryPoints.Count; i++ ) {
			if ( this.IsBusyByEntryPoint( i ) ) continue;

			//入場できる距離でなかったら次
			Vector3 ppos = this.RevisionTurn( this.m_EntryPoints[ i ] );
			// Squared lengths avoid a square root. The check passes while the character is within
			// ENTRY_DISTANCE_LIMIT_SQR.
			if ( (ppos - relativePos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) continue;
			// The first free point in range wins, and its bit stays claimed until Finish clears
			// it.
			this.m_UseMask |= ( 1 << ( i & 31 ) );
			RoutineParam routineParam = new RoutineParam();
			routineParam.index = i;
			routineParam.useMask = ( 1 << i );

			// The entry point decides the role: points 0 to 2 are performers, and later points are
			// visitors.
			if(i < MAX_PERFORMER_COUNT) routineParam.state = RoleType.Performer;
			else routineParam.state = RoleType.Visitor;

			return CreateParam( CharacterState.Decoparts_FilmRedCarpet, routineParam );
		}
		return null;
	}

	[Serializable]
	public class LightParam {
		public Animation target;
		public exSprite targetSprite;
	}

	[Serializable]
	public class ConfettiOption {
		public bool isTurn;
		public GameObject Prefab;
		public Vector3 Position;
	}
	
	public enum RoleType{Performer, Visitor}

	/// <summary>
	/// Carries the claimed point, the role and the bit to release into the character state created
	/// by CreateParam.
	/// </summary>
	public class RoutineParam {
		public int index;
		public RoleType state;
		public int useMask;
	}
}
