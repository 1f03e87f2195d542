/*
 * Runs a cat's working routine at an alpaca event decoration and drives the decoration's animals
 * alongside it. DecopartsRoutine looks up the manager, object manager and reward components, puts
 * the animals into working mode and starts one _AnimalWalk coroutine per animal. It then plays a
 * fixed number of cat actions, each chosen from the previous one. At the end it resets the
 * decoration, returns the cat to the entry point and switches the animals back to non-working. The
 * walk coroutines are kept in a list so that OnFinished, the transition helpers and the routine
 * itself can stop the same instances before restarting or leaving.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_EventBreedAlpaca17_Free : CharacterState_DecopartsBase
{
	// フィールド

	Alpaca17EventReward		m_Decoparts      	= null;
	EventBreedManager		m_EventBreed		= null;
	ObjectManager			m_ObjManager		= null;

	/// <summary>
	/// Holds the exact enumerators passed to StartCoroutine, because StopCoroutine on the reward
	/// component needs those same instances to halt each animal's wander loop.
	/// </summary>
	List<IEnumerator>		m_AlpacaWalkRoutines	= new List<IEnumerator> ();
	
	// コンストラクタ

	public CharacterState_EventBreedAlpaca17_Free( Character chara, CharacterAnimeManager anime, object param, bool resume)
	:base(chara, anime, CharacterState.EventBreedAlpaca17_Free)
	{
	}


	// 定数
	static float MIN_WAIT_TIME = 1.0f;
	/// <summary>
	/// Float Random.Range includes both ends, so a wait lasts 1 to 2 seconds.
	/// </summary>
	static float MAX_WAIT_TIME = 2.0f;

	static float MIN_SIT_TIME = 5.0f;
	static float MAX_SIT_TIME = 10.0f;

	static int MIN_WALK_COUNT = 5;
	/// <summary>
	/// Integer Random.Range excludes its upper bound, so a walk count draws 5 to 19.
	/// </summary>
	static int MAX_WALK_COUNT = 20;

	static float SIT_PERCENT = 0.1f;
	/// <summary>
	/// SIT_PERCENT is the chance per walk step that an animal sits first.
	/// </summary>
	static float WAIT_PERCENT = 0.8f;

	Alpaca17EventReward.ACTION_TYPE m_PreActionType = Alpaca17EventReward.ACTION_TYPE.NONE;
	/// <summary>
	/// m_PreActionType is the action just played and m_NowActionType the one being played;
	/// GetNextAction picks the next from the previous.
	/// </summary>
	Alpaca17EventReward.ACTION_TYPE m_NowActionType = Alpaca17EventReward.ACTION_TYPE.NONE;

	public override void OnFinished()
	{
		base.OnFinished ();

		RestoreShadow ();

		if ( m_Decoparts != null ){
			m_Decoparts.Finish ();
		}


		for ( int i = 0; i < m_AlpacaWalkRoutines.Count; i++ ) {
			m_Decoparts.StopCoroutine (m_AlpacaWalkRoutines [i]);
		}
		m_AlpacaWalkRoutines.Clear ();

	}

	protected override IEnumerator OnDecopartsMoving ()
	{
		RestoreShadow ();

		if ( m_Decoparts != null ){
			m_Decoparts.Finish ();
		}

		return base.OnDecopartsMoving ();
	}


	// メイン処理に関わるメソッド
	bool m_IsFirstAction = true;

	/// <summary>
	/// Stops the wander loops, then plays the move animation on each animal in turn. After each
	/// animal's own delay it faces front in WAIT at its first wait point, mirrored by TurnPosition.
	/// </summary>
	IEnumerator _AnimalToWork() {
		
		for ( int i = 0; i < m_AlpacaWalkRoutines.Count; i++ ) {
			m_Decoparts.StopCoroutine (m_AlpacaWalkRoutines [i]);
		}
		m_AlpacaWalkRoutines.Clear ();

		string anime = m_Decoparts.name + "_Move";
		for (int i = 0;i < m_Decoparts.m_Animals.Count;i++){

			m_Decoparts.m_Animals [i].anime.Play (anime);
			yield return new WaitForSeconds(m_Decoparts.m_Animals [i].animeDelay);

			m_Decoparts.m_Animals [i].character.StopAnimation ();
			m_Decoparts.m_Animals [i].character.SetFront ();
			m_Decoparts.m_Animals [i].character.SetAnimeType (CollaborationCharacter.AnimeType.WAIT);
			m_Decoparts.m_Animals [i].transform.localPosition = TurnPosition(m_Decoparts.m_AnimalsPos [i].m_WaitPointList [0]);
		}
	}

	/// <summary>
	/// Mirrors _AnimalToWork but restores each animal's default direction, sets NONEWORKING and
	/// places it at its first non-working point.
	/// </summary>
	IEnumerator _AnimalToNoneWork() {

		for ( int i = 0; i < m_AlpacaWalkRoutines.Count; i++ ) {
			m_Decoparts.StopCoroutine (m_AlpacaWalkRoutines [i]);
		}
		m_AlpacaWalkRoutines.Clear ();

		string anime = m_Decoparts.name + "_Move";
		for (int i = 0;i < m_Decoparts.m_Animals.Count;i++){

			m_Decoparts.m_Animals [i].anime.Play (anime);
			yield return new WaitForSeconds(m_Decoparts.m_Animals [i].animeDelay);

			m_Decoparts.m_Animals [i].character.StopAnimation ();
			m_Decoparts.m_Animals [i].character.SetDefaultDirection ();
			m_Decoparts.m_Animals [i].character.SetFront ();
			m_Decoparts.m_Animals [i].character.SetAnimeType (CollaborationCharacter.AnimeType.NONEWORKING);
			m_Decoparts.m_Animals [i].transform.localPosition = TurnPosition(m_Decoparts.m_AnimalsPos[i].m_NoneWorkingPointList[0]);
		}
	}

	/// <summary>
	/// Endless wander loop for animal i. The walk callback clears isWalking, so each walk phase
	/// yields until the character reports it has arrived.
	/// </summary>
	IEnumerator _AnimalWalk( int i) {

		bool isWalking = false;

		m_Decoparts.m_Animals [i].character.SetWalkCallback (() => {
			isWalking = false;
		});

		
		while(true){


			yield return null;

			// Nothing moves while the object manager is not fixed; every later step is also
			// guarded by IsFixed, so a phase is skipped when the object stops being fixed
			// mid-cycle.
			if( !m_ObjManager.IsFixed() ){
				continue;
			}
			// 待機
			if ( m_ObjManager.IsFixed() ){
				m_Decoparts.m_Animals [i].character.SetAnimeType (CollaborationCharacter.AnimeType.WAIT);
				yield return new WaitForSeconds(
					Random.Range ( MIN_WAIT_TIME, MAX_WAIT_TIME));
			}
			
			// 歩く
			for( int walkLoop = 0; walkLoop < Random.Range(MIN_WALK_COUNT, MAX_WALK_COUNT); walkLoop++) {
				// 座る
				if( m_ObjManager.IsFixed() && Random.value < SIT_PERCENT){
					m_Decoparts.m_Animals [i].character.SetAnimeType (CollaborationCharacter.AnimeType.SIT);
					yield return new WaitForSeconds(
						Random.Range ( MIN_SIT_TIME, MAX_SIT_TIME) );
				}
				
				if( m_ObjManager.IsFixed() ){
					isWalking = true;
					m_Decoparts.m_Animals [i].character.SetAnimeType (CollaborationCharacter.AnimeType.WALK_RANDOM);
					while (isWalking) {
						yield return null;
						
					}
				}
				// 待機
				if ( m_ObjManager.IsFixed() ){
					m_Decoparts.m_Animals [i].character.SetAnimeType (CollaborationCharacter.AnimeType.WAIT);
					yield return new WaitForSeconds(
						Random.Range ( MIN_WAIT_TIME, MAX_WAIT_TIME));
				}
				
			}
			// 真っ直ぐこっち向いて
			if ( m_ObjManager.IsFixed() ){
				isWalking = true;
				m_Decoparts.m_Animals [i].character.SetAnimeType (CollaborationCharacter.AnimeType.WALK_DEFAULT);
				while (isWalking) {
					yield return null;
					
				}
			}
			// 待機
			if ( m_ObjManager.IsFixed() ){
				m_Decoparts.m_Animals [i].character.SetAnimeType (CollaborationCharacter.AnimeType.WAIT);
				yield return new WaitForSeconds(
					Random.Range ( MIN_WAIT_TIME, MAX_WAIT_TIME));
			}
		}
	}


	/// <summary>
	/// Fetches the EventBreedManager from the decoration, then the ObjectManager and the reward
	/// from that manager. The reward supplies every animal, point list and action parameter used
	/// below.
	/// </summary>
	protected override IEnumerator DecopartsRoutine( object param, bool resumed )
	{
		// EventBreedManger取得
		m_EventBreed = decoparts.GetComponent<EventBreedManager>();

		m_IsFirstAction = true;
		m_PreActionType = Alpaca17EventReward.ACTION_TYPE.NONE;
		m_NowActionType = Alpaca17EventReward.ACTION_TYPE.NONE;



		m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
		m_Decoparts = m_EventBreed.GetComponent<Alpaca17EventReward>();
		// アルパカの教訓キャラクターの設定
		for(int i = 0; i < m_Decoparts.m_Animals.Count; i++){
			// Each animal gets its first wait point and its walk point list, which the WALK_RANDOM
			// and WALK_DEFAULT modes move between.
			m_Decoparts.m_Animals [i].character.SetWalkParams( m_Decoparts.m_AnimalsPos[i].m_WaitPointList[0], m_Decoparts.m_AnimalsPos[i].m_WalkPointList);
		}

		// Only the first animal is checked, and its state decides whether all animals are moved
		// into working mode.
		if(m_Decoparts.m_Animals [0].character.IsNoneWorking()){
			m_Decoparts.StartCoroutine (_AnimalToWork());
		}

		// イベントブリードからねこを配置してもらう
		GotoRunning( m_Decoparts.GetObjectManager(), Vector3.zero, false );
		yield return null;


		if( m_Decoparts.m_Animals [0].character.IsNoneWorking()){
			PlayLoop( CharaAnime.Wait );
			yield return new WaitForSeconds(m_Decoparts.m_Animals [0].animeDelay);
		}

		// Any earlier wander loops are stopped before new ones start, so each animal runs only
		// one.
		for( int i = 0; i < m_AlpacaWalkRoutines.Count; i++ ) {
			m_Decoparts.StopCoroutine (m_AlpacaWalkRoutines [i]);
		}
		m_AlpacaWalkRoutines.Clear ();

		for( int i = 0; i < m_Decoparts.m_Animals.Count; i++){
			
			IEnumerator coroutine = _AnimalWalk (i);

			m_AlpacaWalkRoutines.Add (coroutine);
			m_Decoparts.StartCoroutine (coroutine);
		}
		int maxLoopIndex = 4;
		int nowLoopindex = 0;
		// The post-increment lets the body run for index values 0 to 3, so at most four actions
		// play: the opening WAIT, then up to three chosen ones. The loop also ends early when an
		// abort is requested.
		while( !RequestingAbort() && nowLoopindex++ < maxLoopIndex ) { // とりあえず回数制限
			if ( m_IsFirstAction ) {
				m_PreActionType = Alpaca17EventReward.ACTION_TYPE.WAIT;
				m_NowActionType = Alpaca17EventReward.ACTION_TYPE.WAIT;
				// The first pass always plays WAIT, and WAIT then becomes the previous action for
				// the first GetNextAction call.
				RunAsyncAndBlockedResume( _WaitAction(), null );
				yield return null;
				m_IsFirstAction = false;
			} else {

				m_PreActionType = m_NowActionType;//一つ前に行ったアクション
				m_NowActionType = m_Decoparts.GetNextAction (m_PreActionType);

				// A type without a case here, such as WAIT or NONE, plays nothing on that pass but
				// still uses up one of the four iterations.
				switch( m_NowActionType ){
				case Alpaca17EventReward.ACTION_TYPE.GLAD:
					RunAsyncAndBlockedResume( _GladAction(), null );
					break;

				case Alpaca17EventReward.ACTION_TYPE.DANCE:
					RunAsyncAndBlockedResume( _DanceAction(), null );
					break;

				case Alpaca17EventReward.ACTION_TYPE.RUN:
					RunAsyncAndBlockedResume( _RunAction(), null );
					break;

				case Alpaca17EventReward.ACTION_TYPE.SING:
					RunAsyncAndBlockedResume( _SingAction(), null );
					break;
				}
				yield return null;
			}
		}




		// アルパカの教訓の戻り準備

		// ステージデコパーツのリセット(エントリーポイントに戻る)
		m_Decoparts.ObjectReset();

		// ガッツポーズで表にもどる
		if( !RequestingAbort() ){
			// The glad-and-quit exit is skipped on abort, but the return to the entry point and
			// the animal reset below still run.
			RunAsyncAndBlockedResume(GladAndQuitRoutine(), null );
			yield return null;
		}

		// アニマルに手伝わせる

		GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint(),false,1.0f,false);
		m_Decoparts.StartCoroutine (_AnimalToNoneWork());
		yield return null;

	}

	/// <summary>
	/// Snaps the animals to their wait points and moves the cat to WaitPointList[1] by way of [0],
	/// unless it is already exactly there. It then faces LEFT_DOWN and idles for 1 to 2 seconds.
	/// </summary>
	IEnumerator _WaitAction() {

		for( int i = 0; i < m_Decoparts.m_Animals.Count;i++){
			m_Decoparts.m_Animals [i].transform.localPosition = TurnPosition(m_Decoparts.m_AnimalsPos[i].m_WaitPointList[0]);
		    m_Decoparts.m_Animals[i].character.SetAnimeType (CollaborationCharacter.AnimeType.WAIT);
		}
		// This check is exact Vector3 equality, so the detour through [0] runs unless the cat sits
		// on the point itself.
		if( GetPosition() == m_Decoparts.m_CatPos.WaitPointList[1]){
			yield return null;
		} else {
			GotoRunningLinerNoNormalize(m_Decoparts.m_CatPos.WaitPointList[0],false,1.0f,false);
			yield return null;
			GotoRunningLinerNoNormalize(m_Decoparts.m_CatPos.WaitPointList[1],false,1.0f,false);
			yield return null;
		}
		for( int i = 0; i < m_Decoparts.m_Animals.Count;i++){
			m_Decoparts.m_Animals [i].character.SetDefaultDirection ();

		}

		SetLookDirection( m_Decoparts.LEFT_DOWN );
		animeManager.PlayLoop( CharaAnime.Wait,false);
		yield return null;
		WaitForSecondWithRequestingAbort (Random.Range(1.0f,2.0f));
		yield return null;

	}

	//ガッツポーズ

	IEnumerator _GladAction() {
		

		Alpaca17EventReward.ActionParam param = m_Decoparts.GetActionParam (Alpaca17EventReward.ACTION_TYPE.GLAD); 

		// GladPointList needs at least three points: an approach point, a landing point and the
		// point where the gesture plays.
		Vector3 startPoint = m_Decoparts.m_CatPos.GladPointList [0];
		Vector3 landingPoint = m_Decoparts.m_CatPos.GladPointList [1];
		Vector3 actionPoint = m_Decoparts.m_CatPos.GladPointList [2];


		// 移動処理
		if(GetPosition() == landingPoint){
			yield return null;
		}
		else{
			GotoRunningLinerNoNormalize(startPoint,false,1.0f,false);
			yield return null;
			GotoRunningLinerNoNormalize(landingPoint,false,1.0f,false);
			yield return null;

		}
		GotoRunningLinerNoNormalize(actionPoint,false,1.0f,false);
		yield return null;

		SetPosition (actionPoint);


		//常に固定方向へ
		SetLookDirection ( m_Decoparts.LEFT_DOWN );

		// Integer Random.Range(1,4) gives 1 to 3 gesture rounds, and Random.Range(1,2) always
		// gives 1.
		for(int i = 0; i < Random.Range(1,4); i++){ 


			PlayAnimeAsync(CharaAnime.GladMute2, Random.Range(1,2), false);
			yield return null;
			WaitAsync(Random.Range(1.0f,2.0f), true);
			yield return null;

		}

		yield return null;


	}
	//ダンス

	IEnumerator _DanceAction() {
		

		Alpaca17EventReward.ActionParam param = m_Decoparts.GetActionParam (Alpaca17EventReward.ACTION_TYPE.DANCE);

		Vector3 startPoint = m_Decoparts.m_CatPos.DancePointList [0];
		Vector3 actionPoint = m_Decoparts.m_CatPos.DancePointList [1];

		// 移動処理
		if(GetPosition() == actionPoint){
			yield return null;
		}
		else{
			GotoRunningLinerNoNormalize(startPoint,false,1.0f,false);
			yield return null;
			GotoRunningLinerNoNormalize(actionPoint,false,1.0f,false);
			yield return null;
			
		}
		
		
		//常に固定方向へ
		SetLookDirection ( m_Decoparts.LEFT_DOWN );
		PlayLoop(CharaAnime.Wait);
		WaitAsync(1,true);
		yield return null;
		
		//アクションリスト 
		List<KeyValuePair<CharaAnime, int>> action = new List<KeyValuePair<CharaAnime, int>>() {
			new KeyValuePair<CharaAnime, int>(CharaAnime.DrumNoTool, 2),
			new KeyValuePair<CharaAnime, int>(CharaAnime.HipDance, 1)
		};
		
		//ダンスをする
		for( int index = 0; index < Random.Range(param.minActionTime,param.maxActionTime); index++ ) {
			
			//偶数回数分回したら元の方向に
			SetLookDirection ( index % 2 != 0 ? m_Decoparts.RIGHT_UP : m_Decoparts.LEFT_DOWN );
			// Picks one of the two dance entries at random and passes its paired count to
			// PlayAnimeAsync.
			int actionIndex = Random.Range(0, action.Count);
			
			PlayAnimeAsync( action[actionIndex].Key, action[actionIndex].Value, false);
			yield return null;
		}
		
		
		//常に固定方向へ
		SetLookDirection ( m_Decoparts.LEFT_DOWN );
		
		PlayAnimeAsync(CharaAnime.FarmCare, 2, false);
		yield return null;

	
	}

	//ランニング
		
	IEnumerator _RunAction() {
				
		
		Alpaca17EventReward.ActionParam param = m_Decoparts.GetActionParam (Alpaca17EventReward.ACTION_TYPE.RUN);
		


		int index = 0;
		
		// The post-increments read RunPointList[0] as the start point and [1] as the landing
		// point.
		Vector3 startPoint = m_Decoparts.m_CatPos.RunPointList [index++];
		Vector3 landingPoint = m_Decoparts.m_CatPos.RunPointList [index++];

		



		// 移動処理
		if(GetPosition() == landingPoint){
				yield return null;
			}
		else{
			GotoWalkLinerNoNormalize(startPoint);
			yield return null;
			GotoWalkLinerNoNormalize(landingPoint);
			yield return null;
		
		}

		
		int now = 0;
		int max = 50;

		int blushCount = 0;

		// Runs 50 follow steps. Each step compares the cat with the second animal, whose position
		// is the decoration, parent and animal local positions added together, so at least two
		// animals are needed.
		while(now < max){

			//相対位置
			Vector3 targetPos = ( decoparts.transform.localPosition + 
			                     m_Decoparts.m_Animals [1].transform.parent.localPosition +
			                     m_Decoparts.m_Animals [1].transform.localPosition);
			
			Vector3 minePos = GetPosition ();
			float distance = Vector3.Distance (targetPos, minePos);

			// When the cat is closer than m_RunDistanceMin or farther than m_RunDistanceMax, it
			// walks to the animal plus m_RunOffset. The offset's x is negated when the object
			// manager has turned; for example, an offset of (1,0,0) becomes (-1,0,0).
			if ( distance < m_Decoparts.m_RunDistanceMin || 
			    m_Decoparts.m_RunDistanceMax < distance) {

				blushCount = 0;

				Vector3 offsettedPos = Vector3.zero;
				if ( m_ObjManager.HasTurned ) {
					offsettedPos = targetPos + new Vector3( m_Decoparts.m_RunOffset.x * -1,m_Decoparts.m_RunOffset.y,m_Decoparts.m_RunOffset.z);
				}
				else{
					offsettedPos = targetPos + new Vector3( m_Decoparts.m_RunOffset.x ,m_Decoparts.m_RunOffset.y,m_Decoparts.m_RunOffset.z);

				}
				SetLookDirection (targetPos);
				GotoWalkLinerNoNormalize(offsettedPos);
				yield return null;
			} 

			// This reuses the distance measured before the walk, so a step that moved the cat only
			// resets the blush count.
			if ( distance < m_Decoparts.m_RunDistanceMin || 
			    m_Decoparts.m_RunDistanceMax < distance) {

				blushCount = 0;

			} else {
				//見る方向
				SetLookDirection (targetPos);
				
				//止まって照れる
				PlayLoop(CharaAnime.PaintNonBlush);
				WaitAsync(1.0f, false);
				yield return null;

				blushCount++;
				// Three blush steps in a row within range trigger one glad gesture toward
				// RIGHT_DOWN, and then the count starts over.
				if ( blushCount == 3) {
					SetLookDirection (m_Decoparts.RIGHT_DOWN);

					PlayAnimeAsync(CharaAnime.GladMute2, 1, false);
					yield return null;

					blushCount = 0;

					SetLookDirection (targetPos);
				}

			}
			now++;
		}
		
		//初期場所に戻る
		GotoWalkLinerNoNormalize(startPoint);
		yield return null;
		GotoWalkLinerNoNormalize(landingPoint);
		yield return null;
		
		//顔上げる
		PlayAnimeAsync(CharaAnime.FarmCare, 2, false);
		yield return null;
		
		
		
	}


	//歌う
	IEnumerator _SingAction() {
		
		
		Alpaca17EventReward.ActionParam param = m_Decoparts.GetActionParam (Alpaca17EventReward.ACTION_TYPE.SING);
		
		
		Vector3 startPoint = m_Decoparts.m_CatPos.SingPointList [0];
		Vector3 landingPoint = m_Decoparts.m_CatPos.SingPointList [1];
		
		// 移動処理
		if(GetPosition() == landingPoint){
			yield return null;
		}
		else{
			GotoRunningLinerNoNormalize(startPoint,false,1.0f,false);
			yield return null;
			GotoRunningLinerNoNormalize(landingPoint,false,1.0f,false);
			yield return null;
			
		}

		//常に固定方向へ
		SetLookDirection ( m_Decoparts.LEFT_DOWN );
	

		//歌う
		for( int i = 0; i < Random.Range(param.minActionTime,param.maxActionTime); i++ ) {
			
			// Each pass has an even chance of singing with the score or idling for one second
			// facing LEFT_DOWN.
			if (Random.value < 0.5f) {
			
				//楽譜持って歌う
				PlayAnimeAsync(CharaAnime.Sing, 2, false);
				yield return null;
			}
			else{
				SetLookDirection (m_Decoparts.LEFT_DOWN);
				PlayLoop(CharaAnime.Wait);
				WaitAsync(1,true);
				yield return null;
			}
			
		}



		SetLookDirection (m_Decoparts.LEFT_DOWN);



	}

	/// <summary>
	/// Mirrors a point across x when the decoration is turned, for example (2,1,0) becomes
	/// (-2,1,0); otherwise the point is returned unchanged.
	/// </summary>
	Vector3 TurnPosition(Vector3 p){
		if (m_Decoparts.IsTurned ()) {
			return new Vector3 (p.x * -1, p.y, p.z);
		}
		return p;
	}
}
