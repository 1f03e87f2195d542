/*
 * Runs one character's work loop during an alpaca event, and also drives that event's animals. The
 * constructor reads the event components from the GameObject it is given. It registers two
 * interrupts only when the reward state is LEVEL1 to LEVEL3. Routine starts one wandering
 * coroutine per animal, then loops forever, picking the next cat action with GetNextAction and
 * running it blocking. The interrupts end the loop when the reward state changes or the decoration
 * object stops being fixed. The animal coroutines run on m_Decoparts, not on this state, so every
 * path that ends or restarts them must first stop and clear m_AlpacaWalkRoutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_EventBreedAlpaca17_Work : CharacterStateBase
{
	/// <summary>
	/// Tuning for _AnimalWalk. Wait and sit times are in seconds and go to the float Random.Range.
	/// The walk counts go to the int Random.Range, which never returns the upper bound. SIT_PERCENT
	/// is the chance of sitting before each walk step.
	/// </summary>
	private static float MIN_WAIT_TIME = 1f;
	private static float MAX_WAIT_TIME = 2f;
	private static float MIN_SIT_TIME = 5f;
	private static float MAX_SIT_TIME = 10f;
	private static int MIN_WALK_COUNT = 5;
	private static int MAX_WALK_COUNT = 20;
	private static float SIT_PERCENT = 0.1f;
	private static float WAIT_PERCENT = 0.8f;

	/// <summary>
	/// Reward component on the event object. It holds the animals, their point lists and the cat's
	/// points, and it hosts every animal coroutine.
	/// </summary>
	private Alpaca17EventReward m_Decoparts = null;
	private EventBreedManager m_EventBreed = null;
	private ObjectManager m_ObjManager = null;
	/// <summary>
	/// The exact enumerator instances passed to StartCoroutine, kept so that StopCoroutine can stop
	/// those same instances later.
	/// </summary>
	private List<IEnumerator> m_AlpacaWalkRoutines = new List<IEnumerator>();

	/// <summary>
	/// The previous action is what GetNextAction uses to choose the next one.
	/// </summary>
	private Alpaca17EventReward.ACTION_TYPE m_PreActionType = Alpaca17EventReward.ACTION_TYPE.NONE;
	private Alpaca17EventReward.ACTION_TYPE m_NowActionType = Alpaca17EventReward.ACTION_TYPE.NONE;
	/// <summary>
	/// While true, Routine's next pass plays the wait action instead of asking GetNextAction.
	/// </summary>
	private bool m_IsFirstAction = true;

	public CharacterState_EventBreedAlpaca17_Work(
		Character chara, CharacterAnimeManager anime, object param, bool resume
	) : base(
		chara, anime, CharacterState.EventBreedAlpaca17_Work, CharacterStateType.Work
	) {
		// param must be a GameObject that carries EventBreedManager. The ObjectManager and
		// Alpaca17EventReward are read from that same object.
		m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
		m_IsFirstAction = true;
		m_PreActionType = Alpaca17EventReward.ACTION_TYPE.NONE;
		m_NowActionType = Alpaca17EventReward.ACTION_TYPE.NONE;
		m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
		m_Decoparts = m_EventBreed.GetComponent<Alpaca17EventReward>();
		// Indexes m_AnimalsPos in step with m_Animals, so it needs a position entry per animal,
		// each with a non-empty wait list.
		for( int i = 0; i < m_Decoparts.m_Animals.Count; ++i ) {
			m_Decoparts.m_Animals[i].character.SetWalkParams(
				m_Decoparts.m_AnimalsPos[i].m_WaitPointList[0],
				m_Decoparts.m_AnimalsPos[i].m_WalkPointList
			);
		}

		// In any other reward state neither interrupt is registered, and Routine runs until
		// something outside this file ends it.
		Alpaca17EventUtil.STATE state = Alpaca17EventUtil.GetRewardState();
		if( state == Alpaca17EventUtil.STATE.LEVEL1
		||	state == Alpaca17EventUtil.STATE.LEVEL2
		||	state == Alpaca17EventUtil.STATE.LEVEL3 ) {
			RegisterInterrupt(IsRoutineCompleted, OnRoutineCompleted);
			RegisterInterrupt(IsDecopartsMoving, OnDecopartsMoving);
		}
	}

	public override void OnFinished()
	{
		// Restores the shadow and finishes the reward before stopping the walkers. Stopping them
		// matters because coroutines on m_Decoparts would otherwise keep driving the animals after
		// this state ends.
		base.OnFinished();

		RestoreShadow();

		if( m_Decoparts != null ) {
			m_Decoparts.Finish();
		}

		for( int i = 0; i < m_AlpacaWalkRoutines.Count; ++i ) {
			m_Decoparts.StopCoroutine(m_AlpacaWalkRoutines[i]);
		}
		m_AlpacaWalkRoutines.Clear();
	}

	//
	// ルーチンが完了したかを判定する
	//
	private bool IsRoutineCompleted()
	{
		// True whenever the reward state is anything other than LEVEL2 or LEVEL3.
		Alpaca17EventUtil.STATE state = Alpaca17EventUtil.GetRewardState();
		return (state == Alpaca17EventUtil.STATE.LEVEL2
		||		state == Alpaca17EventUtil.STATE.LEVEL3) == false;
	}

	//
	// 器が出来たときの処理
	//
	private IEnumerator OnRoutineCompleted()
	{
		// Resets the drawn object and moves the character to the entry point. It then sends the
		// animals back to their not-working poses and plays GladAndQuitRoutine, blocking resume.
		RestoreShadow();
		m_Decoparts.ObjectReset();
		SetPosition(m_Decoparts.GetEntryPoint());
		// Runs on m_Decoparts, so the animals keep moving back while this state's glad-and-quit
		// sequence plays.
		m_Decoparts.StartCoroutine(_AnimalToNoneWork());
		RunAsyncAndBlockedResume(GladAndQuitRoutine());
		yield return null;
	}

	//
	// デコパーツが動いているかを判定する
	//
	private bool IsDecopartsMoving()
	{
		// With no object manager the decoration is treated as never moving.
		if( m_ObjManager == null ) { return false; }
		return m_ObjManager.IsFixed() == false;
	}

	//
	// デコパーツが動いた時の処理
	//
	private IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		Alpaca17EventUtil.STATE state = Alpaca17EventUtil.GetRewardState();
		// In LEVEL1 the character snaps to a normalized position, stamps LastUseDecopartsTime with
		// the current game time, and quits this state.
		if( state == Alpaca17EventUtil.STATE.LEVEL1 )
		{
			// 次の周回終了時に小屋は来る
			SetPosition(NormalizePosition(GetPosition()));
			character.LastUseDecopartsTime = GameController.GetNowTime();
			QuitCurrentState();
			yield return null;
			yield break;
		}

		// ループ内でデコレーションパーツの位置に来る
		// 小屋を再生成させる為、お絵かき状態を初期化
		m_Decoparts.ObjectReset();
		// From LEVEL2 or LEVEL3 it restarts from the Init state at the entry point, passing the
		// same GameObject the constructor received.
		SetPosition(m_Decoparts.GetEntryPoint());
		SetLookDirection(m_Decoparts.LEFT_DOWN);
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;

		ChangeState(CharacterState.EventBreedAlpaca17_Init, m_EventBreed.gameObject);
		yield return null;
	}

	//
	// 小屋から出してアルパカのウロウロ開始
	//
	private IEnumerator _AnimalToWork()
	{
		// Stops the walkers before repositioning so no walker moves an animal mid-reset. Animals
		// are handled one after another, so delays add up: two animals with 0.5 s delays finish at
		// about 1.0 s.
		for( int i = 0; i < m_AlpacaWalkRoutines.Count; ++i ) {
			m_Decoparts.StopCoroutine(m_AlpacaWalkRoutines[i]);
		}
		m_AlpacaWalkRoutines.Clear();

		// The animation name is the reward object's name followed by "_Move".
		string anime = m_Decoparts.name + "_Move";
		for( int i = 0; i < m_Decoparts.m_Animals.Count; ++i ) {
			m_Decoparts.m_Animals[i].anime.Play(anime);
			yield return new WaitForSeconds(m_Decoparts.m_Animals[i].animeDelay);
			m_Decoparts.m_Animals[i].character.StopAnimation();
			m_Decoparts.m_Animals[i].character.SetFront();
			m_Decoparts.m_Animals[i].character.SetAnimeType(CollaborationCharacter.AnimeType.WAIT);
			m_Decoparts.m_Animals[i].transform.localPosition = TurnPosition(m_Decoparts.m_AnimalsPos[i].m_WaitPointList[0]);
		}
	}

	//
	// アルパカをウロウロ停止
	//
	private IEnumerator _AnimalToNoneWork()
	{
		for( int i = 0; i < m_AlpacaWalkRoutines.Count; ++i ) {
			m_Decoparts.StopCoroutine(m_AlpacaWalkRoutines[i]);
		}
		m_AlpacaWalkRoutines.Clear();

		string anime = m_Decoparts.name + "_Move";
		// Same sequence as _AnimalToWork, except each animal also resets its direction and ends in
		// the NONEWORKING pose at its first not-working point.
		for( int i = 0; i < m_Decoparts.m_Animals.Count; ++i ) {
			m_Decoparts.m_Animals[i].anime.Play(anime);
			yield return new WaitForSeconds(m_Decoparts.m_Animals[i].animeDelay);
			m_Decoparts.m_Animals[i].character.StopAnimation();
			m_Decoparts.m_Animals[i].character.SetDefaultDirection();
			m_Decoparts.m_Animals[i].character.SetFront();
			m_Decoparts.m_Animals[i].character.SetAnimeType(CollaborationCharacter.AnimeType.NONEWORKING);
			m_Decoparts.m_Animals[i].transform.localPosition = TurnPosition(m_Decoparts.m_AnimalsPos[i].m_NoneWorkingPointList[0]);
		}
	}

	//
	// ウロウロし続けよ
	//
	private IEnumerator _AnimalWalk(int i)
	{
		bool isWalking = false;
		// isWalking is set before a walk and cleared by this callback, so the while loops below
		// wait frame by frame until the character reports that its walk ended.
		m_Decoparts.m_Animals[i].character.SetWalkCallback( () => { isWalking = false; } );

		for(;;) {
			yield return null;
			// While the decoration is not fixed, the walker idles one frame at a time. Every later
			// step checks IsFixed again, so a move in mid-cycle skips the remaining poses.
			if( m_ObjManager.IsFixed() == false ) {
				continue;
			}

			// 停止
			if( m_ObjManager.IsFixed() ) {
				m_Decoparts.m_Animals[i].character.SetAnimeType(CollaborationCharacter.AnimeType.WAIT);
				yield return new WaitForSeconds(Random.Range(MIN_WAIT_TIME, MAX_WAIT_TIME));
			}

			// ランダム・ウォーク繰り返し
			for( int walkLoop = 0; walkLoop < Random.Range(MIN_WALK_COUNT, MAX_WALK_COUNT); ++walkLoop ) {
				// Each step has a 10% chance of sitting for 5 to 10 seconds before walking.
				if( m_ObjManager.IsFixed() && Random.value < SIT_PERCENT ) {
					// お座り
					m_Decoparts.m_Animals[i].character.SetAnimeType(CollaborationCharacter.AnimeType.SIT);
					yield return new WaitForSeconds(Random.Range(MIN_SIT_TIME, MAX_SIT_TIME));
				}

				if( m_ObjManager.IsFixed() ) {
					isWalking = true;
					m_Decoparts.m_Animals[i].character.SetAnimeType(CollaborationCharacter.AnimeType.WALK_RANDOM);
					while( isWalking ) {
						yield return null;
					}
				}

				// 停止
				if( m_ObjManager.IsFixed() ) {
					m_Decoparts.m_Animals[i].character.SetAnimeType(CollaborationCharacter.AnimeType.WAIT);
					yield return new WaitForSeconds(Random.Range(MIN_WAIT_TIME, MAX_WAIT_TIME));
				}
			}

			// 帰宅モード
			if( m_ObjManager.IsFixed() ) {
				isWalking = true;
				m_Decoparts.m_Animals[i].character.SetAnimeType(CollaborationCharacter.AnimeType.WALK_DEFAULT);
				while( isWalking ) {
					yield return null;
				}
			}

			// 停止
			if( m_ObjManager.IsFixed() ) {
				m_Decoparts.m_Animals[i].character.SetAnimeType(CollaborationCharacter.AnimeType.WAIT);
				yield return new WaitForSeconds(Random.Range(MIN_WAIT_TIME, MAX_WAIT_TIME));
			}
		}
	}

	/// ルーチン.
	public override IEnumerator Routine(object param, bool resumed)
	{
		// Only the first animal is checked as the sign that the group is not working, so at least
		// one animal is required.
		if( m_Decoparts.m_Animals[0].character.IsNoneWorking() ) {
			// アルパカをウロウロ開始
			m_Decoparts.StartCoroutine(_AnimalToWork());
		}

		// 中央へ
		GotoRunning(m_Decoparts.GetObjectManager(), Vector3.zero, false);
		yield return null;

		// If the first animal still reports not working, the character idles for that animal's
		// animeDelay.
		if( m_Decoparts.m_Animals[0].character.IsNoneWorking() ) {
			PlayLoop(CharaAnime.Wait);
			yield return new WaitForSeconds(m_Decoparts.m_Animals[0].animeDelay);
		}

		// Clears any walkers from an earlier pass so that resuming never runs two walkers on one
		// animal.
		for( int i = 0; i < m_AlpacaWalkRoutines.Count; ++i ) {
			m_Decoparts.StopCoroutine(m_AlpacaWalkRoutines[i]);
		}
		m_AlpacaWalkRoutines.Clear();

		for( int i = 0; i < m_Decoparts.m_Animals.Count; ++i ) {
			IEnumerator coroutine = _AnimalWalk(i);
			m_AlpacaWalkRoutines.Add(coroutine);
			m_Decoparts.StartCoroutine(coroutine);
		}

		// Never exits on its own; only the registered interrupts or a state change end it. Trace:
		// the first pass sets both action types to WAIT; the next pass calls GetNextAction(WAIT).
		for(;;) {
			if( m_IsFirstAction ) {
				m_PreActionType = Alpaca17EventReward.ACTION_TYPE.WAIT;
				m_NowActionType = Alpaca17EventReward.ACTION_TYPE.WAIT;
				RunAsyncAndBlockedResume(_WaitAction());
				yield return null;
				m_IsFirstAction = false;
			} else {
				m_PreActionType = m_NowActionType;
				m_NowActionType = m_Decoparts.GetNextAction(m_PreActionType);
				// An action type with no case here runs nothing, and the loop simply yields a
				// frame and asks again.
				switch( m_NowActionType ) {
				case Alpaca17EventReward.ACTION_TYPE.GLAD:
					RunAsyncAndBlockedResume(_GladAction());
					break;
				case Alpaca17EventReward.ACTION_TYPE.DANCE:
					RunAsyncAndBlockedResume(_DanceAction());
					break;
				case Alpaca17EventReward.ACTION_TYPE.RUN:
					RunAsyncAndBlockedResume(_RunAction());
					break;
				case Alpaca17EventReward.ACTION_TYPE.SING:
					RunAsyncAndBlockedResume(_SingAction());
					break;
				}
				yield return null;
			}
		}
	}



	//
	// 「待機」アクション
	//
	private IEnumerator _WaitAction()
	{
		// Snaps every animal to its first wait point (mirrored when the bone object is turned) and
		// sets them to wait.
		for( int i = 0; i < m_Decoparts.m_Animals.Count; ++i ) {
			m_Decoparts.m_Animals[i].transform.localPosition = TurnPosition(m_Decoparts.m_AnimalsPos[i].m_WaitPointList[0]);
			m_Decoparts.m_Animals[i].character.SetAnimeType(CollaborationCharacter.AnimeType.WAIT);
		}

		// The cat walks via WaitPointList[0] only when it is not already at WaitPointList[1].
		// Unity's Vector3 != compares approximately.
		if( GetPosition() != m_Decoparts.m_CatPos.WaitPointList[1] ) {
			GotoRunningLinerNoNormalize(m_Decoparts.m_CatPos.WaitPointList[0], false, 1f, false);
			yield return null;

			GotoRunningLinerNoNormalize(m_Decoparts.m_CatPos.WaitPointList[1], false, 1f, false);
			yield return null;
		} else {
			yield return null;
		}

		for( int i = 0; i < m_Decoparts.m_Animals.Count; ++i ) {
			m_Decoparts.m_Animals[i].character.SetDefaultDirection();
		}
		SetLookDirection(m_Decoparts.LEFT_DOWN);
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return null;

		// Idles for 1 to 2 seconds, but stops early if an abort is requested.
		WaitForSecondWithRequestingAbort(Random.Range(1f, 2f));
		yield return null;
	}



	//
	// 「グラドアクション」
	//
	private IEnumerator _GladAction()
	{
		Alpaca17EventReward.ActionParam param = m_Decoparts.GetActionParam(
			Alpaca17EventReward.ACTION_TYPE.GLAD
		);
		// GladPointList needs three points: approach, landing and the spot where the animation
		// plays.
		Vector3 startPoint = m_Decoparts.m_CatPos.GladPointList[0];
		Vector3 landingPoint = m_Decoparts.m_CatPos.GladPointList[1];
		Vector3 actionPoint = m_Decoparts.m_CatPos.GladPointList[2];

		if( GetPosition() != landingPoint ) {
			GotoRunningLinerNoNormalize(startPoint, false, 1f, false);
			yield return null;

			GotoRunningLinerNoNormalize(landingPoint, false, 1f, false);
			yield return null;
		} else {
			yield return null;
		}

		GotoRunningLinerNoNormalize(actionPoint, false, 1f, false);
		yield return null;

		// Snaps exactly onto the action point after the run, so the animation starts from the
		// listed spot.
		SetPosition(actionPoint);
		SetLookDirection(m_Decoparts.LEFT_DOWN);

		// Random.Range(1, 4) yields 1 to 3 and is drawn again at every check of the loop
		// condition.
		for( int i = 0; i < Random.Range(1, 4); ++i )
		{
			PlayAnimeAsync(CharaAnime.GladMute2, Random.Range(1, 2), false);
			yield return null;

			WaitAsync(Random.Range(1f, 2f), true);
			yield return null;
		}

		yield return null;
	}



	//
	// 「おどるアクション」
	//
	private IEnumerator _DanceAction()
	{
		Alpaca17EventReward.ActionParam param = m_Decoparts.GetActionParam(
			Alpaca17EventReward.ACTION_TYPE.DANCE
		);
		Vector3 startPoint = m_Decoparts.m_CatPos.DancePointList[0];
		Vector3 actionPoint = m_Decoparts.m_CatPos.DancePointList[1];

		if( GetPosition() != actionPoint ) {
			GotoRunningLinerNoNormalize(startPoint, false, 1f, false);
			yield return null;

			GotoRunningLinerNoNormalize(actionPoint, false, 1f, false);
			yield return null;
		} else {
			yield return null;
		}

		SetLookDirection(m_Decoparts.LEFT_DOWN);
		PlayLoop(CharaAnime.Wait);
		WaitAsync( 1f, true );
		yield return null;

		// Each entry pairs an animation with the count passed to PlayAnimeAsync.
		List<KeyValuePair<CharaAnime, int>> action = new List<KeyValuePair<CharaAnime, int>>() {
			new KeyValuePair<CharaAnime, int>(CharaAnime.DrumNoTool, 2),
			new KeyValuePair<CharaAnime, int>(CharaAnime.HipDance, 1)
		};
		for( int index = 0; index < Random.Range(param.minActionTime, param.maxActionTime); ++index )
		{
			// Facing alternates with the index: index 0 faces LEFT_DOWN, index 1 faces RIGHT_UP,
			// index 2 faces LEFT_DOWN again.
			SetLookDirection((index % 2 != 0) ?  m_Decoparts.RIGHT_UP : m_Decoparts.LEFT_DOWN);
			// The int Random.Range excludes action.Count, so it picks 0 or 1.
			int actionIndex = Random.Range( 0, action.Count );
			PlayAnimeAsync( action[actionIndex].Key, action[actionIndex].Value, false );
			yield return null;
		}

		SetLookDirection(m_Decoparts.LEFT_DOWN);
		PlayAnimeAsync(CharaAnime.FarmCare, 2, false);
		yield return null;
	}



	//
	// 「走るアクション」
	//
	private IEnumerator _RunAction()
	{
		Alpaca17EventReward.ActionParam param = m_Decoparts.GetActionParam(
			Alpaca17EventReward.ACTION_TYPE.RUN
		);
		int index = 0;
		Vector3 startPoint = m_Decoparts.m_CatPos.RunPointList[index++];
		Vector3 landingPoint = m_Decoparts.m_CatPos.RunPointList[index++];

		if( GetPosition() != landingPoint ) {
			GotoWalkLinerNoNormalize(startPoint);
			yield return null;

			GotoWalkLinerNoNormalize(landingPoint);
			yield return null;
		} else {
			yield return null;
		}

		int now = 0;
		// Caps the chase at 50 passes, counting both walking and painting passes.
		int max = 50;
		int blushCount = 0;
		while( now < max )
		{
			// The target is animal 1's position, built by adding three local positions. This needs
			// at least two animals.
			Vector3 targetPos = m_Decoparts.transform.localPosition +
								m_Decoparts.m_Animals[1].transform.parent.localPosition +
								m_Decoparts.m_Animals[1].transform.localPosition;
			Vector3 minePos = GetPosition();
			// The distance is measured once per pass, so a pass that walks ends without painting,
			// and the next pass measures again.
			float distance = Vector3.Distance(targetPos, minePos);

			// 範囲外なので歩きまわる
			if( distance < m_Decoparts.m_RunDistanceMin ||
				m_Decoparts.m_RunDistanceMax < distance )
			{
				blushCount = 0;
				Vector3 offsettedPos = Vector3.zero;
				if( m_ObjManager.HasTurned ) {
					// When the object manager has turned, the x of the offset is mirrored; for
					// example, an offset of (1,0,0) becomes (-1,0,0).
					offsettedPos = targetPos + new Vector3(m_Decoparts.m_RunOffset.x * -1f, m_Decoparts.m_RunOffset.y, m_Decoparts.m_RunOffset.z);
				} else {
					offsettedPos = targetPos + new Vector3(m_Decoparts.m_RunOffset.x, m_Decoparts.m_RunOffset.y, m_Decoparts.m_RunOffset.z);
				}
				SetLookDirection(targetPos);
				GotoWalkLinerNoNormalize(offsettedPos);
				yield return null;
			}

			// 範囲内なのでアクションをする
			if( distance < m_Decoparts.m_RunDistanceMin ||
				m_Decoparts.m_RunDistanceMax < distance ) {
				blushCount = 0;
			} else {
				SetLookDirection(targetPos);
				PlayLoop(CharaAnime.PaintNonBlush);
				WaitAsync(1f, false);
				yield return null;

				++blushCount;
				if( blushCount == 3 ) {
					SetLookDirection(m_Decoparts.RIGHT_DOWN);

					PlayAnimeAsync(CharaAnime.GladMute2, 1, false);
					yield return null;

					blushCount = 0;
					SetLookDirection(targetPos);
				}
			}

			++now;
		}

		// Walks back through the start point to the landing point before the closing animation.
		GotoWalkLinerNoNormalize(startPoint);
		yield return null;

		GotoWalkLinerNoNormalize(landingPoint);
		yield return null;

		PlayAnimeAsync(CharaAnime.FarmCare, 2, false);
		yield return null;
	}



	//
	// 「歌うアクション」
	//
	private IEnumerator _SingAction()
	{
		Alpaca17EventReward.ActionParam param = m_Decoparts.GetActionParam(
			Alpaca17EventReward.ACTION_TYPE.SING
		);
		Vector3 startPoint = m_Decoparts.m_CatPos.SingPointList[0];
		Vector3 landingPoint = m_Decoparts.m_CatPos.SingPointList[1];

		if( GetPosition() != landingPoint ) {
			GotoRunningLinerNoNormalize(startPoint, false, 1f, false);
			yield return null;

			GotoRunningLinerNoNormalize(landingPoint, false, 1f, false);
			yield return null;
		} else {
			yield return null;
		}

		SetLookDirection(m_Decoparts.LEFT_DOWN);

		for( int i = 0; i < Random.Range(param.minActionTime, param.maxActionTime); ++i )
		{
			// Each pass has an even chance of singing or idling for 1 second.
			if( Random.value < 0.5f ) {
				PlayAnimeAsync(CharaAnime.Sing, 2, false);
				yield return null;
			} else {
				SetLookDirection(m_Decoparts.LEFT_DOWN);
				PlayLoop(CharaAnime.Wait);
				WaitAsync(1f, true);
				yield return null;
			}
		}

		SetLookDirection(m_Decoparts.LEFT_DOWN);
	}



	//
	// ボーンGOが反転している場合は、座標を反転して返す
	//
	private Vector3 TurnPosition( Vector3 p )
	{
		// Mirrors x while the bone object is turned; for example, (2,1,0) becomes (-2,1,0).
		return m_Decoparts.IsTurned() ? new Vector3(p.x * -1f, p.y, p.z) : p;
	}

	//
	// 点を親コンポーネントの座標系に変換
	//
	private Vector3 TransformPoint( Vector3 p )
	{
		// Passes the point through unchanged to the reward component's conversion.
		return m_Decoparts.TransformPoint(p);
	}

	//
	// 指定した秒数待機開始
	// 必ず中断することが可能
	//
	private void WaitForSecondWithRequestingAbort( float s )
	{
		// Runs the countdown below as a blocking async step.
		RunAsyncAndBlockedResume( _WaitForSecondWithRequestingAbort(s) );
	}
	private IEnumerator _WaitForSecondWithRequestingAbort( float s )
	{
		// Counts down by frame time and ends early on an abort request; 1.5 s at 60 fps takes
		// about 90 frames.
		while( s > 0f ) {
			s -= Time.deltaTime;
			if( RequestingAbort() ) { yield break; }
			yield return null;
		}
	}
}
