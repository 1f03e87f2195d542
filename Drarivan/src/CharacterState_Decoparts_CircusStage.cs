/*
 * Drives one cat through a paired circus stage act as a state machine. DecopartsRoutine records
 * the worn head and body accessories, then loops, running the coroutine for m_NowState until a
 * step sets ABORT, after which the cat runs to the exit point. The path goes from waiting for a
 * partner, along the landing and top point routes, into the box act (ACTION_1) or the particle
 * dance (ACTION_2), and then through FINISH. Two instances of this state, one of them marked
 * performer in its RoutineParam, coordinate by polling each other's act1/act2 flags through the
 * stage's GetPartner. OnFinished and OnDecopartsMoving hand the slot and index back to the stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_CircusStage : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set when DecopartsRoutine starts; OnFinished and OnDecopartsMoving skip stage cleanup while
	/// this or m_Decoparts is still null.
	/// </summary>
	private CircusStage.RoutineParam		m_RoutineParam = null;

	private CircusStage						m_Decoparts = null;
	
	/// <summary>
	/// The DecopartsRoutine loop reads this after each step; each step coroutine writes the next
	/// state here, and ABORT ends the loop.
	/// </summary>
	private CircusStage.MoveState			m_NowState = CircusStage.MoveState.WAIT_PARTNER;

	public bool								m_Exit = false;

	public bool								m_GoReversePath = false;

	public bool								m_ReverseSuccess = false;

	/// <summary>
	/// Copied from the routine param when the routine starts; the partner's _Wait reads it through
	/// _GetPartnerActionType to take over the same act.
	/// </summary>
	public CircusStage.ActionType 			m_ActionType = CircusStage.ActionType.INTO_BOX;

	/// <summary>
	/// Names of active BODY accessories recorded at routine start so CharacterSpriteEnable can hide
	/// and show them; it stays null until then, which makes CharacterSpriteEnable do nothing.
	/// </summary>
	private List<string> 					m_WearBodyList = null;

	/// <summary>
	/// Name of the last active HEAD accessory found at routine start; empty when none was found.
	/// </summary>
	private string 							m_CharacterWearHead = string.Empty; 

	private exSprite 						m_CharacterSprite = null;

	private List<exSprite> 					m_CharacterOptionSprites = null;

	/// <summary>
	/// Slot taken from the stage by getCatIndex, copied into the routine param to offset the final
	/// pose in _Finish, and handed back in OnFinished.
	/// </summary>
	private int catIndex = 0;
	
	/// <summary>
	/// Handshake flags that the partner instance polls: the wait flag marks that this cat has
	/// reached a sync point, and the act flag marks that its main pose is done.
	/// </summary>
	private	bool							act1_wait = false;
	private	bool							act1_act = false;

	private	bool							act2_wait = false;
	private	bool							act2_act = false;

	/// <summary>
	/// Outcome of the act; in the box act the non-performer rolls it and the performer copies it
	/// from the partner.
	/// </summary>
	private bool 							success = false;

	/// <summary>
	/// Set when the non-performer's box trick fails but it completes the fallback jump path;
	/// _Finish then celebrates as it does for success.
	/// </summary>
	private bool							farmCare = false;

	private bool							first = false;

	public 	CharacterState_Decoparts_CircusStage(Character chara, CharacterAnimeManager anime, System.Object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_CircusStage)	{}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		SetRotate(0);

		if (m_Decoparts != null && m_RoutineParam != null) {
			m_Decoparts.Release(this, m_RoutineParam);
		    m_Decoparts.Finish(m_RoutineParam);
			m_Decoparts.SetNotUsingIndex(catIndex);
			m_Decoparts.ResetParams();
			m_Decoparts.StopStageBGM();
		}
	}

	/// <summary>
	/// Runs when the stage is moved mid-act: it releases this cat, restores the visibility that the
	/// box trick may have turned off, then defers to the base handling.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		playing = false;
		SetRotate(0);
		if (m_Decoparts != null && m_RoutineParam != null) {
			m_Decoparts.Release(this, m_RoutineParam);
			m_Decoparts.SetResetIsUsingIndex();
		}
		CharacterSpriteEnable(true);
		animeManager.SetActiveShadow(true);
		return base.OnDecopartsMoving();
	}
	
	/// <summary>
	/// May return null once the partner has left, so callers check it first; _GetPartnerActionType
	/// assumes a partner and is only called after such a check.
	/// </summary>
	private CharacterState_Decoparts_CircusStage _GetPartner()
	{
		return m_Decoparts.GetPartner(m_RoutineParam);
	}
	
	private CircusStage.ActionType _GetPartnerActionType()
	{	
		return _GetPartner().m_ActionType;
	}

	/* ルーチン */
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		/* コンバート、初期化 */
		m_Decoparts = (CircusStage)decoparts;
		m_RoutineParam = (CircusStage.RoutineParam)param_;
		m_NowState = CircusStage.MoveState.WAIT_PARTNER;
		// The stage index is stored in the param too, so that _Finish can offset the pose by it.
		catIndex = m_Decoparts.getCatIndex ();
		m_RoutineParam.index = catIndex;
		if (m_CharacterSprite == null) {
			m_CharacterSprite = character.GetComponent<exSprite> ();
		}
		m_CharacterOptionSprites = new List<exSprite> ();
		m_WearBodyList = new List<string> ();
		// Head and body names are recorded only when accessories can be unset; otherwise
		// CharacterSpriteEnable leaves accessories alone.
		if (character.m_AccessoryManager.CanUnset ()) {
			foreach (Accessory info in character.m_AccessoryManager.GetAccessoryList ()) {
				if (info.gameObject.activeSelf && info.gameObject.name.IndexOf ("HEAD") != -1) {
					m_CharacterWearHead = info.gameObject.name.ToString ();
				}
				if (info.gameObject.activeSelf && info.gameObject.name.IndexOf ("BODY") != -1) {
					m_WearBodyList.Add (info.gameObject.name.ToString ());
				}
			}
		}

		/* ルーチン  */
		m_ActionType = m_RoutineParam.type;
		// Each case runs the step coroutine through RunAsyncAndBlockedResume and yields once; the
		// step sets m_NowState for the next pass.
		while(true) {
			switch(m_NowState) {
			case CircusStage.MoveState.GO_LANDING_POINT:				{ RunAsyncAndBlockedResume(_GoLandingPoint());		yield return null; break; }
			case CircusStage.MoveState.WAIT_LANDING_POINT:				{ RunAsyncAndBlockedResume(_WaitLandingPoint());	yield return null; break; }

			case CircusStage.MoveState.GO_TOP_POINT_3:					{ RunAsyncAndBlockedResume(_GoTopPoint3());			yield return null; break; }
			case CircusStage.MoveState.WAIT_TOP_POINT_3:				{ RunAsyncAndBlockedResume(_WaitTopPoint3());		yield return null; break; }

			case CircusStage.MoveState.GO_TOP_POINT_2:					{ RunAsyncAndBlockedResume(_GoTopPoint2());			yield return null; break; }
			case CircusStage.MoveState.WAIT_TOP_POINT_2:				{ RunAsyncAndBlockedResume(_WaitTopPoint2());		yield return null; break; }

			case CircusStage.MoveState.GO_TOP_POINT_1:					{ RunAsyncAndBlockedResume(_GoTopPoint1());			yield return null; break; }
			case CircusStage.MoveState.WAIT_TOP_POINT_1:				{ RunAsyncAndBlockedResume(_WaitTopPoint1());		yield return null; break; }
			
			case CircusStage.MoveState.FINISH:							{ RunAsyncAndBlockedResume(_Finish());				yield return null; break; }

			case CircusStage.MoveState.ACTION_1:						{ RunAsyncAndBlockedResume(_Action1());				yield return null; break; }
			case CircusStage.MoveState.ACTION_2:						{ RunAsyncAndBlockedResume(_Action2());				yield return null; break; }

			case CircusStage.MoveState.WAIT_PARTNER:					{ RunAsyncAndBlockedResume(_Wait());				yield return null; break; }
				
			default:
				Debug.Log("@@@ In default.");
				yield return null;
				break;
			}
			// ABORT is the only way out of the loop; it is checked after the step, so the state
			// the step set last decides the exit.
			if(m_NowState == CircusStage.MoveState.ABORT) {
				break;
			}
		}
		// Whatever the outcome, the cat finishes by running to the param's exit point.
		GotoRunningLinerNoNormalize(m_RoutineParam.exitPoint);
		yield return null;
	}

	/// <summary>
	/// Box trick: the performer opens the box and the partner walks into it and vanishes. The
	/// partner then either reappears through the door (success) or pops out and runs a fallback
	/// jump path. Both roles close the box and move to FINISH.
	/// </summary>
	private IEnumerator _Action1()
	{	
		if (m_RoutineParam.performer) 
		{
			m_Decoparts.SetLight(true);
			m_Decoparts.PlayStageBGM(0);
			character.Direction = (m_Decoparts.IsTurned() ? Character.DIRECTION.BackRight : Character.DIRECTION.FrontLeft);
			SetPosition(GetPosition() + new Vector3(0, 0, 0.2f));

			PlayAnimeAsync(CharaAnime.GladMute2, false);
			yield return null;

			m_Decoparts.OpenBox();
			// Tells the partner that the box is open; the partner waits on this flag before
			// walking its route.
			act1_wait = true;
		
			animeManager.PlayLoop(CharaAnime.Wait, false);
		
			// Without a partner the act cannot go on, so the cat aborts straight to the exit.
			if (_GetPartner() == null) { m_NowState = CircusStage.MoveState.ABORT; yield break; }

			// Waits until the partner has stepped into the box or finished its route, the points
			// where it sets act1_wait.
			while (_GetPartner() != null && !_GetPartner().act1_wait) {
				yield return null;
			}
			
			foreach (CircusStage.Route route in m_RoutineParam.actionPoints1) {

				Vector3 fromPosition = GetPosition();
				Vector3 toPosition = route.p;

				// The comparison binds tighter than ^, so the side is (from.x > to.x) flipped by
				// isRight: going from x 3 to x 1 gives true, or false when isRight is set.
				character.SetLeftOrRight(fromPosition.x > toPosition.x ^ route.isRight);
				character.SetFrontOrBack(route.isFront);

				// The travel time is the distance over the route speed, so 2 units at speed 4
				// gives 0.5.
				float length = (fromPosition - toPosition).magnitude;
				PlayAnimeAndMoveAsync(route.anime, toPosition, length / route.speed);

				yield return null;
			}

			animeManager.PlayLoop(CharaAnime.Turn, false);
			
			yield return null;
									
			SoundManager.GetInstance().Play(SoundManager.SE.DRUMROLL, -1);
			WaitForSecondWithRequestingAbort(5f);

			yield return null;
			
			PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);

			yield return null;
			
			animeManager.PlayLoop(CharaAnime.SigPose, false);
			
			// Releases the partner, which waits on act1_act before the box opens again.
			act1_act = true;

			// The partner rolls success in the same frame it sets act1_wait, so the value is
			// settled by now.
			success = _GetPartner() != null && _GetPartner().success;

			WaitForSecondWithRequestingAbort(2f);

			yield return null;

			PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);

			yield return null;

			animeManager.PlayLoop(CharaAnime.Wait, false);

			// Holds the pose until the partner has finished its reveal and set act1_act.
			while (_GetPartner() != null && !_GetPartner().act1_act) {
				yield return null;
			}
		}
		else 
		{
			character.Direction = (m_Decoparts.IsTurned() ? Character.DIRECTION.BackRight : Character.DIRECTION.FrontLeft);

			animeManager.PlayLoop(CharaAnime.Wait, false);

			if (_GetPartner() == null) { m_NowState = CircusStage.MoveState.ABORT; yield break; }
			
			while (_GetPartner() != null && !_GetPartner().act1_wait) {
				yield return null;
			}
		
			// On the partner's route, Wait steps put the cat inside the box, Jump2 steps jump, and
			// any other step moves at the route speed.
			foreach (CircusStage.Route route in m_RoutineParam.actionPoints1) {

				Vector3 fromPosition = GetPosition();
				Vector3 toPosition = route.p;
							
				character.SetLeftOrRight(fromPosition.x > toPosition.x ^ route.isRight);
				character.SetFrontOrBack(route.isFront);

				if (route.anime == CharaAnime.Wait) {

					// Hides the sprite and accessories so the cat appears to vanish inside the
					// box.
					CharacterSpriteEnable(false);

					yield return null;

					animeManager.PlayLoop(CharaAnime.Wait, false);
					
					yield return null;

					act1_wait = true;

					m_Decoparts.CloseBox();
					
					// A coin flip on Random.value, which lies in [0,1): a value above 0.5
					// succeeds, and on failure the rest of the route is skipped.
					success = UnityEngine.Random.value > 0.5f;
					if (!success) {
						break;
					}
					
				} else if (route.anime == CharaAnime.Jump2) {
				
					PlayJumpMotionAsync(toPosition);
					yield return null;

				} else {

					float length = (fromPosition - toPosition).magnitude;

					PlayLoopAnimeAndMoveAsync(route.anime, toPosition, length / route.speed);
				
					yield return null;
				}

			}

			// This also covers routes with no Wait step, where act1_wait would otherwise stay
			// false and block the performer.
			act1_wait = true;

			// On success the cat reappears and waits for the performer's pose to end; then the box
			// and door open and the cat runs the goTop1Points path.
			if (success) {
				CharacterSpriteEnable(true);
				
				yield return null;

				animeManager.PlayLoop(CharaAnime.Wait, false);

				while (_GetPartner() != null && !_GetPartner().act1_act) {
					yield return null;
				}
				
				m_Decoparts.OpenBox();
				yield return new WaitForSeconds(2.0f);
				m_Decoparts.OpenDoor();
				
				GotoRunningLinerNoNormalize(m_RoutineParam.goTop1Points.ToArray());
				yield return null;
			
			} else {
				
				// On failure the cat stays hidden until the performer finishes. Then the box
				// opens, the cat reappears, looks around, spins along jumpPath at the stage speed
				// and strikes its own pose.
				animeManager.PlayLoop(CharaAnime.Wait, false);

				while (_GetPartner() != null && !_GetPartner().act1_act) {
					yield return null;
				}

				m_Decoparts.OpenBox();
				CharacterSpriteEnable(true);

				yield return null;

				LookAround(3.0f);
				yield return null;
							
				for (int jumpPointIndex = 0; jumpPointIndex < m_RoutineParam.jumpPath.Count; jumpPointIndex++) 
				{
					float length = (GetPosition() - m_RoutineParam.jumpPath[jumpPointIndex]).magnitude;
					PlayLoopAnimeAndMoveAsync(CharaAnime.FastTurn, m_RoutineParam.jumpPath[jumpPointIndex], length / m_Decoparts.speed);

					yield return null;
				}

				character.Direction = (m_Decoparts.IsTurned() ? Character.DIRECTION.BackRight : Character.DIRECTION.FrontLeft);
				
				PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);

				yield return null;

				animeManager.PlayLoop(CharaAnime.SigPose, false);
											  
				WaitForSecondWithRequestingAbort(2f);

				yield return null;

				PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);

				yield return null;
				
				// Marks the fallback as completed, so _Finish still celebrates.
				farmCare = true;
			}

			// Lets the performer, which waits on this flag, leave its closing pose.
			act1_act = true;

		}
		
		// Both roles close the box before moving to FINISH.
		m_Decoparts.CloseBox();

		m_NowState = CircusStage.MoveState.FINISH;

		yield return null;
	}

	/// <summary>
	/// Particle dance in three rounds. The non-performer dances first after 1.5 s, the performer
	/// answers once the partner sets act2_wait, and after the performer sets its own act2_wait both
	/// dance the second round together. Both mark success and go to FINISH.
	/// </summary>
	private IEnumerator _Action2()
	{		
		if (m_RoutineParam.performer) {

			m_Decoparts.SetLight(true);
			m_Decoparts.PlayStageBGM(1);
			
			character.Direction = (m_Decoparts.IsTurned() ? Character.DIRECTION.BackRight : Character.DIRECTION.FrontLeft);
			
			animeManager.PlayLoop(CharaAnime.Wait, false);
			// Waits for the partner's first round to finish; if the partner disappears the loop
			// ends and the performer carries on alone.
			while(_GetPartner() != null && !_GetPartner().act2_wait) { yield return null; }
			
			PlayAnimeAsync(CharaAnime.Dance, 2, false);
			yield return null;
							
			animeManager.PlayLoop(CharaAnime.Turn, false);
			yield return null;
			
			SoundManager.GetInstance().Play(SoundManager.SE.DRUMROLL, -1);
			WaitForSecondWithRequestingAbort(5f);
			yield return null;
		
			PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);
			yield return null;
			animeManager.PlayLoop(CharaAnime.SigPose, false);
			
			m_Decoparts.CreateParticle();

			WaitForSecondWithRequestingAbort(2f);

			yield return null;

			PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);
			yield return null;
			
			// Releases the partner into the shared second round.
			act2_wait = true;

			animeManager.PlayLoop(CharaAnime.Dance, false);
						
			SoundManager.GetInstance().Play(SoundManager.SE.DRUMROLL, -1);
			WaitForSecondWithRequestingAbort(5f);
			yield return null;
			
			PlayAnimeAsync(CharaAnime.FastTurn, false);
			yield return null;
			
			PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);
			yield return null;
			animeManager.PlayLoop(CharaAnime.SigPose, false);

			m_Decoparts.CreateParticle();

			WaitForSecondWithRequestingAbort(2f);

			yield return null;

			PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);

			yield return null;
			
		} else {
			
			if (_GetPartner() == null) { m_NowState = CircusStage.MoveState.ABORT; yield break; }
			
			character.Direction = (m_Decoparts.IsTurned() ? Character.DIRECTION.BackRight : Character.DIRECTION.FrontLeft);
			
			animeManager.PlayLoop(CharaAnime.Wait, false);
			
			WaitForSecondWithRequestingAbort(1.5f);
			
			yield return null;

			PlayAnimeAsync(CharaAnime.Dance, 2, false);
			yield return null;

			animeManager.PlayLoop(CharaAnime.Turn, false);
			yield return null;
					  
			SoundManager.GetInstance().Play(SoundManager.SE.DRUMROLL, -1);
			WaitForSecondWithRequestingAbort(5f);
			yield return null;
			
			PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);
			yield return null;
			animeManager.PlayLoop(CharaAnime.SigPose, false);

			m_Decoparts.CreateParticle();

			WaitForSecondWithRequestingAbort(2f);

			yield return null;

			PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);
						
			yield return null;
			
			act2_wait = true;
			
			animeManager.PlayLoop(CharaAnime.Wait, false);

			// Waits for the performer's solo round before dancing the second round with it.
			while(_GetPartner() != null && !_GetPartner().act2_wait) { yield return null; }
					
			animeManager.PlayLoop(CharaAnime.Dance, false);
			
			WaitForSecondWithRequestingAbort(5f);
			yield return null;
			
			PlayAnimeAsync(CharaAnime.FastTurn, false);
			yield return null;
			
			PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);
			yield return null;
			animeManager.PlayLoop(CharaAnime.SigPose, false);
			
			m_Decoparts.CreateParticle();

			WaitForSecondWithRequestingAbort(2f);

			yield return null;

			PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);

			yield return null;
		}

		// Reaching this line counts as success for _Finish.
		success = true;

		m_NowState = CircusStage.MoveState.FINISH;

		yield return null;
	}
		
	/// <summary>
	/// Registers with the stage and idles until a partner is assigned, an abort is requested or
	/// maxWaitTime runs out.
	/// </summary>
	private IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait, false);

		// Starting at 0 makes the idle action fire on the first frame.
		float actionTimer = 0;
		float limit = m_Decoparts.maxWaitTime;
		
		m_Decoparts.Assign(this, m_RoutineParam);
				
		while((_GetPartner() == null) && !RequestingAbort() && limit > 0) {
	
			float dt = Time.deltaTime;
			actionTimer -= dt;
			limit -= dt;
			
			if(actionTimer < 0)
			{
				// If no cat is heading for the stage, one free cat is sent. Otherwise the time
				// left shrinks by half of the negative overshoot, so an actionTimer of -0.04 takes
				// 0.02 off the limit.
				if(decoparts.GetGotoDecopartsChara() == 0)
				{
					CatController.GotoFreeCatToDecoparts(objManager, false, 1);
				}
				else {
	
					limit += actionTimer * 0.5f; 
				}
				
				Character.DIRECTION beforeDirection = character.Direction;

				// Each axis of the facing is picked by a 0-or-1 roll, and the image is refreshed
				// only if the direction actually changed.
				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);

				actionTimer = m_Decoparts.waitActionInterval;

				if (character.Direction != beforeDirection) {
					animeManager.UpdateImage();
				}
			}
			
			yield return null;
		}

		// A non-performer adopts the partner's act type and calls in the audience; the performer
		// keeps its own type.
		if (!m_RoutineParam.performer && _GetPartner() != null) {
		
			m_RoutineParam.type = _GetPartnerActionType();
			
			first = true;
			
			m_Decoparts.SummonAudience(character);
		}
		
		// A 3 second pause before deciding whether the act goes ahead.
		WaitForSecondWithRequestingAbort(3f);

		yield return null;
		
		// The partner may have left during the pause; without one the cat looks heartbroken and
		// aborts.
		if (_GetPartner() == null) 
		{
			PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);
			yield return null;
			
			m_NowState = CircusStage.MoveState.ABORT;

			yield return null;
			
		}
		else 
		{	
			m_NowState = CircusStage.MoveState.GO_LANDING_POINT;
			
			yield return null;
		}
	}

	/// <summary>
	/// Each Go step runs its path and then sets the next state directly, ending at
	/// WAIT_TOP_POINT_1.
	/// </summary>
	private IEnumerator _GoLandingPoint()
	{
		GotoRunningLinerNoNormalize(m_RoutineParam.goLandingPoints.ToArray());
		yield return null;

		m_NowState = CircusStage.MoveState.GO_TOP_POINT_3;
		yield return null;
	}

	private IEnumerator _WaitLandingPoint()
	{		
		m_NowState = CircusStage.MoveState.GO_TOP_POINT_3;
		yield return null;
	}
	
	private IEnumerator _GoTopPoint3()
	{
		GotoRunningLinerNoNormalize(m_RoutineParam.goTop3Points.ToArray());
		yield return null;

		m_NowState = CircusStage.MoveState.GO_TOP_POINT_2;
		yield return null;
	}

	private IEnumerator _WaitTopPoint3()
	{
		m_NowState = CircusStage.MoveState.GO_TOP_POINT_2;
		yield return null;
	}

	private IEnumerator _GoTopPoint2()
	{
		GotoRunningLinerNoNormalize(m_RoutineParam.goTop2Points.ToArray());
		yield return null;

		m_NowState = CircusStage.MoveState.GO_TOP_POINT_1;
		yield return null;
	}

	private IEnumerator _WaitTopPoint2()
	{		
		m_NowState = CircusStage.MoveState.GO_TOP_POINT_1;
		yield return null;
	}
	
	private IEnumerator _GoTopPoint1()
	{
		GotoRunningLinerNoNormalize(m_RoutineParam.goTop1Points.ToArray());
		yield return null;

		m_NowState = CircusStage.MoveState.WAIT_TOP_POINT_1;
		yield return null;
	}
	
	/// <summary>
	/// Idles for about 0.1 s, then picks the act state from the param's type, which a non-performer
	/// copied from its partner in _Wait.
	/// </summary>
	private IEnumerator _WaitTopPoint1()
	{
		animeManager.PlayLoop(CharaAnime.Wait, false);

		float waitTime = 0;
		float direction = 0;
		
		while (waitTime < 0.1f) 
		{
			waitTime += Time.deltaTime;
			direction += Time.deltaTime;

			if (direction > 1.0) {
				
				Character.DIRECTION beforeDirection = character.Direction;

				direction = 0;
				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);

				if (character.Direction != beforeDirection) {
					animeManager.UpdateImage();
				}
			}
			
			yield return null;
		}
		
		switch (m_RoutineParam.type) 
		{
		case CircusStage.ActionType.INTO_BOX:
			m_NowState = CircusStage.MoveState.ACTION_1;
			break;
		case CircusStage.ActionType.EMIT_PARTICLE:
			m_NowState = CircusStage.MoveState.ACTION_2;
			break;
		case CircusStage.ActionType.MAGIC_DANCE:
			m_NowState = CircusStage.MoveState.ACTION_3;
			break;
		}

		yield return null;
	}

	private IEnumerator _Finish()
	{
		Vector3 currentPos = GetPosition();
		// Spreads the cats out by slot index: index 2 moves the cat by (0.4, -0.4, -0.03).
		Vector3 charaOffset = new Vector3(0.2f, -0.2f, -0.015f) * m_RoutineParam.index;
		
		SetPosition(currentPos + charaOffset);
		
		yield return null;
		
		// If the partner has gone, the cat reacts angrily or heartbroken, the audience leaves and
		// the state aborts without closing the door.
		if (_GetPartner() == null) {
			
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;

			m_Decoparts.LeaveAudience();
			yield return null;

			m_NowState = CircusStage.MoveState.ABORT;
			yield break;
		}
		
		// Success or a completed fallback gives one of two happy animations, chosen by
		// Random.Range(0, 2), which returns 0 or 1. Otherwise the cat reacts badly and the
		// audience leaves.
		if (success || farmCare) {
			
			switch (UnityEngine.Random.Range(0, 2))
			{
			case 0:
				PlayAnimeAsync(CharaAnime.Glad, 3, false);
				yield return null;
				break;
			case 1:
				PlayAnimeAsync(CharaAnime.FarmCare, false);
				yield return null;
				break;
			}
			
		} else {
			
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
			
			m_Decoparts.LeaveAudience();
			yield return null;
		}
		
		m_Decoparts.CloseDoor();

		// Walks back along the stage paths before ABORT sends the cat on to the exit point.
		RunAsyncAndBlockedResume(_GoExitPoints());
		
		yield return null;
		
		m_NowState = CircusStage.MoveState.ABORT;
		yield return null;
	}

	/// <summary>
	/// Retraces the entry paths in reverse order. Only the particle act climbs back through the top
	/// 1 and top 2 paths, and every act retraces the top 3 and landing paths.
	/// </summary>
	private IEnumerator _GoExitPoints()
	{
		if (m_RoutineParam.type == CircusStage.ActionType.EMIT_PARTICLE) {
		
			// Each point list is reversed before use, so the walk runs from the stage outward.
			m_RoutineParam.goTop1Points.Reverse();
			GotoRunningLinerNoNormalize(m_RoutineParam.goTop1Points.ToArray());
			yield return null;
				
			m_RoutineParam.goTop2Points.Reverse();
			GotoRunningLinerNoNormalize(m_RoutineParam.goTop2Points.ToArray());
			yield return null;
		}
		
		m_RoutineParam.goTop3Points.Reverse();
		GotoRunningLinerNoNormalize(m_RoutineParam.goTop3Points.ToArray());
		yield return null;

		m_RoutineParam.goLandingPoints.Reverse();
		GotoRunningLinerNoNormalize(m_RoutineParam.goLandingPoints.ToArray());
		yield return null;
	}

	/// <summary>
	/// Shows or hides the cat as a whole: the recorded head and body accessories found by name
	/// among the character's children, the main sprite, and any option sprites.
	/// </summary>
	private void CharacterSpriteEnable(bool enable)
	{
		// Before the routine has recorded accessories nothing is toggled, not even the sprite.
		if (m_WearBodyList == null) return;
		if (character.m_AccessoryManager.CanUnset() &&
		    !string.IsNullOrEmpty (m_CharacterWearHead) &&
		    character.transform.FindChild(m_CharacterWearHead) != null)
			character.transform.FindChild(m_CharacterWearHead).gameObject.SetActive(enable);
		if (character.m_AccessoryManager.CanUnset () && m_WearBodyList.Count > 0) {
			foreach (string wear in m_WearBodyList) {
				// Accessories that are no longer children of the character are skipped.
				if (character.transform.FindChild (wear) != null) {
					character.transform.FindChild (wear).gameObject.SetActive (enable);
				}
			}
		}
		
		m_CharacterSprite.enabled = enable;
		foreach (exSprite sprite in m_CharacterOptionSprites) {
			sprite.enabled = enable;
		}
	}
}
